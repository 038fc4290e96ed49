/*
 * Shows the selected character as a 3D model over the GUI at one of several screen locations.
 * Callers set objectLocation and then call Activate. Activate turns off the world ambient,
 * switches to the overlay camera and builds the character at hard-coded positions through two
 * CharOverlayPlayer slots; some locations also get a platform. Deactivate undoes all of it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace InfiniteRunner.Game.GUI.CharOverlay
{
    public class CharOverlayGUI : MonoBehaviour
    {
        public static CharOverlayGUI instance;

        [SerializeField]
        CharOverlayPlayer charOverlayPlayer;

        [SerializeField]
        CharOverlayPlayer charOverlayPlatform;

        [SerializeField]
        CharOverlay3D charOverlay3D;

        [HideInInspector]
        public CharOverlayLocation objectLocation;

        public GameObject charPlatform;

        /// <summary>
        /// Scratch list filled in each case and cleared at its end, so indexes 0 and 1 refer to the
        /// positions just added.
        /// </summary>
        List<Vector3> respectivePositions = new List<Vector3>();

        private void Awake()
        {
            instance = this;
        }
        
        public void Activate()
        {
            InfiniteRunner.World.AmbientManager.instance.Deactivate();

            // A location value with no case here still turns the ambient off but shows no model.
            switch (objectLocation)
            {
                case CharOverlayLocation.GameOver:
                    {
                        charOverlay3D.Activate();

                        respectivePositions.Add(new Vector3(-0.5f, -1.5f, 1));
                        respectivePositions.Add(new Vector3(-0.4f, -1.65f, 0));

                        charOverlayPlayer.SetPlayerData(Characters.instance.SelectedCharacter, respectivePositions[0], true, AnimatorState.SHOP);
                        charOverlayPlatform.SetPlayerData(Characters.instance.SelectedCharacter, respectivePositions[1], false, AnimatorState.SHOP);

                        respectivePositions.Clear();
                        break;
                    }

                case CharOverlayLocation.PlayerProfile:
                    {
                        charOverlay3D.Activate();

                        respectivePositions.Add(new Vector3(-2.15f, 1.2f, -3));
                        respectivePositions.Add(new Vector3(-2.17f, 1.21f, -2.96f));

                        charOverlayPlayer.SetPlayerData(Characters.instance.SelectedCharacter, respectivePositions[0], true, AnimatorState.SHOP);
                        charOverlayPlatform.SetPlayerData(Characters.instance.SelectedCharacter, respectivePositions[1], false, AnimatorState.SHOP);

                        respectivePositions.Clear();
                        break;
                    }

                // Only the player is placed here, with the cheer animation; the platform slot gets
                // no data in this case.
                case CharOverlayLocation.NewHighscore:
                    {
                        charOverlay3D.Activate();

                        respectivePositions.Add(new Vector3(-0.95f, -1.6f, 2f));

                        charOverlayPlayer.SetPlayerData(Characters.instance.SelectedCharacter, respectivePositions[0], true, AnimatorState.CHEER);

                        respectivePositions.Clear();
                        break;
                    }
            }
        }
        
        public void Deactivate()
        {
            // Reverses Activate: the ambient goes back on, both models are destroyed and the main
            // camera is restored.
            InfiniteRunner.World.AmbientManager.instance.Activate();

            charOverlayPlayer.Deactivate();
            charOverlayPlatform.Deactivate();
            charOverlay3D.Deactivate();
        }
    }
}

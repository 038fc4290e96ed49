/*
 * Thin wrapper over one CharOverlayModel: SetPlayerData builds the character or platform model and
 * then shows it at the given position, and Deactivate destroys it.
 */
using UnityEngine;

namespace InfiniteRunner.Game.GUI.CharOverlay
{
    public class CharOverlayPlayer : MonoBehaviour
    {
        [SerializeField]
        CharOverlayModel model;

        public void Deactivate()
        {
            model.Deactivate();
        }

        public void SetPlayerData(CharName charName, Vector3 position, bool isChar, AnimatorState animatorState)
        {
            model.CreateCharacter(charName, isChar ? true : false, animatorState);
            model.Show(position);
        }
    }
}

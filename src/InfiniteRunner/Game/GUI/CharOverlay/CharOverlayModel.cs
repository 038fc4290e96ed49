/*
 * Holds one instantiated 3D overlay object under this transform. CreateCharacter builds either the
 * selected character's shop model, with the current board and a shop or cheer animator, or the
 * platform prefab; either one starts inactive on the layer given by _Cn.layer_3DGUI. Show
 * positions and reveals it, Hide hides it and Deactivate destroys it.
 */
using InfiniteRunner.Player;
using UnityEngine;

namespace InfiniteRunner.Game.GUI.CharOverlay
{
    class CharOverlayModel : MonoBehaviour
    {
        [SerializeField]
        private GameObject character;

        public void CreateCharacter(CharName charName, bool isChar, AnimatorState animatorState)
        {
            if (isChar)
            {
                // The enum value is used as the index into the shop prefab array, so the enum's
                // order must match that array.
                GameObject prefab = Characters.instance.prefabsShop[(int)charName];

                character = Instantiate(prefab, this.transform);
                character.SetActive(false);
                character.transform.ChangeLayersRecursively(_Cn.layer_3DGUI);
                // This position is local to the holder; Show moves the holder itself to the
                // requested world position.
                character.transform.localPosition = Vector3.one;

                //Set Current Active Board
                character.GetComponent<CharHelper>().SetNewBoard(Boards.instance[(int)Boards.instance.SelectedBoard].Prefab, true);

                switch (animatorState)
                {
                    case AnimatorState.SHOP:
                        character.GetComponent<Animator>().runtimeAnimatorController = _Assets.instance.shopAnimator;
                        break;
                    case AnimatorState.CHEER:
                        character.GetComponent<Animator>().runtimeAnimatorController = _Assets.instance.cheerAnimator;
                        break;
                }
            }
            else
            {
                GameObject prefab = CharOverlayGUI.instance.charPlatform;

                character = Instantiate(prefab, this.transform);
                character.SetActive(false);
                character.transform.ChangeLayersRecursively(_Cn.layer_3DGUI);
                character.transform.localPosition = Vector3.one;
            }
        }

        public void Deactivate()
        {
            // The object is destroyed, not hidden, so a later Show needs a fresh CreateCharacter
            // first.
            if (character != null)
            {
                Destroy(character);
            }
        }

        public void Show(Vector3 position)
        {
            if (character == null)
            {
                Debug.LogError("Character should be created first!");
                return;
            }

            gameObject.transform.position = position;
            character.SetActive(true);
        }

        public void Hide()
        {
            if (character == null)
            {
                return;
            }

            character.SetActive(false);
        }
    }
}

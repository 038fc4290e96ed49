/*
 * Owns a single lobby character spawned as a child of this object. CreateCharacter destroys any
 * previous character and spawns the character's shop prefab, hidden and fitted with the chosen
 * board. Show and Hide then toggle it.
 */
using UnityEngine;
using InfiniteRunner.Game;
using InfiniteRunner.Player;

namespace InfiniteRunner.Game.GUI.Lobby
{
    class LobbyModel : MonoBehaviour
    {
        private GameObject lobbyChar;

        public void CreateCharacter(CharName charName, BoardName boardName)
        {
            Deactivate();
            GameObject prefab = Characters.instance.prefabsShop[(int)charName];
            lobbyChar = GameObject.Instantiate(prefab, transform);
            lobbyChar.SetActive(false);
            // Every child in the spawned hierarchy is moved to the _Cn.layer_3DGUI layer, not just
            // the root.
            TransformExtensions.ChangeLayersRecursively(lobbyChar.transform, _Cn.layer_3DGUI);
            // Places the model at (1,1,1) relative to this object, not at its origin.
            lobbyChar.transform.localPosition = Vector3.one;
            lobbyChar.GetComponent<CharHelper>().SetNewBoard(Boards.instance[(int)boardName].Prefab);
        }

        public void Deactivate()
        {
            if(lobbyChar != null)
            {
                // The field is not cleared; once Unity destroys the object it compares equal to
                // null, so a later Show logs the error.
                GameObject.Destroy(lobbyChar);
            }
        }

        public void Show()
        {
            if (lobbyChar == null)
            {
                Debug.LogError("Character should be created first!");
                return;
            }
            lobbyChar.SetActive(true);
        }

        public void Hide()
        {
            if (lobbyChar == null)
            {
                return;
            }
            lobbyChar.SetActive(false);
        }
    }
}

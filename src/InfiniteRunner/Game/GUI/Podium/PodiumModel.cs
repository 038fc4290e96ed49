/*
 * Keeps one podium character for a slot. CreateCharacter destroys any earlier clone, clones a shop
 * prefab under this transform, moves it to the 3D GUI layer and attaches the chosen board. Show
 * and Hide then toggle that clone.
 */
using InfiniteRunner.Player;
using UnityEngine;

namespace InfiniteRunner.Game.GUI.Podium
{
	class PodiumModel : MonoBehaviour
	{
		GameObject podiumChar;

		public void CreateCharacter(int modelIndex, int boardIndex) {
			Deactivate();

			GameObject _charPrefab = Characters.instance.prefabsShop[modelIndex];
			podiumChar = Instantiate(_charPrefab, transform);
			// Left inactive so the caller decides when it appears; Show logs an error if no clone
			// exists yet.
			podiumChar.SetActive(false);

			podiumChar.transform.ChangeLayersRecursively(_Cn.layer_3DGUI);

			podiumChar.transform.localPosition = Vector3.one;

			podiumChar.GetComponent<CharHelper>().SetNewBoard(Boards.instance[boardIndex].Prefab, true);
		}

		public void Deactivate()
		{
			if (podiumChar != null) {
				Destroy(podiumChar);
			}
		}
		
		public void Show() {
			if (podiumChar == null) {
				Debug.LogError("Character should be created first!");
				return;
			}
			podiumChar.SetActive(true);
		}
		public void Hide() {
			if (podiumChar == null) {
				return;
			}
			podiumChar.SetActive(false);
		}
	}
}

/*
 * Drives the podium sequence. Activate swaps to the podium camera and turns the ambient off.
 * SetPlayer fills and shows the slot for one finishing place. Deactivate clears every slot,
 * restores the main camera and turns the ambient back on. Awake publishes the component as a
 * static instance.
 */
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using InfiniteRunner.World;

namespace InfiniteRunner.Game.GUI.Podium
{
	public class PodiumManagerUI : MonoBehaviour
	{
		[SerializeField]
		PodiumPlayer[] players;

		[SerializeField]
		Podium3D podium3D;

		public static PodiumManagerUI instance;

		private void Awake() {
			instance = this;
		}

		public void Activate() {
			podium3D.Activate();
			AmbientManager.instance.Deactivate();
		}

		/// <summary>
		/// place indexes the serialized players array directly, so it is zero-based, and every slot
		/// gets the same nick.
		/// </summary>
		public void SetPlayer(int place, int modelIndex, int boardIndex, float finishTime) {
			players[place].SetPlayerData("Player 1", modelIndex, boardIndex, finishTime);
			players[place].SetState();
		}
		
		/// <summary>
		/// Deactive all the podium captions and 3D characters.
		/// </summary>
		public void DeactivatePlayers() {
			foreach (PodiumPlayer item in players) {
				item.Deactivate();
			}
		}
		
		/// <summary>
		/// Deactivate the whole podium UI.
		/// </summary>
		public void Deactivate() {
			DeactivatePlayers();
			podium3D.Deactivate();
			AmbientManager.instance.Activate();
		}
	}
}

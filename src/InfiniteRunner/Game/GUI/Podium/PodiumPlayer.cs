using GameSparks.Core;
using InfiniteRunner.Game;
using UnityEngine;

namespace InfiniteRunner.Game.GUI.Podium {
	public class PodiumPlayer : MonoBehaviour {

		[SerializeField]
		private PodiumModel model;

		public void Deactivate() {
			model.Deactivate();
		}
		public void SetPlayerData(string nickName, int modelIndex, int boardIndex) {
			model.CreateCharacter(modelIndex, boardIndex);
		}
		/// <summary>
		/// Only shows the model; SetPlayerData must run first or PodiumModel.Show logs an error.
		/// </summary>
		public void SetState() {
			model.Show();
		}
	}
}

using GameSparks.Core;
using InfiniteRunner.Game;
using UnityEngine;

namespace InfiniteRunner.Game.GUI.Podium {
	public class PodiumPlayer : MonoBehaviour {

		[SerializeField]
		private PodiumCaption caption;

		[SerializeField]
		private PodiumModel model;

		public void Deactivate() {
			caption.Hide();
			model.Deactivate();
		}
		public void SetPlayerData(string nickName, int modelIndex, int boardIndex, float finishTime) {
			caption.Nick = nickName;
			caption.CompletionTime = _Cn.TransformFloatIntoTime(finishTime, false, true);
			model.CreateCharacter(modelIndex, boardIndex);
		}
		/// <summary>
		/// Shows the caption and the model; SetPlayerData must run first or PodiumModel.Show logs an error.
		/// </summary>
		public void SetState() {
			caption.Show();
			model.Show();
		}
	}
}

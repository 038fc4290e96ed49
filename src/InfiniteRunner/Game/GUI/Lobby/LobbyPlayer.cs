/*
 * Combines a caption, a 3D model and a status indicator into one lobby slot. playerDataSet ensures
 * a slot is shown only after its data has been set.
 */
using UnityEngine;

namespace InfiniteRunner.Game.GUI.Lobby
{
	public class LobbyPlayer : MonoBehaviour
	{
		[SerializeField]
		private LobbyCaption caption;
		
		[SerializeField]
		private LobbyModel model;

		[SerializeField]
		private LobbyStatus status;

		/// <summary>
		/// Set by SetPlayerData, cleared by Deactivate and by the searching state.
		/// </summary>
		private bool playerDataSet;

		public void Deactivate()
		{
			playerDataSet = false;
			model.Deactivate();
		}

		public void SetPlayerData(string nick, int numericRank, int symbolicRank, CharName charName, BoardName boardName)
		{
			caption.Nick = nick;
			caption.NumericRank = numericRank;
			caption.SymbolicRank = symbolicRank;
			model.CreateCharacter(charName, boardName);
			playerDataSet = true;
		}

		public void SetState(PlayerState state)
		{
			switch(state)
			{
				case PlayerState.lookingForPlayer:
					caption.Hide();
					model.Hide();
					status.State = PlayerState.lookingForPlayer;
					// The model is only hidden, but the cleared flag forces a new SetPlayerData
					// before the slot can be shown again.
					playerDataSet = false;
					break;
				case PlayerState.waitingForPlayer:
					// Returns before changing anything, so caption, model and status keep their
					// previous look.
					if(playerDataSet == false)
					{
						Debug.LogError("Player data should be set first");
						return;
					}
					caption.Show();
					model.Show();
					status.State = PlayerState.waitingForPlayer;
					break;
				case PlayerState.playerReady:
					if(playerDataSet == false)
					{
						Debug.LogError("Player data should be set first");
						return;
					}
					caption.Show();
					model.Show();
					status.State = PlayerState.playerReady;
					break;
			}
		}
	}
}

/*
 * Drives the lobby screen, which has three LobbyPlayer slots, a ready button, a clock and the 3D
 * lobby camera. Activate turns off the ambient world and starts the clock counting up. It then
 * switches to the lobby camera, fills the main slot with the selected character and board, and
 * sets both side slots to searching. StartCountdown restarts the same clock as a countdown.
 * Deactivate restores the ambient world and camera, clears every slot and resets the clock.
 */
using System;
using UnityEngine;

namespace InfiniteRunner.Game.GUI.Lobby
{
	public class LobbyManagerUI : MonoBehaviour
	{
		[SerializeField]
		private LobbyPlayer [] players;
		
		[SerializeField]
		private Lobby3D lobby3D;
		
		[SerializeField]
		private GameObject btnReady;
		
		[SerializeField]
		private Timer lobbyTimer;
		
		[SerializeField]
		private int countdownInSeconds; // seconds
		
		public static LobbyManagerUI instance;

		public LobbyManagerUI() { }

		void Awake()
		{
			instance = this;
		}

		public void Activate()
		{
			InfiniteRunner.World.AmbientManager.instance.Deactivate();
			
			// Reset clock
			lobbyTimer.ResetClock();
			// Set not custom time
			lobbyTimer.countDown = false;
			// Start lobby timer
			lobbyTimer.StartClock();
			
			lobby3D.Activate();
			
			// The main slot gets a fixed nickname and ranks 10 and 2. It must have data before its
			// state is set, or LobbyPlayer logs an error and ignores the state.
			SetPlayerData(
				PlayerInLobby.main,
				"Nickname",
				10,
				2,
				Characters.instance.SelectedCharacter,
				Boards.instance.SelectedBoard
				);

			SetPlayerState(PlayerInLobby.main, PlayerState.waitingForPlayer);
			// Searching hides these slots and clears their data flag, so each needs SetPlayerData
			// before it can be shown.
			SetPlayerState(PlayerInLobby.left, PlayerState.lookingForPlayer);
			SetPlayerState(PlayerInLobby.right, PlayerState.lookingForPlayer);
		}

		public void SetPlayerData(PlayerInLobby position, string nickName, int numericRank, int symbolicRank, CharName model, BoardName board)
		{
			players[(int)position].SetPlayerData(nickName, numericRank, symbolicRank, model, board);
		}

		public void SetPlayerState(PlayerInLobby position, PlayerState state)
		{
			players[(int)position].SetState(state);
		}

		public void DeactivatePlayer(PlayerInLobby position)
		{
			players[(int)position].Deactivate();
		}

		public void AllowReady()
		{
			btnReady.SetActive(true);
		}

		public void ForbidReady()
		{
			btnReady.SetActive(false);
		}
		
		/// <summary>
		/// The clock is reset first so the countdown measures from zero; with countdownInSeconds 5
		/// the clock falls from 00:05 and stops after 00:00.
		/// </summary>
		public void StartCountdown()
		{
			// Reset clock
			lobbyTimer.ResetClock();
			// Countdown for seconds
			lobbyTimer.countDownUpperLimit = new TimeSpan(0, 0, countdownInSeconds); // Seconds
			// Start countdown
			lobbyTimer.countDown = true;
			// Show clock
			lobbyTimer.StartClock();
		}
		
		public void Deactivate()
		{
			InfiniteRunner.World.AmbientManager.instance.Activate();
			
			foreach(LobbyPlayer player in players)
			{
				player.Deactivate();
			}

			lobby3D.Deactivate();
			lobbyTimer.ResetClock();
		}
	}
}

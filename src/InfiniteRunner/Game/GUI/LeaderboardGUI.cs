/*
 * Fetches a leaderboard each time the panel is enabled and feeds its rows into an
 * EnhancedScroller. On enable, a coroutine starts device authentication if the network is not
 * connected. It then polls every 0.1 s for about 3 s and sends the around-me request whether or
 * not a connection was made. Either DataReceivedAroundMe or Top100Callback fills _data, hides the
 * loader, registers this object as the scroller's delegate and reloads it. The scroller then reads
 * rows through GetNumberOfCells, GetCellViewSize and GetCellView. OnDisable shows the loader
 * again, so each opening starts in the loading state.
 */
using GameSparks.Api.Responses;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InfiniteRunner.Game.GUI
{
	public class LeaderboardGUI : MonoBehaviour, EnhancedUI.EnhancedScroller.IEnhancedScrollerDelegate
	{
		/// <summary>
		/// Assigned in Awake, so it refers to whichever instance woke most recently.
		/// </summary>
		public static LeaderboardGUI instance;

		[SerializeField]
		private EnhancedUI.EnhancedScroller.EnhancedScroller myScroller;
		[SerializeField]
		private LeaderboardCellView leaderboardCellView;

		[SerializeField]
		private GameObject loader;

		/// <summary>
		/// Null until one of the callbacks runs; the scroller only gets this object as its delegate
		/// after the list is built.
		/// </summary>
		private List<LeaderboardCellData> _data;

		void Awake()
		{
			instance = this;
		}

		void OnEnable()
		{
			StartCoroutine(LeaderBoardFetchRoutine());
		}

		//When gui closed - show the loader
		void OnDisable()
		{
			loader.SetActive(true);
		}

		IEnumerator LeaderBoardFetchRoutine()
		{
			//Wait max 3 seconds or until the connection is ready
			float safeBreak = Time.time;

			if(!GameManager.network.IsConnected())
			{
				ConnectionManager.instance.AuthenticateDeviceAndSync();
			}
			
			// Time is checked after each 0.1 s wait, so the loop ends on the first poll past 3 s
			// and the request below is sent even if still unconnected.
			while(!GameManager.network.IsConnected())
			{
				yield return new WaitForSeconds(0.1f);

				//Safebreak 3 seconds after 
				if(Time.time > safeBreak + 3)
				{
					break;
				}
			}
			
			//Get the leader board around player
			GameManager.network.API_Get_LeaderboardAroundMeRequest(new GameSparksManager.AroundMeCallback(DataReceivedAroundMe));

		}

		private void DataReceivedAroundMe(AroundMeLeaderboardResponse _resp)
		{
			//Set the players up the list
			long rankOfPlayer = 0;
			_data = new List<LeaderboardCellData>(){};
			// Only entries whose UserId equals the stored prefs_UserId are added, and they are
			// flagged playerScore; if none match, rankOfPlayer stays 0.
			foreach(GameSparks.Api.Responses.AroundMeLeaderboardResponse._LeaderboardData entry in _resp.Data)
			{
				//We only want our own rank
				if(!entry.UserId.Equals(PlayerPrefs.GetString("prefs_UserId")))
				{
					continue;
				}

				// The score is read from the entry's "SCORE" JSON field through int.Parse, which
				// throws if that text is not a whole number that fits an int.
				_data.Add(new LeaderboardCellData(){rankText = entry.Rank.ToString() + ".", usernameText = entry.UserName, highscoreText = _Cn.BigNumberFormatted(int.Parse(entry.JSONData["SCORE"].ToString()), _Cn.digits_10)	, playerScore = true});	

				//Save the rank
				rankOfPlayer = (long) entry.Rank;
			}
			
			//Turn of loader
			loader.SetActive(false);

			//Set all YOUR buddies highscore (After Player Score so player is top now)
			foreach(AroundMeLeaderboardResponse._LeaderboardData entry in _resp.First)
			{
				// These rows follow the player's own row, so the player can appear twice: with
				// rank 5, the top row and the rank-5 entry here are both highlighted.
				_data.Add(new LeaderboardCellData(){rankText = entry.Rank.ToString() + ".", usernameText = entry.UserName, highscoreText = _Cn.BigNumberFormatted(int.Parse(entry.JSONData["SCORE"].ToString()), _Cn.digits_10)	, playerScore = (entry.Rank == rankOfPlayer) ? true : false});		
			}

			//Load the list
			myScroller.Delegate = this;
			myScroller.ReloadData();
		}

		public void Top100Callback(LeaderboardDataResponse _resp)
		{

			//Turn of loader
			loader.SetActive(false);
			
			// Replaces the whole list with the response order and highlights no row.
			_data = new List<LeaderboardCellData>(){};
			foreach(LeaderboardDataResponse._LeaderboardData entry in _resp.Data)
			{
				_data.Add(new LeaderboardCellData(){rankText = entry.Rank.ToString() + ".", usernameText = entry.UserName, highscoreText = _Cn.BigNumberFormatted(int.Parse(entry.JSONData["SCORE"].ToString()), _Cn.digits_10), playerScore = false});		
			}

			//Load the list
			myScroller.Delegate = this;
			myScroller.ReloadData();
		}

		public int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller scroller)
		{
			return _data.Count;
		}
		
		public float GetCellViewSize(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex)
		{
			// Every row gets the same height whatever its index.
			return 250f;
		}

		public EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			// The scroller hands back a view of the prefab's type, which SetData fills from the
			// matching row.
			LeaderboardCellView cellView = scroller.GetCellView(leaderboardCellView) as LeaderboardCellView;
			cellView.SetData(_data[dataIndex]);
			return cellView;
		}

	}
}

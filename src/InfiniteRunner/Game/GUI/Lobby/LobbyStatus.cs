/*
 * Setting State hides the states entry for the previous value (at first the enum's zero value) and
 * shows the one for the new value, indexed by the enum's integer.
 */
using UnityEngine;

namespace InfiniteRunner.Game.GUI.Lobby
{
	class LobbyStatus : MonoBehaviour
	{
		public GameObject [] states;

		private PlayerState state;
		
		public PlayerState State
		{
			get
			{
				return state;
			}
			set
			{
				//Hide current state
				states[(int)state].SetActive(false);
				state = value;
				//Show next state
				states[(int)state].SetActive(true);
			}
		}
	}
}

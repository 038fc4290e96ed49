/*
 * Missions screen holding the multiplier and three active-mission texts. Entering it does nothing
 * extra.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
	public class CanvasLogicMissions : CanvasLogic
	{
		public Text missionsScoreMultiplierText;

		public Text missionsActiveMission1Text, missionsActiveMission2Text, missionsActiveMission3Text;

		public override void OnEnter()
		{
		}
	}
}

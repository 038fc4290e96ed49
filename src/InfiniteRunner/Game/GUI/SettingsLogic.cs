using UnityEngine;

namespace InfiniteRunner.Game.GUI
{
	/// <summary>
	/// Limits the logic for a settings panel.
	/// </summary>
	public class SettingsLogic : MonoBehaviour {

		/// <summary>
		/// Called by SettingsStateMachine after the panel's GameObject is activated.
		/// </summary>
		public virtual void OnEnter()
		{

		}

		/// <summary>
		/// Called by SettingsStateMachine before the panel's GameObject is deactivated.
		/// </summary>
		public virtual void OnLeave()
		{
			
		}
	}
}

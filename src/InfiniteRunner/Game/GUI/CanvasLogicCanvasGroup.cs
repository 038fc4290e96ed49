using UnityEngine;

namespace InfiniteRunner.Game.GUI
{
	public partial class CanvasLogic
	{
		/// <summary>
		/// The CanvasGroup on this screen, if it has one.
		/// </summary>
		private bool GetCanvasGroup(out CanvasGroup canvasGroup)
		{
			canvasGroup = GetComponent<CanvasGroup>();
			return canvasGroup != null;
		}
	}
}

using UnityEngine;

namespace InfiniteRunner.Game.GUI
{
	/// <summary>
	/// This is the base class for all canvas screens.All canvas screens overrive this class 
	/// and they all have the same information accross them.
	/// </summary>
	public partial class CanvasLogic : MonoBehaviour
	{
		/// <summary>
		/// Gets or sets the value of the Is Interactible property of the associated CanvasGroup
		/// </summary>
		public bool Interactible
		{
			// Without a CanvasGroup the screen counts as interactable and setting the value does
			// nothing.
			get
			{
				CanvasGroup c;
				if (!GetCanvasGroup(out c))
					return true;
				return c.interactable;
			}
			set
			{
				CanvasGroup c;
				if (!GetCanvasGroup(out c))
					return;
				c.interactable = value;
			}
		}

		public virtual void OnEnter() { }

		public virtual void OnLeave() { }
	}
}

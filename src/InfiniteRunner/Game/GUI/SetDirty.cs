/*
 * Marks the linked Graphic's vertices dirty every frame, so its mesh is rebuilt continually.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
	public class SetDirty : MonoBehaviour {
		public Graphic m_graphic;

		void Reset() {
			m_graphic = GetComponent<Graphic>();
		}

		void Update() {
			m_graphic.SetVerticesDirty();
		}
	}
}

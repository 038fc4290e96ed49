/*
 * Switches rendering to the podium scene and back by keeping exactly one of the two camera objects
 * active.
 */
using UnityEngine;

namespace InfiniteRunner.Game.GUI.Podium
{
	class Podium3D : MonoBehaviour
	{
		public Camera orgnlCamera;
		public Camera podiumCamera;

		public void Activate()
		{
			orgnlCamera.transform.gameObject.SetActive(false);
			podiumCamera.transform.gameObject.SetActive(true);
		}

		public void Deactivate()
		{
			orgnlCamera.transform.gameObject.SetActive(true);
			podiumCamera.transform.gameObject.SetActive(false);
		}
	}
}

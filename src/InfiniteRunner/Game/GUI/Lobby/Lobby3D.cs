/*
 * Switches between the gameplay camera and the shop camera for the 3D lobby. Start caches the
 * CameraController singleton, so Activate and Deactivate both depend on Start having run.
 */
using UnityEngine;

namespace InfiniteRunner.Game.GUI.Lobby
{
	class Lobby3D : MonoBehaviour
	{
		[SerializeField]
		private Camera shopCamera;
		
		private InfiniteRunner.Player.CameraController cameraController;
		
		void Start()
		{
			cameraController = InfiniteRunner.Player.CameraController.instance;
		}

		public void Activate()
		{
			cameraController.thisCamera.gameObject.SetActive(false);
			shopCamera.transform.gameObject.SetActive(true);
		}

		public void Deactivate()
		{
			cameraController.thisCamera.gameObject.SetActive(true);
			shopCamera.transform.gameObject.SetActive(false);
		}
	}
}

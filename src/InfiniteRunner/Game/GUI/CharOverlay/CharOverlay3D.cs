/*
 * Switches rendering between the main game camera, taken from CameraController in Start, and a
 * dedicated overlay camera: Activate shows the overlay camera and Deactivate restores the main
 * one.
 */
using InfiniteRunner.Player;
using UnityEngine;

namespace InfiniteRunner.Game.GUI.CharOverlay
{
    class CharOverlay3D : MonoBehaviour
    {
        [SerializeField]
        private Camera charOverlayCamera;

        private CameraController cameraController;

        private void Start()
        {
            cameraController = CameraController.instance;
        }        

        public void Activate()
        {
            cameraController.thisCamera.gameObject.SetActive(false);
            charOverlayCamera.gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            cameraController.thisCamera.gameObject.SetActive(true);
            charOverlayCamera.gameObject.SetActive(false);
        }
    }
}

/*
 * Moves this UI element left at speed units per second and snaps it back once it has travelled one
 * full rect width.
 */
using UnityEngine;

namespace InfiniteRunner.Game.GUI
{
	public class SnowMover : MonoBehaviour 
	{
		public float speed;
		public Transform snowPile;
		public Transform snowPileMirrored;

		private Vector3 direction = new Vector3(-1, 0, 0);
		
		void Update()
		{
			transform.Translate(direction * speed * Time.deltaTime);

			float distance = ((RectTransform) transform).rect.width;

			// With width 800, reaching x ≤ -800 resets x to 0, and the two snow piles swap world
			// positions.
			if(transform.localPosition.x <= -distance)
			{
				transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
				
				var mirroredPosition = snowPileMirrored.transform.position;
				snowPileMirrored.transform.position = snowPile.transform.position;
				snowPile.transform.position = mirroredPosition;
			}

		}
	}
}

/*
 * Turns a RectTransform about its Z axis by speed degrees per second, independent of frame rate.
 */
using UnityEngine;

public class FakeLightTrailsRotation : MonoBehaviour {

	[SerializeField]
	private RectTransform rect;
	[SerializeField]
	private float speed;

	private void Update() {
		rect.transform.Rotate(new Vector3(0, 0, speed * Time.deltaTime));
	}
}

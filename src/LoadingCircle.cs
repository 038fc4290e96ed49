/*
 * Spins a RectTransform about Z at a fixed 200 degrees per second.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class LoadingCircle : MonoBehaviour {
	[SerializeField]
	private RectTransform rectComponent;
	private float rotateSpeed = 200;

	private void Update() {
		rectComponent.Rotate(0, 0, rotateSpeed * Time.deltaTime);
	}
}

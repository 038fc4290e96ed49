using UnityEngine;

/// <summary>
/// Shared art the scene gives: the animator controllers of the shop and cheering models and the
/// glass material the wings blink with.
/// </summary>
public class _Assets : MonoBehaviour
{
	public static _Assets instance;

	public RuntimeAnimatorController shopAnimator;
	public RuntimeAnimatorController cheerAnimator;
	public Material materialGlass;

	private void Awake()
	{
		instance = this;
	}
}

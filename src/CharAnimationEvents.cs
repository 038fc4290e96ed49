/*
 * Forwards animation-event callbacks from a character's animator to the game manager, passing the
 * owning PlayerController when the start animation ends.
 */
using InfiniteRunner.Game;
using InfiniteRunner.Player;
using UnityEngine;

public class CharAnimationEvents : MonoBehaviour
{
	public void GetReadyAnimationEnd()
	{
		GameManager.instance.ChangeMenuWithRealPlayer();
	}

	public void StartAnimationEnd()
	{
		GameManager.instance.SetStartingAnimationFinished(GetComponentInParent<PlayerController>());
	}
}

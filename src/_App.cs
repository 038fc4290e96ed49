using System;
using System.Collections;
using InfiniteRunner.Game;
using UnityEngine;

/// <summary>
/// App-wide switches and events. It lives for the whole session; it raises OnMainMenuLoaded once
/// the scene with the game manager and the main menu has started.
/// </summary>
public class _App : MonoBehaviour
{
	public static _App instance;

	/// <summary>
	/// Debug switch: the start goes straight from "Ready?" to "Go!".
	/// </summary>
	public bool skipStartingSequence;
	public bool disableCurvedWorld;

	/// <summary>
	/// The objects holding the single-player and the multiplayer InfiniteObjectManager; the one
	/// that is enabled registers itself with the generator.
	/// </summary>
	public GameObject singleplayerContent;
	public GameObject multiplayerContent;

	public event Action OnMainMenuLoaded;

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		StartCoroutine(WaitForMainMenu());
	}

	/// <summary>
	/// Waits for the game manager, then one more frame so that every object of its scene has run
	/// its Start.
	/// </summary>
	private IEnumerator WaitForMainMenu()
	{
		while (GameManager.instance == null)
		{
			yield return null;
		}
		yield return null;

		if (OnMainMenuLoaded != null)
		{
			OnMainMenuLoaded();
		}
	}

	/// <summary>
	/// Switches the track between the single-player and the multiplayer content. The other side
	/// is switched off first, so the side switched on is the last to register.
	/// </summary>
	public void TogglOnlineContent(bool online)
	{
		GameObject off = online ? singleplayerContent : multiplayerContent;
		GameObject on = online ? multiplayerContent : singleplayerContent;

		if (off != null)
		{
			off.SetActive(false);
		}
		if (on != null)
		{
			on.SetActive(true);
		}
	}
}

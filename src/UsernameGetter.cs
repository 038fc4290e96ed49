/*
 * Shows the stored player name in this object's Text, reading it from PlayerPrefs ("Player" if
 * unset) at Start and again whenever account details succeed. OnDestroy unsubscribes so the static
 * event stops calling a destroyed component.
 */
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UsernameGetter : MonoBehaviour {
	/// <summary>
	/// Value stored and used in player prefs.
	/// </summary>
	private string playerUsername {
		get {
			return PlayerPrefs.GetString("prefs_PlayerUsername", "Player");
		}
		set {
			PlayerPrefs.SetString("prefs_PlayerUsername", value);
		}
	}

	private void Start() {
		SetNameFromPlayerPrefs();
		ConnectionManager.AccountDetailsSucceededEvent += SetNameFromPlayerPrefs;
	}

	private void OnDestroy() {
		ConnectionManager.AccountDetailsSucceededEvent -= SetNameFromPlayerPrefs;
	}

	public void SetNameFromPlayerPrefs() {
		var text = gameObject.GetComponent<Text>();
		text.text = playerUsername;
	}
}

/*
 * Appends Application.version to the assigned Text's existing content, logging an error when none
 * is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionDisplayer : MonoBehaviour 
{
	public Text textVersion;

	void Start()
	{
		if (!textVersion) {
			Debug.LogError ("Set string which should display the version!");
			return;
		}

		textVersion.text += Application.version;
	}
}

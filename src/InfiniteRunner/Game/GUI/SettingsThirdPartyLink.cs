using UnityEngine;
using UnityEngine.UI;
using InfiniteRunner.Game;
using System;
using VacuumShaders.CurvedWorld;


namespace InfiniteRunner.Game.GUI
{
    public class SettingsThirdPartyLink : MonoBehaviour
    {
        /// <summary>
        /// reference to the info text in the tab
        /// </summary>
        [SerializeField]
        Text text;

		/// <summary>
		/// The label text doubles as the URL, so only italic tags are removed before it is opened.
		/// Any other markup would stay in the address.
		/// </summary>
		public void OnClick()
		{
            //remove <i> and <i/> tags
            Application.OpenURL(text.text.Replace("<i>", string.Empty).Replace("</i>", string.Empty));
        }
	}

}

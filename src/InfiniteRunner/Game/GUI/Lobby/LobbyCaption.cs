/*
 * Shows a lobby player's nickname and two ranks as UI text, and its properties read their values
 * back from that text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI.Lobby
{
    class LobbyCaption : MonoBehaviour
    {
        [SerializeField]
		private Text nick;

		[SerializeField]
		private Text numericRank;

		[SerializeField]
		private Text symbolicRank;
		
		public string Nick { get { return nick.text; } set { nick.text = value; } }
		/// <summary>
		/// TryParse overwrites the -1, so text that is not a number reads as 0.
		/// </summary>
		public int NumericRank { get { int i = -1; int.TryParse(numericRank.text, out i); return i; } set { numericRank.text = value.ToString(); } }
		/// <summary>
		/// Drawn as that many '&gt;' characters, so 3 shows "&gt;&gt;&gt;"; reading counts them
		/// back, and a negative value throws.
		/// </summary>
		public int SymbolicRank { get { return symbolicRank.text.Length; } set { symbolicRank.text = new string('>', value); } }

		public void Show()
		{
			gameObject.SetActive(true);
		}
		
		public void Hide()
		{
			gameObject.SetActive(false);
		}
    }
}

/*
 * Exposes the four Text labels of one podium caption as typed properties, and shows or hides the
 * whole caption object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI.Podium
{
	class PodiumCaption : MonoBehaviour
	{
		//podium caption
		[SerializeField]
		private Text nick;
		[SerializeField]
		private Text numericRank;
		[SerializeField]
		private Text symbolicRank;
		[SerializeField]
		private Text completionTime;

		public string Nick { get {
				return nick.text;
			} set {
				nick.text = value;
			}
		}
		/// <summary>
		/// Reads the rank back by parsing the label; if the text is not an integer, TryParse sets
		/// result to 0 rather than leaving -1.
		/// </summary>
		public int NumericRank { get {
				int result = -1;
				int.TryParse(numericRank.text, out result);

				return result;
			} set {
				numericRank.text = value.ToString();
			}
		}
		/// <summary>
		/// Stores the rank as that many '&gt;' characters, so 3 becomes "&gt;&gt;&gt;" and the
		/// getter returns the text length, 3; a negative value throws ArgumentOutOfRangeException.
		/// </summary>
		public int SymbolicRank { get {
				return symbolicRank.text.Length;
			} set {
				symbolicRank.text = new string('>', value);
			}
		}
		public string CompletionTime { get {
				return completionTime.text;
			} set {
				completionTime.text = value;
			}
		}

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

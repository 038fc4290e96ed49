/*
 * Holds one shop entry's values. Each setter stores its value and writes it straight to the
 * matching Text, so those Text fields must be assigned before any setter runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InfiniteRunner.Game.GUI
{
	public class ShopItem : MonoBehaviour {

		public Text textTitle;

		public Text textDescription;

		public Text textPrice;

		public uint Price
		{
			get
			{
				return price;
			}
			set
			{
				price = value;
				// A uint prints as a plain number, so a price of 1500 shows as "1500".
				textPrice.text = value.ToString();
			}
		}
		uint price;

		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				title = value;
				textTitle.text = value;
			}
		}
		string title;

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
				textDescription.text = value;
			}
		}
		string description;
	}
}

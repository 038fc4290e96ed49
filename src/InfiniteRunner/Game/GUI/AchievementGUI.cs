using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace InfiniteRunner.Game.GUI
{
	public class AchievementGUI : MonoBehaviour, IEnhancedScrollerDelegate
	{
		public static AchievementGUI instance;

		[SerializeField]
		private EnhancedScroller myScroller;             // Reference to the scroller
		[SerializeField]
		private AchievementCellViewHeader achievementCellViewHeader; // Reference to the cell prefab to use for the header
		[SerializeField]
		private AchievementCellViewContent achievementCellViewContent;       // Reference to the cell prefab to use for a regular content item

		private AchievementManager achievementManager;

		private List<AchievementCellData> _data;



		#region Achievement methods

		private void Awake()
		{
			instance = this;
		}

		private void OnEnable()
		{
			StartCoroutine(Show());
		}

		/// <summary>
		/// Waits one frame so AchievementManager.instance has been set before it is read.
		/// </summary>
		private IEnumerator Show()
		{
			yield return new WaitForEndOfFrame();

			achievementManager = AchievementManager.instance;
			// Progress is refreshed before the rows are built so completion and slider values are
			// current.
			achievementManager.UpdateProgress();

			// The list is rebuilt from scratch every time the panel is enabled, so rows never
			// duplicate.
			_data = new List<AchievementCellData>();

			// Walks categories from Trick up to index 2, so only the first three enum values get a
			// header; a category placed outside that range would never be listed.
			for (int i = (int)AchievementCategory.Trick; i < 3; i++) // foreach Category
			{
				_data.Add(new HeaderData() { category = ((AchievementCategory)i).ToString() });

				foreach (Achievement achievement in achievementManager.AchievementsList)
				{
					// Every category pass scans the whole achievement list, so each achievement
					// lands under exactly one header.
					ContentData content = new ContentData();

					if (achievement.GetCategory() == (AchievementCategory)i) // check achievement category
					{
						content.achievementTitle = achievement.title;
						content.achievementDescripton = achievement.description;
						// Reward is shown with a leading plus, for example 50 becomes "+50".
						content.achievementRewardAmount = string.Format("+{0}", achievement.reward.ToString());


						if (achievementManager.IsAchievementCompleted(achievement.GetEnumTitle()))
						{
							content.achievementSliderValue = 1f;
							content.achievementShowCompleted = true;
						}
						else
						{
							// Only these achievements report partial progress; every other
							// unfinished one shows an empty slider.
							if( achievement.GetEnumTitle().Equals(AchievementTitle.PennyPincher)
                                || achievement.GetEnumTitle().Equals(AchievementTitle.WeAdmitItsAHardGame)
                                || achievement.GetEnumTitle().Equals(AchievementTitle.CoinsCoinsCoins)
                                || achievement.GetEnumTitle().Equals(AchievementTitle.Powerups)
                                || achievement.GetEnumTitle().Equals(AchievementTitle.ILoveTheSlope)
                                || achievement.GetEnumTitle().Equals(AchievementTitle.EarlyBird) ) // has progress
                            {
								content.achievementSliderValue = achievement.CalculateProgress();
							}
							else
							{
								content.achievementSliderValue = 0;
							}

							content.achievementShowCompleted = false;
						}

						_data.Add(content);
					}
				}
			}

			// The delegate is set only after _data is filled, because the scroller calls back into
			// GetNumberOfCells during ReloadData.
			myScroller.Delegate = this;
			myScroller.ReloadData();
		}

		#endregion

		#region EnhancedScroller Handlers

		/// <summary>
		/// This tells the scroller the number of cells that should have room allocated. This should be the length of your data array.
		/// </summary>
		/// <param name="scroller">The scroller that is asking for the data size.</param>
		/// <returns>The number of cells</returns>
		public int GetNumberOfCells(EnhancedScroller scroller)
		{
			return _data.Count;
		}

		/// <summary>
		/// This tells the scroller what the size of a given cell will be. Cells can be any size and do not have
		/// to be uniform. For vertical scrollers the cell size will be the height. For horizontal scrollers the
		/// cell size will be the width.
		/// </summary>
		/// <param name="scroller">The scroller requesting the cell size.</param>
		/// <param name="dataIndex">The index of the data that the scroller is requesting.</param>
		/// <returns>The size of the cell</returns>
		public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
		{
			// Header and content heights must match the prefabs or rows overlap or leave gaps.
			if (_data[dataIndex] is HeaderData)
				return 250f; // return the size of the header

			if (_data[dataIndex] is ContentData)
				return 450f; // return the size of the content

			return 0; // default return value
		}

		/// <summary>
		/// This tells the scroller to get the cell view that will be used for a particular row.
		/// </summary>
		/// <param name="scroller">The scroller requesting the cell.</param>
		/// <param name="dataIndex">The index of the data that the scroller is requesting.</param>
		/// <param name="cellIndex">The index of the list. This will likely be different from the dataIndex if the scroller is looping.</param>
		/// <returns>The cell for the scroller to use</returns>
		public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			AchievementCellView cellView;

			// Anything that is not a header is treated as a content row.
			if (_data[dataIndex] is HeaderData)
			{
				cellView = scroller.GetCellView(achievementCellViewHeader) as AchievementCellViewHeader;
				cellView.name = "[Header] " + (_data[dataIndex] as HeaderData).category;
			}
			else
			{
				cellView = scroller.GetCellView(achievementCellViewContent) as AchievementCellViewContent;
				cellView.name = "[Row] " + (_data[dataIndex] as ContentData).achievementTitle;
			}

			cellView.SetData(_data[dataIndex]);

			return cellView;
		}

		#endregion
	}
}

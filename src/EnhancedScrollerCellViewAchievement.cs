using UnityEngine;
using UnityEngine.UI;

/// <summary> Base class with no EnhancedScrollerCellView functionality added </summary>
public class AchievementCellData
{

}


/// <summary>
/// Header rows carry only the category name, so the scroller can tell them apart from achievement
/// rows by type.
/// </summary>
public class HeaderData : AchievementCellData
{
	public string category;
}

/// <summary>
/// One achievement row; the slider value is expected in the 0 to 1 range of the slider.
/// </summary>
public class ContentData : AchievementCellData
{
	public string achievementTitle;
	public string achievementDescripton;
	public string achievementRewardAmount;
	public float achievementSliderValue;
	public bool achievementShowCompleted;
}

public class AchievementCellView : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
{
	protected AchievementCellData _data;

	public virtual void SetData(AchievementCellData data)
	{
		//this can be overridden to set the cell view's data
		_data = data;

	}


}

/// <summary>
/// Row cell: the reward text, reward amount and icon are shown only once the achievement is
/// completed.
/// </summary>
public class AchievementCellViewContent : AchievementCellView
{
	private ContentData _contentData;


	public Text achievementTitle;
	public Text achievementDescripton;
	public Text achievementRewardDescription;
	public Text achievementRewardAmount;
	public Image achievementSprite;
	public Slider achievementSlider;


	/// <summary>
	/// Sets the data for the cell view
	/// </summary>
	/// <param name="data">data object</param>
	public override void SetData(AchievementCellData data)
	{
		base.SetData(data);

		// If data is not a ContentData this cast yields null and the next lines throw, so the
		// delegate must pair this prefab only with ContentData.
		_contentData = data as ContentData;

		achievementTitle.text = _contentData.achievementTitle;
		achievementDescripton.text = _contentData.achievementDescripton;

		achievementRewardAmount.text = _contentData.achievementRewardAmount;
		achievementSlider.value = _contentData.achievementSliderValue;

		achievementRewardDescription.enabled = _contentData.achievementShowCompleted; 
		achievementRewardAmount.enabled = _contentData.achievementShowCompleted;
		achievementSprite.enabled = _contentData.achievementShowCompleted;
	}
}


public class AchievementCellViewHeader : AchievementCellView
{
	private HeaderData _headerData;

	public Text categoryText;

	/// <summary>
	/// Sets the data for the cell view
	/// </summary>
	/// <param name="data">data object</param>
	public override void SetData(AchievementCellData data)
	{
		base.SetData(data);
		// Same rule as the content cell: only HeaderData may reach this view.
		_headerData = data as HeaderData;

		categoryText.text = _headerData.category;
	}
}

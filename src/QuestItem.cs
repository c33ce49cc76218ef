/*
 * Fills one quest list row from a MahjongQuest. The row's size and text position depend on whether
 * a progress bar is needed, the icon shows the quest picture only once achieved, and the bar's
 * fill width follows the quest's progress.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Quest;

public class QuestItem : BMRecycler {

	[SerializeField] private tk2dSlicedSprite bg;

	[SerializeField] private tk2dSlicedSprite innerBg;

    [SerializeField] private tk2dSprite icon;

    [SerializeField] private Transform textRoot;

    [SerializeField] private tk2dTextMesh titleText;

    [SerializeField] private tk2dTextMesh descText;

    [SerializeField] private GameObject progressBarRoot;

    [SerializeField] private tk2dSlicedSprite currentProgress;

    [SerializeField] private tk2dTextMesh progressText;

    [SerializeField] private GameObject newBadge;

	private MahjongQuest mq;

	private const int MIN_DIM_X = 8;

	private const int MAX_DIM_X = 372;

	/// <summary>
	/// Combines group and index into one number, e.g. group 2, index 5 gives 205; values stay
	/// distinct only while index is below 100.
	/// </summary>
	public int QuestIndex
	{
		get {

			Debugger.Assert(mq != null);
			return mq.GroupIndex * 100 + mq.Index;
		}
	}

	public void Init(MahjongQuest quest)
	{
		mq = quest;

		SetItemFormat(quest.IsNeedProgress);

        SetDescPosition(descText, quest.Title.Contains("\n"));

		titleText.text = quest.Title;
        descText.text = quest.Description;

		if(quest.State == STATE.ACHIEVED)
		{
			SetQuestIcon(quest.GroupIndex, quest.Index);
		}
		else
		{
            icon.SetSprite("quest_lock");
		}
		
		SetProgress(quest);
	}

	public void SwitchNewBadge(bool isNew)
	{
		newBadge.SetActive(isNew);
	}

	/// <summary>
	/// With a progress bar the backgrounds are 20 units taller and the text block moves up to leave
	/// room for it.
	/// </summary>
	private void SetItemFormat(bool isNeedProgress)
	{
		Vector3 textRootPos = textRoot.localPosition;

		int bgHeight = 0;
		int innerHeight = 0;

		progressBarRoot.SetActive(isNeedProgress);

		if(isNeedProgress)
		{
			bgHeight = 230;
			innerHeight = 210;

			textRootPos.y = 0.63f;
		}
		else
		{
			bgHeight = 210;
			innerHeight = 190;

			textRootPos.y = 0.33f;
		}
		
		bg.dimensions = new Vector2(610, bgHeight);
		innerBg.dimensions = new Vector2(590, innerHeight);

		textRoot.localPosition = textRootPos;
	}

    /// <summary>
    /// A title containing a line break pushes the description lower.
    /// </summary>
    private void SetDescPosition(tk2dTextMesh desc, bool isTitleNotInRow)
    {
        Vector3 position = desc.transform.localPosition;

        if(isTitleNotInRow)
        {
            position.y = -0.9f;
        }
        else
        {
            position.y = -0.7f;
        }

        desc.transform.localPosition = position;
    }

    private void SetQuestIcon(int group, int index)
    {
        string spriteName = string.Format("quest_{0}_{1}", group, index);

        icon.SetSprite(spriteName);
    }
	
	/// <summary>
	/// Progress is capped at 1 and scaled to 372 units, with a minimum of 8 so a small value stays
	/// visible: 0.5 gives 186, and 0.01 gives 3.72, drawn at 8. Zero hides the fill.
	/// </summary>
	private void SetProgress(MahjongQuest quest)
	{
		float percent = quest.Progress >= 1 ? 1 : quest.Progress;

		float resultWidth = MAX_DIM_X * percent;
		string resultString = quest.GetProgress();

        if(percent == 0)
        {
            currentProgress.gameObject.SetActive(false);
        }
        else
        {
            currentProgress.gameObject.SetActive(true);

            if(resultWidth <= MIN_DIM_X)
            {
                currentProgress.dimensions = new Vector2(MIN_DIM_X, 26);
            }
            else
            {
                currentProgress.dimensions = new Vector2(resultWidth, 26);
            }
        }

		progressText.text = resultString;
	}

}

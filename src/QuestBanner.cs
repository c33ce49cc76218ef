/*
 * Shows one quest's icon and single-line title, and can start or stop a shine particle effect.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Quest;

public class QuestBanner : BMRecycler
{
	[SerializeField] private tk2dTextMesh questTitle;

	[SerializeField] private ParticleSystem shine;

    [SerializeField] private tk2dSprite icon;

	public QuestBanner()
	{

	}

	public void Init(Quest quest)
	{
		Debugger.Assert(quest != null, "QuestBanner.Init - quest is null");

		SetQuestIcon(quest.GroupIndex, quest.Index);
		
		// Line breaks in the title become spaces so it shows on one line.
		questTitle.text = quest.Title.Replace("\n", " ");
	}

	public void PlayBannerEffect()
	{
		shine.gameObject.SetActive(true);
		shine.Play();
	}

	public void StopBannerEffect()
	{
		shine.Clear();
		shine.gameObject.SetActive(false);
	}

	private void SetQuestIcon(int group, int index)
    {
        string spriteName = string.Format("quest_{0}_{1}", group, index);

        icon.SetSprite(spriteName);
    }
}

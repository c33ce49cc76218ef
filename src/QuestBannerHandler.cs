/*
 * Shows a pooled banner for each quest that QuestManager reports as achieved, with Awake hooking
 * OnAchievedQuest to that event. Each banner is placed at the current z offset, slides down,
 * waits, fades out, and is then returned to the pool. currentZ drops by one while a banner
 * animates, so banners that overlap get distinct depths, and it is restored when that banner
 * finishes.
 */
using System.Collections;
using PriveLio.Quest;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween;

public class QuestBannerHandler : MonoBehaviour
{
    [SerializeField]
    private Transform questBannerRoot;

    /// <summary>
    /// Depth for the next banner: the first sits at 0, and a second arriving while the first is
    /// still animating sits at -1.
    /// </summary>
    private float currentZ = 0;

    private const float BANNER_HEIGHT = 1.85f;

    private void Awake()
    {
        QuestManager.OnAchievedQuest += OnAchievedQuest;
    }

    public void DoDataExchange()
    {
    }

    private IEnumerator OnAchievedQuest(Quest quest)
    {
        PriveLio.Diagnostics.Debugger.Assert(quest != null, "QuestBannerHandler.OnAchievedQuest - quest is null");

        var banner = BMPool.GetItem("QuestBanner", questBannerRoot).GetComponent<QuestBanner>();
        banner.transform.localPosition = new Vector3(0, 0, currentZ);
        
        banner.Init(quest);

        currentZ--;
        // Waits for the whole sequence to finish before returning the banner to the pool and
        // freeing its depth slot.
        yield return StartCoroutine(CoAnimateBanner(banner).WaitForCompletion());
        BMPool.Abandon(banner.gameObject);
        currentZ++;
    }

    private Sequence CoAnimateBanner(QuestBanner banner)
    {
        var seq = new Sequence();
        var downTweenParams = new TweenParms().Prop("localPosition", Vector3.down * 3.33f);

        seq.AppendCallback(() =>
        {
            banner.PlayBannerEffect();
            BMSoundHelper.Play("popup_quest");
        });
        seq.Append(HOTween.To(banner.transform, AnimationTime.QUEST_DOWN_TIME, downTweenParams));
        seq.AppendInterval(AnimationTime.QUEST_WAIT_TIME);
        seq.AppendCallback(() =>
        {
            banner.StopBannerEffect();
        });

        // Fades are inserted at this absolute time, so they begin only after the slide and the
        // wait are over.
        var currentTime = AnimationTime.QUEST_DOWN_TIME + AnimationTime.QUEST_WAIT_TIME;

        foreach (var each in banner.transform.GetComponentsInChildren<Transform>())
        {
            var tweener = CommonFunc.FadeOut(each.gameObject, AnimationTime.QUEST_FADE_OUT, 0);
            // FadeOut can return null for a child it cannot fade, and such children are skipped.
            if (tweener == null)
                continue;

            seq.Insert(currentTime, tweener);
        }

        // The sequence is started here, so the caller only waits on it.
        seq.Play();

        return seq;
    }
}

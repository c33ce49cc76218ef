/*
 * Chooses which level data set the shared Data.Root container loads. With A/B testing on,
 * SetDataset uses a unique index to make a weighted pick among LevelSets; otherwise it uses
 * MASTER. Toggle moves the current postfix on to the next configured set and reloads the data.
 */
using UnityEngine;

[System.Serializable]
public struct LevelSetInfo
{
    public string name;
    public int portion;
}

public class LevelSetRoot : SingletonMonoBehaviour<LevelSetRoot>
{
    public bool IsABTesting;

    [SerializeField]
    private LevelSetInfo[] LevelSets;

    /// <summary>
    /// Sum of all portions; zero when the array is empty or every portion is zero.
    /// </summary>
    private int DataSetTotal
    {
        get
        {
            var total = 0;
            for (var i = 0; i < LevelSets.Length; ++i)
                total += LevelSets[i].portion;
            return total;
        }
    }

    public void SetDataset()
    {
        if (IsABTesting)
        {
            var setIndex = BMCommon.BMTool.GetUniqueIndex(LevelSetRoot.Instance.DataSetTotal);

            var temp = 0;
            for (var i = 0; i < LevelSets.Length; ++i)
            {
                // Walks the cumulative portions: with portions 30 and 70, an index from 0 to 29
                // picks the first set and one from 30 to 99 the second. If no set matches, the
                // postfix is left unchanged.
                temp += LevelSets[i].portion;

                if (setIndex < temp)
                {
                    DataContainer<Data.Root>.SetPostfix(LevelSets[i].name);
                    break;
                }
            }
        }
        else
        {
            DataContainer<Data.Root>.SetPostfix("MASTER");
        }
    }

    public void Toggle(System.Action onComplete = null)
    {
        var length = LevelSets.Length;
        for (var i = 0; i < length; ++i)
        {
            if (DataContainer<Data.Root>.GetPostfix() == LevelSets[i].name)
            {
                // Wraps around, so the last set toggles back to the first. If the current postfix
                // matches no set, nothing is reloaded, but onComplete still runs.
                var changeIndex = (i + 1) % length;
                var changedName = LevelSets[changeIndex].name;
                DataContainer<Data.Root>.SetPostfix(changedName);
                DataContainer<Data.Root>.Reload();
                break;
            }
        }
        if (onComplete != null)
            onComplete();
    }
}

/*
 * Base for this game's quests: it gives subclasses static access to the shared Data.Root, with
 * defaults of no progress display, zero progress and an empty progress string.
 */
using System;
using PriveLio;
using PriveLio.Quest;

public abstract class MahjongQuest : Quest
{
    protected MahjongQuest() { }
    protected static Data.Root Data { get { return DataContainer<Data.Root>.Data; } }

    public virtual bool IsNeedProgress
    {
        get
        {
            return false;
        }
    }

    virtual public float Progress
    {
        get
        {
            return 0.0f;
        }
    }

    public virtual string GetProgress()
    {
        return string.Empty;
    }
}

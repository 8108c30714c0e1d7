/*
 * Tracks a level with its difficulty and steps it between Constant.MIN_LEVEL and
 * Constant.MAX_LEVEL.
 */
using UnityEngine;

public class LevelInfo
{
    public int level;
    public Difficulty difficulty;

    public LevelInfo(int level, Difficulty difficulty)
    {
        this.level = level;
        this.difficulty = difficulty;
    }

    public bool HasPrev()
    {
        return level > Constant.MIN_LEVEL;
    }

    public bool HasNext()
    {
        return level < Constant.MAX_LEVEL;
    }

    /// <summary>
    /// The early return means a call at Constant.MAX_LEVEL changes nothing, so the level only rises
    /// by one; for example, MAX_LEVEL - 1 becomes MAX_LEVEL.
    /// </summary>
    public void Increment()
    {
        if (HasNext() == false) return;

        if (level >= Constant.MAX_LEVEL)
        {
            level = Constant.MIN_LEVEL;
            difficulty += 1;
        }
        else
        {
            level += 1;
        }
    }

    public void Decrement()
    {
        if (HasPrev() == false) return;

        if (level <= Constant.MIN_LEVEL)
        {
            level = Constant.MAX_LEVEL;
            difficulty -= 1;
        }
        else
        {
            level -= 1;
        }
    }
}

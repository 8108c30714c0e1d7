/*
 * Checks the achievement definitions from Constant against the player stats kept by UserDataUtil
 * and turns them into clear flags, text and progress values. UpdateAchievement walks every
 * definition and asks the private CanClear whether its threshold is met. It stamps newly met ones
 * with a clear time and returns them, and moves the last-achievement time forward when any were
 * found. HasNew compares that time with the shop-checked time. Description, progress, rate and
 * clear test all switch on the same condition with param1 as the target, so a new condition needs
 * a case in all four.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementUtil : MonoBehaviour
{
    public AchievementUtil()
    {
    }

    /// <summary>
    /// Returns only the achievements cleared by this call. Ones already marked bClear are skipped,
    /// so calling it twice in a row returns an empty list the second time.
    /// </summary>
    public static List<Constant.AchievementData> UpdateAchievement()
    {
        List<Constant.AchievementData> list = new List<Constant.AchievementData>();
        foreach (Constant.AchievementData achievementData in Constant.GetAchievementDataList())
        {
            UserDataUtil.UserAchievement userAchievement = UserDataUtil.GetUserAchievement(achievementData.id);
            // The bClear test comes first, so CanClear is only evaluated for achievements not yet
            // cleared.
            if (!userAchievement.bClear && AchievementUtil.CanClear(achievementData.id))
            {
                userAchievement.bClear = true;
                userAchievement.clearedAt = UserDataUtil.UnixTimestamp();
                list.Add(achievementData);
            }
        }
        // The last-achievement time moves only when something was newly cleared, so HasNew stays
        // false after a call that cleared nothing.
        if (list.Count > 0)
        {
            UserDataUtil.UpdateLastAchievementAt();
        }
        return list;
    }

    public static bool IsCleared(int achievementId)
    {
        return UserDataUtil.GetUserAchievement(achievementId).bClear;
    }

    /// <summary>
    /// Strict greater-than: if both times are equal, for example when the shop was checked in the
    /// same second as the last clear, nothing counts as new.
    /// </summary>
    public static bool HasNew()
    {
        return UserDataUtil.GetLastAchievementAt() > UserDataUtil.GetShopCheckedAt();
    }

    /// <summary>
    /// Unknown ids and unhandled conditions yield an empty string rather than an exception, so
    /// callers can display the result directly.
    /// </summary>
    public static string GetDescription(int achievementId)
    {
        Constant.AchievementData? achievementData = Constant.GetAchievementData(achievementId);
        if (!achievementData.HasValue)
        {
            return string.Empty;
        }
        switch (achievementData.Value.condition)
        {
            case Constant.AchievementCondition.None:
                Debug.LogError("Invalid Achievement condition None.");
                return string.Empty;
            case Constant.AchievementCondition.PickupXGems:
                return string.Format("捡起 {0} 颗宝石", achievementData.Value.param1);
            case Constant.AchievementCondition.PlayXGames:
                return string.Format("玩 {0} 场游戏", achievementData.Value.param1);
            case Constant.AchievementCondition.PlayXDays:
                return string.Format("连续玩 {0} 天", achievementData.Value.param1);
            case Constant.AchievementCondition.Score:
                return string.Format("分数 {0}", achievementData.Value.param1);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Builds a "current/target" string from the same stat that CanClear tests. The current value
    /// is not capped, so 150 gems against a target of 100 shows "150/100".
    /// </summary>
    public static string GetProgress(int achievementId)
    {
        Constant.AchievementData? achievementData = Constant.GetAchievementData(achievementId);
        if (!achievementData.HasValue)
        {
            return string.Empty;
        }
        switch (achievementData.Value.condition)
        {
            case Constant.AchievementCondition.None:
                Debug.LogError("Invalid Achievement condition None.");
                return string.Empty;
            case Constant.AchievementCondition.PickupXGems:
                return string.Format("{0}/{1}", UserDataUtil.GetCrystalNum(), achievementData.Value.param1);
            case Constant.AchievementCondition.PlayXGames:
                return string.Format("{0}/{1}", UserDataUtil.GetPlayCount(), achievementData.Value.param1);
            case Constant.AchievementCondition.PlayXDays:
                return string.Format("{0}/{1}", UserDataUtil.GetConsecutiveDays(), achievementData.Value.param1);
            case Constant.AchievementCondition.Score:
                return string.Format("{0}/{1}", UserDataUtil.GetBestScore(), achievementData.Value.param1);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns the stat divided by param1 as a float, clamped to 0..1. For example, 30 gems against
    /// 100 gives 0.3, and 150 against 100 gives 1.5, which is clamped to 1.
    /// </summary>
    public static float GetProgressRate(int achievementId)
    {
        Constant.AchievementData? achievementData = Constant.GetAchievementData(achievementId);
        if (!achievementData.HasValue)
        {
            return 0f;
        }
        switch (achievementData.Value.condition)
        {
            case Constant.AchievementCondition.None:
                Debug.LogError("Invalid Achievement condition None.");
                return 0f;
            case Constant.AchievementCondition.PickupXGems:
                return Mathf.Clamp01((float)UserDataUtil.GetCrystalNum() / achievementData.Value.param1);
            case Constant.AchievementCondition.PlayXGames:
                return Mathf.Clamp01((float)UserDataUtil.GetPlayCount() / achievementData.Value.param1);
            case Constant.AchievementCondition.PlayXDays:
                return Mathf.Clamp01((float)UserDataUtil.GetConsecutiveDays() / achievementData.Value.param1);
            case Constant.AchievementCondition.Score:
                return Mathf.Clamp01((float)UserDataUtil.GetBestScore() / achievementData.Value.param1);
            default:
                return 0f;
        }
    }

    /// <summary>
    /// Each condition clears when its stat reaches param1 inclusively. For example, a best score of
    /// 500 against a Score target of 500 returns true.
    /// </summary>
    private static bool CanClear(int achievementId)
    {
        Constant.AchievementData? achievementData = Constant.GetAchievementData(achievementId);
        if (!achievementData.HasValue)
        {
            return false;
        }
        switch (achievementData.Value.condition)
        {
            case Constant.AchievementCondition.None:
                Debug.LogError("Invalid Achievement condition None.");
                return false;
            case Constant.AchievementCondition.PickupXGems:
                return UserDataUtil.GetCrystalNum() >= achievementData.Value.param1;
            case Constant.AchievementCondition.PlayXGames:
                return UserDataUtil.GetPlayCount() >= achievementData.Value.param1;
            case Constant.AchievementCondition.PlayXDays:
                return UserDataUtil.GetConsecutiveDays() >= achievementData.Value.param1;
            case Constant.AchievementCondition.Score:
                return UserDataUtil.GetBestScore() >= achievementData.Value.param1;
            default:
                return false;
        }
    }
}

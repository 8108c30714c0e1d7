/*
 * Provides fixed feature-switch answers through static query methods that each return a constant
 * true or false. The static setters store debug values on the one component that registered itself
 * in Start.
 */
using UnityEngine;

public class ABTest : MonoBehaviour
{
    /// <summary>
    /// Set only by Start; the static setters write through it.
    /// </summary>
    private static ABTest instance;
    private string debugSetting;
    private bool bDebugOldLevel = false;

    public static void SetDebugSetting(string set)
    {
        // If no ABTest has run Start yet, instance is null and this call throws
        // NullReferenceException.
        ABTest.instance.debugSetting = set;
    }

    public static void SetDebugOldLevel(bool bEnabled)
    {
        ABTest.instance.bDebugOldLevel = bEnabled;
    }

    /// <summary>
    /// Each query from here down returns a fixed constant and reads no field.
    /// </summary>
    public static bool IsDebugOldLevel()
    {
        return false;
    }

    public static bool IsChangeEveryLevel()
    {
        return true;
    }

    public static bool IsNewScoreLogic()
    {
        return false;
    }

    public static bool IsNewSkin()
    {
        return false;
    }

    public static bool IsMoreBgPatterns()
    {
        return false;
    }

    public static bool IsPositiveDeath()
    {
        return true;
    }

    public static bool IsMap2Enabled()
    {
        return true;
    }

    public static bool IsMapEnabled()
    {
        return false;
    }

    public static bool IsIntrAdsFreq1()
    {
        return false;
    }

    public static bool IsIntrAdsFreq2()
    {
        return false;
    }

    public static bool IsOverviewOfLevelEnabled()
    {
        return false;
    }

    public static bool IsFlagAndGoalShinyEnabled()
    {
        return false;
    }

    public static bool IsContinuousLevelEnabled()
    {
        return false;
    }

    private void Start()
    {
        // Registers this component as the target of the static setters; if several exist, the last
        // one to start replaces the others.
        instance = this;
    }
}

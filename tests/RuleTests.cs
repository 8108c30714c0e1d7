/*
 * Pins down the numeric rules GameMain relies on. These cover when the falling ball advances a
 * shape, lands or dies; when ads are requested; how temp crystals are committed; and how
 * consecutive days are counted. SetSaved reaches the private static userData object by reflection,
 * so a test can plant a saved counter or timestamp without playing for it.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The rules the GameMain jobs rest on.</summary>
public class RuleTests
{
    static void SetSaved(string field, int value)
    {
        // userData is a non-public static field, but field must name a public field of its value.
        // A wrong name makes GetField return null and the call throw.
        var data = typeof(UserDataUtil).GetField("userData", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        data.GetType().GetField(field).SetValue(data, value);
    }

    [Fact]
    public void TheBallFallsTwelveBelowTheGoalLandsHalfAboveTheNextShapeAndDiesTwentyBelowOnlyOnAShape()
    {
        var h = Start();
        var first = Shape;
        var goal = first.GetGoalPosition();
        h.Ball(goal);
        h.Execute("contact " + Host.PathOf(first.transform.Find("container/Goal")));
        h.Frames();
        // 11.9 below the goal keeps index 0, while exactly 12 below advances to index 1, whose
        // shape sits 24 below the old goal.
        h.Ball(goal + new Vector3(0, -11.9f, 0));
        h.Frames();
        Assert.Equal(0, BuiltStage.GetCurrentIndex());

        h.Ball(goal + new Vector3(0, -12f, 0));
        h.Frames();
        var next = Shape;
        Assert.Equal(1, BuiltStage.GetCurrentIndex());
        Assert.Equal(goal.y - 24f, next.transform.position.y, 3);
        Assert.True(next.gameObject.activeSelf && !first.gameObject.activeSelf);

        // Far below the first shape while falling: no death.
        h.Ball(next.transform.position + new Vector3(0, 0.6f, 0));
        h.Frames();
        Assert.False(BuiltStage.IsDead());
        Assert.Equal("0", Text("Canvas/Hud/SafeArea/Score"));

        // 0.5 above the next shape counts as landing and scores 1, where 0.6 above did not.
        h.Ball(next.transform.position + new Vector3(0, 0.5f, 0));
        h.Frames();
        Assert.Equal("1", Text("Canvas/Hud/SafeArea/Score"));

        // The death depth is 20 below the lower of the shape and its goal. At 0.1 above that depth
        // the ball lives and exactly at it the ball dies, with no frame run between placing the
        // ball and the check.
        float depth = Mathf.Min(next.transform.position.y, next.GetGoalPosition().y) - 20;
        h.Ball(new Vector3(0, depth + 0.1f, 0));
        Assert.False(BuiltStage.IsDead());
        h.Ball(new Vector3(0, depth, 0));
        Assert.True(BuiltStage.IsDead());
    }

    [Fact]
    public void ADeathOnEveryThirdLevelAboveThreeAsksTheActivityForAVideo()
    {
        // With level 6 saved, the death logs a showVideo request within 10 frames and no
        // showInters.
        var h = Start(SavedAt(6));
        h.Execute("ball 0 -30 0");
        var calls = h.Frames(10);
        Assert.Contains("activity: showVideo", calls);
        Assert.DoesNotContain("showInters", calls);
    }

    [Fact]
    public void TheInterstitialIsDueAfterThreeLossesOrThirtySecondsAfterTheLastAd()
    {
        Fresh.Reset();
        var logic = new GameLogicSeparated();
        var due = typeof(GameLogicSeparated).GetMethod("ShouldDisplayInterstitial", BindingFlags.Instance | BindingFlags.NonPublic);
        bool Due() => (bool)due.Invoke(logic, null);
        int now = UserDataUtil.UnixTimestamp();

        // Losses alone are due at 3 but not at 2. With losses at 0, 30 s since the last ad is due
        // and 10 s is not.
        SetSaved("lossesNum", 2);
        Assert.False(Due());
        SetSaved("lossesNum", 3);
        Assert.True(Due());

        SetSaved("lossesNum", 0);
        SetSaved("lastAdsCompletedAt", now - 10);
        Assert.False(Due());
        SetSaved("lastAdsCompletedAt", now - 30);
        Assert.True(Due());
    }

    [Fact]
    public void TempCrystalsCountOncePerShapeAndAreCommittedOnlyByFix()
    {
        Fresh.Reset();
        // Setting crystal 1 twice counts once: the temp total is the saved 2 plus 1, and
        // HasGotCrystal already sees it. The saved count and level data stay untouched until Fix.
        UserDataUtil.SetCrystalNum(2);
        UserDataUtil.PrepareTempUserLevelData(4);
        UserDataUtil.SetTempCrystal(1);
        UserDataUtil.SetTempCrystal(1);

        Assert.Equal(3, UserDataUtil.GetTempCrystalNum());
        Assert.True(UserDataUtil.HasGotCrystal(4, 1));
        Assert.Equal(2, UserDataUtil.GetCrystalNum());
        Assert.Null(UserDataUtil.GetUserLevelData(4));

        UserDataUtil.FixTempUserLevelData();
        Assert.Equal(3, UserDataUtil.GetCrystalNum());
        Assert.Equal(new[] { 1 }, UserDataUtil.GetUserLevelData(4).gotCrystals);
        Assert.False(UserDataUtil.HasGotCrystal(4, 0));

        // Level 0 is rejected, while its count is still written.
        UserDataUtil.PrepareTempUserLevelData(0);
        UserDataUtil.SetTempCrystal(0);
        UserDataUtil.FixTempUserLevelData();
        Assert.Null(UserDataUtil.GetUserLevelData(0));
        Assert.Equal(4, UserDataUtil.GetCrystalNum());
    }

    [Fact]
    public void ConsecutiveDaysGrowAfterADayHoldWithinItAndRestartAfterAGap()
    {
        Fresh.Reset();
        int now = UserDataUtil.UnixTimestamp();
        const int hour = 3600;

        // A fresh save starts at 1. A base day 30 hours back adds a day, an immediate second call
        // holds at 2, and 73 hours back restarts at 1.
        UserDataUtil.UpdateConsecutiveDays();
        Assert.Equal(1, UserDataUtil.GetConsecutiveDays());

        SetSaved("consecutiveBaseDay", now - 30 * hour);
        UserDataUtil.UpdateConsecutiveDays();
        Assert.Equal(2, UserDataUtil.GetConsecutiveDays());
        UserDataUtil.UpdateConsecutiveDays();
        Assert.Equal(2, UserDataUtil.GetConsecutiveDays());

        SetSaved("consecutiveBaseDay", now - 73 * hour);
        UserDataUtil.UpdateConsecutiveDays();
        Assert.Equal(1, UserDataUtil.GetConsecutiveDays());
    }
}

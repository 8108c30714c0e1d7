/*
 * Plays the GameMain scene end to end through the host's commands: loading from a save folder,
 * passing and clearing levels, swiping the shape, dying and retrying, collecting crystals, ads,
 * the shop, achievement popups, saving and the settings menu. Helpers from Play (Start, PassShape,
 * ClearLevel, DieAndWaitOutContinue, Text, Active, Shape) set up play and read UI state. Each
 * command or frame run returns a log of the SDK and activity calls it triggered. The tests search
 * that log with Contains or Regex.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>The jobs of the GameMain scene, played through the example host.</summary>
public class GameMainTests
{
    [Fact]
    public void StartBuildsTheSavedLevelWithBallCameraHudAndIdleMenu()
    {
        // SavedAt(3) is a save at level 3. Frames runs the scene's start and returns the calls it
        // made.
        var h = Scene.Load("GameMain", SavedAt(3));
        var calls = h.Frames();

        Assert.Equal("3", Text("Canvas/Hud/SafeArea/ProgressGauge/Level"));
        Assert.Equal("4", Text("Canvas/Hud/SafeArea/ProgressGauge/NextLevel"));
        // Level 3 has four shapes in this order. Only the first is active; the rest wait until
        // they are reached.
        Assert.Equal(new[] { "Shape_Steps", "Shape_Straight", "Shape_Zigzag", "Shape_Curve" },
            BuiltStage.GetShapes().Select(s => s.name.Replace("(Clone)", "")));
        Assert.True(BuiltStage.GetShapes()[0].gameObject.activeSelf);
        Assert.False(BuiltStage.GetShapes()[1].gameObject.activeSelf);
        var ball = Host.Ball();
        Assert.NotNull(ball.GetComponent<PlayerControl>());
        // On the idle menu the ball is kinematic, so it cannot fall before play starts.
        Assert.True(ball.GetComponent<Rigidbody>().isKinematic);
        // The trail sits 0.35 units under the ball's centre.
        Assert.Equal(ball.transform.position + new Vector3(0, -0.35f, 0), Host.Find("PlayerTrail").transform.position);
        var camera = Camera.main.transform;
        // A dot product above 0.99 means the camera looks within about 8 degrees of straight at
        // the ball.
        Assert.True(Vector3.Dot(camera.forward, (ball.transform.position - camera.position).normalized) > 0.99f);
        Assert.True(Active("Canvas/IdleUI/MainPanel/Shop"));
        Assert.Contains("activity: start_music", calls);
    }

    [Fact]
    public void PlayingALevelThroughScoresEachLandingSavesTheNextLevelAndNextBuildsIt()
    {
        var h = Start();
        // Start hands the ball to physics.
        Assert.False(Host.Ball().GetComponent<Rigidbody>().isKinematic);

        h.PassShape();
        Assert.Equal("1", Text("Canvas/Hud/SafeArea/Score"));
        Assert.Equal("+1", Text("Canvas/Hud/SafeArea/GetScore"));
        // Level 1 has three shapes (see the retry test), so one pass fills a third of the bar.
        Assert.Equal(1f / 3, Host.Find("Canvas/Hud/SafeArea/ProgressGauge/FrontBar").GetComponent<Image>().fillAmount, 3);

        h.ClearLevel();
        // Clearing level 1 saves level 2 at once, before Next is pressed.
        Assert.Equal(2, UserDataUtil.GetCurrentLevel());
        Assert.True(Host.Find("GoalParticle(Clone)").GetComponent<ParticleSystem>().isPlaying);
        // Three landings make the result score 3.
        Assert.Equal("3", Text("Canvas/Result/Ui/Score"));
        Assert.True(Active("Canvas/Result/Ui/Buttons/Next"));

        h.Execute("click Canvas/Result/Ui/Buttons/Next");
        h.Frames();
        // Next builds level 2 with four shapes and hides the result.
        Assert.Equal(4, BuiltStage.GetShapeNum());
        Assert.Equal("2", Text("Canvas/Hud/SafeArea/ProgressGauge/Level"));
        Assert.False(Active("Canvas/Result"));
    }

    [Fact]
    public void ASwipeTurnsTheShapeAboutTheBallByACappedStepUpToTheTiltCap()
    {
        var h = Start();
        // The current shape must keep its distance to the ball while turning, so it rotates about
        // the ball and not about its own centre.
        var shape = Shape.transform;
        var ball = Host.Ball().transform.position;
        float distance = Vector3.Distance(shape.position, ball);
        h.Execute("touch began 300 500");
        h.Frames();
        h.Execute("touch moved 400 500");
        h.Frames();

        // 100 px asks for 18 degrees; the step is capped at 3 degrees of difference.
        Assert.Equal(-10.8f, Mathf.DeltaAngle(0, shape.eulerAngles.z), 2);
        Assert.Equal(distance, Vector3.Distance(shape.position, ball), 3);

        // Three more 100 px moves ask for far more than 45 degrees. The tilt settles within 10.8
        // degrees of the -45 cap.
        for (int x = 500; x <= 700; x += 100)
        {
            h.Execute($"touch moved {x} 500");
            h.Frames();
        }
        float tilt = Mathf.DeltaAngle(0, shape.eulerAngles.z);
        Assert.InRange(tilt, -45f - 10.8f, -45f + 10.8f);
        // After the finger lifts, the shape keeps its tilt: five frames later the angle is
        // unchanged.
        h.Execute("touch ended 700 500");
        h.Frames(5);
        Assert.Equal(tilt, Mathf.DeltaAngle(0, shape.eulerAngles.z), 3);

        // Swiping on past half a turn keeps the shape at the cap.
        h.Execute("touch began 700 500");
        // Thirteen more moves add up to 1300 px from the new touch point.
        for (int x = 800; x <= 2000; x += 100)
        {
            h.Execute($"touch moved {x} 500");
            h.Frames();
        }
        Assert.InRange(Mathf.DeltaAngle(0, shape.eulerAngles.z), -45f - 10.8f, -45f + 10.8f);
    }

    [Fact]
    public void AFallToDeathShowsTheFailedResultAndRetryRebuildsTheLevelWithTheScoreReset()
    {
        var h = Start();
        h.PassShape();
        // Pushing the ball hard downward kills it, and 250 frames outlast the continue countdown
        // so the failed result shows. Both call logs are joined so they can be searched together.
        var calls = h.Execute("ball 0 -100 0") + h.Frames(250);

        // Exactly one interstitial request reaches the activity side.
        Assert.Single(Regex.Matches(calls, "activity: showInters"));
        Assert.Contains("sdk: OnGameFinished(False, 0)", calls);
        Assert.True(Active("Canvas/Result/Ui/Buttons/Retry"));
        Assert.False(Active("Canvas/Result/Ui/Buttons/Next"));
        // The result still shows the round's score of 1, while the saved score is already back to
        // 0 and the level is unchanged.
        Assert.Equal("1", Text("Canvas/Result/Ui/Score"));
        Assert.Equal(0, UserDataUtil.GetScore());
        Assert.Equal(1, UserDataUtil.GetCurrentLevel());

        h.Execute("click Canvas/Result/Ui/Buttons/Retry");
        h.Frames();
        // Retry starts again from the first of level 1's three shapes, with the HUD score at 0.
        Assert.Equal(0, BuiltStage.GetCurrentIndex());
        Assert.Equal(3, BuiltStage.GetShapeNum());
        Assert.Equal("0", Text("Canvas/Hud/SafeArea/Score"));
        Assert.Equal("1", Text("Canvas/Hud/SafeArea/ProgressGauge/Level"));
    }

    [Fact]
    public void ACrystalCountsOnTheHudAndIsNotPlacedAgainOnceTheLevelIsCleared()
    {
        var h = Start();
        h.PassShape();
        // The crystal sits on the shape reached after the first pass.
        var crystal = Shape.GetComponentInChildren<Crystal>();
        h.Execute("contact " + Host.PathOf(crystal.transform));
        h.Frames();

        Assert.Equal("1", Text("Canvas/Hud/SafeArea/Crystal/Text"));
        // Unity's overloaded == reports a destroyed component as null, so the crystal was picked
        // up and destroyed.
        Assert.True(crystal == null);
        Assert.True(Host.Find("CrystalParticle(Clone)").GetComponent<ParticleSystem>().isPlaying);

        h.ClearLevel();
        // The crystal count is kept once the level is cleared. On the retry, the second shape is
        // built without the crystal, even counting inactive children.
        Assert.Equal(1, UserDataUtil.GetCrystalNum());
        h.Execute("click Canvas/Result/Ui/Buttons/Retry");
        h.Frames();
        Assert.Empty(BuiltStage.GetShapes()[1].GetComponentsInChildren<Crystal>(true));
    }

    [Fact]
    public void TheInterstitialShowsAfterThreeFinishedRounds()
    {
        var h = Start();
        // Each round dies, waits out continue, retries and starts again. Only the third retry asks
        // the SDK for the interstitial.
        for (int round = 1; round <= 3; round++)
        {
            h.DieAndWaitOutContinue();
            var calls = h.Execute("click Canvas/Result/Ui/Buttons/Retry");
            Assert.Equal(round == 3, calls.Contains("sdk: ShowInterstitial"));
            h.Frames();
            h.Execute("click Canvas/Hud/SafeArea/btnStart");
            h.Frames();
        }
        // Showing the ad zeroes the loss counter and records when the last ad completed.
        Assert.Equal(0, UserDataUtil.GetLossesNum());
        Assert.NotEqual(0, UserDataUtil.GetLastAdsCompletedAt());
    }

    [Fact]
    public void TheShopListsEveryAchievementAndSelectsAClearedSkinForTheBall()
    {
        var h = Start();
        // Five crystals reach achievement 11's threshold of 5. With id 1 cleared from the start,
        // the shop then shows 2 of 18.
        UserDataUtil.SetCrystalNum(5);
        h.DieAndWaitOutContinue();
        h.Execute("click Canvas/Result/Ui/Buttons/Retry");
        h.Frames();
        h.Execute("click Canvas/IdleUI/MainPanel/Shop");

        // The #n suffix picks one of the cloned cells under Wrap.
        const string Cell = "Canvas/Shop/Scroll/Content/Wrap/AchievementCell(Clone)#";
        Assert.Equal(18, Host.Find("Canvas/Shop").GetComponentsInChildren<AchievementCell>().Length);
        Assert.Equal("2/18", Text("Canvas/Shop/Progress"));

        h.Execute("click " + Cell + "2");
        Assert.True(Active("Canvas/Shop/Detail"));
        Assert.Equal("玩 3 场游戏", Text("Canvas/Shop/Detail/Description"));
        // One finished round counts as one game toward the three needed.
        Assert.Equal("1/3", Text("Canvas/Shop/Detail/Progress"));
        h.Execute("click Canvas/Shop/Detail/OK");

        h.Execute("click " + Cell + "3");
        // Selecting a cleared cell makes its skin the player id. The ball's material changes once
        // the shop is left.
        Assert.Equal(113, UserDataUtil.GetPlayerId());
        h.Execute("click Canvas/Shop/Back");
        h.Frames();
        Assert.False(Active("Canvas/Shop"));
        Assert.Equal("Player113", Host.Ball().GetComponent<MeshRenderer>().material.name);
    }

    [Fact]
    public void AnAchievementClearSlidesInThePopupAndMarksTheIdleMenuUntilTheShopOpens()
    {
        var h = Start();
        // Three finished rounds reach achievement 21's threshold of three games. The last round
        // stops at the idle menu without starting.
        for (int round = 0; round < 3; round++)
        {
            h.DieAndWaitOutContinue();
            h.Execute("click Canvas/Result/Ui/Buttons/Retry");
            h.Frames();
            if (round < 2) h.Execute("click Canvas/Hud/SafeArea/btnStart");
        }

        Assert.True(AchievementUtil.IsCleared(21));
        // The popup shows the sprite of the skin just unlocked.
        Assert.Equal("111", Host.Find("Canvas/UnlockPopup/Skin").GetComponent<Image>().sprite.name);
        Assert.True(Active("Canvas/IdleUI/MainPanel/NotificationIcon"));

        h.Execute("click Canvas/IdleUI/MainPanel/Shop");
        // Opening the shop hides the marker at once. After leaving the shop, the new flag is clear
        // as well.
        Assert.False(Active("Canvas/IdleUI/MainPanel/NotificationIcon"));
        h.Execute("click Canvas/Shop/Back");
        h.Frames();
        Assert.False(AchievementUtil.HasNew());
    }

    [Fact]
    public void ARestartResumesLevelScoreCrystalsSkinAndAchievementsFromTheEncryptedSave()
    {
        var h = Start();
        h.PassShape();
        // The crystal on the second shape is collected before clearing, so level 1's saved record
        // lists it.
        h.Execute("contact " + Host.PathOf(Shape.GetComponentInChildren<Crystal>().transform));
        h.ClearLevel();
        UserDataUtil.SetPlayerId(111);
        UserDataUtil.GetUserAchievement(21).bClear = true;
        UserDataUtil.Save();
        var dir = Application.persistentDataPath;
        // Save writes to persistentDataPath. The file does not contain the field name as plain
        // text.
        Assert.DoesNotContain("currentLevel", File.ReadAllText(Path.Combine(dir, "persistent_user_data")));

        // Loading the scene again from that folder must bring back every value from the file
        // alone.
        Scene.Load("GameMain", dir).Frames();
        Assert.Equal("2", Text("Canvas/Hud/SafeArea/ProgressGauge/Level"));
        Assert.Equal("3", Text("Canvas/Hud/SafeArea/Score"));
        Assert.Equal("1", Text("Canvas/Hud/SafeArea/Crystal/Text"));
        Assert.Equal("Player111", Host.Ball().GetComponent<MeshRenderer>().material.name);
        Assert.True(AchievementUtil.IsCleared(21));
        // Level 1 is cleared and level 2 is not yet.
        Assert.True(UserDataUtil.IsCleared(1) && !UserDataUtil.IsCleared(2));
        Assert.Equal(new[] { 1 }, UserDataUtil.GetUserLevelData(1).gotCrystals);
    }

    [Fact]
    public void TheIdleMenuTogglesSettingsRestoresAndShowsPrivacyWhereGdprApplies()
    {
        var h = Scene.Load("GameMain");
        h.Frames();
        h.Execute("click Canvas/IdleUI/Setting");
        // Setting swaps the main panel for the settings panel; clicking it again swaps them back.
        Assert.False(Active("Canvas/IdleUI/MainPanel"));
        Assert.True(Active("Canvas/IdleUI/SettingPanel/PrivacyPolicy"));
        // Show always hides Restore; its wiring still asks the SDK.
        Assert.False(Active("Canvas/IdleUI/SettingPanel/RestorePurchase"));
        // The hidden button's onClick is invoked directly, and its SDK call shows up on the next
        // frame.
        Host.Find("Canvas/IdleUI/SettingPanel/RestorePurchase").GetComponent<Button>().onClick.Invoke();
        Assert.Contains("sdk: RestorePurchases", h.Execute("frames 1"));
        Assert.Contains("sdk: ShowGDPRSettings", h.Execute("click Canvas/IdleUI/SettingPanel/PrivacyPolicy"));
        h.Execute("click Canvas/IdleUI/Setting");
        Assert.True(Active("Canvas/IdleUI/MainPanel"));

        Scene.Load("GameMain");
        // The flag is changed after loading but before the first frame runs, so the settings panel
        // starts with the privacy button hidden.
        DalmevanSauce.GdprApplies = false;
        new Host().Frames();
        Assert.False(Host.Find("Canvas/IdleUI/SettingPanel/PrivacyPolicy").activeSelf);
    }
}

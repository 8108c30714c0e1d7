/*
 * Tests the shared helpers outside play: level ids, names, records and colours in Constant;
 * LevelInfo's bounds; weighted draws in UtilLot; formatting and layout in ViewHelper; asset
 * loading in GameUtils; the SoundManager; the message dialog and safe area; and singletons across
 * scene loads. Each test starts from Fresh.Reset. Screen values changed by a test are set back
 * before it ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LibraryTests
{
    public LibraryTests() => Fresh.Reset();

    [Fact]
    public void ConstantAndLevelInfoKeepLevelsDifficultiesAndRecords()
    {
        Assert.Equal(2012, Constant.GetLevelId(12, Difficulty.Expert));
        // Display names differ from the enum names: Hard shows as EXPERT and Expert as EXPERT45°.
        Assert.Equal(new[] { "NORMAL", "EXPERT", "EXPERT45°" },
            new[] { Difficulty.Normal, Difficulty.Hard, Difficulty.Expert }.Select(Constant.GetDifficultyName));
        Assert.Equal(new[] { 3800, 2900, 2700, 10000 }, new[] {
            Constant.GetTrophyRecord(2, Difficulty.Normal), Constant.GetTrophyRecord(2, Difficulty.Hard),
            Constant.GetTrophyRecord(2, Difficulty.Expert), Constant.GetTrophyRecord(31, Difficulty.Hard) });
        Assert.Equal("E7C562", ColorUtility.ToHtmlStringRGB(Constant.GetColor("Pattern1")));
        Assert.Equal("3F646F", ColorUtility.ToHtmlStringRGB(Constant.GetColor("Environment1")));

        // Levels stay in 1..999: stepping past either end does nothing.
        var first = new LevelInfo(1, Difficulty.Hard);
        first.Decrement();
        // Decrement at level 1 keeps both level and difficulty, and HasPrev is false.
        Assert.Equal((1, Difficulty.Hard, false), (first.level, first.difficulty, first.HasPrev()));
        var last = new LevelInfo(998, Difficulty.Hard);
        // From 998, two steps stop at 999.
        last.Increment();
        last.Increment();
        Assert.Equal((999, Difficulty.Hard, false), (last.level, last.difficulty, last.HasNext()));
    }

    [Fact]
    public void UtilLotDrawsKeysInProportionToPositiveWeights()
    {
        // With weights 3, 0 and 1, key 2 never comes up and key 1 takes about three quarters. The
        // 2800–3200 range brackets the expected 3000 of 4000.
        var draws = Enumerable.Range(0, 4000).Select(_ => UtilLot.Lot(new Dictionary<int, int> { { 1, 3 }, { 2, 0 }, { 3, 1 } })).ToList();
        Assert.Equal(new[] { 1, 3 }, draws.Distinct().OrderBy(k => k));
        Assert.InRange(draws.Count(k => k == 1), 2800, 3200);
        // An empty table, and a table with weights 3 and -3, both return 0 rather than a key.
        Assert.Equal(0, UtilLot.Lot(new Dictionary<int, int>()));
        Assert.Equal(0, UtilLot.Lot(new Dictionary<int, int> { { 5, 3 }, { 6, -3 } }));
    }

    [Fact]
    public void ViewHelperFormatsRecordsMovesRectsAndKnowsTheIPhoneX()
    {
        // FormatRecord drops the last digit and shows two decimals without rounding: 12345 reads
        // 12.34 and 59 reads 0.05. The leaderboard form takes one digit fewer, so 1234 reads
        // 12.34.
        Assert.Equal("12.34", ViewHelper.FormatRecord(12345));
        Assert.Equal("0.05", ViewHelper.FormatRecord(59));
        Assert.Equal("12.34", ViewHelper.FormatLeaderboardRecord(1234));
        Assert.Equal("0.07", ViewHelper.FormatLeaderboardRecord(7));

        var rect = new GameObject("Panel", typeof(RectTransform));
        // Moves add to the anchored position: (10,-25) then (0,-25) ends at (10,-50).
        ViewHelper.MoveRectTransform(rect, 10, -25);
        ViewHelper.MoveRectTransform(rect, 0, -25);
        Assert.Equal(new Vector2(10, -50), ((RectTransform)rect.transform).anchoredPosition);

        Assert.False(ViewHelper.IsMatchedIPhoneXScreenSize());
        (Screen.width, Screen.height) = (1125, 2436);
        bool iPhoneX = ViewHelper.IsMatchedIPhoneXScreenSize();
        (Screen.width, Screen.height) = (640, 1136);
        Assert.True(iPhoneX);
    }

    [Fact]
    public void GameUtilsLoadsArtAndThemesStagesByDifficulty()
    {
        // Registers the prefabs that the asset loads below rely on.
        ToolScenes.RegisterPrefabs();
        Assert.Equal("Player215", GameUtils.GetBallMaterial(215).name);
        Assert.Equal("SkyboxExpert", GameUtils.GetSkyboxMaterial(new LevelInfo(1, Difficulty.Expert)).name);

        var hard = GameUtils.CreateStage(new LevelInfo(3, Difficulty.Hard));
        Assert.Equal("Level03(Clone)", hard.name);
        // A Hard stage swaps each renderer to the Hard material set.
        Assert.Equal(new[] { "HardSimple", "HardObject", "HardFlat", "Hard" }, hard.GetComponentsInChildren<MeshRenderer>().Select(r => r.material.name));
        Assert.Equal(Quaternion.identity, hard.transform.Find("container").rotation);

        var expert = GameUtils.CreateStage(new LevelInfo(1, Difficulty.Expert)).transform.Find("container");
        // An Expert stage's container turns to 315 degrees about y, while a Hard one stays
        // unrotated.
        Assert.Equal(315f, expert.eulerAngles.y, 3);
        Assert.Equal("ExpertSimple", expert.GetComponentInChildren<MeshRenderer>().material.name);
    }

    [Fact]
    public void SoundManagerPlaysOneBgmAndOneSeFadingTheBgmOutInTwoSecondsAndHapticsPlay()
    {
        Scene.Load("GameMain");
        Engine.Frame();
        var sound = Host.Find("SoundManager").GetComponent<SoundManager>();
        // The second AudioSource is the one that plays effects.
        var se = sound.GetComponents<AudioSource>()[1];
        AudioClip tune = new AudioClip(), other = new AudioClip(), jump = new AudioClip();

        sound.PlayBgm(tune, true);
        sound.PlaySe(jump, 0.5f);
        Assert.True(sound.IsPlayingSameAudioClip(tune));
        Assert.False(sound.IsPlayingSameAudioClip(other));
        Assert.Equal((jump, true, 0.5f), (se.clip, se.isPlaying, se.volume));
        // With effects off, PlaySe leaves the source on its last clip.
        sound.SetSeEnabled(false);
        sound.PlaySe(other);
        Assert.Same(jump, se.clip);

        // The fade ends between 100 and 130 frames: the tune is still playing after 100 and
        // stopped by 130.
        sound.StopBgmWithFadeout();
        for (int i = 0; i < 100; i++) Engine.Frame();
        Assert.True(sound.IsPlayingSameAudioClip(tune));
        for (int i = 0; i < 30; i++) Engine.Frame();
        Assert.False(sound.IsPlayingSameAudioClip(tune));
        // A new tune started right after a fade begins must not be stopped by that fade.
        sound.PlayBgm(tune, true);
        sound.StopBgmWithFadeout();
        Engine.Frame();
        sound.PlayBgm(other, true);
        for (int i = 0; i < 130; i++) Engine.Frame();
        Assert.True(sound.IsPlayingSameAudioClip(other));

        // Every haptic type must play without throwing.
        foreach (var type in System.Enum.GetValues<HapticManager.Type>()) HapticManager.Play(type);
    }

    [Fact]
    public void MessageDialogShowsAndEscapeClosesItAndTheSafeAreaSetsTheAnchors()
    {
        Scene.Load("GameMain");
        Engine.Frame();
        var dialog = Host.Find("Canvas/MessageDialog").GetComponent<MessageDialog>();
        Assert.False(dialog.gameObject.activeSelf);
        dialog.Show("Network error");
        Assert.Equal("Network error", Host.Find("Canvas/MessageDialog/Window/Text").GetComponent<Text>().text);
        Assert.True(dialog.IsShowing() && dialog.gameObject.activeSelf);
        // Escape closes the dialog on the next frame.
        Input.PressKey(KeyCode.Escape);
        Engine.Frame();
        Assert.False(dialog.IsShowing() || dialog.gameObject.activeSelf);

        var safe = (RectTransform)Host.Find("Canvas/Hud/SafeArea").transform;
        Assert.Equal((Vector2.zero, new Vector2(1, 1)), (safe.anchorMin, safe.anchorMax));
        try
        {
            // On the 1136-tall screen, a safe area from y=71 with height 994 gives anchors 71/1136
            // = 0.0625 and 1065/1136 = 0.9375.
            Screen.safeArea = new Rect(0, 71, 640, 994);
            Engine.Frame();
            Assert.Equal((new Vector2(0, 0.0625f), new Vector2(1, 0.9375f)), (safe.anchorMin, safe.anchorMax));
        }
        finally { Fresh.SetStatic(typeof(Screen), "s_SafeArea", null); }
    }

    [Fact]
    public void TheFirstSingletonSurvivesASceneLoadAndALaterOneDestroysItself()
    {
        Scene.Load("GameMain");
        var oldSound = Host.Find("SoundManager");
        // With two singletons in one scene, the second has destroyed itself after a frame, so
        // Unity's bool conversion reads it as false.
        var kept = new GameObject("Kept").AddComponent<SingletonObject>();
        var copy = new GameObject("Copy").AddComponent<SingletonObject>();
        Engine.Frame();
        Assert.False(copy);
        // Loading GameMain again destroys the old SoundManager but keeps the first singleton among
        // the root objects.
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameMain");
        Engine.Frame();
        Assert.False(oldSound);
        Assert.Contains(kept.gameObject, Engine.Roots);
    }
}

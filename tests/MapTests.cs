/*
 * Drives the map scenes through the host's text commands and checks what a player would see: which
 * level markers exist and how they are drawn, the level dialog's texts and crystal icons, and
 * where the parallax layers sit. Progress is seeded through SetCurrentLevel and Collect before any
 * frame runs, so the scene reads it when it builds its grid. PlaysInGameMain is the shared last
 * step of the flows that end by pressing Play. Every test starts with Scene.Load, which resets the
 * game's statics.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests
{
    const string Grids = "Canvas/Scroll/Content/GridView";

    /// <summary>Saves the level's first count crystals as collected, as a finished run does.</summary>
    static void Collect(int level, int count)
    {
        // Prepare must come first and Fix last, because temp crystals alone are not committed to
        // the level's saved data. Indices run from 0 to count − 1, so Collect(3, 2) marks crystals
        // 0 and 1.
        UserDataUtil.PrepareTempUserLevelData(level);
        for (int i = 0; i < count; i++) UserDataUtil.SetTempCrystal(i);
        UserDataUtil.FixTempUserLevelData();
    }

    static T Get<T>(string path) => Host.Find(path).GetComponent<T>();

    static void PlaysInGameMain(Host host, int level)
    {
        host.Execute("click Canvas/MapDialog/Play");
        // One frame switches the scene. The HUD level text is checked only after a second frame.
        host.Execute("frames 1");
        Assert.Equal("GameMain", Engine.ActiveScene);
        Assert.Equal(level, GameMain.s_Level);
        host.Execute("frames 1");
        Assert.Equal(level.ToString(), Get<Text>("Canvas/Hud/SafeArea/ProgressGauge/Level").text);
    }

    [Fact]
    public void ResultMapButtonOpensMap2WhoseCloseGoesBackAndWhosePlayStartsTheChosenLevel()
    {
        var host = Scene.Load("GameMain");
        // Starts a run, drops the ball 30 below to end it, and waits 250 frames so the result
        // screen and its Map button are showing.
        foreach (var c in new[] { "frames 1", "click Canvas/Hud/SafeArea/btnStart", "frames 1", "ball 0 -30 0", "frames 250" }) host.Execute(c);
        UserDataUtil.SetCurrentLevel(12);
        Collect(5, 1);
        UserDataUtil.Save();

        host.Execute("click Canvas/Result/Ui/Buttons/Map");
        host.Execute("frames 2");

        Assert.Equal("Map2", Engine.ActiveScene);
        var markers = Host.Find(Grids).transform.Cast<Transform>().ToList();
        // Map2 lists only the levels up to the current one, in order: twelve markers, Level1 to
        // Level12.
        Assert.Equal(Enumerable.Range(1, 12).Select(l => "Level" + l), markers.Select(m => m.name));
        Assert.Equal(new[] { "Level5", "Level10" }, markers.Where(m => m.Find("Crown") != null).Select(m => m.name));

        // Close leads back to GameMain, whose HUD still shows current level 12. The idle panel's
        // Map button then reopens Map2 for the click on Level5.
        host.Execute("click Canvas/Close");
        host.Execute("frames 2");
        Assert.Equal("12", Get<Text>("Canvas/Hud/SafeArea/ProgressGauge/Level").text);
        host.Execute("click Canvas/IdleUI/MainPanel/Map");
        host.Execute("frames 2");

        host.Execute("click " + Grids + "/Level5");
        Assert.Equal("5", Get<Text>("Canvas/MapDialog/LevelText").text);
        // Collect(5, 1) saved one of level 5's two crystals, giving 1/2.
        Assert.Equal("1/2", Get<Text>("Canvas/MapDialog/CrystalText").text);
        Assert.Equal("开始", Get<Text>("Canvas/MapDialog/Play/Text").text);
        PlaysInGameMain(host, 5);
    }

    [Fact]
    public void MapShows250MarkersOpenUpToTheCurrentLevelAndPlaysAnOpenOne()
    {
        // Map, unlike Map2, builds all 250 markers whatever the current level is. A Border image
        // sits between each neighbouring pair, 249 in all.
        var host = Scene.Load("Map");
        UserDataUtil.SetCurrentLevel(4);
        host.Execute("frames 1");

        var view = Host.Find(Grids).transform;
        Assert.Equal(250, view.GetComponentsInChildren<MapGrid>().Length);
        var borders = view.Cast<Transform>().Where(t => t.name == "Border(Clone)").Select(t => t.GetComponent<Image>()).ToList();
        Assert.Equal(249, borders.Count);
        // With current level 4, three borders are opaque. Level4's label is opaque and Level6's,
        // past the current level, is at half alpha.
        Assert.Equal(3, borders.Count(b => b.color.a == 1f));
        Assert.Equal(new Color(1, 1, 1, 1), Get<Text>(Grids + "/Level4/LevelText").color);
        Assert.Equal(new Color(1, 1, 1, 0.5f), Get<Text>(Grids + "/Level6/LevelText").color);

        // Level9 lies past current level 4, so clicking it leaves the dialog closed; Level3 opens
        // it.
        host.Execute("click " + Grids + "/Level9");
        Assert.False(Host.Find("Canvas/MapDialog").activeSelf);
        host.Execute("click " + Grids + "/Level3");
        Assert.Equal("3", Get<Text>("Canvas/MapDialog/LevelText").text);
        PlaysInGameMain(host, 3);
    }

    [Fact]
    public void DialogShowsTheFullIconOnlyForAllCrystalsAndNoneWithoutCrystals()
    {
        Scene.Load("Map2");
        var dialog = Get<MapDialog>("Canvas/MapDialog");
        bool Empty() => Get<Image>("Canvas/MapDialog/CrystalImage").enabled;
        bool Full() => Get<Image>("Canvas/MapDialog/CrystalFullImage").enabled;
        string Count() => Get<Text>("Canvas/MapDialog/CrystalText").text;

        // Show's arguments are the level, the crystals collected and the level's total. 1 of 2
        // enables only the plain icon, 2 of 2 only the full one, and a total of 0 neither, with
        // blank count text.
        dialog.Show(3, 1, 2, null);
        Assert.Equal((true, false, "1/2"), (Empty(), Full(), Count()));
        dialog.Show(3, 2, 2, null);
        Assert.Equal((false, true, "2/2"), (Empty(), Full(), Count()));
        dialog.Show(11, 0, 0, null);
        Assert.Equal((false, false, ""), (Empty(), Full(), Count()));
        Assert.Equal("关卡", Get<Text>("Canvas/MapDialog/LevelLabel").text);
    }

    [Fact]
    public void MapGridMarksBossesTheCurrentLevelLockedLevelsAndCrystals()
    {
        var host = Scene.Load("Map");
        UserDataUtil.SetCurrentLevel(12);
        Collect(3, 2);
        host.Execute("frames 1");
        bool On(int level, string part) => Get<Image>(Grids + "/Level" + level + "/" + part).enabled;
        string Crystals(int level) => Get<Text>(Grids + "/Level" + level + "/CrystalText").text;

        // Only the current level's marker has BgLeast, Now and a running Animator. The level
        // before it uses BgOpen, and the one after uses BgClose and CrystalClose.
        Assert.True(On(12, "BgLeast") && On(12, "Now") && Get<Animator>(Grids + "/Level12").enabled);
        Assert.False(On(12, "BgOpen") || On(11, "Now") || Get<Animator>(Grids + "/Level11").enabled);
        Assert.True(On(11, "BgOpen") && On(13, "BgClose") && !On(13, "BgOpen") && On(13, "CrystalClose"));
        Assert.Equal(new Color(0, 0, 0, 1), Get<Text>(Grids + "/Level10/LevelText").color);
        Assert.Equal(new Color(0, 0, 0, 0.25f), Get<Text>(Grids + "/Level15/LevelText").color);
        // Level 3 has all its crystals, level 2 none of its one.
        Assert.Equal(("2/2", true, false), (Crystals(3), On(3, "CrystalFull"), On(3, "Crystal")));
        Assert.Equal(("0/1", false, true, false), (Crystals(2), On(2, "CrystalFull"), On(2, "Crystal"), On(2, "CrystalClose")));
    }

    [Fact]
    public void ParallaxLayersSpreadAndFollowTheContentAtTheirRatios()
    {
        var host = Scene.Load("Map");
        UserDataUtil.SetCurrentLevel(300);
        host.Execute("frames 150");

        float Y(string path) => Get<RectTransform>("Canvas/" + path).anchoredPosition.y;
        // Children at y 700 spread to 700 * 0.8 / 0.7 and 700 * 0.9 / 0.7.
        Assert.Equal(700f, Y("DistantView/Cloud1"), 2);
        Assert.Equal(800f, Y("CloseView/Hill1"), 2);
        Assert.Equal(900f, Y("NearView/Tree1"), 2);
        var content = Get<RectTransform>("Canvas/Scroll/Content");
        // A level past 250 sizes the scroll as 250, and the height stops at 12000.
        Assert.Equal(12000f, content.sizeDelta.y);
        // Each layer's y is the content's y times its ratio: 0.7 × −10864 = −7604.8, 0.8 gives
        // −8691.2 and 0.9 gives −9777.6.
        Assert.Equal(-10864f, content.anchoredPosition.y, 2);
        Assert.Equal(0.7f * -10864f, Y("DistantView"), 2);
        Assert.Equal(0.8f * -10864f, Y("CloseView"), 2);
        Assert.Equal(0.9f * -10864f, Y("NearView"), 2);
    }
}

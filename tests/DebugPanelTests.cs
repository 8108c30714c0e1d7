/*
 * Drives the GameMain developer panel through the host's text commands (click, type, choose) and
 * checks what it changes: skybox colours and patterns, stage material, crystals, HUD visibility,
 * saved level and achievements, and scene reloads. Open loads the scene and runs a frame so it
 * starts, then clicks the debug button. After each reload the tests click that button again to
 * reopen the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>The developer panel (DebugUI), opened through the scene's debug button.</summary>
public class DebugPanelTests
{
    /// <summary>
    /// Hierarchy prefix for the panel's controls; every command path below is built from it.
    /// </summary>
    const string Panel = "Canvas/DebugUI/";

    /// <summary>
    /// A null dataDir goes straight to Scene.Load. The tests pass a folder from SavedAt so the
    /// scene starts at a chosen level.
    /// </summary>
    static Host Open(string dataDir = null)
    {
        var h = Scene.Load("GameMain", dataDir);
        h.Frames();
        h.Execute("click Canvas/DebugButton");
        return h;
    }

    [Fact]
    public void ThePanelEditsSkyColoursPatternsCrystalsAndTheUi()
    {
        var h = Open(SavedAt(4));
        Assert.Equal(ColorUtility.ToHtmlStringRGB(Constant.GetColor("Pattern0")), Host.Find(Panel + "UpBgColor").GetComponent<InputField>().text);
        Assert.Equal("FFFFFF", Host.Find(Panel + "DownBgColor").GetComponent<InputField>().text);
        // A save at level 4 shows dropdown index 3, so the Level dropdown is zero-based; choosing
        // 10 later gives level 11.
        Assert.Equal(3, Host.Find(Panel + "Level").GetComponent<Dropdown>().value);

        h.Execute("type " + Panel + "UpBgColor FF0000");
        // The text may carry a leading # and an alpha byte (80 hex is 128). An unparsable value,
        // as on the next line, leaves the colour set before.
        h.Execute("type " + Panel + "DownBgColor #00FF0080");
        h.Execute("type " + Panel + "UpBgColor nocolour");
        Assert.Equal(new Color(1, 0, 0, 1), RenderSettings.skybox.GetColor("_Color1"));
        Assert.Equal(new Color(0, 1, 0, 128 / 255f), RenderSettings.skybox.GetColor("_Color2"));
        // The loaded Pattern0 asset keeps its white Color2, so the edits land on the skybox in use
        // and not on the shared asset.
        Assert.Equal(Color.white, Resources.Load<Material>("Material/Pattern0/Skybox").GetColor("_Color2"));

        h.Execute("choose " + Panel + "BgPattern 7");
        Assert.Same(Resources.Load<Material>("Material/Pattern7/Skybox"), RenderSettings.skybox);
        // Picking a background pattern also recolours the progress bar with that pattern's colour.
        Assert.Equal(Constant.GetColor("Pattern7"), Host.Find("Canvas/Hud/SafeArea/ProgressGauge/FrontBar").GetComponent<Image>().color);
        h.Execute("choose " + Panel + "StagePattern 33");
        Assert.Equal("Environment4", BuiltStage.GetMaterial());

        h.Execute("click " + Panel + "AddCrystal");
        Assert.Equal(100, UserDataUtil.GetCrystalNum());
        Assert.Equal("100", Text("Canvas/Hud/SafeArea/Crystal/Text"));

        // Hiding the UI also sends HideCrossPromo to the SDK; a second click brings the HUD and
        // idle menu back.
        Assert.Contains("sdk: HideCrossPromo", h.Execute("click " + Panel + "ToggleUI"));
        Assert.False(Active("Canvas/Hud/SafeArea/Score") || Active("Canvas/IdleUI"));
        h.Execute("click " + Panel + "ToggleUI");
        Assert.True(Active("Canvas/Hud/SafeArea/Score") && Active("Canvas/IdleUI"));

        h.Execute("click " + Panel + "Close");
        Assert.False(Active("Canvas/DebugUI"));
    }

    [Fact]
    public void UnlockResetLevelAndRebootReloadTheScene()
    {
        var h = Open(SavedAt(1));
        h.Execute("click " + Panel + "Unlock");
        Assert.All(Constant.GetAchievementDataList(), a => Assert.True(AchievementUtil.IsCleared(a.id)));

        // Index 10 is level 11, and that level is rebuilt with six shapes.
        h.Execute("choose " + Panel + "Level 10");
        h.Execute("click " + Panel + "LevelGo");
        h.Frames(2);
        Assert.Equal("11", Text("Canvas/Hud/SafeArea/ProgressGauge/Level"));
        Assert.Equal(6, BuiltStage.GetShapeNum());
        // ResetAll clears the in-memory data, and clearing isLoaded lets Load read the save file
        // again. Achievement 26 still being cleared shows the state was written to disk.
        Fresh.SetStatic(typeof(UserDataUtil), "isLoaded", false);
        UserDataUtil.ResetAll();
        UserDataUtil.Load();
        Assert.True(AchievementUtil.IsCleared(26));

        h.Execute("click Canvas/DebugButton");
        h.Execute("choose " + Panel + "Level 1");
        // OldLevel with index 1 also lands on level 2.
        h.Execute("click " + Panel + "OldLevel");
        h.Frames(2);
        Assert.Equal("2", Text("Canvas/Hud/SafeArea/ProgressGauge/Level"));

        h.Execute("click Canvas/DebugButton");
        h.Execute("choose " + Panel + "AbTest 1");
        // ABTestGo reloads GameMain at the saved level, so the level stays 2.
        h.Execute("click " + Panel + "ABTestGo");
        h.Frames(2);
        Assert.Equal("GameMain", Engine.ActiveScene);
        Assert.Equal("2", Text("Canvas/Hud/SafeArea/ProgressGauge/Level"));

        h.Execute("click Canvas/DebugButton");
        // ResetAll restarts at level 1 and undoes the unlock.
        h.Execute("click " + Panel + "ResetAll");
        h.Frames(2);
        Assert.Equal("1", Text("Canvas/Hud/SafeArea/ProgressGauge/Level"));
        Assert.False(AchievementUtil.IsCleared(26));

        h.Execute("click Canvas/DebugButton");
        h.Execute("click " + Panel + "Reboot");
        // The scene root is taken before the reload runs, so the new root can be compared by
        // reference.
        var first = Host.Find("GameMain");
        h.Frames(2);
        Assert.NotSame(first, Host.Find("GameMain"));
    }
}

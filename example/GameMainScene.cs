/*
 * Assembles the GameMain scene in code: a root object carrying GameContent and GameMain, the
 * manager objects, and a Canvas holding every UI panel. GameContent is the hub. Build stores each
 * camera, manager and panel it creates in one of GameContent's public fields, while the private
 * fields of the UI scripts are filled through Set. Each panel builder creates its children, adds
 * its script, wires buttons to that script's handlers and returns the script for Build to store.
 * Children that no field holds still get fixed names and nesting, and Host.Find addresses objects
 * by those names, so renaming them changes command paths.
 */
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The GameMain scene: what the scripts reach through their serialized fields and lookups, with
/// the buttons wired to the handlers a scene would wire.
/// </summary>
public static class GameMainScene
{
    public static void Build()
    {
        // The scene's lighting settings hold a skybox.
        RenderSettings.skybox = Resources.Load<Material>("Material/Pattern0/Skybox");
        // GameContent comes from the constructor's component list and is fetched back, so the root
        // object is named GameMain while the hub script on it is GameContent.
        var content = Obj("GameMain", null, typeof(GameContent)).GetComponent<GameContent>();
        // GameMain's gameContent field points at the GameContent on its own object.
        content.gameObject.AddComponent<GameMain>().Set("gameContent", content);

        var camera = Obj("Main Camera", null, typeof(Camera), typeof(Skybox), typeof(CameraControl));
        camera.tag = "MainCamera";
        content.camaraControl = camera.GetComponent<CameraControl>();
        content.playerTrail = Obj("PlayerTrail", null, typeof(TrailRenderer), typeof(PlayerTrail)).GetComponent<PlayerTrail>();
        content.inputManager = Obj("InputManager", null, typeof(InputManager)).GetComponent<InputManager>();
        content.stageBuilder = Obj("StageBuilder", null, typeof(StageBuilder)).GetComponent<StageBuilder>();
        // No field here holds ABTest, HapticManager or SoundManager; they exist only as root
        // objects with these names.
        Obj("ABTest", null, typeof(ABTest));
        Obj("HapticManager", null, typeof(HapticManager));
        Obj("SoundManager", null, typeof(SoundManager));
        content.resultParticle = Obj("ResultParticle", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

        // Panels are appended under Canvas in the order built, so later panels come after earlier
        // siblings and are drawn over them in Unity UI.
        var canvas = Ui("Canvas", null, typeof(Canvas)).transform;
        content.hud = Hud(canvas);
        content.idleUI = IdleUI(canvas);
        content.resultControl = Result(canvas);
        content.shop = Shop(canvas);
        content.shopB = ShopB(canvas);
        content.unlockPopup = UnlockPopup(canvas);
        content.debugUI = DebugUI(canvas);
        // DebugButton must be built after content.debugUI is set, because Show is bound from that
        // instance; swapping these two lines would dereference a null field.
        Button("DebugButton", canvas, content.debugUI.Show);
        var marker = Ui("DebugUIOnGame", canvas, typeof(DebugUIOnGame));
        // Set returns the DebugUIOnGame itself, so this one expression fills its ballMarker field
        // and also gives the value stored in content.debugUIOnGame.
        content.debugUIOnGame = marker.GetComponent<DebugUIOnGame>().Set("ballMarker", Rect("BallMarker", marker.transform));
        // No field holds MessageDialog. Its Window/Text child and Close button are reached only by
        // path and through the wired OnClose.
        var dialog = Ui("MessageDialog", canvas, typeof(MessageDialog)).GetComponent<MessageDialog>();
        Text("Text", Rect("Window", dialog.transform));
        Button("Close", dialog.transform, dialog.OnClose);
    }

    static Hud Hud(Transform canvas)
    {
        var hud = Ui("Hud", canvas);
        // SafeAreaResize gets its own transform as safeAreaContent, so it resizes the SafeArea
        // object, and every HUD child below it moves with it.
        var safe = Ui("SafeArea", hud.transform, typeof(SafeAreaResize));
        safe.GetComponent<SafeAreaResize>().Set("safeAreaContent", safe.transform);
        Text("Score", safe.transform);
        Text("BestScore", safe.transform);
        // The crystal counter is an Image named Crystal with a Text child named Text.
        Text("Text", Image("Crystal", safe.transform).transform);
        Gauge("ProgressGauge", safe.transform);
        Text("txtNotification", safe.transform);
        Ui("GetScore", safe.transform, typeof(Text), typeof(GetScoreTextAnimation));
        // Hud is added after its children exist but before btnStart, because that button needs
        // component.OnClickStart as its handler.
        var component = hud.AddComponent<Hud>();
        Button("btnStart", safe.transform, component.OnClickStart);
        return component;
    }

    static ProgressGauge Gauge(string name, Transform parent)
    {
        var gauge = Ui(name, parent);
        // The two bars and two octagons are plain Images with fixed names. ProgressGauge is added
        // last, after all of its children exist.
        foreach (var part in new[] { "BackBar", "FrontBar", "LeftOctagon", "RightOctagon" }) Image(part, gauge.transform);
        Text("Level", gauge.transform);
        Text("NextLevel", gauge.transform);
        return gauge.AddComponent<ProgressGauge>();
    }

    static IdleUI IdleUI(Transform canvas)
    {
        // Every button in IdleUI is built with a null handler, so the scene wires no onClick here;
        // IdleUI's fields hold the buttons instead.
        var idle = Ui("IdleUI", canvas).AddComponent<IdleUI>();
        var main = Rect("MainPanel", idle.transform);
        var setting = Rect("SettingPanel", idle.transform);
        var unlock = Rect("UnlockCondition", idle.transform);
        // Each field name must match an IdleUI field exactly, as written, or Set throws. The
        // Setting button sits directly under IdleUI, not under MainPanel or SettingPanel.
        return idle
            .Set("m_MainPanel", main)
            .Set("m_SettingPanel", setting)
            .Set("m_NoAdsButton", Button("NoAds", main, null, "No Ads"))
            .Set("m_ShopButton", Button("Shop", main, null, "Shop"))
            .Set("m_MapButton", Button("Map", main, null, "Map"))
            .Set("m_NotificationIcon", Image("NotificationIcon", main))
            .Set("m_LeftButton", Button("Left", main, null))
            .Set("m_RightButton", Button("Right", main, null))
            .Set("m_SettingButton", Button("Setting", idle.transform, null, "Settings"))
            .Set("m_RestorePurchaseButton", Button("RestorePurchase", setting, null, "Restore"))
            .Set("m_PlivacyPolicyButton", Button("PrivacyPolicy", setting, null, "Privacy Policy"))
            .Set("m_UnlockCondition", unlock)
            .Set("m_UnlockConditionText", Text("Text", unlock))
            .Set("m_UnlockConditionProgress", Image("Progress", unlock));
    }

    static ResultControl Result(Transform canvas)
    {
        // Result carries its own Canvas, nested inside the main canvas.
        var go = Ui("Result", canvas, typeof(Canvas));
        var result = go.AddComponent<ResultControl>();
        // This Animator on PanelA is the same one stored below as m_Animator.
        var panelA = Ui("PanelA", go.transform, typeof(Animator));
        var panelB = Ui("PanelB", go.transform);
        var ui = Ui("Ui", go.transform);
        var buttons = Ui("Buttons", ui.transform);
        var continueGo = Ui("Continue", go.transform);
        // Set returns the ContinuePanel, so the next line can bind panel.OnClickContinue. The
        // panel's m_Progress is its Fill image.
        var panel = continueGo.AddComponent<ContinuePanel>().Set("m_Progress", Image("Fill", continueGo.transform));
        Button("ContinueButton", continueGo.transform, panel.OnClickContinue, "Continue");
        // Bg is moved to the first sibling so that it lies behind every other Result child, since
        // earlier siblings are drawn first in Unity UI.
        Button("Bg", go.transform, result.OnBgClick).transform.SetAsFirstSibling();
        Button("Retry", buttons.transform, result.OnRetryClick, "Retry");
        Button("Map", buttons.transform, result.OnMapClick, "Map");
        // The success and failure texts are passed as their GameObjects. Next is the only result
        // button kept in a field; Retry and Map are wired but held by no field.
        return result
            .Set("m_ContinuePanel", panel)
            .Set("m_PanelA", panelA)
            .Set("m_PanelB", panelB)
            .Set("m_Animator", panelA.GetComponent<Animator>())
            .Set("m_ProgressGauge", Gauge("ProgressGauge", panelB.transform))
            .Set("m_Ui", ui)
            .Set("m_TxtSuccess", Text("TxtSuccess", ui.transform, "Clear!").gameObject)
            .Set("m_TxtFailure", Text("TxtFailure", ui.transform, "Failed").gameObject)
            .Set("m_ProgressText", Text("Progress", ui.transform))
            .Set("m_ScoreText", Text("Score", ui.transform))
            .Set("m_CrystalText", Text("Crystal", ui.transform))
            .Set("m_Buttons", buttons)
            .Set("m_NextButton", Button("Next", buttons.transform, result.OnNextClick, "Next"));
    }

    static Shop Shop(Transform canvas)
    {
        var go = Ui("Shop", canvas);
        var shop = go.AddComponent<Shop>();
        Text("Title", go.transform);
        // Content sits in a Scroll rect that has no ScrollRect component, unlike ShopB.
        var contentRect = Rect("Content", Rect("Scroll", go.transform));
        var detail = Rect("Detail", go.transform);
        // The buttons are built before the Set chain because they need the shop's handlers; the
        // chain only fills fields.
        Button("OK", detail, shop.OnDetailOkClick, "OK");
        Button("Back", go.transform, shop.OnBack, "Back");
        return shop
            .Set("m_Content", contentRect)
            .Set("m_Wrap", Rect("Wrap", contentRect))
            .Set("m_Progress", Text("Progress", go.transform))
            .Set("m_Detail", detail)
            .Set("m_DetailImage", Image("Image", detail))
            .Set("m_DetailDescription", Text("Description", detail))
            .Set("m_DetailProgress", Text("Progress", detail));
    }

    /// <summary>
    /// ShopB differs from Shop in having a working ScrollRect, separate player and environment
    /// views under its content, and two tabs.
    /// </summary>
    static ShopB ShopB(Transform canvas)
    {
        var go = Ui("ShopB", canvas);
        var shop = go.AddComponent<ShopB>();
        var scroll = Ui("Scroll", go.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
        var contentRect = Rect("Content", scroll.transform);
        // Assigning content tells the ScrollRect which rect to move when scrolled.
        scroll.content = contentRect;
        var detail = Rect("Detail", go.transform);
        Button("OK", detail, shop.OnDetailOkClick, "OK");
        Button("Back", go.transform, shop.OnBack, "Back");
        return shop
            .Set("m_ScrollRect", scroll)
            .Set("m_Content", contentRect)
            .Set("m_PlayeView", Rect("PlayerView", contentRect))
            .Set("m_EnvironmentView", Rect("EnvironmentView", contentRect))
            .Set("m_Progress", Text("Progress", go.transform))
            .Set("m_Detail", detail)
            .Set("m_DetailImage", Image("Image", detail))
            .Set("m_DetailDescription", Text("Description", detail))
            .Set("m_DetailProgress", Text("Progress", detail))
            .Set("m_TabPlayer", Tab("TabPlayer", go.transform))
            .Set("m_TabEnvironment", Tab("TabEnvironment", go.transform));
    }

    /// <summary>
    /// The SkinTabButton is added before its Button so the button can bind tab.OnClick. The button
    /// and the Disable image then go into the tab's own fields.
    /// </summary>
    static SkinTabButton Tab(string name, Transform parent)
    {
        var go = Ui(name, parent);
        var tab = go.AddComponent<SkinTabButton>();
        return tab.Set("m_Button", Button("Button", go.transform, tab.OnClick)).Set("m_Disable", Image("Disable", go.transform));
    }

    static UnlockPopup UnlockPopup(Transform canvas)
    {
        var go = Ui("UnlockPopup", canvas);
        Text("Text", go.transform);
        // The popup's Text child is held by no field, while the Skin image is.
        return go.AddComponent<UnlockPopup>().Set("m_Skin", Image("Skin", go.transform));
    }

    static DebugUI DebugUI(Transform canvas)
    {
        var go = Ui("DebugUI", canvas);
        var debug = go.AddComponent<DebugUI>();
        var patterns = new System.Collections.Generic.List<string>();
        // Pattern0 to Pattern30 gives 31 entries and Environment2 to Environment6 adds 5, so both
        // the background and stage lists get the same 36 options. The Pattern range matches the 31
        // skyboxes that Prefabs registers.
        for (int i = 0; i <= 30; i++) patterns.Add("Pattern" + i);
        for (int i = 2; i <= 6; i++) patterns.Add("Environment" + i);
        // The level list starts with no options.
        debug
            .Set("m_UpBgColorInputField", Ui("UpBgColor", go.transform).AddComponent<InputField>())
            .Set("m_DownBgColorInputField", Ui("DownBgColor", go.transform).AddComponent<InputField>())
            .Set("m_BgPatternList", List("BgPattern", go.transform, patterns))
            .Set("m_StagePatternList", List("StagePattern", go.transform, patterns))
            .Set("m_LevelList", List("Level", go.transform, new string[0]))
            .Set("m_AbTestList", List("AbTest", go.transform, new[] { "Default", "Map2", "PositiveDeath", "ChangeEveryLevel" }));
        // Each pair is a button name and its handler.
        var buttons = new (string, UnityEngine.Events.UnityAction)[]
        {
            ("Close", debug.OnClose), ("NoAds", debug.OnNoAds), ("AddCrystal", debug.OnAddCrystal), ("ToggleUI", debug.OnToggleUI),
            ("Unlock", debug.OnUnlock), ("ResetAll", debug.OnResetAll), ("LevelGo", debug.OnLevel), ("OldLevel", debug.OnOldLevel),
            ("ABTestGo", debug.OnABTest), ("BallMarker", debug.OnBallMarker), ("Reboot", debug.OnReboot), ("Reset", debug.Reset),
        };
        // The name is also the label, so "LevelGo" gives a child LevelGo whose Text child reads
        // LevelGo.
        foreach (var (name, handler) in buttons) Button(name, go.transform, handler, name);
        return debug;
    }

    static Dropdown List(string name, Transform parent, System.Collections.Generic.IEnumerable<string> options)
    {
        var list = Ui(name, parent).AddComponent<Dropdown>();
        // Options are added in order, so the index that the choose command sets is the zero-based
        // position in this sequence.
        foreach (var o in options) list.options.Add(new Dropdown.OptionData(o));
        return list;
    }
}

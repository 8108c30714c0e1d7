/*
 * Reaches parts of GameMain that the normal start path leaves unused by building them by hand on
 * the loaded scene. The tests swap in GameLogicContinuous, open shopB, play the camera overview
 * and instantiate a GoalLight. Content is reread from the GameMain object on each use. Pass feeds
 * Play.PassShape the continuous stage's single active shape and its goal check.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using VLB;
using Xunit;
using static Play;

/// <summary>The parts that ABTest's switches leave off, started directly on the GameMain scene's objects.</summary>
public class SwitchedOffTests
{
    static GameContent Content => Host.Find("GameMain").GetComponent<GameContent>();

    /// <summary>GameMain's logic replaced by the continuous one, as the switch would pick it.</summary>
    static Host Continuous(string dataDir)
    {
        var h = Scene.Load("GameMain", dataDir);
        h.Frames();
        Content.stageBuilder.DestroyStage(Content.stage.gameObject);
        Content.stage = null;
        var logic = new GameLogicContinuous();
        logic.Setup(GameMain.Instance, Content, UserDataUtil.GetCurrentLevel());
        GameMain.Instance.Set("gameLogic", logic);
        h.Frames();
        return h;
    }

    /// <summary>
    /// Single throws unless exactly one active shape is under the stage. Inactive shapes stay as
    /// children.
    /// </summary>
    static StageShape Current(StageContinuous stage) => stage.GetComponentsInChildren<StageShape>().Single();

    /// <summary>Touches the current shape's goal, falls and lands on the next.</summary>
    static void Pass(Host h) =>
        h.PassShape(() => Current(Content.stageContinuous), () => Content.stageContinuous.DetectedTouchingGoal());

    [Fact]
    public void ContinuousModeChainsLevelsBlendsTheSkySavesNewLevelsAndContinuesAfterDeath()
    {
        var h = Continuous(SavedAt(1));
        h.Execute("click Canvas/Hud/SafeArea/btnStart");
        h.Frames();
        var sky = RenderSettings.skybox;
        Assert.Equal(Constant.GetColor("Pattern0"), sky.GetColor("_Color1"));

        // Two passes reach index 2. The third chains level 2 at index 0, keeps two shape objects,
        // shows 2 on the HUD and saves level 2.
        Pass(h);
        Pass(h);
        Assert.Equal(2, Content.stageContinuous.GetCurrentIndex());
        Pass(h);
        Assert.Equal(0, Content.stageContinuous.GetCurrentIndex());
        Assert.Equal(2, Content.stageContinuous.GetComponentsInChildren<StageShape>(true).Length);
        Assert.Equal("2", Text("Canvas/Hud/SafeArea/ProgressGauge/Level"));
        Assert.Equal(2, UserDataUtil.GetCurrentLevel());
        // Thirty frames later the sky's _Color1 has moved from Pattern0 to Pattern1.
        h.Frames(30);
        Assert.Equal(Constant.GetColor("Pattern1"), sky.GetColor("_Color1"));

        Pass(h);
        h.Ball(Current(Content.stageContinuous).transform.position + new Vector3(0, -30, 0));
        // After four passes the score is 4, and the death logs exactly one showInters in 60
        // frames.
        Assert.Single(Regex.Matches(h.Frames(60), "activity: showInters"));
        Assert.Equal("4", Text("Canvas/Result/Ui/Score"));
        // Continue changes nothing while the video is reported unwatched. Once it is watched, play
        // resumes at index 1 with the score kept at 4.
        DalmevanSauce.RewardedVideoWatched = false;
        h.Execute("click Canvas/Result/Continue/ContinueButton");
        h.Frames(60);
        Assert.Equal("4", Text("Canvas/Result/Ui/Score"));
        DalmevanSauce.RewardedVideoWatched = true;
        h.Execute("click Canvas/Result/Continue/ContinueButton");
        h.Frames();
        Assert.Equal(1, Content.stageContinuous.GetCurrentIndex());
        Assert.Equal("4", Text("Canvas/Hud/SafeArea/Score"));

        GameMain.Instance.SetEnvironment(2);
        Assert.Contains(Resources.Load<Material>("Material/Environment2/Gradient"),
            Current(Content.stageContinuous).GetComponentsInChildren<MeshRenderer>().SelectMany(r => r.materials));
    }

    [Fact]
    public void ContinuousModeShowsTheResultAfterTheFinalShape()
    {
        // At level 999, the fifth pass touches a goal that shows the result screen, and the saved
        // level still advances to 1000.
        var h = Continuous(SavedAt(999));
        h.Execute("click Canvas/Hud/SafeArea/btnStart");
        h.Frames();
        for (int i = 0; i < 5; i++) Pass(h);
        h.Frames(60);

        Assert.True(Content.stageContinuous.DetectedTouchingGoal());
        Assert.True(Active("Canvas/Result/Ui"));
        Assert.Equal(1000, UserDataUtil.GetCurrentLevel());
    }

    [Fact]
    public void TheTwoTabShopListsPlayerSkinsSelectsAClearedOneAndShowsALockedOnesDetail()
    {
        var h = Scene.Load("GameMain");
        h.Frames();
        UserDataUtil.SetCrystalNum(5);
        Content.shopB.Show();

        var cells = Host.Find("Canvas/ShopB/Scroll/Content/PlayerView").GetComponentsInChildren<AchievementCell>();
        Assert.Equal(18, cells.Length);
        Assert.Equal("2/18", Text("Canvas/ShopB/Progress"));
        Assert.False(Host.Find("Canvas/ShopB/TabPlayer/Button").GetComponent<Button>().interactable);

        const string Cell = "Canvas/ShopB/Scroll/Content/PlayerView/AchievementCell(Clone)#";
        // The #n suffix picks among same-named cells; #3 is the one checked through cells[2].
        // Selecting it clears cells[0]'s check.
        h.Execute("click " + Cell + "4");
        Assert.Equal("玩 15 场游戏", Text("Canvas/ShopB/Detail/Description"));
        h.Execute("click Canvas/ShopB/Detail/OK");
        h.Execute("click " + Cell + "3");
        Assert.True(cells[2].transform.Find("Check").GetComponent<Image>().enabled);
        Assert.False(cells[0].transform.Find("Check").GetComponent<Image>().enabled);

        h.Execute("click Canvas/ShopB/TabEnvironment/Button");
        // The environment tab has no items, so progress reads 0/0.
        Assert.Equal("0/0", Text("Canvas/ShopB/Progress"));
        Assert.True(Active("Canvas/ShopB/Scroll/Content/EnvironmentView"));
        Assert.False(Active("Canvas/ShopB/Scroll/Content/PlayerView"));

        h.Execute("click Canvas/ShopB/Back");
        h.Frames();
        Assert.False(Active("Canvas/ShopB"));
        Assert.Equal("Player113", Host.Ball().GetComponent<MeshRenderer>().material.name);
    }

    [Fact]
    public void TheOverviewFliesFromTheGoalEndBackToTheFollowPositionAndATapSkipsIt()
    {
        var h = Scene.Load("GameMain");
        h.Frames();
        var camera = Content.camaraControl;
        var follow = camera.transform.position;
        var stage = Content.stage;
        var ball = Host.Ball().transform.position;

        // The camera starts at the goal plus 1.5 times the follow offset and flies back. 145 and
        // 155 frames sit on either side of its end.
        camera.PlayOverview(ball, stage);
        var offset = follow - ball;
        Assert.Equal(stage.GetGoalPosition() + offset * 1.5f, camera.transform.position);
        Assert.False(camera.IsOverviewFinished());
        // 0.1 s, then 0.8 s for each of level 1's three shapes.
        h.Frames(145);
        Assert.False(camera.IsOverviewFinished());
        h.Frames(10);
        Assert.True(camera.IsOverviewFinished());
        Assert.True(Vector3.Distance(follow, camera.transform.position) < 1e-3f);

        camera.PlayOverview(ball, stage);
        h.Frames(10);
        // After 10 frames, ForceFinishOverview snaps the camera to the follow position and marks
        // the overview finished.
        camera.ForceFinishOverview();
        Assert.True(camera.IsOverviewFinished());
        Assert.True(Vector3.Distance(follow, camera.transform.position) < 1e-3f);
    }

    [Fact]
    public void TheGoalLightPulsesAndItsGoalAnimationWidensTheBeam()
    {
        var h = Scene.Load("GameMain");
        var light = Object.Instantiate((GameObject)Resources.Load("FX/GoalLight"));
        var beam = light.GetComponentInChildren<VolumetricLightBeam>();
        h.Frames(90);
        Assert.Equal(1f, beam.alphaInside, 1);
        h.Frames(90);
        Assert.Equal(0.1f, beam.alphaInside, 1);

        float fadeEnd = beam.fadeEnd, angle = beam.spotAngle, y = beam.transform.position.y;
        // After 100 frames the beam's fade end is 20 longer, its spot angle 180 wider, it sits 2.5
        // higher and its colour alpha is 0. Its inner alpha then stays fixed, so the 90-frame
        // pulse seen earlier no longer runs.
        light.GetComponent<GoalLight>().PlayGoalAnimation();
        h.Frames(100);
        Assert.Equal(fadeEnd + 20, beam.fadeEnd, 2);
        Assert.Equal(angle + 180, beam.spotAngle, 2);
        Assert.Equal(y + 2.5f, beam.transform.position.y, 2);
        Assert.Equal(0f, beam.color.a, 3);
        float alpha = beam.alphaInside;
        h.Frames(30);
        Assert.Equal(alpha, beam.alphaInside);
    }
}

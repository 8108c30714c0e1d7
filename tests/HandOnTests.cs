/*
 * Covers continue after death, the no-ads purchase and the debug ball marker in GameMain. Continue
 * depends on the SDK's rewarded-video flag. When the video counts as watched, play resumes at the
 * shape reached with the score kept. When it does not, the failed result shows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>Continue after death, the no-ads button and the debug ball marker.</summary>
public class HandOnTests
{
    [Fact]
    public void ContinueAfterDeathPlaysAVideoAndResumesAtTheShapeReachedWithTheScore()
    {
        var h = Start();
        h.PassShape();
        h.Die();
        var fill = Host.Find("Canvas/Result/Continue/Fill").GetComponent<Image>();
        Assert.True(Active("Canvas/Result/Continue/ContinueButton"));
        // Sixty frames leave the countdown fill partway, neither full nor empty.
        h.Frames(60);
        Assert.InRange(fill.fillAmount, 0.2f, 0.8f);

        var calls = h.Execute("click Canvas/Result/Continue/ContinueButton");
        Assert.Contains("activity: Toast(点击继续)", calls);
        Assert.Contains("sdk: ShowRewardedVideo", calls);
        h.Frames();
        // Continue rebuilds play at shape index 1, the one reached by the pass.
        Assert.Equal(1, BuiltStage.GetCurrentIndex());
        Assert.True(Shape.gameObject.activeSelf);
        Assert.Equal("1", Text("Canvas/Hud/SafeArea/Score"));
        Assert.False(Active("Canvas/Result"));

        h.Execute("click Canvas/Hud/SafeArea/btnStart");
        h.Frames();
        h.Die();
        // With the video marked unwatched, the click ends on the result. It shows score 1 while
        // the saved score is reset to 0.
        DalmevanSauce.RewardedVideoWatched = false;
        h.Execute("click Canvas/Result/Continue/ContinueButton");
        h.Frames();
        Assert.True(Active("Canvas/Result"));
        Assert.Equal("1", Text("Canvas/Result/Ui/Score"));
        Assert.Equal(0, UserDataUtil.GetScore());
    }

    [Fact]
    public void NoAdsAsksToBuyAndTheUnpaidAnswerLeavesTheButtonShown()
    {
        var h = Scene.Load("GameMain");
        h.Frames();
        var log = new List<string>();
        // Debug output is routed into a list for this test and restored to stderr in the finally
        // block, so later tests log as usual.
        Debug.Output = log.Add;
        Debug.unityLogger.logEnabled = true;
        try
        {
            var calls = h.Execute("click Canvas/IdleUI/MainPanel/NoAds");
            Assert.Contains("sdk: PurchaseProduct(removeadsandinfiniteballs)", calls);
        }
        finally
        {
            Debug.Output = System.Console.Error.WriteLine;
        }
        // A declined payment leaves the player non-premium and the button shown.
        Assert.Contains("OnPurchaseFailurePaymentDeclined", log);
        Assert.False(DalmevanSauce.IsPremium());
        Assert.True(Active("Canvas/IdleUI/MainPanel/NoAds"));
    }

    [Fact]
    public void TheBallMarkerFollowsTheBallsScreenPoint()
    {
        var h = Start();
        h.Execute("click Canvas/DebugButton");
        h.Execute("click Canvas/DebugUI/BallMarker");
        // The ball is moved to a chosen point. The marker must sit at that point's screen
        // position, and the ball's own mesh is hidden meanwhile.
        h.Ball(new Vector3(1, -2, 3));
        h.Frames();

        var marker = Host.Find("Canvas/DebugUIOnGame/BallMarker");
        Assert.True(marker.activeInHierarchy);
        Assert.False(Host.Ball().GetComponent<MeshRenderer>().enabled);
        Vector2 expected = Camera.main.WorldToScreenPoint(new Vector3(1, -2, 3));
        Assert.Equal(expected, (Vector2)marker.transform.position);
    }
}

/*
 * State machine for the continuous game mode. ChangeState runs each state's entry actions once,
 * while Update polls in the current state and decides when to move on. A round goes Reset,
 * WaitingToStart, Playing, then Clear or Dead, then Result. From Result it returns to Reset,
 * showing an interstitial first when one is due. The result screen's continue button leads through
 * a rewarded video to Continue, which rebuilds the stage from the current shape. Score, crystals,
 * levels and counters are stored through UserDataUtil, and tempScore carries the score across the
 * Result reset so a continue can restore it.
 */
using UnityEngine;

public class GameLogicContinuous : GameLogicBase
{
  private const int INTERSTITIAL_DURATION = 30; // 広告を出す間隔を秒で指定

  public enum GameState
  {
    None,
    //タイトルとか移動中
    WaitingToStart,
    Playing,
    NextLevel,
    Clear,
    Dead,
    Result,
    Interstitial,
    RewardAdsContinue,
    Continue,
    Reset
  }

  private GameState state = GameState.None;
  private GameMain gameMain = null;
  private GameContent gameContent = null;
  private int level = 1;
  /// <summary>
  /// Set by the HUD start callback and cleared on entering WaitingToStart and Result, so only a
  /// fresh tap counts.
  /// </summary>
  private bool bStartClicked = false;
  private bool bNotification = false;
  private bool bCleared = false;
  /// <summary>
  /// Counts down from 2 in WaitingToStart before the hint appears, and counts up from 0 in Clear
  /// and Dead before Result.
  /// </summary>
  private float waitTime = 0;
  private int tempScore = 0;

  public override int GetLevel ()
  {
    return level;
  }

  public override void Setup (GameMain gameMain, GameContent gameContent, int level)
  {
    this.gameMain = gameMain;
    this.gameContent = gameContent;

    this.gameContent.resultControl.onClickContinue = () =>
    {
      // Only acts while in Result, so stray presses in other states are ignored.
      if (state == GameState.Result)
      {
        ChangeState(GameState.RewardAdsContinue);
      }
    };

    this.gameContent.hud.onClickStart = () =>
    {
      bStartClicked = true;
    };

    // Reset builds the stage and player, then moves straight on to WaitingToStart.
    ChangeState(GameState.Reset);
  }

  /// <summary>
  /// Destroys any previous stage, then builds a new one starting at beginningShapeIndex. The stored
  /// level is capped at MAX_LEVEL first. A nonzero index, as used by Continue, also restores the
  /// HUD progress bar to that shape.
  /// </summary>
  public void Reset (int beginningShapeIndex = 0)
  {

    if (gameContent.stageContinuous != null)
    {
      gameContent.stageBuilder.DestroyStage(gameContent.stageContinuous.gameObject);
    }

    level = UserDataUtil.GetCurrentLevel();
    if (level > Constant.MAX_LEVEL)
    {
      level = Constant.MAX_LEVEL;
    }

    GameObject go = new GameObject("stage");
    gameContent.stageContinuous = go.AddComponent<StageContinuous>();

    gameContent.stageContinuous.Setup(level, beginningShapeIndex, OnShapeChanged, OnLand);

    gameMain.ReCreatePlayer(UserDataUtil.GetPlayerId());

    gameContent.camaraControl.Reset();

    int crystal = UserDataUtil.GetCrystalNum();
    gameContent.hud.Setup(level, gameContent.stageContinuous.GetMaterial(), crystal, UserDataUtil.GetScore());
    if (beginningShapeIndex > 0)
    {
      gameContent.hud.Progress(UserDataUtil.GetScore(), beginningShapeIndex, gameContent.stageContinuous.GetShapeNum());
    }

    gameContent.idleUI.Show();

    gameContent.goalParticle.Stop();
    gameContent.goalParticle.gameObject.SetActive(false);

    gameContent.inputManager.Pause();
    gameContent.resultControl.gameObject.SetActive(false);
  }

  /// <summary>
  /// Re-entering the current state does nothing. Some entry actions call ChangeState again, so
  /// Reset and Continue end in WaitingToStart and a failed rewarded video returns to Result.
  /// </summary>
  public void ChangeState (GameState nextState)
  {
    if (state == nextState)
    {
      return;
    }
    this.state = nextState;

    switch (state)
    {
      case GameState.WaitingToStart:
        Debug.Log("提示 等待开始");
        DalmevanSauce.ShowCrossPromo(null, null);
        gameContent.hud.gameObject.SetActive(true);
        bStartClicked = false;
        bNotification = false;
        waitTime = 2f;
        break;

      case GameState.Playing:
        Debug.Log("提示 开始");
        gameContent.inputManager.Resume();
        gameContent.idleUI.Hide();
        DalmevanSauce.HideCrossPromo();
        if (bNotification)
        {
          gameContent.hud.PlayFadeoutNotificationMessage();
          bNotification = false;
        }
        bCleared = false;
        gameContent.playerControl.GetComponent<Rigidbody>().isKinematic = false;
        gameContent.playerControl.Play();
        DalmevanSauce.OnGameStarted();
        break;

      case GameState.Clear:
        HapticManager.Play(HapticManager.Type.Success);
        gameContent.playerControl.PauseHaptic();

        // The new score logic awards the level number, for example 5 points on level 5; otherwise
        // 1 point.
        int addScore = ABTest.IsNewScoreLogic() ? level : 1;
        UserDataUtil.AddScore(addScore);
        UserDataUtil.IncrementPlayCount();
        UserDataUtil.UpdateConsecutiveDays();
        int shapeNum = gameContent.stageContinuous.GetShapeNum();
        gameContent.hud.Progress(UserDataUtil.GetScore(), shapeNum, shapeNum);

        var pos = gameContent.playerControl.transform.position + new Vector3(0f, 1f, 0f);
        gameContent.hud.PlayGetScoreTextAnimation(pos, addScore);

        gameContent.goalParticle.gameObject.transform.position = gameContent.stageContinuous.GetGoalPosition() + new Vector3(0f, 0.5f, 0f);
        gameContent.goalParticle.gameObject.SetActive(true);
        gameContent.goalParticle.Play();
        if (ABTest.IsFlagAndGoalShinyEnabled())
        {
          gameContent.stageContinuous.PlayGoalLight();
        }

        this.bCleared = true;
        // 次回のレベルを進めておく
        UserDataUtil.SetCurrentLevel(level + 1, false);
        UserDataUtil.ClearCurrentGotCrystal();
        UserDataUtil.IncrementLossesNum();

        DalmevanSauce.OnGameFinished(true, 0);
        waitTime = 0f;
        break;



      case GameState.Dead:

        // Calls showInters on the current Android activity through the Unity player class.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        jo.Call("showInters");

        Debug.Log("提示 死亡");
        gameContent.playerControl.GetComponent<Rigidbody>().isKinematic = true;
        gameContent.inputManager.Pause();
        this.bCleared = false;

        UserDataUtil.IncrementLossesNum();
        UserDataUtil.IncrementPlayCount();
        UserDataUtil.UpdateConsecutiveDays();
        DalmevanSauce.OnGameFinished(false, 0);
        waitTime = 0f;

        break;

      case GameState.Result:

        AndroidJavaClass jc2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo2 = jc2.GetStatic<AndroidJavaObject>("currentActivity");

        // Dead has already asked for it after a death.
        if (bCleared)
        {
          jo2.Call("showInters");
        }

        var achivements = AchievementUtil.UpdateAchievement();
        if (achivements.Count > 0)
        {
          gameContent.unlockPopup.Play(achivements[0].id);
        }
        // Kept before a death resets the score, so a successful rewarded continue or a declined
        // video can put it back.
        tempScore = UserDataUtil.GetScore();
        if (!bCleared)
        {
          UserDataUtil.ResetScore();
        }
        UserDataUtil.Save();

        bStartClicked = false;
        gameContent.playerControl.Stop();

        gameContent.resultControl.gameObject.SetActive(true);
        // The second argument is true when the player got past the first shape or had a score
        // before this result.
        gameContent.resultControl.Show(bCleared, gameContent.stageContinuous.GetCurrentIndex() > 0 || tempScore > 0, false, 1, 1, 1, string.Empty, tempScore, UserDataUtil.GetTempCrystalNum());
        break;

      case GameState.Interstitial:

        DalmevanSauce.ShowInterstitial(() =>
        {
          OnInterstitialDone();
        });
        break;

      case GameState.RewardAdsContinue:

        Debug.Log(" 提示 继续游戏");
        DalmevanSauce.ShowRewardedVideo((flg) =>
        {
          if (flg)
          {
            OnRewardedVideoDone(flg);
          } else
          {
            // Restores the score and re-enters Result. The Result entry actions then run again,
            // saving and resetting the score once more.
            UserDataUtil.SetScore(tempScore);
            ChangeState(GameState.Result);
          }
        });
        break;

      case GameState.Continue:

        // Rebuilds the stage from the shape the player had reached instead of from the start.
        this.Reset(gameContent.stageContinuous.GetCurrentIndex());
        ChangeState(GameState.WaitingToStart);

        break;

      case GameState.Reset:
        this.Reset();
        ChangeState(GameState.WaitingToStart);
        break;
    }
  }

  public override void Update ()
  {
    if (Input.GetKeyDown(KeyCode.Escape)) { return; }

    switch (state)
    {
      case GameState.WaitingToStart:
        Debug.Log("提示 等待游戏开始");
        // The hint fades in once, after waitTime has fallen to zero, which is about 2 seconds
        // after entering WaitingToStart.
        if (!bNotification && waitTime <= 0f)
        {
          gameContent.hud.PlayFadeinNotificationMessage("滑动和倾斜屏幕！");
          bNotification = true;
        }
        if (bStartClicked)
        {
          ChangeState(GameState.Playing);
        }
        waitTime -= Time.deltaTime;
        break;

      case GameState.Playing:
        Debug.Log("提示 游戏");
        //ゴールタッチ判定
        if (gameContent.stageContinuous.DetectedTouchingGoal())
        {
          // Goal contact is checked before death, so touching the goal in the same frame counts as
          // a clear.
          ChangeState(GameState.Clear);
          //死亡判定
        } else if (gameContent.stageContinuous.IsDead())
        {
          ChangeState(GameState.Dead);
        }

        break;

      case GameState.Clear:
        // Waits slightly over 0.1 s of frames after Clear or Dead before showing the result.
        if(waitTime > 0.1f)
        {
          ChangeState(GameState.Result);
        }
        waitTime += Time.deltaTime;
        break;
      case GameState.Dead:
        Debug.Log("提示 结束游戏");
        if (waitTime > 0.1f)
        {
          ChangeState(GameState.Result);
        }
        waitTime += Time.deltaTime;
        break;
      case GameState.Result:
        Debug.Log("提示 游戏结果");
        // Taps made while the result animation plays are discarded.
        if (gameContent.resultControl.IsPlaying())
        {
          bStartClicked = false;
        } else if (bStartClicked)
        {
          if (ShouldDisplayInterstitial())
          {
            ChangeState(GameState.Interstitial);
          } else
          {
            ChangeState(GameState.Reset);
          }
        }

        break;
    }
  }

  /// <summary>
  /// Due after 3 or more recorded losses, or when no ad has completed yet (stored time 0).
  /// Otherwise it is due once 30 seconds have passed: with last completion at 1000, it is false at
  /// time 1029 and true at 1030.
  /// </summary>
  private bool ShouldDisplayInterstitial ()
  {
    if (UserDataUtil.GetLossesNum() >= 3)
    {
      return true;
    }

    int lastAdsCompletedAt = UserDataUtil.GetLastAdsCompletedAt();
    return lastAdsCompletedAt == 0 || lastAdsCompletedAt + INTERSTITIAL_DURATION <= UserDataUtil.UnixTimestamp();
  }

  private void OnShapeChanged (StageShape shape)
  {
    // Passes the new shape's transform to the input manager, or null when there is no shape.
    gameContent.inputManager.SetTargetShape(shape != null ? shape.transform : null);
  }

  private void OnLand (int level, int index, int num)
  {
    int addScore = ABTest.IsNewScoreLogic() ? level : 1;
    UserDataUtil.AddScore(addScore);
    HapticManager.Play(HapticManager.Type.Midium);
    // A reported level different from the stored one means the player landed on a new level. The
    // HUD is rebuilt for it instead of just advancing progress, and the level is then saved below.
    if (UserDataUtil.GetCurrentLevel() != level)
    {
      int crystal = UserDataUtil.GetCrystalNum();
      gameContent.hud.Setup(level, gameContent.stageContinuous.GetMaterial(), crystal, UserDataUtil.GetScore());
    } else
    {
      gameContent.hud.Progress(UserDataUtil.GetScore(), index, num);
    }

    var pos = gameContent.playerControl.transform.position + new Vector3(0f, 1f, 0f);
    gameContent.hud.PlayGetScoreTextAnimation(pos, addScore);
    if (UserDataUtil.GetCurrentLevel() != level)
    {
      UserDataUtil.SetCurrentLevel(level, false);
      UserDataUtil.ClearCurrentGotCrystal();
      UserDataUtil.Save();
    }
  }

  public override void OnUpdatedEnvironment (int environmentId)
  {

  }
  /// <summary>
  /// Clears the loss counter and stamps the ad time so ShouldDisplayInterstitial waits again, then
  /// starts a new round.
  /// </summary>
  private void OnInterstitialDone () {
    UserDataUtil.ResetLossesNum();
    UserDataUtil.RefreshLastAdsCompletedAt();
    UserDataUtil.Save();

    ChangeState(GameState.Reset);
  }
  private void OnRewardedVideoDone (bool flg) {
    if (flg)
    {
      // Resets the ad counters as after an interstitial and restores the score kept in tempScore
      // before continuing.
      UserDataUtil.ResetLossesNum();
      UserDataUtil.RefreshLastAdsCompletedAt();
      UserDataUtil.SetScore(tempScore);
      ChangeState(GameState.Continue);
    } else
    {
      ChangeState(GameState.Result);
    }
  }
}

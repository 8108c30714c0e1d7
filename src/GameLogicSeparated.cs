/*
 * Runs one level at a time as a state machine. Setup wires the UI callbacks and enters Reset,
 * which rebuilds the stage and player. Play then goes through Overview, WaitingToStart and Playing
 * to Clear or Dead, and both lead to Result. ChangeState does each state's one-time entry work,
 * while Update checks every frame for the conditions that move to the next state. From Result, the
 * button handlers choose Interstitial, RewardAdsContinue or Reset, and Map loads another scene.
 * m_Level holds the level to build next, m_TempLevel the level being played, and bCleared the
 * outcome that Result and the interstitial rule read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameLogicSeparated : GameLogicBase
{
    /// <summary>
    /// Minimum gap between interstitials. IsOverInterstitialDuration compares it with
    /// UserDataUtil.UnixTimestamp in the same units.
    /// </summary>
    private const int INTERSTITIAL_DURATION = 30;

    /// <summary>
    /// Starts as None so the first ChangeState(Reset) from Setup is not dropped by the same-state
    /// check.
    /// </summary>
    private GameState state = GameState.None;
    private GameMain gameMain;
    private GameContent gameContent;
    /// <summary>
    /// Level to build on the next Reset. Clear advances it, and Retry or Next set it from
    /// m_TempLevel.
    /// </summary>
    private int m_Level; //Lv.
    /// <summary>
    /// Snapshot of the level taken in Reset. Result, Retry and Next still know the played level
    /// after Clear has incremented m_Level.
    /// </summary>
    private int m_TempLevel;
    /// <summary>
    /// Set by the HUD start button. Overview uses it to skip the fly-over, WaitingToStart uses it
    /// to begin play, and it is cleared on entering those states and Result.
    /// </summary>
    private bool bStartClicked; //プレイスタートリングクリック
    private bool bNotification;
    /// <summary>
    /// Outcome of the last attempt. Clear sets it, Playing and Dead clear it, and Result and
    /// ShouldDisplayInterstitial read it.
    /// </summary>
    private bool bCleared;  //クリア
    /// <summary>
    /// Counts down from 2 in WaitingToStart before the hint appears, and counts up from 0 in Clear
    /// and Dead until Result.
    /// </summary>
    private float waitTime;
    /// <summary>
    /// Score captured on entering Result, before a failed attempt resets it, so the result screen
    /// and a rewarded continue can still use it.
    /// </summary>
    private int tempScore;

    private List<Constant.AchievementData> m_EnvironmentList;
    /// <summary>
    /// Position in m_EnvironmentList chosen with the idle screen's left and right buttons; it wraps
    /// at both ends.
    /// </summary>
    private int m_EnvironmentIndex;
    /// <summary>
    /// Whether the selected environment is unlocked. While it is false, WaitingToStart discards
    /// start clicks.
    /// </summary>
    private bool m_bCanStart;

    public enum GameState
    {
        None,
        Overview,
        WaitingToStart,
        Playing,
        Clear,
        Dead,
        Result,
        Interstitial,
        RewardAdsContinue,
        Continue,
        Reset,
        Map,
    }

    public override int GetLevel()
    {
        return m_Level;
    }

    /// <summary>
    /// Must run before Update. It stores the shared GameMain and GameContent, binds the UI
    /// callbacks to this instance, loads the environment list and enters Reset, which builds the
    /// first stage.
    /// </summary>
    public override void Setup(GameMain gameMain, GameContent gameContent, int level)
    {
        m_Level = level; //Lv.

        this.gameMain = gameMain;
        this.gameContent = gameContent;

        // The result canvas renders through a camera when either test variant is on, and as an
        // overlay otherwise.
        gameContent.resultControl.GetComponent<Canvas>().renderMode = ABTest.IsPositiveDeath() || ABTest.IsNewScoreLogic() ? RenderMode.ScreenSpaceCamera : RenderMode.ScreenSpaceOverlay;

        gameContent.idleUI.onClickLeft = this.OnLeftClick;
        gameContent.idleUI.onClickRight = this.OnRightClick;
        gameContent.resultControl.onClickContinue = this.OnContinueClick;
        gameContent.resultControl.onClickNext = this.OnNextClick;
        gameContent.resultControl.onClickRetry = this.OnRetryClick;
        // Each map button acts only in the state whose screen shows it, so taps in any other state
        // do nothing.
        gameContent.resultControl.onClickMap = () =>
        {
            if (state == GameState.Result)
            {
                ChangeState(GameState.Map);
            }
        };
        gameContent.idleUI.onClickMap = () =>
        {
            if (state == GameState.WaitingToStart)
            {
                ChangeState(GameState.Map);
            }
        };
        // The start button only raises a flag, which Update consumes in Overview or
        // WaitingToStart.
        gameContent.hud.onClickStart = () => { bStartClicked = true; };

        m_EnvironmentList = Constant.GetEnvironmentDataList();
        m_EnvironmentIndex = 0;

        //探索パートリセット
        ChangeState(GameState.Reset);
    }

    /// <summary>
    /// Tears down the stage and rebuilds it for m_Level, starting at beginningShapeIndex. It then
    /// recreates the player, resets the camera and HUD, and leaves input paused until Playing. A
    /// continue passes the current shape index with bContinue true, so the attempt resumes
    /// mid-level.
    /// </summary>
    private void Reset(int beginningShapeIndex = 0, bool bContinue = false)
    {
        //ステージ削除
        if (gameContent.stage != null)
        {
            // The old stage is destroyed first so only one stage exists after Build.
            gameContent.stageBuilder.DestroyStage(gameContent.stage.gameObject);
        }

        //Lv制限
        if (ABTest.IsMapEnabled())
        {
            // Clamps the level to the active mode's cap. For example, a saved level above
            // MAX_LEVEL_MAP becomes MAX_LEVEL_MAP when the map is on.
            if (m_Level > Constant.MAX_LEVEL_MAP)
            {
                m_Level = Constant.MAX_LEVEL_MAP;
            }
        }
        else
        {
            if (m_Level > Constant.MAX_LEVEL)
            {
                m_Level = Constant.MAX_LEVEL;
            }
        }

        // Taken after clamping, so m_TempLevel names the level actually built.
        m_TempLevel = m_Level;

        //一時Lv.
        if (ABTest.IsMapEnabled() || ABTest.IsMap2Enabled())
        {
            // A continue keeps the temporary level data from the interrupted attempt instead of
            // preparing it afresh.
            if (!bContinue)
            {
                UserDataUtil.PrepareTempUserLevelData(m_Level);
            }
        }

        //探索パートに移動
        int environmentId = UserDataUtil.GetEnvironmentId();
        // The default environment takes its look from the level. Any other id maps to a name such
        // as "Environment3" for id 3.
        string pattern = environmentId == Constant.DEFAULT_ENVIRONMENT_ID ? StageBuilder.GetMaterialType(m_Level) : "Environment" + environmentId;
        GameObject stageObject = gameContent.stageBuilder.Build(m_Level, beginningShapeIndex, ABTest.IsOverviewOfLevelEnabled(), pattern, OnShapeChanged, OnLand);

        //探索パート生成
        gameContent.stage = stageObject.GetComponent<Stage>();

        // Ids above the default switch the camera's environment. The default id, or a lower one,
        // applies the pattern instead.
        if (environmentId > Constant.DEFAULT_ENVIRONMENT_ID)
        {
            gameContent.camaraControl.SetEnvironment(environmentId);
        }
        else
        {
            gameContent.camaraControl.SetPattern(pattern);
        }

        //プレイヤー生成
        gameMain.ReCreatePlayer(UserDataUtil.GetPlayerId());

        //カメラのリセット
        gameContent.camaraControl.Reset();

        //UI
        if (ABTest.IsMapEnabled() || ABTest.IsMap2Enabled())
        {
            // Map modes show the crystals of this attempt; other modes show the total crystal
            // count.
            gameContent.hud.Setup(m_Level, gameContent.stage.GetMaterial(), UserDataUtil.GetTempCrystalNum(), UserDataUtil.GetScore());
        }
        else
        {
            gameContent.hud.Setup(m_Level, gameContent.stage.GetMaterial(), UserDataUtil.GetCrystalNum(), UserDataUtil.GetScore());
        }

        // On a continue, the progress bar starts at the resumed shape instead of empty.
        if (beginningShapeIndex > 0)
        {
            gameContent.hud.Progress(UserDataUtil.GetScore(), beginningShapeIndex, gameContent.stage.GetShapeNum());
        }

        gameContent.idleUI.Show();

        //クリア時のパーティクル削除
        gameContent.goalParticle.Stop();
        gameContent.goalParticle.gameObject.SetActive(false);

        if (ABTest.IsPositiveDeath())
        {
            gameContent.resultParticle.Stop();
            gameContent.resultParticle.gameObject.SetActive(false);
        }

        //操作停止
        gameContent.inputManager.Pause();

        //リザルト画面を削除
        gameContent.resultControl.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does a state's entry work once, and returns early when already in that state, so repeated
    /// triggers from Update do nothing. state is assigned before the switch, so the nested
    /// ChangeState calls below (Reset to Overview, Overview or Continue to WaitingToStart) see the
    /// new state and are not dropped.
    /// </summary>
    private void ChangeState(GameState nextState)
    {
        if (state == nextState)
        {
            return;
        }

        state = nextState;

        switch (state)
        {
            case GameState.Overview:
                // Only levels 6 and up get the camera fly-over when it is enabled. For example,
                // level 5 goes straight to WaitingToStart.
                if (ABTest.IsOverviewOfLevelEnabled() && m_Level >= 6)
                {
                    // Cleared so that only a tap made during the fly-over skips it.
                    bStartClicked = false;
                    gameContent.camaraControl.PlayOverview(gameContent.playerControl.transform.position, gameContent.stage);
                }
                else
                {
                    //スタート待ち
                    ChangeState(GameState.WaitingToStart);
                }
                break;

            case GameState.WaitingToStart:
                {
                    // Calls a method by name on the current Android activity through Unity's
                    // player class.
                    var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    var activity = up.GetStatic<AndroidJavaObject>("currentActivity");
                    activity.Call("set_unity");
                }

                DalmevanSauce.ShowCrossPromo();

                gameContent.hud.gameObject.SetActive(true);

                // Decides m_bCanStart for the selected environment before any start click is
                // accepted.
                ShowUnlockConditionIfNeed();

                bStartClicked = false;
                bNotification = false;
                // Delays the fade-in hint by 2; Update counts this down.
                waitTime = 2.0f;
                break;

            case GameState.Playing:
                {
                    var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    var activity = up.GetStatic<AndroidJavaObject>("currentActivity");
                    activity.Call("close_unity");
                }

                //プレイヤーを操作可能にする
                gameContent.inputManager.Resume();

                gameContent.idleUI.Hide();

                DalmevanSauce.HideCrossPromo();

                // If the hint already faded in during WaitingToStart, it is faded out now.
                if(bNotification)
                {
                    gameContent.hud.PlayFadeoutNotificationMessage();
                    bNotification = false;
                }

                // Cleared here so a true value from an earlier clear cannot carry into this
                // attempt's Result.
                bCleared = false;

                //物理演算
                gameContent.playerControl.GetComponent<Rigidbody>().isKinematic = false;

                //プレイヤー再生
                gameContent.playerControl.Play();

                DalmevanSauce.OnGameStarted();
                break;

            case GameState.Clear:
                //サウンド
                HapticManager.Play(HapticManager.Type.Success);

                //バイブレーション停止
                gameContent.playerControl.PauseHaptic();

                //point
                int point = !ABTest.IsNewScoreLogic() ? 1 : m_Level;
                // point is 1, or the level number under the new scoring. For example, clearing
                // level 7 gives 7 points, because m_Level is incremented only further down.
                UserDataUtil.AddScore(point);

                //play count
                UserDataUtil.IncrementPlayCount();

                //consecutive
                UserDataUtil.UpdateConsecutiveDays();

                //HUD
                int shapeNum = gameContent.stage.GetShapeNum();
                // Passing the shape count as both index and count fills the progress bar
                // completely.
                gameContent.hud.Progress(UserDataUtil.GetScore(), shapeNum, shapeNum);
                Vector3 scorePos = gameContent.playerControl.transform.position + new Vector3(0.0f, 1.0f, 0.0f);
                gameContent.hud.PlayGetScoreTextAnimation(scorePos, point);

                //パーティクル生成
                gameContent.goalParticle.gameObject.transform.position = gameContent.stage.GetGoalPosition() + new Vector3(0.0f, 0.5f, 0.0f);
                gameContent.goalParticle.gameObject.SetActive(true);
                gameContent.goalParticle.Play();

                //シャイニー
                if(ABTest.IsFlagAndGoalShinyEnabled())
                {
                    gameContent.stage.PlayGoalLight();
                }

                // Set before the increment so Result and ShouldDisplayInterstitial see the clear.
                bCleared = true;

                // m_Level now names the next level and is persisted, while m_TempLevel still holds
                // the cleared one.
                m_Level++;
                UserDataUtil.SetCurrentLevel(m_Level);

                UserDataUtil.ClearCurrentGotCrystal();

                //失敗数
                UserDataUtil.IncrementLossesNum();

                if (ABTest.IsMapEnabled() || ABTest.IsMap2Enabled())
                {
                    // Map modes commit the attempt's temporary level data only on a clear.
                    UserDataUtil.FixTempUserLevelData();
                }

                DalmevanSauce.OnGameFinished(true, 0.0f);

                Dictionary<string, object> param = new Dictionary<string, object>();
                // Reports the cleared level, which is one below the already incremented m_Level.
                param["level"] = m_Level - 1;
                DalmevanSauce.TrackCustomEvent("Level Complete", param);

                // クリアからリザルトに遷移するまで
                waitTime = 0.0f;

                break;

            case GameState.Dead:
                // Multiples of 3 above 3 take the first call, for example 6 and 9. Levels 3, 4 and
                // 5 take the second.
                if (m_Level % 3 == 0 && m_Level > 3)
                {
                    var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    var activity = up.GetStatic<AndroidJavaObject>("currentActivity");
                    activity.Call("showVideo");
                }
                else
                {
                    var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    var activity = up.GetStatic<AndroidJavaObject>("currentActivity");
                    activity.Call("showInters");
                }

                //物理演算停止
                gameContent.playerControl.GetComponent<Rigidbody>().isKinematic = true;

                //操作停止
                gameContent.inputManager.Pause();

                // The kinematic body and paused input set here freeze the player where it failed.
                // bCleared false makes Result treat the attempt as lost.
                bCleared = false;

                //失敗数
                UserDataUtil.IncrementLossesNum();

                //play count
                UserDataUtil.IncrementPlayCount();

                //consecutive
                UserDataUtil.UpdateConsecutiveDays();

                DalmevanSauce.OnGameFinished(false, 0.0f);

                // 死んでからリザルトに遷移するまで
                waitTime = 0.0f;
                break;

            case GameState.Result:
                // Same level rule as in Dead, asked here only after a clear; Dead asked after a
                // death.
                if (bCleared)
                {
                    if (m_Level % 3 == 0 && m_Level > 3)
                    {
                        var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                        var activity = up.GetStatic<AndroidJavaObject>("currentActivity");
                        activity.Call("showVideo");
                    }
                    else
                    {
                        var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                        var activity = up.GetStatic<AndroidJavaObject>("currentActivity");
                        activity.Call("showInters");
                    }
                }

                //新規クリアの報酬
                var clearedList = AchievementUtil.UpdateAchievement();
                // Only the first newly cleared achievement is shown in the popup.
                if (clearedList.Count > 0)
                {
                    gameContent.unlockPopup.Play(clearedList[0].id);
                }

                //得点数保存
                tempScore = UserDataUtil.GetScore();

                //得点数リセット
                if (!bCleared)
                {
                    // The score was copied into tempScore first, so after it is reset on a failure
                    // the result screen can still show it and a continue can restore it.
                    UserDataUtil.ResetScore();
                }

                // Persists the score, level and counters written during Clear or Dead.
                UserDataUtil.Save();

                bStartClicked = false;

                //プレイヤー停止
                gameContent.playerControl.Stop();

                //リザルトを描画
                gameContent.resultControl.gameObject.SetActive(true);
                {
                    int shapeCount = gameContent.stage.GetShapeNum();
                    // A clear shows full progress; a failure shows the shape the player reached.
                    int shapeIndex = !bCleared ? gameContent.stage.GetCurrentIndex() : shapeCount;

                    if (ABTest.IsMapEnabled())
                    {
                        int tempLvNext = m_TempLevel + 1;
                        // Next is offered only if the following level is unlocked and within the
                        // cap. For example, played level 4 with current level 5 gives true while
                        // MAX_LEVEL_MAP is at least 5.
                        bool bNext = tempLvNext <= UserDataUtil.GetCurrentLevel() && tempLvNext <= Constant.MAX_LEVEL_MAP;
                        gameContent.resultControl.Show(bCleared, true, bNext, m_TempLevel, shapeIndex, shapeCount, gameContent.stage.GetMaterial(), tempScore, UserDataUtil.GetTempCrystalNum());
                    }
                    else if(ABTest.IsMap2Enabled())
                    {
                        int tempLvNext = m_TempLevel + 1;
                        // Same rule as above, with MAX_LEVEL as the cap for the second map mode.
                        bool bNext = tempLvNext <= UserDataUtil.GetCurrentLevel() && tempLvNext <= Constant.MAX_LEVEL;
                        gameContent.resultControl.Show(bCleared, true, bNext, m_TempLevel, shapeIndex, shapeCount, gameContent.stage.GetMaterial(), tempScore, UserDataUtil.GetTempCrystalNum());
                    }
                    else
                    {
                        // Without a map, Next is never offered. The flag is true when the player
                        // got past the first shape or has any score.
                        bool bIncludedClear = gameContent.stage.GetCurrentIndex() > 0 || tempScore > 0;
                        gameContent.resultControl.Show(bCleared, bIncludedClear, false, m_TempLevel, shapeIndex, shapeCount, gameContent.stage.GetMaterial(), tempScore, UserDataUtil.GetTempCrystalNum());
                    }
                }

                if (ABTest.IsPositiveDeath())
                {
                    // The result particle starts half a second after the result screen opens.
                    DOVirtual.DelayedCall(0.5f, () =>
                    {
                        gameContent.resultParticle.gameObject.SetActive(true);
                        gameContent.resultParticle.Play();
                    });
                    gameContent.hud.SetStartButtonEnabled(false);
                    gameContent.hud.gameObject.SetActive(false);
                }

                if (ABTest.IsNewScoreLogic())
                {
                    // Under the new scoring, the HUD shows the best score and keeps the start
                    // button off while the result is up.
                    gameContent.hud.ReflectBestScore(UserDataUtil.GetBestScore());
                    gameContent.hud.SetStartButtonEnabled(false);
                }
                break;

            case GameState.Interstitial:
                Debug.Log("Show Interstitial");

                // Reset runs only from the ad's completion callback, so the next stage is built
                // after the interstitial ends.
                DalmevanSauce.ShowInterstitial(() =>
                {
                    UserDataUtil.ResetLossesNum();
                    UserDataUtil.RefreshLastAdsCompletedAt();
                    UserDataUtil.Save();
                    ChangeState(GameState.Reset);
                });
                break;

            case GameState.RewardAdsContinue:
                // A declined or failed video returns to Result.
                DalmevanSauce.ShowRewardedVideo((flg) =>
                {
                    if (flg)
                    {
                        UserDataUtil.ResetLossesNum();
                        UserDataUtil.RefreshLastAdsCompletedAt();
                        UserDataUtil.SetScore(tempScore);
                        ChangeState(GameState.Continue);
                    }
                    else
                    {
                        UserDataUtil.SetScore(tempScore);
                        ChangeState(GameState.Result);
                    }
                });
                break;

            case GameState.Continue:
                // The current index is read before Reset destroys the stage, since arguments are
                // evaluated first. bContinue keeps the temporary level data.
                Reset(gameContent.stage.GetCurrentIndex(), true);
                ChangeState(GameState.WaitingToStart);
                break;

            case GameState.Reset:
                Reset();
                // After rebuilding, Overview either plays the fly-over or falls through to
                // WaitingToStart.
                ChangeState(GameState.Overview);
                break;

            case GameState.Map:
                // The second map mode loads its own scene; otherwise the first map scene loads.
                if (ABTest.IsMap2Enabled())
                {
                    SceneManager.LoadScene("Map2");
                }
                else
                {
                    SceneManager.LoadScene("Map");
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Called every frame by GameMain; it checks the conditions for leaving the current state.
    /// Nothing runs in a frame where Escape goes down.
    /// </summary>
    public override void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            return;
        }

        switch (state)
        {
            case GameState.Overview:
                if (bStartClicked)
                {
                    gameContent.camaraControl.ForceFinishOverview();
                }

                // A start tap forces the fly-over to end, and once it has ended the stage is set
                // to its current shape.
                if (gameContent.camaraControl.IsOverviewFinished())
                {
                    gameContent.stage.ActivateCurrentShapeAndDeactivateOthers();
                    ChangeState(GameState.WaitingToStart);
                }
                break;

            case GameState.WaitingToStart:
                // The hint appears once the 2 wait has run out, and stays flagged until Playing
                // fades it out.
                if (!bNotification && waitTime <= 0.0f)
                {
                    gameContent.hud.PlayFadeinNotificationMessage("滑动和倾斜屏幕！");
                    bNotification = true;
                }

                // While the environment is locked, start taps are thrown away. The return also
                // skips the countdown below, so the hint timer runs only while unlocked.
                if (!m_bCanStart)
                {
                    //解放不能
                    bStartClicked = false;
                    return;
                }

                if (bStartClicked)
                {
                    ChangeState(GameState.Playing);
                }

                waitTime -= Time.deltaTime;
                break;

            case GameState.Playing:
                //到着判定
                if (gameContent.stage.DetectedTouchingGoal())
                {
                    // The goal is checked before death, so touching the goal in a frame where the
                    // player also dies counts as a clear.
                    ChangeState(GameState.Clear);
                }
                else if (gameContent.stage.IsDead())
                {
                    ChangeState(GameState.Dead);
                }
                break;

            case GameState.Clear:
                // waitTime starts at 0 on entry and is tested before the frame time is added.
                // Result therefore comes once more than 0.1 has passed, about seven frames at 60
                // fps.
                if (waitTime > 0.1f)
                {
                    ChangeState(GameState.Result);
                }

                waitTime += Time.deltaTime;
                break;

            case GameState.Dead:
                // Same delay as Clear, applied after a death.
                if (waitTime > 0.1f)
                {
                    ChangeState(GameState.Result);
                }

                waitTime += Time.deltaTime;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Handles Next on the result screen and ignores it in any other state.
    /// </summary>
    private void OnNextClick()
    {
        Debug.Log("提示 下一关");

        if (state != GameState.Result)
        {
            return;
        }

        // 1つ進む
        if (ABTest.IsMapEnabled() || ABTest.IsMap2Enabled())
        {
            // Map modes step from the played level; in other modes m_Level was already advanced in
            // Clear.
            m_Level = m_TempLevel + 1;
        }

        // Both paths end in Reset; the interstitial path reaches it only after the ad closes.
        if (ShouldDisplayInterstitial())
        {
            ChangeState(GameState.Interstitial);
        }
        else
        {
            ChangeState(GameState.Reset);
        }
    }

    private void OnRetryClick()
    {
        Debug.Log("提示 重新开始");

        if (state != GameState.Result)
        {
            return;
        }
        //やり直し
        m_Level = m_TempLevel;

        // m_Level was restored to the played level just above. This undoes Clear's increment in
        // memory, while the saved current level stays advanced.
        if (ShouldDisplayInterstitial())
        {
            ChangeState(GameState.Interstitial);
        }
        else
        {
            ChangeState(GameState.Reset);
        }
    }

    /// <summary>
    /// Acts only from Result, where the rewarded video decides between Continue and Result.
    /// </summary>
    public void OnContinueClick()
    {
        Debug.Log("提示 继续");

        if (state != GameState.Result)
        {
            return;
        }

        ChangeState(GameState.RewardAdsContinue);
    }

    public void OnMapClick()
    {
        Debug.Log("提示 地图");
        if(state != GameState.Result)
        {
            return;
        }
    }

    /// <summary>
    /// After Next or Retry, decides by test variant whether an interstitial plays before the reset.
    /// m_Level has already been set for the coming level when this runs.
    /// </summary>
    bool ShouldDisplayInterstitial()
    {
        if(ABTest.IsIntrAdsFreq1())
        {
            // After a clear followed by Next, m_Level - 1 is the cleared level. Clearing 4 gives
            // (5 - 1) % 2 == 0, so an ad plays; clearing 5 gives none. Failures never qualify
            // here.
            if (bCleared && (m_Level - 1) % 2 == 0)
            {
                return true;
            }
        }
        else if (ABTest.IsIntrAdsFreq2())
        {
            // Up to level 20 the time gap decides; above level 20 the every-other-clear rule
            // applies.
            if (m_Level <= 20)
            {
                if(IsOverInterstitialDuration())
                {
                    return true;
                }
            }
            else
            {
                if (bCleared && (m_Level - 1) % 2 == 0)
                {
                    return true;
                }
            }
        }
        else
        {
            // Three or more counted losses since the last ad force one; otherwise the time gap
            // decides.
            if (UserDataUtil.GetLossesNum() >= 3) //失敗数N回でインスタンス広告表示
                return true;

            if (IsOverInterstitialDuration())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True once INTERSTITIAL_DURATION has passed since the last completed ad. For example, with
    /// last 1000 it is false at 1020 (1030 &gt; 1020) and true from 1030. A stored value of 0 gives
    /// false.
    /// </summary>
    bool IsOverInterstitialDuration()
    {
        int lastAdsTimestamp = UserDataUtil.GetLastAdsCompletedAt();
        if (lastAdsTimestamp == 0 || lastAdsTimestamp + INTERSTITIAL_DURATION> UserDataUtil.UnixTimestamp()) //Nseconds
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Stage callback for a change of active shape. Input is aimed at that shape's transform, or at
    /// nothing when the shape is null.
    /// </summary>
    private void OnShapeChanged(StageShape shape)
    {
        gameContent.inputManager.SetTargetShape(shape != null ? shape.transform : null);
    }

    /// <summary>
    /// Stage callback for each landing. It adds points by the same rule as Clear (1 or the level)
    /// and moves the HUD bar to index out of num.
    /// </summary>
    private void OnLand(int index, int num)
    {
        int point = !ABTest.IsNewScoreLogic() ? 1 : m_Level;

        UserDataUtil.AddScore(point);
        HapticManager.Play(HapticManager.Type.Midium);

        gameContent.hud.Progress(UserDataUtil.GetScore(),index, num);
        Vector3 pos = gameContent.playerControl.transform.position + new Vector3(0.0f, 1.0f, 0.0f);
        gameContent.hud.PlayGetScoreTextAnimation(pos, point);
    }

    /// <summary>
    /// Sets m_bCanStart for the environment at m_EnvironmentIndex. Without the new-skin test every
    /// environment is playable. An unlocked environment hides the condition and becomes the saved
    /// environment. A locked one blocks start and shows its achievement text and progress rate,
    /// fading out any start hint.
    /// </summary>
    private void ShowUnlockConditionIfNeed()
    {
        Debug.Log("提示 未解锁皮肤");

        if (!ABTest.IsNewSkin())
        {
            m_bCanStart = true;
            return;
        }

        var data = m_EnvironmentList[m_EnvironmentIndex];
        var userData = UserDataUtil.GetUserAchievement(data.id);

        if (userData.bClear)
        {
            m_bCanStart = true;
            gameContent.idleUI.HideUnlockCondition();

            UserDataUtil.SetEnvironmentId(data.itemId);
        }
        else
        {
            m_bCanStart = false;
            string description = AchievementUtil.GetDescription(data.id);
            float rate = AchievementUtil.GetProgressRate(data.id);
            gameContent.hud.PlayFadeoutNotificationMessage();
            gameContent.idleUI.ShowUnlockCondition(description, rate);
        }
    }

    /// <summary>
    /// Moves the index to the entry whose itemId matches, keeping the current index when none
    /// matches, then re-checks whether start is allowed.
    /// </summary>
    public override void OnUpdatedEnvironment(int environmentId)
    {
        for (int i = 0; i < m_EnvironmentList.Count; ++i)
        {
            if (m_EnvironmentList[i].itemId == environmentId)
            {
                m_EnvironmentIndex = i;
                break;
            }
        }
            
        ShowUnlockConditionIfNeed();
    }

    /// <summary>
    /// Steps to the previous environment and wraps from 0 to the last entry; with four entries, 0
    /// becomes 3.
    /// </summary>
    private void OnLeftClick()
    {
        if (!ABTest.IsNewSkin())
        {
            return;
        }

        if (m_EnvironmentList.Count == 0)
        {
            return;
        }

        m_EnvironmentIndex--;

        if (m_EnvironmentIndex < 0)
        {
            m_EnvironmentIndex = m_EnvironmentList.Count - 1;
        }

        var data = m_EnvironmentList[m_EnvironmentIndex];
        // GameMain.SetEnvironment applies the look and calls back into OnUpdatedEnvironment, which
        // finds this same index and re-checks the unlock. The call below checks it once more.
        GameMain.Instance.SetEnvironment(data.itemId);
        ShowUnlockConditionIfNeed();
    }

    /// <summary>
    /// Steps to the next environment and wraps from the last entry back to 0; with four entries, 3
    /// becomes 0.
    /// </summary>
    private void OnRightClick()
    {
        if (!ABTest.IsNewSkin())
        {
            return;
        }

        if (m_EnvironmentList.Count == 0)
        {
            return;
        }

        m_EnvironmentIndex++;

        if (m_EnvironmentIndex >= m_EnvironmentList.Count)
        {
            m_EnvironmentIndex = 0;
        }

        var data = m_EnvironmentList[m_EnvironmentIndex];
        GameMain.Instance.SetEnvironment(data.itemId);
        ShowUnlockConditionIfNeed();
    }            
}

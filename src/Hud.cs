/*
 * Drives the in-game HUD: score, best score, crystal count, progress gauge, start button, a fading
 * notification line and the floating score popup. Awake finds each element by a fixed path under
 * SafeArea, so Setup and the other methods depend on Awake having run and on that hierarchy. Start
 * clicks go out through the onClickStart action.
 */
using System;
using DG.Tweening.Core.Easing;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Hud : MonoBehaviour
{
    public Action onClickStart { get; set; }

    struct ViewInfo
    {
        public Text notificationText;

        public GameObject Time;
    }

    /// <summary>
    /// Seconds used for both the fade-in and the fade-out of the notification text.
    /// </summary>
    const float NOTIFICATION_FADE_DURATION = 0.5f;

    ViewInfo viewInfo;

    ProgressGauge m_ProgressGauge;
    Text m_Score;
    Text m_BestScore;
    Text m_CrystalText;
    RectTransform m_Crystal;
    GetScoreTextAnimation m_GetScoreAnimation;
    RectTransform m_ButtonStart;

    /// <summary>
    /// Resets the HUD for a round: shows the given score, blanks the best score until
    /// ReflectBestScore fills it, and re-enables the start button.
    /// </summary>
    public void Setup(int level, string material, int crystalNum, int score)
    {
        m_Score.text = $"{score}";
        m_BestScore.text = string.Empty;
        m_ProgressGauge.Setup(level, material);
        SetCrystalNum(crystalNum);
        SetStartButtonEnabled(true);
    }

    void Awake()
    {
        m_Score = transform.Find("SafeArea/Score").GetComponent<Text>();
        m_BestScore = transform.Find("SafeArea/BestScore").GetComponent<Text>();
        m_Crystal = transform.Find("SafeArea/Crystal").GetComponent<RectTransform>();
        m_CrystalText = transform.Find("SafeArea/Crystal/Text").GetComponent<Text>();
        m_ProgressGauge = transform.Find("SafeArea/ProgressGauge").GetComponent<ProgressGauge>();
        // Unlike the other lookups, this takes the first active GetScoreTextAnimation found
        // anywhere below, not an element at a fixed path.
        m_GetScoreAnimation = transform.GetComponentInChildren<GetScoreTextAnimation>();
        m_ButtonStart = transform.Find("SafeArea/btnStart").GetComponent<RectTransform>();
        viewInfo.notificationText = transform.Find("SafeArea/txtNotification").GetComponent<Text>();
        viewInfo.notificationText.text = string.Empty;
    }

    public void SetStartButtonEnabled(bool flg)
    {
        m_ButtonStart.gameObject.SetActive(flg);
    }

    public void ReflectBestScore(int score)
    {
        m_BestScore.text = $"最高分: {score}";
    }

    public void Progress(int score, int val, int max)
    {
        m_Score.text = $"{score}";
        m_ProgressGauge.Progress(val, max);
    }

    public void SetCrystalNum(int num)
    {
        m_CrystalText.text = $"{num}";
    }

    public void PlayFadeinNotificationMessage(string message)
    {
        Debug.Log("提示" + message);


        viewInfo.notificationText.text = message;

        // Alpha is set to 0 before DOFade, so the message always fades in from invisible, even if
        // an earlier message was still showing.
        Color textColor = viewInfo.notificationText.color;
        textColor.a = 0;
        viewInfo.notificationText.color = textColor;
        viewInfo.notificationText.DOFade(1, NOTIFICATION_FADE_DURATION);
    }


    public void PlayFadeoutNotificationMessage()
    {
        viewInfo.notificationText.DOFade(0, NOTIFICATION_FADE_DURATION);
    }

    public void PlayGetScoreTextAnimation(Vector3 pos, int score)
    {
        m_GetScoreAnimation.PlayAnimation(pos, score);
    }

    public void OnClickStart()
    {
        // The action is invoked directly, so onClickStart must be set before this can run.
        this.onClickStart();
    }

    /// <summary>
    /// 球体の色をセットする
    /// </summary>
    /// <param name="materialType"></param>
    public void SetProgressColor(string materialType)
    {
        m_ProgressGauge.SetColor(materialType);
    }

    public void SetDebugActive(bool bActive)
    {
        // Toggles the gauge, crystal, score and notification, but leaves the best score and the
        // start button as they are.
        m_ProgressGauge.gameObject.SetActive(bActive);
        m_Crystal.gameObject.SetActive(bActive);
        m_CrystalText.gameObject.SetActive(bActive);
        m_Score.gameObject.SetActive(bActive);
        viewInfo.notificationText.gameObject.SetActive(bActive);
    }
}

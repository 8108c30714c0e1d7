/*
 * Runs the idle menu shown between games. Start wires each button to forward its click to the
 * matching Action property, except the settings button, which swaps the main and settings panels
 * locally. Start also sets the initial visibility from ABTest flags and from an asynchronous
 * DalmevanSauce reply. Show rebuilds the menu state each time the menu opens, and Hide only
 * deactivates it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class IdleUI : MonoBehaviour
{
    [SerializeField] Button m_NoAdsButton;
    [SerializeField] Button m_RestorePurchaseButton;
    [SerializeField] Button m_SettingButton;
    [SerializeField] Button m_PlivacyPolicyButton;
    [SerializeField] Button m_ShopButton;
    [SerializeField] Button m_MapButton;
    [SerializeField] RectTransform m_MainPanel;
    [SerializeField] RectTransform m_SettingPanel;
    [SerializeField] Image m_NotificationIcon;
    [SerializeField] Button m_LeftButton;
    [SerializeField] Button m_RightButton;
    [SerializeField] RectTransform m_UnlockCondition;
    [SerializeField] Text m_UnlockConditionText;
    [SerializeField] Image m_UnlockConditionProgress;

    public Action onClickNoAds { get; set; }
    public Action onClickRestorePurchase { get; set; }
    public Action onClickPlivacyPlicy { get; set; }
    public Action onClickShop { get; set; }
    public Action onClickMap { get; set; }
    public Action onClickLeft { get; set; }
    public Action onClickRight { get; set; }

    void Start()
    {
        Debug.Log("按钮");
        // The handlers invoke their actions directly, so each Action must be assigned before its
        // button is pressed.
        m_NoAdsButton.onClick.AddListener(() =>
        {
            this.onClickNoAds();
        });
        m_RestorePurchaseButton.onClick.AddListener(() =>
        {
            this.onClickRestorePurchase();
        });
        m_SettingButton.onClick.AddListener(() =>
        {
                // Flips both panels: with main shown and settings hidden, one click gives the
                // reverse and a second click restores the original. This relies on the panels
                // starting in opposite states, which Show sets.
                m_MainPanel.gameObject.SetActive(!m_MainPanel.gameObject.activeSelf);
                m_SettingPanel.gameObject.SetActive(!m_SettingPanel.gameObject.activeSelf);
        });
        m_PlivacyPolicyButton.onClick.AddListener(() =>
        {
            this.onClickPlivacyPlicy();
        });
        m_ShopButton.onClick.AddListener(() =>
        {
            this.onClickShop();
        });
        m_MapButton.onClick.AddListener(() =>
        {
            this.onClickMap();
        });
        m_LeftButton.onClick.AddListener(() =>
        {
            this.onClickLeft();
        });
        m_RightButton.onClick.AddListener(() =>
        {
            this.onClickRight();
        });

        // The map button stays only if either map variant is enabled. The left and right buttons
        // follow ABTest.IsNewSkin.
        if (!ABTest.IsMapEnabled() && !ABTest.IsMap2Enabled())
        {
            m_MapButton.gameObject.SetActive(false);
        }
        m_LeftButton.gameObject.SetActive(ABTest.IsNewSkin());
        m_RightButton.gameObject.SetActive(ABTest.IsNewSkin());

        m_UnlockCondition.gameObject.SetActive(false);

        // The button is hidden first and shown only if the callback passes true, so it stays
        // absent until the reply arrives.
        m_PlivacyPolicyButton.gameObject.SetActive(false);

        DalmevanSauce.RequestGdprApplicability(appliciable =>
        {
            m_PlivacyPolicyButton.gameObject.SetActive(appliciable);
        });
    }

    public void Show()
    {
        // When IsPremium is true, the NoAds button is removed and the map button moves to its
        // world position.
        if (DalmevanSauce.IsPremium())
        {
            m_NoAdsButton.gameObject.SetActive(false);
            m_MapButton.transform.position = m_NoAdsButton.transform.position;
        }
        // A second move, in local coordinates, applies only when both map variants are disabled
        // and IsPremium is true.
        if(!ABTest.IsMapEnabled()&&!ABTest.IsMap2Enabled() && DalmevanSauce.IsPremium())
        {
            m_MapButton.GetComponent<RectTransform>().localPosition = m_NoAdsButton.GetComponent<RectTransform>().localPosition;
        }
        m_SettingButton.gameObject.SetActive(true);
        m_NotificationIcon.gameObject.SetActive(AchievementUtil.HasNew());
        m_RestorePurchaseButton.gameObject.SetActive(false);

        m_MainPanel.gameObject.SetActive(true);
        m_SettingPanel.gameObject.SetActive(false);
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void HideNotification()
    {
        m_NotificationIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// rate fills the progress image. Image clamps fillAmount to 0 to 1, so 0.4 shows 40 percent
    /// and 1.5 shows a full bar.
    /// </summary>
    public void ShowUnlockCondition(string text, float rate)
    {
        m_UnlockConditionText.text = text;
        m_UnlockCondition.gameObject.SetActive(true);
        m_UnlockConditionProgress.fillAmount = rate;
    }

    public void HideUnlockCondition()
    {
        m_UnlockConditionText.text = string.Empty;
        m_UnlockCondition.gameObject.SetActive(false);
    }
}

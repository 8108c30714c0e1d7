/*
 * Tab button that forwards its stored reward type to the callback set by Setup; clicks before
 * Setup do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkinTabButton : MonoBehaviour {
    [SerializeField] private Image  m_Disable;
    [SerializeField] private Button m_Button;

    private Action<Constant.AchievementRewardType> m_OnClick;
    private Constant.AchievementRewardType m_Type;

    public void Setup(Constant.AchievementRewardType type, Action<Constant.AchievementRewardType> onClick) {
        m_Type = type;
        m_OnClick = onClick;
    }

    public void OnClick() {
        if (m_OnClick != null) {
            m_OnClick(m_Type);
        }
    }

    public void SetEnabled(bool flg) {
        // True marks this tab as current: clicks are ignored and the disable overlay is hidden.
        m_Button.interactable = !flg;
        m_Disable.gameObject.SetActive(!flg);
    }
}

/*
 * Shows one achievement reward as a clickable UI cell. Setup loads the reward sprite from
 * Resources based on reward type and item id, and stores the achievement id and click callback.
 * Reflect and SetSelected toggle the cover and check overlays, and a click passes the stored id to
 * the callback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AchievementCell : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Image m_Cover;
    [SerializeField]
    private Image m_Check;
    [SerializeField]
    private Image m_Skin;
    [SerializeField]
    private Image m_Bg;

    /// <summary>
    /// Callback from Setup; when it is null, clicks do nothing.
    /// </summary>
    private Action<int> m_OnClick;
    private int m_AchievementId;

    /// <summary> 初期化処理を行います。 </summary>
    public void Setup(int achieveId, Constant.AchievementRewardType type, int itemId, bool bDisabled, bool bSelected, Action<int> onClick)
    {
        m_AchievementId = achieveId;
        m_OnClick = onClick;

        // Player rewards load from UI/Ball/ and environment rewards from UI/Environment/, each
        // plus the item id; for example, Environment with itemId 3 loads UI/Environment/3 and
        // turns the background black. Any other type throws after the id and callback have already
        // been stored.
        switch (type)
        {
            case Constant.AchievementRewardType.Player:
                m_Skin.sprite = Resources.Load<Sprite>("UI/Ball/" + itemId);
                break;

            case Constant.AchievementRewardType.Environment:
                m_Bg.color = Color.black;
                m_Skin.sprite = Resources.Load<Sprite>("UI/Environment/" + itemId);
                break;

            default:
                throw new ArgumentOutOfRangeException("type", type, null);
        }

        // Runs after the sprite is set, so this overload leaves the cell with its overlays set as
        // well.
        Reflect(bDisabled, bSelected);
    }

    /// <summary>
    /// Loads the sprite the same way as the other overload but leaves the cover and check overlays
    /// unchanged; callers use Reflect or SetSelected for those.
    /// </summary>
    public void Setup(int achieveId, Constant.AchievementRewardType type, int itemId, Action<int> onClick)
    {
        m_AchievementId = achieveId;
        m_OnClick = onClick;

        switch (type)
        {
            case Constant.AchievementRewardType.Player:
                m_Skin.sprite = Resources.Load<Sprite>("UI/Ball/" + itemId);
                break;

            case Constant.AchievementRewardType.Environment:
                m_Bg.color = Color.black;
                m_Skin.sprite = Resources.Load<Sprite>("UI/Environment/" + itemId);
                break;

            default:
                throw new ArgumentOutOfRangeException("type", type, null);
        }
    }

    /// <summary> 見た目に反映する </summary>
    public void Reflect(bool bDisabled, bool bSelected)
    {
        // A disabled cell shows the cover image on top of the sprite.
        m_Cover.enabled  = bDisabled;
        SetSelected(bSelected);
    }

    public void SetSelected(bool flg)
    {
        m_Check.enabled  = flg;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_OnClick != null)
        {
            m_OnClick(m_AchievementId);
        }
    }
}

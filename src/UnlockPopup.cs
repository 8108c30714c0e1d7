/*
 * Slides an unlock banner in and out for an achievement reward, showing the reward's sprite and
 * animating the banner with a DOTween sequence.
 */
using DG.Tweening;
using UnityEngine;

public class UnlockPopup : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Image m_Skin;

    private RectTransform m_RectTransform;
    private Sequence m_Sequence;
    private const float OFFSET_Y = 110;


    /// <summary>
    /// Unknown ids do nothing. The banner snaps to OFFSET_Y, slides to 0 (or the iPhone X offset)
    /// in 0.5 s, waits 2 s and slides back in 0.5 s, 3 s in all. Any running sequence is killed
    /// first, so a new call restarts the animation.
    /// </summary>
    public void Play(int achievementId)
    {
        Constant.AchievementData? achievementDataNullable = Constant.GetAchievementData(achievementId);
        if (achievementDataNullable == null)
        {
            return;
        }

        var achievementData = achievementDataNullable.Value;

        // Reward types other than Player and Environment keep the previous sprite.
        switch (achievementData.rewardType)
        {
            case Constant.AchievementRewardType.Player:
                m_Skin.sprite = Resources.Load<Sprite>("UI/Ball/" + achievementData.itemId);
                break;
            case Constant.AchievementRewardType.Environment:
                m_Skin.sprite = Resources.Load<Sprite>("UI/Environment/" + achievementData.itemId);
                break;
        }

        Vector2 rectPos = m_RectTransform.anchoredPosition;
        rectPos.y = OFFSET_Y;
        m_RectTransform.anchoredPosition = rectPos;

        float destY = 0;
        if (ViewHelper.IsMatchedIPhoneXScreenSize())
        {
            destY = ViewHelper.IPHONE_X_TOP_OFFSET_Y;
        }

        m_Sequence?.Kill();
        m_Sequence = DOTween.Sequence()
            .Append(m_RectTransform.DOAnchorPosY(destY, 0.5f))
            .AppendInterval(2)
            .Append(m_RectTransform.DOAnchorPosY(OFFSET_Y, 0.5f));
    }

    /// <summary>
    /// Caches the RectTransform that Play moves, so Play must not run before this.
    /// </summary>
    void Awake()
    {
        m_RectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Logs every child name and sets each child named Text to a fixed label.
    /// </summary>
    void Start()
    {

        var children = gameObject.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; i++)
        {
            print("提示=" + children[i].name);
            if (children[i].name == "Text")
            {
                children[i].GetComponent<UnityEngine.UI.Text>().text = "皮肤解锁";
            }
        }
    }

}

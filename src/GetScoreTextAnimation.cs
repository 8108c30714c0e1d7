/*
 * Shows a floating +score label at a world point that rises and fades out. PlayAnimation places
 * the text and resets the timer. Update then re-projects the point each frame, so the label
 * follows camera motion until DURATION seconds have passed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GetScoreTextAnimation : MonoBehaviour
{
    const float DURATION = 1.5f;
    const float SPEED = 20;

    Vector3 m_Position;
    RectTransform m_RectTransform;
    Text m_Text;
    /// <summary>
    /// Starting at DURATION keeps Update idle until the first PlayAnimation call.
    /// </summary>
    float m_ElapsedSec = DURATION;

    void Start()
    {
        m_RectTransform = GetComponent<RectTransform>();
        m_Text = GetComponent<Text>();
        m_Text.text = string.Empty;
    }

    public void PlayAnimation(Vector3 pos, int score)
    {
        m_Position = pos;
        m_Position.y += 0.1f;
        m_Text.text = $"+{score}";

        Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, m_Position);
        m_RectTransform.position = screenPos;

        Color color = m_Text.color;
        color.a = 1;
        m_Text.color = color;

        m_ElapsedSec = 0;
    }

    void Update()
    {
        if (m_ElapsedSec >= DURATION)
        {
            return;
        }

        m_ElapsedSec += Time.deltaTime;

        // val runs from 0 to 1 over 1.5 s. At 0.75 s it is 0.5, which lifts the label 10 pixels
        // above the projected point at half opacity.
        float val = DOVirtual.EasedValue(0, 1, m_ElapsedSec / DURATION, Ease.Linear);
        Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, m_Position);
        screenPos.y += val * SPEED;
        m_RectTransform.position = screenPos;

        Color color = m_Text.color;
        color.a = 1 - val;
        m_Text.color = color;
    }
}

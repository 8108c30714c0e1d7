/*
 * Shows a panel whose m_Progress image drains from full to empty over m_Duration seconds, and
 * hides the panel when time runs out. Show restarts the countdown, and OnClickContinue passes the
 * click on to whatever callback was assigned to onClickContinue.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ContinuePanel : MonoBehaviour
{
    [SerializeField]
    private Image m_Progress;

    private float m_Elapsed;
    private bool m_bShow;

    private float m_Duration = 5.0f;

    public Action onClickContinue { get; set; }

    private void Start()
    {
        if (ABTest.IsMapEnabled() || ABTest.IsMap2Enabled())
        {
            m_Duration = 3.0f;
        }
    }

    public bool IsShowing()
    {
        return m_bShow;
    }

    public void Show()
    {
        m_Elapsed = 0;
        m_bShow = true;
        m_Progress.fillAmount = 1.0f;

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        m_bShow = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// そこから続ける
    /// </summary>
    public void OnClickContinue()
    {
        Debug.Log("按钮点击继续");
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("Toast", "点击继续");
        // onClickContinue must be assigned before the button is pressed; invoking a null delegate
        // throws NullReferenceException.
        onClickContinue();
    }

    private void Update()
    {
        if (m_bShow == false)
        {
            return;
        }

        m_Elapsed += Time.deltaTime;
        // With a 3-second duration, for example, the fill is 1 - 1.5 / 3 = 0.5 at 1.5 s after
        // Show; Clamp01 holds it at 0 on the frame where elapsed time passes the duration.
        m_Progress.fillAmount = Mathf.Clamp01(1.0f - (m_Elapsed / m_Duration));

        if (m_Elapsed >= m_Duration)
        {
            Hide();
        }
    }
}

/*
 * Shows the current and next level numbers and a fill bar between two octagons. The right octagon
 * takes the bar's color once the value reaches the maximum. Awake binds six named children, and
 * each of them must exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressGauge : MonoBehaviour
{
	private Image m_LeftOctagon;
	private Image m_RightOctagon;
	private Image m_FrontBar;
	private Image m_BackBar;
	private Text m_Level;
	private Text m_NextLevel;

	private int m_Value;
	private int m_Max;

	void Awake()
	{
		m_LeftOctagon = transform.Find("LeftOctagon").GetComponent<Image>();
		m_RightOctagon = transform.Find("RightOctagon").GetComponent<Image>();
		m_FrontBar = transform.Find("FrontBar").GetComponent<Image>();
		m_BackBar = transform.Find("BackBar").GetComponent<Image>();
		m_Level = transform.Find("Level").GetComponent<Text>();
		m_NextLevel = transform.Find("NextLevel").GetComponent<Text>();
		m_NextLevel.text = m_Level.text = string.Empty;
		Progress(0, 1);
	}

	public void Setup(int level, string materialType)
	{
		m_Level.text = string.Empty + level;
		if (ABTest.IsMapEnabled())
		{
			// The next-level text is empty at or above the cap chosen through ABTest; below the
			// cap, level 5 shows 6.
			m_NextLevel.text = level >= Constant.MAX_LEVEL_MAP ? string.Empty : string.Empty + (level + 1);
		}
		else
		{
			m_NextLevel.text = level >= Constant.MAX_LEVEL ? string.Empty : string.Empty + (level + 1);
		}

		// 色を変更.
		m_LeftOctagon.color = m_FrontBar.color = Constant.GetColor(materialType);
		Progress(0, 1);
	}

	public void Progress(int val, int max)
	{
		// Both fields start at 0, so the first Progress(0, 1) from Awake is applied. A repeat of
		// the last pair returns early and does not re-sync the right octagon's color.
		if (val == m_Value && max == m_Max)
		{
			return;
		}

		if (val >= max)
		{
			// 色を合わせる.
			m_RightOctagon.color = m_FrontBar.color;
		}
		else
		{
			// 色を合わせる.
			m_RightOctagon.color = m_BackBar.color;
		}
		// A value of 3 out of 4 fills 0.75 of the bar.
		m_FrontBar.fillAmount = (float)val / max;
		m_Value = val;
		m_Max = max;
	}

	public void SetColor(string materialType)
	{
		// 色を変更.
		m_LeftOctagon.color = m_FrontBar.color = Constant.GetColor(materialType);
	}
}

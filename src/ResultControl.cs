/*
 * Runs the result screen as a small state machine. Show stores the round's figures and enters
 * Showing, which either plays a success or fail animation that Update polls, or, when
 * ABTest.IsPositiveDeath is true, fills panel B and waits 0.5 s. It then moves to Continue if the
 * round failed and continuing is offered, otherwise straight to Idle. The button handlers forward
 * to the assigned actions.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ResultControl : MonoBehaviour
{
	[SerializeField]
	private ContinuePanel m_ContinuePanel;

	[SerializeField]
	private GameObject m_PanelA;
	[SerializeField]
	private GameObject m_PanelB;
	[SerializeField]
	private GameObject m_Ui;
	[SerializeField]
	private GameObject m_TxtSuccess;
	[SerializeField]
	private GameObject m_TxtFailure;
	[SerializeField]
	private Animator m_Animator;
	[SerializeField]
	private GameObject m_Buttons;
	[SerializeField]
	private Button m_NextButton;
	[SerializeField]
	private ProgressGauge m_ProgressGauge;
	[SerializeField]
	private Text m_ProgressText;
	[SerializeField]
	private Text m_ScoreText;
	[SerializeField]
	private Text m_CrystalText;

	private State m_State;
	/// <summary>
	/// This is true from entering Showing until its animation or delay ends, and IsPlaying exposes
	/// it.
	/// </summary>
	private bool m_bPlaying;
	private bool m_bCleared;
	private bool m_bShowContinue;
	private bool m_bNext;
	private int m_Level;
	private int m_Progress;
	private int m_ProgressMax;
	private string m_MaterialType;
	private int m_Score;
	private int m_CrystalNum;

	public Action onClickContinue { get; set; }
	public Action onClickMap { get; set; }
	public Action onClickNext { get; set; }
	public Action onClickRetry { get; set; }

	void Awake()
	{
		m_Ui.SetActive(false);
		m_TxtSuccess.SetActive(false);
		m_TxtFailure.SetActive(false);
		m_Buttons.SetActive(false);
		m_ProgressText.text = string.Empty;
		// The click is handed on only if a handler for it has been assigned.
		m_ContinuePanel.onClickContinue = () =>
		{
			// 呼び出し元が指定していなければ動かない.
			if (onClickContinue == null)
			{
				return;
			}

			onClickContinue();
		};
	}

	private enum State
	{
		Showing,
		Continue,
		Idle,
	}

	/// <summary>
	/// ステータスを変更.
	/// </summary>
	/// <param name="state">Next state.</param>
	private void ChangeState(State state)
	{
		// ステータスを変更.
		m_State = state;
		switch (state)
		{
			case State.Showing:
				m_Ui.SetActive(false);
				m_Buttons.SetActive(false);
				m_ContinuePanel.Hide();
				m_bPlaying = true;
				m_ProgressText.text = string.Empty;
				m_ScoreText.text = string.Empty;
				if (ABTest.IsPositiveDeath())
				{
					m_PanelA.SetActive(false);
					m_PanelB.SetActive(true);
					m_ProgressGauge.Setup(m_Level, m_MaterialType);
					m_ProgressGauge.Progress(m_Progress, m_ProgressMax);
					m_ScoreText.text = string.Empty + m_Score;
					m_CrystalText.text = string.Empty + m_CrystalNum;

					// The state stays Showing during this delay and Update skips this path, so
					// only the callback moves on. The callback shows (progress + 0.5) / max as a
					// percent: 3 of 10 gives 35%, while progress at max, or a max of 0, clamps to
					// 100%.
					DOVirtual.DelayedCall(0.5f, () =>
					{
						// アニメーションをスキップする.
						m_ProgressText.text = string.Format("{0:0}% 完成", Mathf.Clamp01((m_Progress + 0.5f) / m_ProgressMax) * 100);
						m_bPlaying = false;
						m_Ui.SetActive(true);

						if (!m_bCleared && m_bShowContinue)
						{
							// 続きから.
							ChangeState(State.Continue);
						}
						else
						{
							ChangeState(State.Idle);
						}

					});
					return;
				}

				m_PanelA.SetActive(true);
				m_PanelB.SetActive(false);

				if (m_bCleared)
				{
					m_Animator.SetTrigger("success");
				}
				else
				{
					m_Animator.SetTrigger("fail");
				}
				break;

			case State.Continue:
				m_ContinuePanel.Show();
				break;

			case State.Idle:
				// The buttons appear only for the map variants; otherwise Idle leaves them hidden
				// and the background click advances instead.
				if (ABTest.IsMapEnabled() || ABTest.IsMap2Enabled()) {
					m_Buttons.SetActive(true);
					m_NextButton.gameObject.SetActive(m_bNext);
				}
				break;
		}
	}

	void Update()
	{
		switch (m_State)
		{
			case State.Showing:
				if (!ABTest.IsPositiveDeath())
				{
					// アニメーションが終了していたら.
					AnimatorStateInfo animatorState = m_Animator.GetCurrentAnimatorStateInfo(0);
					// Requiring a non-Idle state waits until the trigger has left Idle, so the
					// triggered clip, not the idle one, has to reach its end.
					if (!animatorState.IsName("Idle") && animatorState.normalizedTime >= 1f)
					{
						m_bPlaying = false;
						m_Ui.SetActive(true);

						if (!m_bCleared && m_bShowContinue)
						{
							// 続きから.
							ChangeState(State.Continue);
						}
						else
						{
							ChangeState(State.Idle);
						}
					}
				}
				break;

			case State.Continue:
				// This leaves for Idle as soon as the continue panel reports it is no longer
				// showing, whatever closed it.
				if (!m_ContinuePanel.IsShowing())
				{
					ChangeState(State.Idle);
				}
				break;
		}
	}

	public bool IsPlaying()
	{
		return m_bPlaying;
	}

	/// <summary>
	/// Every argument is stored before ChangeState, so the Showing setup and the delayed callback
	/// read this round's values.
	/// </summary>
	public void Show(bool bCleared, bool bShowContinue, bool bNext, int level, int progress, int progressMax, string materialType, int score, int crystalNum)
	{
		m_bCleared = bCleared;
		m_bShowContinue = bShowContinue;
		m_bNext = bNext;
		m_Level = level;
		m_Progress = progress;
		m_ProgressMax = progressMax;
		m_MaterialType = materialType;
		m_Score = score;
		m_CrystalNum = crystalNum;
		ChangeState(State.Showing);
	}

	public void OnNextClick()
	{
		if (onClickNext != null)
		{
			onClickNext();
		}
	}

	public void OnBgClick()
	{
		// Background clicks advance only when neither map variant is on, which is the case where
		// no buttons are shown.
		if (ABTest.IsMapEnabled() || ABTest.IsMap2Enabled())
		{
			return;
		}

		if (onClickNext != null)
		{
			onClickNext();
		}
	}

	public void OnRetryClick()
	{
		if (ABTest.IsMapEnabled() || ABTest.IsMap2Enabled())
		{
			if (onClickRetry != null)
			{
				onClickRetry();
			}	
		}
	}

	public void OnMapClick()
	{
		if (ABTest.IsMapEnabled() || ABTest.IsMap2Enabled())
		{
			if (onClickMap != null)
			{
				onClickMap();
			}
		}
	}
}

/*
 * Builds a grid of cells from the achievement list. Show refreshes user data and achievements,
 * saves, then creates one cell per achievement in three columns, highlighting the one whose item
 * matches the current player id and counting the cleared ones. Clicking an uncleared cell opens
 * its detail panel, clicking a cleared one stores its item as the player id, and clicking the
 * selected one closes the shop through OnBack. Start loads the cell prefab, so it must run before
 * Show.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
	[SerializeField]
	private RectTransform m_Content;
	[SerializeField]
	private RectTransform m_Wrap;
	[SerializeField]
	private Text m_Progress;
	[SerializeField]
	private RectTransform m_Detail;
	[SerializeField]
	private Image m_DetailImage;
	[SerializeField]
	private Text m_DetailDescription;
	[SerializeField]
	private Text m_DetailProgress;

	private GameObject m_AchievementCell;
	private Dictionary<int, AchievementCell> m_CellMap = new Dictionary<int, AchievementCell>();
	/// <summary>
	/// This holds the achievement id of the highlighted cell; OnCellClick treats any value above 0
	/// as a current selection.
	/// </summary>
	private int m_Selected;
	private const float OFFSET_Y = -250f;
	private const float INTERVAL_X = 210f;
	private const float INTERVAL_Y = -210f;

	public void Show()
	{
		// キャッシュ.
		foreach (KeyValuePair<int, AchievementCell> cell in m_CellMap)
		{
			Destroy(cell.Value.gameObject);
		}
		m_CellMap.Clear();

		UserDataUtil.UpdateConsecutiveDays();
		UserDataUtil.UpdateShopCheckedAt();

		// 未クリアの条件をチェック.
		foreach (var achievement in Constant.GetAchievementDataList())
		{
			// UpdateAchievement runs once for each uncleared entry, and not at all when every
			// entry is cleared.
			if (!UserDataUtil.GetUserAchievement(achievement.id).bClear)
			{
				AchievementUtil.UpdateAchievement();
			}
		}

		UserDataUtil.Save();

		// 商品を並べる.
		int i = 0;
		float lastY = -270f;
		int max = 0;
		int cleared = 0 ;
		foreach (var achievement in Constant.GetAchievementDataList())
		{
			UserDataUtil.UserAchievement userAchievement = UserDataUtil.GetUserAchievement(achievement.id);
			int selected = UserDataUtil.GetPlayerId();
		
			if (i % 3 == 0)
			{
				// lastY tracks the content height: starting at -270 it drops 210 at items 0, 3 and
				// 6, so seven items end at -900 and give a content height of 900 before the iPhone
				// X adjustment.
				lastY += INTERVAL_Y;
			}

			var go = Instantiate(m_AchievementCell, m_Wrap.gameObject.transform);
			var rt = go.GetComponent<RectTransform>();
			// Columns sit at -210, 0 and 210, and rows at -250, -460, -670 and so on.
			float x = (i % 3 - 1) * INTERVAL_X;
			float y = (i / 3) * INTERVAL_Y + OFFSET_Y;
			rt.anchoredPosition = new Vector2(x, y);
			var cell = go.GetComponent<AchievementCell>();
			bool isSelected = achievement.itemId == selected;
			cell.Setup(achievement.id, achievement.rewardType, achievement.itemId, !userAchievement.bClear, isSelected, OnCellClick);
			if (isSelected)
			{
				m_Selected = achievement.id;
			}
			if (userAchievement.bClear)
			{
				cleared++;
			}
			m_CellMap[achievement.id] = cell;
			max++;
			i++;
		}

		if (ViewHelper.IsMatchedIPhoneXScreenSize())
		{
			lastY -= ViewHelper.IPHONE_X_BOTTOM_OFFSET_Y;
		}
		m_Content.sizeDelta = new Vector2(m_Content.sizeDelta.x, Mathf.Abs(lastY));

		m_Progress.text = string.Format("{0}/{1}", cleared, max);
		m_Detail.gameObject.SetActive(false);
		gameObject.SetActive(true);

		// Sets every descendant named Title to a fixed label and logs each name visited.
		var children = transform.GetComponentsInChildren<Transform>();
		for (var index = 0; index < children.Length; index++)
		{
			print("提示=" + children[index].name);
			if (children[index].name == "Title")
			{ 
				var titleText = children[index].GetComponent<Text>();
				titleText.text = "皮肤"; 
			}
		}


	}

	public void OnBack()
	{
		// Rebuilds the player from the stored player id, which OnCellClick may have changed.
		GameMain.Instance.ReCreatePlayer(UserDataUtil.GetPlayerId());
		gameObject.SetActive(false);
	}

	void Start()
	{
		m_AchievementCell = Resources.Load(@"UI/AchievementCell") as GameObject;
		if (m_AchievementCell == null)
		{
			Debug.LogError("AchievementCell not found");
		}

		if (ViewHelper.IsMatchedIPhoneXScreenSize())
		{
			ViewHelper.MoveRectTransform(m_Wrap.gameObject, 0, ViewHelper.IPHONE_X_TOP_OFFSET_Y);
		}

		// The shop starts hidden, and Show activates it again.
		gameObject.SetActive(false);
	}

	private void ShowDetail(int achievementId)
	{
		if (AchievementUtil.IsCleared(achievementId))
		{
			return;
		}

		Constant.AchievementData? achievementData = Constant.GetAchievementData(achievementId);
		m_DetailDescription.text = AchievementUtil.GetDescription(achievementId);
		Debug.Log("商品信息1=" + m_DetailDescription.text);
		m_DetailProgress.text = AchievementUtil.GetProgress(achievementId);
		Debug.Log("商品信息2=" + m_DetailProgress.text);
		
		// Value is only reached after OnCellClick has checked HasValue, and the sprite is looked
		// up by the item id.
		m_DetailImage.sprite = Resources.Load<Sprite>("UI/Ball/" + achievementData.Value.itemId);
		m_Detail.gameObject.SetActive(true);

		var children = m_Detail.transform.GetComponentsInChildren<Transform>();
		for (var index = 0; index < children.Length; index++)
		{
			print("提示=" + children[index].name);
			if (children[index].name == "Text")
			{ 
				var buttonText = children[index].GetComponent<Text>();
				buttonText.text = "好的"; 
			}
		}

	}

	private void OnCellClick(int achievementId)
	{
		Constant.AchievementData? achievementData = Constant.GetAchievementData(achievementId);
		if (!achievementData.HasValue)
		{
			return;
		}

		if (!AchievementUtil.IsCleared(achievementId))
		{
			ShowDetail(achievementId);
			return;
		}

		// Clicking the cell that is already selected closes the shop.
		if (m_Selected == achievementId)
		{
			OnBack();
			return;
		}

		// The previous cell is unhighlighted before the new one is highlighted, and then its item
		// is stored as the player id. Both ids index cells built in Show.
		if (m_Selected > 0)
		{
			m_CellMap[m_Selected].SetSelected(false);
		}

		m_CellMap[achievementId].SetSelected(true);
		m_Selected = achievementId;
		UserDataUtil.SetPlayerId(achievementData.Value.itemId);
	}

	public void OnDetailOkClick()
	{
		m_Detail.gameObject.SetActive(false);
	}
}

/*
 * Builds and refreshes a shop screen that lists achievements for one reward type at a time and
 * lets the player pick a reward for a cleared achievement. Show re-checks uncleared achievements,
 * saves user data, builds the current tab's cells once, then updates each cell's locked and
 * selected state and the cleared count. Tab clicks change m_RewardType and call Show again, and
 * cell clicks either switch the selected item or open the detail panel. m_CellMap and
 * m_SelectedMap are shared by Show and OnCellClick, keyed by reward type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShopB : MonoBehaviour {
    [SerializeField] RectTransform m_PlayeView;
    [SerializeField] RectTransform m_EnvironmentView;
    [SerializeField] Text          m_Progress;
    [SerializeField] RectTransform m_Detail;
    [SerializeField] Image         m_DetailImage;
    [SerializeField] Text          m_DetailDescription;
    [SerializeField] Text          m_DetailProgress;
    [SerializeField] SkinTabButton m_TabPlayer;
    [SerializeField] SkinTabButton m_TabEnvironment;
    [SerializeField] RectTransform m_Content;
    [SerializeField] ScrollRect    m_ScrollRect;

    /// <summary>
    /// Prefab loaded in Start and cloned for every cell, so cells can only be built after Start has
    /// run.
    /// </summary>
    GameObject m_AchievementCell;

    const float OFFSET_Y    = -110f;
    const float INTERVAL_X  = 210f;
    const float INTERVAL_Y  = -210f;

    Constant.AchievementRewardType m_RewardType;

    /// <summary>
    /// Per reward type, maps achievement id to its cell; a key being present means that tab's cells
    /// already exist.
    /// </summary>
    Dictionary<Constant.AchievementRewardType, Dictionary<int, AchievementCell>> m_CellMap = new Dictionary<Constant.AchievementRewardType, Dictionary<int, AchievementCell>>();
    /// <summary>
    /// Per reward type, the achievement id whose cell is currently marked selected.
    /// </summary>
    Dictionary<Constant.AchievementRewardType, int> m_SelectedMap = new Dictionary<Constant.AchievementRewardType, int>();

    // タブクリックで表示用Cellの有無をチェックし、いなければ作成する
    void CreateAndAssignCellsIfNeed(Constant.AchievementRewardType type) {
        // Cells are built once per tab; later Show calls only refresh them.
        if (m_CellMap.ContainsKey(type)) {
            return;
        }

        m_CellMap[type] = new Dictionary<int, AchievementCell>();

        var transformRect = type == Constant.AchievementRewardType.Player ? m_PlayeView : m_EnvironmentView;
        var offsetY = OFFSET_Y;

        var list = Constant.GetAchievementDataList().Where(m => m.rewardType == type).ToList();
        for (var i=0; i<list.Count(); i++) {
            var data = list[i];

            // 行変更
            if (i%3 == 0) {
                // Rows hold three cells, so offsetY drops by 210 at every third cell; for 7 cells
                // it goes -320, -530, -740.
                offsetY += INTERVAL_Y;
            }

            // Cell生成
            var go = Instantiate(m_AchievementCell, transformRect);
            var rectTransform = go.GetComponent<RectTransform>();
            // Column index 0, 1, 2 maps to x = -210, 0, 210, centering each row on the parent.
            var offsetX = (i%3 - 1) * INTERVAL_X;

            // Cell整列
            rectTransform.anchoredPosition = new Vector2(offsetX, ((i/3) * INTERVAL_Y) + OFFSET_Y);

            // Cell初期化
            var cell = go.GetComponent<AchievementCell>();
            cell.Setup(data.id, data.rewardType, data.itemId, OnCellClick);

            // Cellを記録する
            m_CellMap[type][data.id] = cell;
        }

        // Height is the last row's advance, one interval below the last row's top: 7 cells give
        // rows at y -110, -320, -530 and a height of 740.
        transformRect.sizeDelta = new Vector2(transformRect.sizeDelta.x, Mathf.Abs(offsetY));
    }

    public void Show() {
        // Stamps the login streak and shop check time before achievements are evaluated.
        UserDataUtil.UpdateConsecutiveDays();
        UserDataUtil.UpdateShopCheckedAt();

        var achievementList = Constant.GetAchievementDataList().Where(m => m.rewardType == m_RewardType).ToList();

        // 全部条件チェック
        foreach (var data in achievementList) {
            var userAchievement = UserDataUtil.GetUserAchievement(data.id);

            // 未クリアだったらチェックする
            if (!userAchievement.bClear) {
                // 更新
                AchievementUtil.UpdateAchievement();
            }
        }

        // Persists any achievement progress updated above before it is read back for display.
        UserDataUtil.Save();

        // 更新用に保持する
        CreateAndAssignCellsIfNeed(m_RewardType);

        var countAll = 0;
        var countCleared = 0;
        var selectedPlayerId = UserDataUtil.GetPlayerId();
        var selectedEnvironmentId = UserDataUtil.GetEnvironmentId();

        foreach (var data in achievementList) {
            var ua = UserDataUtil.GetUserAchievement(data.id);
            // An entry counts as selected when its item id equals the saved player or environment
            // id for the current tab.
            var isSelectedData = m_RewardType == Constant.AchievementRewardType.Player ? (data.itemId == selectedPlayerId) : (data.itemId == selectedEnvironmentId);

            if (isSelectedData) {
                // Only written on a match, so if no entry matches the map keeps its earlier value
                // for this tab.
                m_SelectedMap[m_RewardType] = data.id;
            }

            if (ua.bClear) {
                countCleared++;
            }

            // CellList更新
            m_CellMap[m_RewardType][data.id].Reflect(!ua.bClear, isSelectedData);
            // countAll ends up equal to the number of achievements for this type, giving text such
            // as "3/9".
            countAll++;
        }

        // True marks the current tab, which then ignores clicks; the other tab stays clickable.
        m_TabPlayer.SetEnabled(m_RewardType == Constant.AchievementRewardType.Player);
        m_TabEnvironment.SetEnabled(m_RewardType == Constant.AchievementRewardType.Environment);
        m_PlayeView.gameObject.SetActive(m_RewardType == Constant.AchievementRewardType.Player);
        m_EnvironmentView.gameObject.SetActive(m_RewardType == Constant.AchievementRewardType.Environment);
        // Scrolls back to the top each time the screen is shown or the tab changes.
        m_ScrollRect.verticalNormalizedPosition = 1f;
        // Copies the height computed during cell creation so the scroll area fits the visible
        // list.
        m_Content.sizeDelta = (m_RewardType == Constant.AchievementRewardType.Player ? m_PlayeView : m_EnvironmentView).sizeDelta;
        m_Progress.text = $"{countCleared}/{countAll}";

        // 詳細表示を非表示にしておく
        m_Detail.gameObject.SetActive(false);

        gameObject.SetActive(true);
    }

    public void OnBack() {
        // Applies the saved player and environment choices to the game before hiding the shop.
        GameMain.Instance.ReCreatePlayer(UserDataUtil.GetPlayerId());
        GameMain.Instance.SetEnvironment(UserDataUtil.GetEnvironmentId());

        gameObject.SetActive(false);
    }

    void Start() {
        // Loaded once; if missing, only an error is logged.
        m_AchievementCell = Resources.Load("UI/AchievementCell") as GameObject;

        if (m_AchievementCell == null) {
            Debug.LogError("AchievementCell not found");
        }

        m_TabPlayer.Setup(Constant.AchievementRewardType.Player, OnTabClick);
        m_TabEnvironment.Setup(Constant.AchievementRewardType.Environment, OnTabClick);

        // Player is the default tab; the object starts hidden until Show is called.
        m_RewardType = Constant.AchievementRewardType.Player;

        gameObject.SetActive(false);
    }

    private void OnTabClick(Constant.AchievementRewardType type) {
        m_RewardType = type;
        Show();
    }

    private void ShowDetail(int achievementId) {
        // Details are only shown for uncleared achievements.
        if (AchievementUtil.IsCleared(achievementId)) {
            return;
        }

        var achievementData = Constant.GetAchievementData(achievementId);
        m_DetailDescription.text = AchievementUtil.GetDescription(achievementId);
        m_DetailProgress.text = AchievementUtil.GetProgress(achievementId);

        // The preview sprite path depends on reward type and uses the item id as the file name.
        switch (achievementData.Value.rewardType) {
            case Constant.AchievementRewardType.Player: {
                m_DetailImage.sprite = Resources.Load<Sprite>("UI/Ball/" + achievementData.Value.itemId);
                break;
            }
            case Constant.AchievementRewardType.Environment: {
                m_DetailImage.sprite = Resources.Load<Sprite>("UI/Environment/" + achievementData.Value.itemId);
                break;
            }
            default: {
                throw new ArgumentOutOfRangeException();
            }
        }

        m_Detail.gameObject.SetActive(true);
    }

    private void OnCellClick(int achievementId) {
        // Ids with no achievement data are ignored.
        var optionalData = Constant.GetAchievementData(achievementId);
        if (optionalData.HasValue == false) {
            return;
        }

        // 達成していた
        if (AchievementUtil.IsCleared(achievementId)) {
            // Clicking the cell that is already selected closes the shop through OnBack.
            if (m_SelectedMap.ContainsKey(m_RewardType) && m_SelectedMap[m_RewardType] == achievementId) {
                OnBack();
                return;
            }

            // 選択状態を戻す
            if (m_SelectedMap.ContainsKey(m_RewardType)) {
                // Clears the previous selection so only one cell per tab shows as selected.
                m_CellMap[m_RewardType][m_SelectedMap[m_RewardType]].SetSelected(false);
            }

            // 自分を選択状態にする
            m_CellMap[m_RewardType][achievementId].SetSelected(true);
            m_SelectedMap[m_RewardType] = achievementId;

            // Stores the chosen item id in user data so OnBack and later Show calls use it.
            switch (m_RewardType) {
                case Constant.AchievementRewardType.Player: {
                    var data = optionalData.Value;
                    UserDataUtil.SetPlayerId(data.itemId);
                    break;
                }
                case Constant.AchievementRewardType.Environment: {
                    UserDataUtil.SetEnvironmentId(optionalData.Value.itemId);
                    break;
                }
                default: {
                    throw new ArgumentOutOfRangeException();
                }
            }
        }
        // 未達成
        else {
            // Uncleared achievements open the detail panel instead of changing the selection.
            ShowDetail(achievementId);
        }
    }

    public void OnDetailOkClick() {
        // Only hides the panel; the selection is unchanged.
        m_Detail.gameObject.SetActive(false);
    }
}

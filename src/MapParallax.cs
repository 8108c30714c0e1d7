/*
 * Builds a level map whose grid positions come from a text resource, and moves three decorative
 * layers at 0.7, 0.8 and 0.9 of the content's offset to give depth. Awake loads user data and each
 * level's maximum crystal count. Start then rescales the close and near layers' children, parses
 * the grid positions, creates every level button with a border line to the previous one, sizes the
 * scroll content up to the current level and animates the view. OnScrollValueChanged repositions
 * the layers from the content's anchored y. Clicking a reached level opens MapDialog, whose play
 * callback stores the level in GameMain.s_Level and loads GameMain.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 前景上る速度は0.8、背景上る速度は0.7
/// </summary>
public class MapParallax : MonoBehaviour
{
    [SerializeField]
    ScrollRect scrollRect;
    [SerializeField]
    RectTransform scrollContent;

    // 背景
    [SerializeField]
    RectTransform distantView;
    // 台地
    [SerializeField]
    RectTransform closeView;
    //最前
    [SerializeField]
    RectTransform nearView;
    // 関卡UI
    [SerializeField]
    RectTransform gridView;

    [SerializeField]
    MapDialog mapDialog;

    /// <summary>
    /// Filled in Start from the grid file; entry i is the anchored position of level i + 1.
    /// </summary>
    private List<Vector2> gridPositions = new List<Vector2>();

    /// <summary>
    /// Index i holds level i + 1's grid, which OnGridClick relies on.
    /// </summary>
    private List<MapGrid> mapGrids = new List<MapGrid>();

    private bool m_bClicked = false;

    /// <summary>
    /// Multipliers on the content's anchored y for each layer in OnScrollValueChanged; nearer
    /// layers move further.
    /// </summary>
    private readonly float ratioDistant = 0.7f;
    private readonly float ratioClose = 0.8f;
    private readonly float ratioNear = 0.9f;

    private readonly Color OPEN_COLOR = new Color(1, 1, 1, 1);
    /// <summary>
    /// Border lines leading to a closed grid are drawn at half alpha.
    /// </summary>
    private readonly Color CLOSE_COLOR = new Color(1, 1, 1, 0.5f);

    private Dictionary<int, int> crystalMap = new Dictionary<int, int>();

    private void Awake()
    {
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 60;

        // Loaded before the crystal file, so user data is loaded even when that file is missing.
        UserDataUtil.Load();

        var path = "Level3/crystal";
        var textAsset = (TextAsset)Resources.Load(path);
        if (textAsset == null)
        {
            Debug.LogError("Crystal.txt not found");
            return;
        }

        var lines = textAsset.text.Split('\n');
        foreach (var line in lines)
        {
            if (line == string.Empty)
            {
                continue;
            }

            // Each line is "level count" separated by one space; a repeated level keeps the last
            // count.
            var columns = line.Split(' ');
            var level = int.Parse(columns[0]);
            var count = int.Parse(columns[1]);
            crystalMap[level] = count;
        }
    }

    void Start()
    {
        // Scales each close-layer child's y by 0.8 / 0.7 ≈ 1.143 (near layer: 0.9 / 0.7 ≈ 1.286),
        // so a child at y 700 moves to 800.
        for (int i = 0; i < closeView.childCount; i++)
        {
            var rectTrans = closeView.GetChild(i).GetComponent<RectTransform>();
            var pos = rectTrans.anchoredPosition;
            var ratio = ratioClose / ratioDistant;
            pos.y *= ratio;

            rectTrans.anchoredPosition = pos;
        }

        for (int i = 0; i < nearView.childCount; i++)
        {
            var rectTrans = nearView.GetChild(i).GetComponent<RectTransform>();
            var pos = rectTrans.anchoredPosition;
            var ratio = ratioNear / ratioDistant;
            pos.y *= ratio;

            rectTrans.anchoredPosition = pos;
        }

        // Positions must be parsed before CreateAndArrangementGrids, which indexes gridPositions
        // for every level.
        var gridText = GetGridText();
        gridPositions = ParseGridText(gridText);

        CreateAndArrangementGrids();

        // スクロールサイズ
        var currentLevel = UserDataUtil.GetCurrentLevel();
        // Keeps the index below within the grids that were created.
        currentLevel = Mathf.Min(currentLevel, Constant.MAX_LEVEL_MAP); // 暂时设定250关
        var scrollContentSize = scrollContent.sizeDelta;
        // The content ends 650 above the current level's grid, capped at 12000; a grid at y 1250
        // gives 1900. currentLevel must be at least 1 for this index.
        scrollContentSize.y = Mathf.Min(gridPositions[currentLevel - 1].y + 650, 12000);
        scrollContent.sizeDelta = scrollContentSize;

        var toPos = 1f;
        // The view starts at 0.9 and eases to 1, the top of the content, over 2 s after a 0.2 s
        // pause.
        var fromPos = 0.9f;
        scrollRect.verticalNormalizedPosition = fromPos; // モード変わる時は前回の値が残る
        DOTween.Sequence().AppendInterval(0.2f).Append(scrollRect.DOVerticalNormalizedPos(toPos, 2).SetEase(Ease.OutQuart));

        mapDialog.Close();
    }


    /// <summary>
    /// スクロール値が変わる
    /// </summary>
    /// <param name="posRatio"></param>
    public void OnScrollValueChanged(Vector2 posRatio)
    {
        {
            // posRatio is not used; each layer follows the content's anchored y times its ratio,
            // so content y -1000 puts the distant, close and near layers at -700, -800 and -900.
            var posY = scrollContent.anchoredPosition.y * ratioDistant;
            var pos = distantView.anchoredPosition;
            pos.y = posY;
            distantView.anchoredPosition = pos;
        }
        {
            var posY = scrollContent.anchoredPosition.y * ratioClose;
            var pos = closeView.anchoredPosition;
            pos.y = posY;
            closeView.anchoredPosition = pos;
        }
        {
            var posY = scrollContent.anchoredPosition.y * ratioNear;
            var pos = nearView.anchoredPosition;
            pos.y = posY;
            nearView.anchoredPosition = pos;
        }
    }

    /// <summary>
    /// 関卡オブジェクトを作って、位置設定する
    /// </summary>
    private void CreateAndArrangementGrids()
    {
        var normalGridObj = (GameObject)Resources.Load("Map/UI/Grid");
        var bossGridObj = (GameObject)Resources.Load("Map/UI/GridBoss");
        // Creates Constant.MAX_LEVEL_MAP grids, with every fifth level a boss; gridPositions needs
        // at least that many entries.
        for (int i = 0; i < Constant.MAX_LEVEL_MAP; i++) // 暂时设定250关
        {
            var level = i + 1;
            var gridObj = level % 5 != 0 ? normalGridObj : bossGridObj;
            var grid = Instantiate(gridObj, gridView.transform);
            var instance = grid.GetComponent<MapGrid>();
            instance.Setup(level, GetMaxCrystalNum(level));
            instance.OnClick = OnGridClick;
            mapGrids.Add(instance);

            var rectTrans = instance.GetRectTransform();
            rectTrans.anchoredPosition = gridPositions[i];
        }

        var borderObj = (GameObject)Resources.Load("Map/UI/Border");
        MapGrid prevGrid = null;
        // Each border joins a grid to the previous one: it is centered on their midpoint, rotated
        // along the line between them and shortened so it stops short of both icons.
        foreach (var grid in mapGrids)
        {
            if (prevGrid != null)
            {
                var border = Instantiate(borderObj, gridView.transform);
                var rectTrans = border.GetComponent<RectTransform>();
                var image = border.GetComponent<Image>();
                var prevPos = prevGrid.GetCenterPosition();
                var currPos = grid.GetCenterPosition();
                var pos = (currPos + prevPos) / 2;
                // Points from the current grid back to the previous one; the reverse direction
                // would give the same line.
                var rotAngle = GetAngle(currPos, prevPos); // 角度
                var quaternion = Quaternion.Euler(0, 0, rotAngle);

                var distConstant = 71f; // 縮める定数
                var distOffset = 29f; // 90度の時、余計に縮める
                // 縮める距離
                var distance = (currPos - prevPos).magnitude;
                // At 0, 90 or 180 degrees the ratio is 1 and the shrink is 100; at 45 or 135 it is
                // 0 and the shrink is 71. Example: from (120,150) to (320,150) the length is 200,
                // the angle 180 and the width 100; from (120,150) to (220,250) the length is
                // ≈141.4, the angle -135 and the width ≈70.4.
                var fmodAngle = Mathf.Abs(rotAngle) % 90 - 45; // 0, 90degree => -45, 45degree
                var ratio = Mathf.Abs(fmodAngle / 45); // 垂直・水平の時に0、それ以外1
                var shrink = ratio * distOffset + distConstant; // 直線の時は、余計に縮める
                distance -= shrink;

                var size = rectTrans.sizeDelta;
                size.x = distance;
                rectTrans.anchoredPosition = pos;
                rectTrans.rotation = quaternion;
                rectTrans.sizeDelta = size;
                // The color follows whether the later grid of the pair is open.
                image.color = grid.IsOpen() ? OPEN_COLOR : CLOSE_COLOR;

                // Moved first so borders draw behind the grids.
                rectTrans.SetAsFirstSibling();
            }

            prevGrid = grid;
        }
    }

    private static float GetAngle(Vector2 a, Vector2 b)
    {
        // Angle of b - a in degrees, from -180 to 180, measured from the +x axis.
        var v = b - a;
        var rad = Mathf.Atan2(v.y, v.x);

        return rad * Mathf.Rad2Deg;
    }

    /// <summary>
    /// 関卡位置データが入っているTextファイルの読み込む
    /// </summary>
    private static string GetGridText()
    {
        var textAsset = (TextAsset)Resources.Load("Map/grid");
        if (textAsset == null)
        {
            Debug.LogError("Grid Text not found.");
            return null;
        }

        return textAsset.text;
    }

    /// <summary>
    /// Grid位置データを解析する
    /// </summary>
    private static List<Vector2> ParseGridText(string text)
    {
        var ret = new List<Vector2>();

        // Parsing ends at the first empty line, so every line after a blank one is dropped.
        var lines = text.Split('\n');
        foreach (var line in lines)
        {
            if (line == string.Empty)
            {
                break;
            }

            var columns = line.Split(' ');
            // View表示は100の倍数(11x maxの時)
            // アンカーが左下なので20後ろへずらす。
            var x = int.Parse(columns[0]) * 100 + 20;
            // Example: line "3 4" gives (320, 450), or y 580 when ViewHelper reports an iPhone X
            // sized screen.
            var y = int.Parse(columns[1]) * 100 + 50;
            if (ViewHelper.IsMatchedIPhoneXScreenSize())
            {
                y += 130;
            }
            ret.Add(new Vector2(x, y));
        }

        return ret;
    }

    /// <summary>
    /// 関卡をクリックする時のイベント
    /// </summary>
    public void OnGridClick(int level)
    {
        var currentLevel = UserDataUtil.GetCurrentLevel();
        if (level <= currentLevel)
        {
            var index = level - 1;
            // Crystal counts come from the grid built for level - 1, since mapGrids is ordered by
            // level.
            var instance = mapGrids[index];
            mapDialog.Show(level, instance.GetCrystalNum(), instance.GetCrystalMax(), OnPlayClick);
        }
    }

    /// <summary>
    /// 指定した関卡の最大獲得可能クリスタル数を返す
    /// </summary>
    private int GetMaxCrystalNum(int level)
    {
        return crystalMap.ContainsKey(level) ? crystalMap[level] : 0;
    }

    public void OnPlayClick(int level)
    {
        var currentLevel = UserDataUtil.GetCurrentLevel();
        // m_bClicked blocks a second scene load if the dialog fires again before the scene
        // switches.
        if (!m_bClicked && level <= currentLevel)
        {
            GameMain.s_Level = level;
            UnityEngine.SceneManagement.SceneManager.LoadScene("GameMain");
            m_bClicked = true;
        }
    }
}

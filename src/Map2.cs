/*
 * Builds a vertically scrolling level map out of repeated segments MAP_HEIGHT tall, each made of a
 * gradient background, a tile image and one button per reached level. Awake turns the serialized
 * colors into gradient pairs, reads each level's maximum crystal count from a text resource and
 * loads user data, which Start and CreateMap then read for the current level. Start creates
 * segments until the map runs past the current level, sizes the scroll content to them and
 * animates the view toward the current level's segment. Materials and prefabs are loaded on first
 * use and cached across CreateMap calls. A grid click opens MapDialog, whose play callback stores
 * the level in GameMain.s_Level and loads the GameMain scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Map2 : MonoBehaviour
{
    // 10格のMapの高さ
    private const float MAP_HEIGHT = 511;

    private List<Vector2> gridPositions = new List<Vector2>();

    /// <summary>
    /// Keyed by color index, so each color pair gets one background material shared by every
    /// segment that uses it; mapMaterialMap does the same for tiles.
    /// </summary>
    private Dictionary<int, Material> bgMaterialMap = new Dictionary<int, Material>();
    private Dictionary<int, Material> mapMaterialMap = new Dictionary<int, Material>();
    private Dictionary<int, Map2Grid> gridMap = new Dictionary<int, Map2Grid>();

    /// <summary>
    /// Level to maximum crystal count, filled in Awake; a level absent from the file reads as 0
    /// through GetMaxCrystalNum.
    /// </summary>
    private Dictionary<int, int> crystalMap = new Dictionary<int, int>();

    /// <summary>
    /// Gradient pairs built in Awake; CreateMap picks one per segment by index modulo the list's
    /// count.
    /// </summary>
    private List<Color[]> colorList = new List<Color[]>();

    private Material bgMaterialPrefab;
    private Material mapMaterialPrefab;
    private GameObject bgPrefab;
    private GameObject mapPrefab;
    /// <summary>
    /// Set once a play click loads the scene, so further play clicks are ignored.
    /// </summary>
    private bool m_bClicked = false;

    /// <summary>
    /// スクロールコンテント
    /// </summary>
    [SerializeField]
    RectTransform scrollContent;
    [SerializeField]
    RectTransform bgView;
    [SerializeField]
    RectTransform mapView;
    [SerializeField]
    RectTransform gridView;
    [SerializeField]
    MapDialog mapDialog;
    [SerializeField]
    List<Color> colors;
    [SerializeField]
    ScrollRect scrollRect;

    private void Awake()
    {
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 60;

        // For colors [A, B, C] this yields (A,A), (A,B), (B,B), (B,C), (C,C), (C,A): a solid pair,
        // then a blend into the next color, with the last blend wrapping back to the first color.
        // With fewer than two colors nothing is added.
        for(var j = 0; j < colors.Count; j++)
        {
            if (j == 0)
            {
                continue;
            }
            var prev = colors[j - 1];
            var curr = colors[j];
            colorList.Add(new Color[]{prev, prev});
            colorList.Add(new Color[] { prev, curr });
            if (j + 1 == colors.Count)
            {
                colorList.Add(new Color[] { curr, curr });
                var first = colors[0];
                colorList.Add(new Color[] { curr, first });
            }
        }

        var path = "Level3/crystal";
        var textAsset = (TextAsset)Resources.Load(path);
        // An early return here also skips UserDataUtil.Load below.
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

            // Each line is "level count" separated by one space; a later line for the same level
            // overwrites the earlier one.
            var columns = line.Split(' ');
            var level = int.Parse(columns[0]);
            var count = int.Parse(columns[1]);
            crystalMap[level] = count;
        }

        UserDataUtil.Load();
    }

    void Start()
    {
        var currentLevel = UserDataUtil.GetCurrentLevel();
        var i = 0;
        // Builds segments from index 0 and stops once at least five exist and i * 10 exceeds
        // currentLevel + 10; for currentLevel 25 it breaks at i = 4 with segments 0..4 built.
        // After a break, i is the last built index; otherwise it ends at 100.
        for(; i < 100; i++)
        {
            CreateMap(i);
            if (i >= 4 && i * 10 > currentLevel + 10)
            {
                break;
            }
        }
        // スクロールサイズ
        var scrollContentSize = scrollContent.sizeDelta;
        // A fixed 1022 is added to the segment span; for i = 4 this gives 4 * 511 + 1022 = 3066.
        scrollContentSize.y = i * MAP_HEIGHT + 1022;
        scrollContent.sizeDelta = scrollContentSize;

        // Segment holding the current level: levels 1 to 10 are stage 0, so level 25 gives stage
        // 2.
        var stage = (currentLevel - 1) / 10;
        // Both positions are fractions of the scrollable height (content height minus
        // Constant.FIX_HEIGHT), clamped to 0..1. The start is three segments below the stage's top
        // edge (for stage 2 the numerator is 511 + (2 - 3) * 511 = 0). The target is the middle of
        // the stage's segment (numerator 255.5 + 1022 = 1277.5).
        var value = Mathf.Clamp01((MAP_HEIGHT + (stage - 3) * MAP_HEIGHT) / (i * MAP_HEIGHT + 1022 - Constant.FIX_HEIGHT));
        var toValue = Mathf.Clamp01((MAP_HEIGHT / 2 + stage * MAP_HEIGHT) / (i * MAP_HEIGHT + 1022 - Constant.FIX_HEIGHT));
        scrollRect.verticalNormalizedPosition = value; // モード変わる時は前回の値が残る
        // After a 0.2 s pause, eases the view to toValue over 2 s.
        DOTween.Sequence().AppendInterval(0.2f).Append(scrollRect.DOVerticalNormalizedPos(toValue, 2).SetEase(Ease.OutQuart));
    }

    private void CreateMap(int index)
    {
        // num cycles 1..14 and picks both the tile sprite TILES-01..14 and the spot layout prefab
        // Map1..14, so index 14 reuses index 0's art.
        var num = index % 14 + 1;
        var colorIndex = index % colorList.Count;
        if (bgMaterialPrefab == null)
        {
            bgMaterialPrefab = Resources.Load("Map2/Material/Bg") as Material;
        }
        if (!bgMaterialMap.ContainsKey(colorIndex)) // 一色のみ1回だけ作る
        {
            // The background takes the pair as _Color then _Color2, while the tile material below
            // assigns the same two colors the other way round.
            var color2 = colorList[colorIndex][1];
            var color = colorList[colorIndex][0];
            bgMaterialMap[colorIndex] = new Material(bgMaterialPrefab);
            bgMaterialMap[colorIndex].SetColor("_Color2", color2);
            bgMaterialMap[colorIndex].SetColor("_Color", color);
        }
        var bgMat = bgMaterialMap[colorIndex];
        if (bgPrefab == null)
        {
            bgPrefab = Resources.Load("Map2/Prefab/Bg") as GameObject;
        }
        

        var bg = Instantiate(bgPrefab, bgView.transform);
        var bgImage = bg.GetComponent<Image>();
        var bgRect = bg.GetComponent<RectTransform>();

        bgImage.material = bgMat;

        var pos = bgRect.localPosition;
        // Segment 0 stays at 0; every later background is raised one extra MAP_HEIGHT, e.g. index
        // 2 sits at 1533.
        if (index == 0)
        {
            pos.y = index * MAP_HEIGHT;
        }
        else // 重なり部分
        {
            pos.y = index * MAP_HEIGHT + MAP_HEIGHT; 
        }
        bgRect.localPosition = pos;
        // Index 0 and 99, the first and last that Start can create, get their background height
        // doubled.
        if (index == 0 || index == 99)
        {
            var sizeDelta = bgRect.sizeDelta;
            sizeDelta.y = sizeDelta.y * 2;
            bgRect.sizeDelta = sizeDelta;
        }
        bgRect.SetSiblingIndex(index);

        if (mapMaterialPrefab == null)
        {
            mapMaterialPrefab = Resources.Load("Map2/Material/Map") as Material;
        }
        if (!mapMaterialMap.ContainsKey(colorIndex)) // 一色のみ1回だけ作る
        {
            var color = colorList[colorIndex][1];
            var color2 = colorList[colorIndex][0];
            mapMaterialMap[colorIndex] = new Material(mapMaterialPrefab);
            mapMaterialMap[colorIndex].SetColor("_Color", color);
            mapMaterialMap[colorIndex].SetColor("_Color2", color2);
        }
        var mapMat = mapMaterialMap[colorIndex];
        if (mapPrefab == null)
        {
            mapPrefab = Resources.Load("Map2/Prefab/Map") as GameObject;
        }
        var sprite = Resources.Load<Sprite>(string.Format("Map2/Texture/TILES-{0:00}", num));
        var map = Instantiate(mapPrefab, mapView.transform);
        var mapImage = map.GetComponent<Image>();
        var mapRect = map.GetComponent<RectTransform>();

        mapImage.material = mapMat;
        mapImage.sprite = sprite;

        var mapPos = mapRect.localPosition;
        mapPos.y = index * MAP_HEIGHT;
        mapRect.localPosition = mapPos;
        // Each new tile goes first among its siblings, so it renders behind the tiles made
        // earlier.
        mapRect.SetAsFirstSibling();

        var posObj = Resources.Load(string.Format("Map2/Prefab/Position/Map{0}", num)) as GameObject;
        var gridObj = Resources.Load("Map2/Prefab/Grid") as GameObject;
        var gridBossObj = Resources.Load("Map2/Prefab/GridBoss") as GameObject;
        var count = 0;
        var currentLevel = UserDataUtil.GetCurrentLevel();
        // Each child of the layout prefab is one spot, in order. Spot k gives level index * 10 + k
        // + 1; for example, segment 2, spot 4 is level 25.
        foreach (Transform spot in posObj.transform)
        {
            var level = index * 10 + count + 1;
            if (level > currentLevel) // 最新レベルより先は出力しない
            {
                // count is not advanced on a skip, so every later spot in this segment computes
                // the same level and is skipped as well.
                continue;
            }
            if (level > Constant.MAX_LEVEL) // 暂时设定999关
            {
                continue;
            }
            var spotRect = spot.GetComponent<RectTransform>();
            // The fifth and tenth built spots (count 4 and 9) use the boss prefab.
            var grid = Instantiate(count % 5 == 4 ? gridBossObj : gridObj, gridView.transform);
            var instance = grid.GetComponent<Map2Grid>();
            instance.Setup(level, OnGridClick);
            var gridRect = grid.GetComponent<RectTransform>();

            var gridPos = spotRect.localPosition;
            // Spot positions are relative to their segment and raised by (index + 1) * MAP_HEIGHT,
            // the same offset the backgrounds use after segment 0.
            gridPos.y += index * MAP_HEIGHT + MAP_HEIGHT;
            gridRect.localPosition = gridPos;

            count++;
        }
    }


    /// <summary>
    /// 関卡をクリックする時のイベント
    /// </summary>
    public void OnGridClick(int level)
    {
        var currentLevel = UserDataUtil.GetCurrentLevel();
        // Only reached levels open the dialog; with no saved data for the level, the collected
        // crystal count shows 0.
        if (level <= currentLevel)
        {
            var index = level - 1;
            var userData = UserDataUtil.GetUserLevelData(level);
            var crystal = userData != null ? userData.gotCrystals.Count : 0;
            mapDialog.Show(level, crystal, GetMaxCrystalNum(level), OnPlayClick);
        }
    }

    public void OnCloseClick()
    {
        // Returns to the game scene without changing GameMain.s_Level.
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameMain");
    }

    public void OnPlayClick(int level)
    {
        Debug.Log("按钮play");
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


    /// <summary>
    /// 指定した関卡の最大獲得可能クリスタル数を返す
    /// </summary>
    private int GetMaxCrystalNum(int level)
    {
        return crystalMap.ContainsKey(level) ? crystalMap[level] : 0;
    }
}

/*
 * Draws one level icon on the level map. Setup reads the current level and the level's collected
 * crystals through UserDataUtil, then sets the text, colors, background, highlight animation and
 * crystal icon from whether the level is open, current or a boss. The getters return that state
 * after Setup, and OnGridClick passes the level number to the OnClick delegate. Awake caches the
 * RectTransform that GetRectTransform and GetCenterPosition read.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// LevelMap上的关卡格子Icon
/// </summary>
public class MapGrid : MonoBehaviour {

    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text crystalText;
    [SerializeField]
    private Image bgOpen;
    [SerializeField]
    private Image bgClose;
    [SerializeField]
    private Image bgLeast;
    [SerializeField]
    private Image crystal;
    [SerializeField]
    private Image crystalFull;
    [SerializeField]
    private Image crystalClose;
    [SerializeField]
    private Image now;

    private RectTransform rect;
    private int level;

    private bool bOpen;
    private int crystalNum;
    private int crystalMax;
    
    private Animator m_NowAnimator;

    public System.Action<int> OnClick;

    readonly Color OPEN_COLOR = new Color(1, 1, 1, 1);
    readonly Color CLOSE_COLOR = new Color(1, 1, 1, 0.5f);

    readonly Color BOSS_OPEN_COLOR = new Color(0, 0, 0, 1);
    readonly Color BOSS_CLOSE_COLOR = new Color(0, 0, 0, 0.25f);

    public void Setup(int level, int crystalMax) {

        m_NowAnimator = GetComponent<Animator>();

        this.level = level;

        var currentLevel = UserDataUtil.GetCurrentLevel();

        // Every fifth level (5, 10, 15) is a boss, and its black colors override the white ones
        // set just above.
        var isBoss = (level % 5 == 0);

        var levelData = UserDataUtil.GetUserLevelData(level);

        crystalNum = levelData != null ? levelData.gotCrystals.Count : 0;
        this.crystalMax = crystalMax;

        // Levels up to and including the current one are open, so with current level 7, levels 1
        // to 7 are open.
        bOpen = level <= currentLevel;

        levelText.text = string.Empty + level;
        crystalText.text = string.Format("{0}/{1}", crystalNum, crystalMax);

        levelText.color = bOpen ? OPEN_COLOR : CLOSE_COLOR;
        crystalText.color = bOpen ? OPEN_COLOR : CLOSE_COLOR;

        if (isBoss)
        {
            levelText.color = bOpen ? BOSS_OPEN_COLOR : BOSS_CLOSE_COLOR;
            crystalText.color = bOpen ? BOSS_OPEN_COLOR : BOSS_CLOSE_COLOR;
        }

        if (this.crystalMax == 0) {
            crystalText.text = string.Empty;
        }

        // Every background and the highlight are turned off first, so exactly one background ends
        // up shown: the least one with the animated marker for the current level, the open one for
        // other open levels, and the closed one otherwise.
        bgOpen.enabled = false;
        bgClose.enabled = false;
        bgLeast.enabled = false;
        now.enabled = false;
        m_NowAnimator.enabled = false;

        if (bOpen) {
            var bNowLevel = level == currentLevel;

            bgLeast.enabled = bNowLevel;
            bgOpen.enabled = !bNowLevel;
            now.enabled = bNowLevel;
            m_NowAnimator.enabled = bNowLevel;

        } else {
            bgClose.enabled = true;
        }

        crystal.enabled = false;
        crystalClose.enabled = false;
        crystalFull.enabled = false;

        // A locked level, or one with no crystals, shows the closed crystal icon.
        if (this.crystalMax == 0 || !bOpen) {
            crystalClose.enabled = true;
        } else if (bOpen) {
            var full = crystalNum == crystalMax;
            crystalFull.enabled = full;
            crystal.enabled = !full;
        }

    }

    public bool IsOpen() {
        return bOpen;
    }

    public int GetCrystalNum() {
        return crystalNum;
    }

    public int GetCrystalMax() {
        return crystalMax;
    }

    public RectTransform GetRectTransform() {
        return rect;
    }

    public Vector2 GetCenterPosition() {
        // Adds half the size to the anchored position, so position (100, 50) with size (80, 80)
        // gives (140, 90).
        return rect.anchoredPosition + rect.sizeDelta/2;
    }

    public void OnGridClick() {
        OnClick(level);
    }
    

	void Awake () {
        rect = GetComponent<RectTransform>();
	}
	
	void Update () {
	    
	}

}

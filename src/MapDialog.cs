/*
 * Shows a level dialog. Show stores the level and callback, fills in the level number and crystal
 * count, picks the normal or full crystal icon, activates the object and sets child labels named
 * Text and LevelLabel to fixed strings. OnClick later passes the stored level back to the
 * callback, and Close only deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapDialog :MonoBehaviour {

    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text crystalText;
    [SerializeField]
    private Image crystalImage;
    [SerializeField]
    private Image crystalFullImage;

    private int m_Level;

    private System.Action<int> m_OnClick;

	public void Show(int level, int crystalNum, int crystalMax, System.Action<int> onClick) {
        m_Level = level;
        m_OnClick = onClick;
        levelText.text = string.Empty + level;

        // A zero maximum hides both crystal icons and clears the count, so a level without
        // crystals never shows 0/0.
        if (crystalMax == 0)
        {
            crystalImage.enabled = false;
            crystalFullImage.enabled = false;
            crystalText.text = string.Empty;
        }
        else
        {
            // Only exact equality counts as full, so 3 of 3 shows the full icon and 2 of 3 shows
            // the normal one.
            var isFull = crystalNum == crystalMax;
            crystalImage.enabled = !isFull;
            crystalFullImage.enabled = isFull;
            crystalText.text = string.Empty + crystalNum + "/" + crystalMax;
        }

        gameObject.SetActive(true);

        Transform[] children = this.GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; i++)
        {
            print("提示="+ children[i].name);
            if (children[i].name == "Text")
            {
                children[i].GetComponent<Text>().text = "开始";
            }
            if (children[i].name == "LevelLabel")
            {
                children[i].GetComponent<Text>().text = "关卡";
            }
        }

    }

    public void Close() {
        gameObject.SetActive(false);
    }

    public void OnClick() {
        if (m_OnClick != null)
        {
            m_OnClick(m_Level);
        }
    }

}

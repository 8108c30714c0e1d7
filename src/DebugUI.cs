/*
 * Debug panel that edits skybox colours, background and stage patterns. It can also jump to a
 * level, set an A/B test, grant crystals, unlock achievements, reset data and reload the GameMain
 * scene. Each colour and pattern handler applies its change through GameMain.Instance and records
 * the value it used. Reset later replays those recorded values and then clears PlayerPrefs.
 * OnResetAll forgets them before wiping the user data. The panel starts hidden and is opened with
 * Show, which loads the current skybox colours and level into the controls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DebugUI : MonoBehaviour
{
  [SerializeField]
  private InputField m_UpBgColorInputField = null;
  [SerializeField]
  private InputField m_DownBgColorInputField = null;
  [SerializeField]
  private Dropdown m_BgPatternList = null;
  [SerializeField]
  private Dropdown m_StagePatternList = null;
  [SerializeField]
  private Dropdown m_LevelList = null;
  [SerializeField]
  private Dropdown m_AbTestList = null;
  private Material m_BgMaterial;
  private Material m_StageMaterial;
  private string m_BgUpValue = null;
  private string m_BgDownValue = null;
  private int? m_BgPattern = null;
  private int? m_StagePattern = null;
  private bool m_bUIEnable = true;

  void Start ()
  {
    m_UpBgColorInputField.onEndEdit.AddListener (OnUpBgColorEditEnd);
    m_DownBgColorInputField.onEndEdit.AddListener (OnDownBgColorEditEnd);
    m_BgPatternList.onValueChanged.AddListener (OnBgPatternChanged);
    m_StagePatternList.onValueChanged.AddListener (OnStagePatternChanged);

    // One option per level from MIN_LEVEL to MAX_LEVEL inclusive, labelled with its number;
    // OnLevel parses this text back.
    for (int i = Constant.MIN_LEVEL; i <= Constant.MAX_LEVEL; ++i) {
      m_LevelList.options.Add (new Dropdown.OptionData ("" + i));
    }

    // Listeners are wired before hiding, so the panel responds as soon as Show activates it.
    gameObject.SetActive (false);
  }

  public void Show ()
  {
    Material mat = GameMain.Instance.GetDebugSkybox();
    if (mat != null) {
      // Colours are shown as six hex digits without '#'; SetBgColor adds the '#' back.
      m_UpBgColorInputField.text = ColorUtility.ToHtmlStringRGB (mat.GetColor ("_Color1"));
      m_DownBgColorInputField.text = ColorUtility.ToHtmlStringRGB (mat.GetColor ("_Color2"));
    }
    string stageMatName = GameMain.Instance.GetDebugStageMaterial();
    int i = 0;
    foreach (var option in m_StagePatternList.options)
    {
      if (option.text == stageMatName)
      {
        break;
      }
      ++i;
    }
    m_LevelList.value = UserDataUtil.GetCurrentLevel() - 1;
    m_LevelList.Select();
    gameObject.SetActive(true);
  }

  /// <summary>
  /// Replays only handlers that have recorded a value. Each replay records the same value again,
  /// and PlayerPrefs is cleared after the replays.
  /// </summary>
  public void Reset ()
  {
    if (m_BgUpValue != null)
    {
      this.OnUpBgColorEditEnd(m_BgUpValue);
    }
    if (m_BgDownValue != null)
    {
      this.OnDownBgColorEditEnd(m_BgDownValue);
    }

    if (m_BgPattern != null)
    {
      this.OnBgPatternChanged((int)m_BgPattern);
    }
    if (m_StagePattern != null)
    { 
      this.OnStagePatternChanged((int)m_StagePattern);
    }

    PlayerPrefs.DeleteAll();
  }

  public void OnClose ()
  {
    gameObject.SetActive(false);
  }

  public void OnUpBgColorEditEnd (string value)
  {
    SetBgColor ("_Color1", value);
    // The value is stored even when SetBgColor rejects it, so Reset would replay an unparsable
    // string to no effect.
    m_BgUpValue = value;
  }

  public void OnDownBgColorEditEnd (string value)
  {
    SetBgColor ("_Color2", value);
    m_BgDownValue = value;
  }

  public void OnBgPatternChanged (int value)
  {
    var pattern = m_BgPatternList.options[value].text;
    GameMain.Instance.SetDebugSkybox (pattern);
    GameMain.Instance.SetDebugProgressColor (pattern);
    m_BgPattern = value;
  }

  public void OnStagePatternChanged (int value)
  {
    var pattern = m_StagePatternList.options[value].text;
    GameMain.Instance.SetDebugStageMaterial(pattern);
    m_StagePattern = value;
  }

  /// <summary>
  /// A code like "FF0000" becomes "#FF0000" before parsing. If parsing fails, the method returns
  /// without touching the skybox.
  /// </summary>
  private void SetBgColor (string key, string colorCode)
  {
    if (!colorCode.StartsWith("#"))
    {
      colorCode = "#" + colorCode;
    }
    Color color;
    var ret = ColorUtility.TryParseHtmlString (colorCode, out color);
    if (!ret)
    {
      return;
    }

    //プレハブのマテリアルは編集させないようコピーを作成してそれを編集させる
    if (m_BgMaterial == null)
    {
      // The copy is made on first use only; later calls edit the same copy, so edits to _Color1
      // and _Color2 build on each other.
      m_BgMaterial = new Material (GameMain.Instance.GetDebugSkybox());
    }
    m_BgMaterial.SetColor (key, color);
    GameMain.Instance.SetDebugSkybox (m_BgMaterial);
  }

  public void OnNoAds ()
  {
    if (!DalmevanSauce.IsPremium())
    {
      DalmevanSauce.EnablePremium();
    }
    DalmevanSauce.HideBanner();
    DalmevanSauce.HideCrossPromo();
  }

  public void OnAddCrystal ()
  {
    var crystal = UserDataUtil.GetCrystalNum ();
    // Each press adds 100 crystals, saves the total through UserDataUtil and shows it in game.
    crystal += 100;
    UserDataUtil.SetCrystalNum (crystal);
    GameMain.Instance.SetDebugCrystalNum (crystal);
  }

  public void OnToggleUI ()
  {
    // Passes the new state before flipping the flag; cross promo is hidden only when the UI is
    // being turned off.
    GameMain.Instance.SetDebugActiveUI (!m_bUIEnable);
    if (m_bUIEnable)
    {
      DalmevanSauce.HideCrossPromo();
    }
    m_bUIEnable = !m_bUIEnable;
  }

  public void OnReboot ()
  {
    SceneManager.LoadScene ("GameMain");
  }

  public void OnUnlock ()
  {
    foreach (var oData in Constant.GetAchievementDataList ())
    {
      var data = UserDataUtil.GetUserAchievement (oData.id);
      // Achievements already cleared keep their original clearedAt; newly cleared ones get the
      // current Unix time. A single Save follows the loop.
      if (!data.bClear)
      {
        data.bClear = true;
        data.clearedAt = UserDataUtil.UnixTimestamp();
      }
    } 
    UserDataUtil.Save();
  }

  public void OnResetAll ()
  {
    // Forgets the recorded values so a later Reset does not replay them over the wiped data.
    m_BgDownValue = null;
    m_BgUpValue = null;
    m_BgPattern = null;
    m_StagePattern = null;

    UserDataUtil.ResetAll ();
    UserDataUtil.Save();

    SceneManager.LoadScene ("GameMain");
  }

  public void OnLevel ()
  {
    StageBuilder.ClearCache();
    // The level comes from the selected option's text. The range check keeps out-of-range numbers
    // from being stored or reloading the scene.
    int level = int.Parse(m_LevelList.options[m_LevelList.value].text);

    if (Constant.MIN_LEVEL <= level && level <= Constant.MAX_LEVEL)
    {
      UserDataUtil.SetCurrentLevel (level, true);
      SceneManager.LoadScene("GameMain");
    }
  }

  public void OnOldLevel ()
  {
    // Sets the old-level debug flag, then takes the same path as OnLevel.
    ABTest.SetDebugOldLevel (true);
    OnLevel();
  }

  public void OnABTest ()
  {
    string content = m_AbTestList.options[m_AbTestList.value].text;
    ABTest.SetDebugSetting (content);
    // The stage cache is cleared before reloading so the new A/B setting is used when stages are
    // built.
    StageBuilder.ClearCache();
    SceneManager.LoadScene("GameMain");
  }

  public void OnBallMarker ()
  {
    GameMain.Instance.ShowPlayerMalker();
  }
}

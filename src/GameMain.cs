/*
 * Sets up and drives the game scene. Awake loads saved user data and fixes frame settings. Start
 * wires the UI and purchase callbacks, picks the continuous or separated game logic by test
 * variant, and hands it the starting level. Each frame it forwards Update to that logic. The logic
 * calls back into ReCreatePlayer, and GameLogicSeparated reaches SetEnvironment through the static
 * Instance. The class also destroys, along with itself, the player and goal particle instances
 * created at runtime.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameMain : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several instances wake, the last one is kept.
    /// </summary>
    public static GameMain Instance;

    /// <summary>
    /// Level supplied from outside this class. Start uses it instead of the saved level only in map
    /// modes, and only when it is above 0.
    /// </summary>
    public static int s_Level; //Lv.

    [SerializeField]
    private GameContent gameContent;
    private GameLogicBase gameLogic;
    private DalmevanPurchaseDelegate purchaseDelegate;
    private Vector2 m_DebugTouchBeginPos;

    void Awake()
    {
        GameMain.Instance = this;
        QualitySettings.vSyncCount = 1; //垂直同期

        //フレームレート固定
        Application.targetFrameRate = 60;

        // Turns off Debug.Log output, including the logic's messages.
        Debug.unityLogger.logEnabled = false;

        // Loaded in Awake so saved data is ready before Start reads the current level.
        UserDataUtil.Load();
    }

    void Start()
    {
        {
            // Calls a method by name on the current Android activity.
            var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var activity = up.GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call("start_music");
        }

        Debug.Log("main");
        Screen.sleepTimeout = SleepTimeout.NeverSleep; // スリープさせない

        DOTween.Init(); //DOTween初期化
        
        //パーティクル
        gameContent.goalParticle = Instantiate((GameObject)Resources.Load("FX/GoalParticle")).GetComponent<ParticleSystem>();
        
        
        //購入復元
        gameContent.idleUI.onClickRestorePurchase = () =>
        {
            DalmevanSauce.RestorePurchases();
        };
        //プライバシーポリシー
        gameContent.idleUI.onClickPlivacyPlicy = () =>
        {
            DalmevanSauce.ShowGDPRSettings();
        };

        //広告削除
        purchaseDelegate = gameObject.AddComponent<DalmevanPurchaseDelegate>();
        purchaseDelegate.onPurchaseComplete = (productId) =>
        {
            // Completing a purchase hides the banner and shows the idle UI again.
            DalmevanSauce.HideBanner();
            gameContent.idleUI.Show();
        };
        gameContent.idleUI.onClickNoAds = () =>
        {
            DalmevanSauce.PurchaseProduct(DalmevanPurchaseDelegate.PRODUCT_ID_OF_NO_ADS);
        };

        //newで更新必要
        gameContent.idleUI.onClickShop = () =>
        {
            if (ABTest.IsNewSkin())
            {
                gameContent.shopB.Show();
            }
            else
            {
                gameContent.shop.Show();
            }
            gameContent.idleUI.HideNotification();
        };

        //デバッグ
        AppendDebug();

        //探索パートコントローラー生成
        if (ABTest.IsContinuousLevelEnabled())
        {
            gameLogic = new GameLogicContinuous();
        }
        else
        {
            gameLogic = new GameLogicSeparated();
        }

        //途中保存から開始
        int Lv = UserDataUtil.GetCurrentLevel(); //ハジメ
        // Map modes start at s_Level when it is above 0; otherwise play starts at the saved
        // current level.
        if (ABTest.IsMapEnabled() || ABTest.IsMap2Enabled())
        {
            if (GameMain.s_Level > 0)
            {
                Lv = GameMain.s_Level;
            }
        }
        // Called last, after the goal particle exists and the callbacks are wired, because Setup's
        // first Reset stops that particle.
        gameLogic.Setup(this, gameContent, Lv);
    }

    /// <summary>
    /// Destroys the goal particle and player instances that this class created at runtime.
    /// </summary>
    void OnDestroy()
    {
        if (gameContent.goalParticle != null)
        {
            Destroy(gameContent.goalParticle.gameObject);
        }
        if (gameContent.playerControl != null)
        {
            Destroy(gameContent.playerControl.gameObject);
        }
    }

    void Update()
    {
        // Runs the logic once per frame; UpdateDebug has no body.
        gameLogic.Update();
        UpdateDebug();
    }

    /// <summary>
    /// Replaces the player with a fresh instance for playerId and rebinds the camera, stages, trail
    /// and input to it. Reset calls it after building the stage, so the new stage receives the
    /// player.
    /// </summary>
    public void ReCreatePlayer(int playerId)
    {
        Debug.Log("CreatePlayer");

        if (gameContent.playerControl != null)
        {
            Destroy(gameContent.playerControl.gameObject);
            gameContent.playerControl = null;
        }

        // Picks the prefab by id range: below 200 gives 1, 200 to 299 gives 2, 300 to 399 gives 3,
        // and anything higher gives 4. For example, 250 loads "Player/PlayerPrefs2".
        int prefabId = playerId < 200 ? 1 : playerId < 300 ? 2 :  playerId < 400 ? 3 : 4;
        //Playerのキャラクター、色選択

        //プレイヤーキャラクター生成
        GameObject player = Instantiate(Resources.Load(string.Format("Player/PlayerPrefs{0}", prefabId))) as GameObject;
        gameContent.playerControl = player.GetComponent<PlayerControl>();
        gameContent.playerControl.Reset();
        // The body stays kinematic until Playing turns physics on, so it does not move while
        // waiting.
        gameContent.playerControl.GetComponent<Rigidbody>().isKinematic = true;

        //カメラ更新
        gameContent.camaraControl.Setup(gameContent.playerControl.gameObject, ScreenOrientation.Portrait);

        //ステージにセット
        if(gameContent.stage != null)
        {
            gameContent.stage.SetPlayer(gameContent.playerControl.gameObject);
        }
        if(gameContent.stageContinuous != null)
        {
            gameContent.stageContinuous.SetPlayer(gameContent.playerControl.gameObject);
        }

        //トレイル
        gameContent.playerTrail.Setup(gameContent.playerControl.gameObject);

        //入力半
        gameContent.inputManager.SetPlayer(gameContent.playerControl.transform);

        //色変更
        if (playerId < 300)
        {
            // Only ids below 300 get a per-id material on every child mesh; for example, 150 loads
            // "Player/Player150". Higher ids keep the prefab's own materials.
            Material material = (Material)Resources.Load(string.Format("Player/Player{0}", playerId)); //色
            MeshRenderer[] meshs = gameContent.playerControl.GetComponentsInChildren<MeshRenderer>();
            foreach (var s in meshs)
            {
                s.material = material;
            }
        }
    }

    public void SetEnvironment(int environmentId)
    {
        // Same pattern rule as the logic's Reset, with the level taken from the logic.
        string pattern = environmentId == Constant.DEFAULT_ENVIRONMENT_ID ? StageBuilder.GetMaterialType(gameLogic.GetLevel()) : "Environment" + environmentId;

        SetDebugStageMaterial(pattern);
        gameContent.hud.SetProgressColor(pattern);

        //景色を変える
        //スカイボックスとライト
        if(environmentId > Constant.DEFAULT_ENVIRONMENT_ID)
        {
            gameContent.camaraControl.SetEnvironment(environmentId);
        }
        else
        {
            gameContent.camaraControl.SetPattern(pattern);
        }

        //次の探索パートから
        gameLogic.OnUpdatedEnvironment(environmentId);
    }

    /// <summary>
    /// Map modes record the crystal by shape index in temporary data and show that count. Other
    /// modes raise the total by one and record the shape index.
    /// </summary>
    public void OnGotCrystal(int shapeIndex)
    {
        if (ABTest.IsMapEnabled() || ABTest.IsMap2Enabled())
        {
            UserDataUtil.SetTempCrystal(shapeIndex);
            gameContent.hud.SetCrystalNum(UserDataUtil.GetTempCrystalNum());
        }
        else
        {
            int number = UserDataUtil.GetCrystalNum() + 1;

            UserDataUtil.SetCrystalNum(number);
            gameContent.hud.SetCrystalNum(number);
            UserDataUtil.AddGotCrystal(shapeIndex);
        }
    }

    public Material GetDebugSkybox()
    {
        // Prefers the continuous stage when it exists, and uses the separated stage otherwise, as
        // the other debug accessors below do.
        if (gameContent.stageContinuous != null)
        {
            return gameContent.stageContinuous.GetSkybox();
        }
        else
        {
            return gameContent.stage.GetSkybox();
        }
    }

    public void SetDebugSkybox(Material material)
    {
        if (gameContent.stageContinuous != null)
        {
            gameContent.stageContinuous.SetSkybox(material);
        }
        else
        {
            gameContent.stage.SetSkybox(material);
        }
    }

    public void SetDebugSkybox(string pattern)
    {
        if (gameContent.stageContinuous != null)
        {
            gameContent.stageContinuous.SetSkybox(pattern);
        }
        else
        {
            gameContent.stage.SetSkybox(pattern);
        }
    }

    public string GetDebugStageMaterial()
    {
        if (gameContent.stageContinuous != null)
        {
            return gameContent.stageContinuous.GetMaterial();
        }
        else
        {
            return gameContent.stage.GetMaterial();
        }
    }
    public void SetDebugStageMaterial(string pattern)
    {
        if (gameContent.stageContinuous != null)
        {
            gameContent.stageContinuous.SetMaterial(pattern);
        }
        else
        {
            gameContent.stage.SetMaterial(pattern);
        }
    }

    public void SetDebugActiveUI(bool bActive)
    {
        // Toggles the HUD's debug elements and shows or hides the idle UI to match.
        gameContent.hud.SetDebugActive(bActive);

        if (bActive)
        {
            gameContent.idleUI.Show();
        }
        else
        {
            gameContent.idleUI.Hide();
        }
    }

    public void SetDebugProgressColor(string materialType)
    {
        gameContent.hud.SetProgressColor(materialType);
    }

    public void SetDebugCrystalNum(int num)
    {
        gameContent.hud.SetCrystalNum(num);
    }

    public void ShowPlayerMalker()
    {
        // Hides the player's mesh and shows a marker through the in-game debug UI.
        gameContent.playerControl.HideMesh();
        gameContent.debugUIOnGame.ShowPlayerMalker();
    }

    private void AppendDebug()
    {
        gameContent.debugUIOnGame.Setup(gameContent);
    }

    private void UpdateDebug()
    {

    }
}

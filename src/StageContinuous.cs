/*
 * Runs a stage as a chain of shapes the player falls through, keeping the current shape and an
 * inactive prebuilt next one. Update moves from Idle to FallFromShape when the current goal is
 * touched, then to FallToShape once the player has dropped far enough, where the next shape is
 * placed below and swapped in, and back to Idle on landing. Touching the final shape's goal enters
 * Goal instead, which nothing leaves. Setup and SetPlayer must both run before a fall.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class StageContinuous : MonoBehaviour
{
    private enum State
    {
        Idle,
        FallFromShape,
        FallToShape,
        Goal,
    }

    /// <summary>
    /// Used both as the drop below the left shape's goal that ends FallFromShape and as the depth
    /// at which the next shape is placed under the player.
    /// </summary>
    private static readonly float ENOUGH_FALLING_DISTANCE = -12;
    private static readonly float ENOUGH_CLOSE_DISTANCE = 0.5f;
    private static readonly float DISTANCE_SUFFICIENT_TO_JUDGE_DEATH = -20;

    /// <summary>
    /// nextShape is built ahead of time and kept inactive until the swap, and it is null while the
    /// final shape is current.
    /// </summary>
    private StageShape currentShape;
    private StageShape nextShape;

    /// <summary>
    /// Invoked without a null check, with the new shape on entering Idle and with null when a fall
    /// swaps shapes, so Setup must receive a non-null callback.
    /// </summary>
    private Action<StageShape> onShapeChanged { get; set; }
    private Action<int, int, int> onLand { get; set; }//-- ステージ番号、シェイプ番号、総ステージ数

    private GameObject m_Player;
    private Rigidbody m_PlayerRigidbody;
    private PlayerControl m_PlayerControl;
    /// <summary>
    /// Set only when the final shape becomes current, so GetGoalPosition and PlayGoalLight need
    /// that to have happened first.
    /// </summary>
    private StageShape m_GoalShape;
    private StageBuilder.StageInfo currentStageInfo;
    private StageBuilder.ShapeIndex currentShapeIndex;
    private StageBuilder.ShapeIndex nextShapeIndex;
    private bool m_bGoal;

    private float m_FallFromShapeY;
    private float m_FallToShapeY;

    // マテリアル関連
    private string m_MaterialType;
    /// <summary>
    /// A copy made in Setup with new Material, so the blend edits the copy instead of the loaded
    /// skybox asset.
    /// </summary>
    private Material m_SkyboxMaterial;
    private Color m_BgPrevTop;
    private Color m_BgPrevBottom;
    private Color m_BgNextTop;
    private Color m_BgNextBottom;
    /// <summary>
    /// Blend progress factor, raised by three times the frame time in each Update, so a blend takes
    /// about a third of a second.
    /// </summary>
    private float m_BgElapsedTime;
    private bool m_bBgPlay;

    private State m_TransitionState;

    /**
     * マテリアルの種類を返す
     */
    public string GetMaterial()
    {
        return m_MaterialType;
    }

    /// <summary>
    /// Counts through the level's shape list for an element after index. If one exists, the result
    /// is index + 1 on the same level; otherwise it is index 0 of the next level. Example: with
    /// four shapes, index 2 gives (level, 3) and index 3 gives (level + 1, 0).
    /// </summary>
    private StageBuilder.ShapeIndex GetNextShapeIndex(int level, int index)
    {
        StageBuilder.StageInfo info = StageBuilder.CachedStageInfo(level);

        int i = 0;
        foreach (StageBuilder.ShapeInfo shapeInfo in info.shapeList)
        {
            if (i == index + 1)
            {
                return new StageBuilder.ShapeIndex { level = level, index = index + 1 };
            }
            i++;
        }

        // 見つからなければ次のステージの最初はじめの足場(0)の足場
        return new StageBuilder.ShapeIndex { level = level + 1, index = 0 };
    }

    /// <summary>
    /// Only index 3 of Constant.MAX_LEVEL is final; that shape gets the goal flag, and no successor
    /// is built after it.
    /// </summary>
    private bool IsFinalShape(int level, int index)
    {
        return level == Constant.MAX_LEVEL && index == 3;
    }

    /// <summary>
    /// Builds the starting shape active and its successor inactive, then enters Idle. On a fresh
    /// component the state field is already Idle, so this pauses and then resumes haptics when a
    /// player is set, and reports the starting shape through onShapeChanged.
    /// </summary>
    public void Setup(int level, int beginningShapeIndex, Action<StageShape> onShapeChanged, Action<int, int, int> onLand)
    {
        this.currentShapeIndex = new StageBuilder.ShapeIndex { level = level, index = beginningShapeIndex };
        this.onShapeChanged = onShapeChanged;
        this.onLand = onLand;

        currentStageInfo = StageBuilder.CachedStageInfo(level);
        currentShape = CreateShape(level, beginningShapeIndex);
        currentShape.gameObject.SetActive(true);
        CreateAndSetNextShape(level, beginningShapeIndex);

        m_MaterialType = StageBuilder.GetMaterialType(level);
        m_bGoal = false;
        m_FallFromShapeY = 0;
        m_FallToShapeY = 0;

        Material origin = GetSkyboxResource(m_MaterialType);
        m_SkyboxMaterial = new Material(origin);
        SetSkybox(m_SkyboxMaterial);

        this.ChangeState(State.Idle);
    }

    private void CreateAndSetNextShape(int level, int index)
    {
        if (IsFinalShape(level, index))
        {
            m_GoalShape = currentShape;
            nextShape = null;
        }
        else
        {
            StageBuilder.ShapeIndex shapeIndex = GetNextShapeIndex(level, index);
            nextShapeIndex = shapeIndex;
            nextShape = CreateShape(shapeIndex.level, shapeIndex.index);
            // nextShapeはアクティベート切り替え（滑らか演出）するため、最初はfalseにする
            nextShape.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Finds the shape info by its position in the level's list, and logs an error and returns null
    /// if index is out of range. Otherwise it instantiates the shape under this object. A crystal
    /// already collected for this level and index is passed as 0, so StageShape.Setup places none;
    /// that Setup also leaves the shape inactive.
    /// </summary>
    private StageShape CreateShape(int level, int shapeIndex)
    {
        StageBuilder.StageInfo stageInfo = StageBuilder.CachedStageInfo(level);
        string materialType = StageBuilder.GetMaterialType(level);

        StageBuilder.ShapeInfo? shapeInfo = null;
        int i = 0;
        foreach (StageBuilder.ShapeInfo info in stageInfo.shapeList)
        {
            if (i == shapeIndex)
            {
                shapeInfo = info;
                break;
            }
            i++;
        }

        if (!shapeInfo.HasValue)
        {
            Debug.LogError("ShapeInfo not found. level=" + level + ", index=" + shapeIndex);
            return null;
        }

        var shape = StageBuilder.GenerateShape(shapeInfo.Value.name, this.gameObject);
        var stageShape = shape.GetComponent<StageShape>();
        var bGoal = IsFinalShape(level, shapeIndex);
        var crystal = UserDataUtil.HasGotCrystal(level, shapeIndex) ? 0 : shapeInfo.Value.crystal;
        stageShape.Setup(shapeIndex, bGoal, materialType, shapeInfo.Value.rotation, crystal);
        return stageShape;
    }

    void Update()
    {
        StageShape shape = currentShape;
        switch (m_TransitionState)
        {
            case State.Idle:
                if (shape.DetectedTouchingGoal())
                {
                    if (shape.IsGoalShape())
                    {
                        ChangeState(State.Goal);
                    }
                    else
                    {
                        ChangeState(State.FallFromShape);
                    }
                }
                break;
            case State.FallFromShape:
                // Falling below the left goal's height plus ENOUGH_FALLING_DISTANCE starts the
                // swap; for example, a goal at y 5 gives a threshold of y -7.
                if (m_Player.transform.position.y <= m_FallFromShapeY)
                {
                    ChangeState(State.FallToShape);
                }
                break;
            case State.FallToShape:
                if (m_Player.transform.position.y <= m_FallToShapeY)
                {
                    ChangeState(State.Idle);
                }
                break;
        }

        UpdateBackground();
    }

    /// <summary>
    /// In both fall states each physics step caps the player's speed at 40 while keeping its
    /// direction.
    /// </summary>
    void FixedUpdate()
    {
        switch (m_TransitionState)
        {
            case State.FallFromShape:
            case State.FallToShape:
                Vector3 limit = Vector3.ClampMagnitude(m_PlayerRigidbody.velocity, 40);
                m_PlayerRigidbody.velocity = limit;
                break;
        }
    }

    /// <summary>
    /// Runs the old state's exit actions, then the new state's entry actions. Leaving FallToShape
    /// fires onLand after the swap made when that state was entered, so onLand gets the new current
    /// shape's level, index and shape count.
    /// </summary>
    private void ChangeState(State state)
    {
        switch (m_TransitionState)
        {
            case State.Idle:
                if (m_PlayerControl != null)
                {
                    m_PlayerControl.PauseHaptic();
                }
                break;
            case State.FallToShape:
                if (onLand != null)
                {
                    this.onLand(currentShapeIndex.level, currentShapeIndex.index, currentStageInfo.shapeList.Count);
                }
                break;
        }

        m_TransitionState = state;
        switch (m_TransitionState)
        {
            case State.Goal:
                m_bGoal = true;
                break;
            case State.Idle:
                this.currentShape.gameObject.SetActive(true);
                if (m_PlayerControl != null)
                {
                    m_PlayerControl.ResumeHaptic();
                }
                onShapeChanged(currentShape);
                break;
            case State.FallFromShape:
                m_FallFromShapeY = currentShape.GetGoalPosition().y + ENOUGH_FALLING_DISTANCE;
                break;
            case State.FallToShape:
                {
                    // Horizontal speed is dropped so the player falls straight onto the shape
                    // placed directly below.
                    m_PlayerRigidbody.velocity = new Vector3(0, m_PlayerRigidbody.velocity.y, 0);

                    // NOTE ダイブできるようにプレイヤーを上に置く
                    var position = m_Player.transform.position;
                    position.y += ENOUGH_FALLING_DISTANCE;
                    nextShape.transform.position = position;

                    currentShape.gameObject.SetActive(false);
                    // The left shape is destroyed here, and the callback receives null for the
                    // length of the fall; re-entering Idle on landing passes the new shape.
                    Destroy(currentShape.gameObject);
                    nextShape.gameObject.SetActive(true);
                    m_FallToShapeY = nextShape.transform.position.y + ENOUGH_CLOSE_DISTANCE;

                    onShapeChanged(null);

                    // The promotion must precede CreateAndSetNextShape, which builds the successor
                    // of the new current index or records the new current shape as the goal shape.
                    currentShape = nextShape;
                    currentShapeIndex = nextShapeIndex;
                    currentStageInfo = StageBuilder.CachedStageInfo(currentShapeIndex.level);

                    string oldMaterial = m_MaterialType;
                    m_MaterialType = StageBuilder.GetMaterialType(currentShapeIndex.level);

                    CreateAndSetNextShape(currentShapeIndex.level, currentShapeIndex.index);

                    // Starts a blend only when the new level's material type differs from the one
                    // just left.
                    if (oldMaterial != m_MaterialType)
                    {
                        PlayBackground(m_MaterialType);
                    }
                }
                break;
        }

    }

    /// <summary>
    /// Needed before any fall: the fall states and IsDead read the player's transform, and
    /// FixedUpdate and FallToShape use its Rigidbody.
    /// </summary>
    public void SetPlayer(GameObject player)
    {
        this.m_Player = player;
        this.m_PlayerRigidbody = m_Player.GetComponent<Rigidbody>();
        this.m_PlayerControl = m_Player.GetComponent<PlayerControl>();
    }

    public void SetSkybox(Material material)
    {
        RenderSettings.skybox = material;
    }

    /// <summary>
    /// Assigns the loaded asset itself rather than the copy that UpdateBackground edits.
    /// </summary>
    public void SetSkybox(string pattern)
    {
        Material material = GetSkyboxResource(pattern);
        SetSkybox(material);
    }

    private Material GetSkyboxResource(string materialType)
    {
        return Resources.Load<Material>("Material/" + materialType + "/Skybox");
    }

    public Material GetSkybox()
    {
        return RenderSettings.skybox;
    }

    /// <summary>
    /// Reports a fall only in Idle, when the player is at least 20 below the lower of the shape
    /// origin and its goal point. Example: origin y 0 and goal y -5 mean the player is dead at y
    /// -25 or lower.
    /// </summary>
    public bool IsDead()
    {
        if (m_TransitionState != State.Idle)
        {
            return false;
        }
        return m_Player.transform.position.y <=
            Mathf.Min(this.currentShape.transform.position.y, currentShape.GetGoalPosition().y) + DISTANCE_SUFFICIENT_TO_JUDGE_DEATH;
    }

    public bool DetectedTouchingGoal()
    {
        return m_bGoal;
    }

    /// <summary>
    /// ゴールを取得する
    /// 現状はゴール用に使うだけ
    /// </summary>
    public Vector3 GetGoalPosition()
    {
        return m_GoalShape.GetGoalPosition();
    }

    /// <summary>
    /// いま進行できているステージ数が返ってくる
    /// </summary>
    public int GetCurrentIndex()
    {
        return this.currentShapeIndex.index;
    }

    public int GetShapeNum()
    {
        return currentStageInfo.shapeList.Count;
    }

    // ------------------------------------------------------------------
    //  マテリアル関連
    // ------------------------------------------------------------------

    private void PlayBackground(string materialTypeTo)
    {
        m_BgPrevTop = m_SkyboxMaterial.GetColor("_Color2");
        m_BgPrevBottom = m_SkyboxMaterial.GetColor("_Color1");

        var mat = GetSkyboxResource(materialTypeTo);
        m_BgNextTop = mat.GetColor("_Color2");
        m_BgNextBottom = mat.GetColor("_Color1");

        m_BgElapsedTime = 0;
        m_bBgPlay = true;
    }

    /// <summary>
    /// Lerp clamps its factor to 1, and the stop check runs before the increment, so the frame that
    /// reaches 1 writes the exact target colors and then ends the blend. At 60 frames per second
    /// the factor grows by 0.05 per frame, which takes about 20 frames.
    /// </summary>
    private void UpdateBackground()
    {
        if (this.m_bBgPlay == false)
        {
            return;
        }
        var top = Color.Lerp(m_BgPrevTop, m_BgNextTop, m_BgElapsedTime);
        m_SkyboxMaterial.SetColor("_Color2", top);

        var bottom = Color.Lerp(m_BgPrevBottom, m_BgNextBottom, m_BgElapsedTime);
        m_SkyboxMaterial.SetColor("_Color1", bottom);

        if (m_BgElapsedTime >= 1)
        {
            m_bBgPlay = false;
        }

        // NOTE 色が変化するスピード調整
        m_BgElapsedTime += Time.deltaTime * 3;
    }

    /// <summary>
    /// 進行停止したときに、最後に表示されていたシェイプをアクティベートし、他のシェイプをディアクティベートする
    /// </summary>
    public void ActivateCurrentShapeAndDeactivateOthers()
    {
        currentShape.gameObject.SetActive(true);
        if (nextShape != null)
        {
            nextShape.gameObject.SetActive(false);
        }
    }

    public void PlayGoalLight()
    {
        this.m_GoalShape.PlayGoalLight();
    }

    /// <summary>
    /// Restyles only the live and prebuilt shapes; m_MaterialType and the skybox are left as they
    /// are.
    /// </summary>
    public void SetMaterial(string pattern)
    {
        this.currentShape.SetMaterial(pattern);
        if (nextShape != null)
        {
            this.nextShape.SetMaterial(pattern);
        }
    }
}

/*
 * Sets up one instantiated shape prefab. Awake resolves the container, goal, goal base and flag
 * marker children by path. Setup relies on those to add the flag on a goal shape, swap in
 * materials for the material type, turn the container, possibly place a crystal and a goal light,
 * and leave the shape inactive. After that the shape answers goal queries from its Goal child, and
 * SetMaterial can be called again to restyle it.
 */
using UnityEngine;

public class StageShape : MonoBehaviour
{
    //-- Goalシェイプかどうか
    private bool m_bGoal;

    //-- シェイプ本体
    private GameObject m_Container;

    //-- ゴールの下の平べったいオブジェクト
    private GameObject m_GoalBottom;

    //-- ゴールのC
    private GameObject m_GoalFlag;

    //-- Cの位置マーカー
    private FlagPosition m_FlagPosition;

    /// <summary>
    /// Created in Setup only when ABTest.IsFlagAndGoalShinyEnabled() is true, so PlayGoalLight
    /// needs that flag to have been on.
    /// </summary>
    private GoalLight m_GoalLight;
    private Goal m_Goal;

    /// <summary>
    /// index is passed on to the crystal; a crystalNo of 0 means no crystal.
    /// </summary>
    public void Setup(int index, bool bGoal, string materialType, float rotationY, int crystalNo)
    {
        // NOTE C
        m_bGoal = bGoal;
        m_GoalBottom.SetActive(bGoal);
        if (bGoal)
        {
            GameObject prefab = (GameObject)Resources.Load("Shape/Shape_Flag");
            m_GoalFlag = Instantiate(prefab, m_Container.transform);
            m_GoalFlag.transform.position = m_FlagPosition.transform.position;
        }

        // NOTE 見た目（マテリアル調整）
        this.SetMaterial(materialType);

        // NOTE 向き
        Vector3 beforeRotate = m_Container.transform.rotation.eulerAngles;
        // Only the yaw changes: rotationY is added to the container's current y angle.
        Vector3 container_forward = m_Container.transform.rotation.eulerAngles;
        container_forward.y += rotationY;
        m_Container.transform.rotation = Quaternion.Euler(container_forward);
        if (bGoal)
        {
            // The flag is a child of the container, so its world yaw already includes the
            // container's new yaw; subtracting beforeRotate.y + rotationY, which equals that new
            // yaw, cancels the turn. Example: container yaw 0 and rotationY 90 give a container at
            // 90, and a flag with no yaw of its own turned from 90 back to 0.
            Vector3 flag_forward = m_GoalFlag.transform.rotation.eulerAngles;
            flag_forward.y -= (beforeRotate.y + rotationY);
            m_GoalFlag.transform.rotation = Quaternion.Euler(flag_forward);
        }

        // NOTE ダイヤ
        if (crystalNo > 0)
        {
            // NOTE 0以外の数値なら出す
            CrystalPosition[] crystalPositions = this.GetComponentsInChildren<CrystalPosition>();
            if (crystalPositions.Length > 0)
            {
                // crystalNo picks a marker cyclically, counting from 1. Example: with 3 markers,
                // crystalNo 1 uses the first and 5 uses the second, since (5 - 1) % 3 = 1.
                CrystalPosition goalCrystalPosition = crystalPositions[(crystalNo - 1) % crystalPositions.Length];
                // Created under the container, then moved to the marker's position.
                Crystal crystal = CreateCrystal();
                crystal.Setup(index, materialType);
                crystal.transform.position = goalCrystalPosition.GetPosition();
            }
        }

        // NOTE フラグとゴールの光る演出を出すかどうか
        if (ABTest.IsFlagAndGoalShinyEnabled())
        {
            var lightPrefab = (GameObject)Resources.Load("FX/GoalLight");
            var lightObject = Instantiate(lightPrefab, transform);//-- Shape以下に置く
            m_GoalLight = lightObject.GetComponent<GoalLight>();
            m_GoalLight.gameObject.transform.position = m_Goal.transform.position;// NOTE 一応完全に位置合わせる
        }

        // 非表示
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Replaces every material of each child MeshRenderer, except renderers whose name contains
    /// Beam Geometry, by matching the old material name with Contains. The rebuilt array is
    /// assigned once per renderer. Most matches load Material/&lt;type&gt;/&lt;variant&gt;; mover
    /// materials are shared across all types, and crystal materials stay as they are.
    /// </summary>
    public void SetMaterial(string materialType)
    {
        var renderers = this.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer item in renderers)
        {
            if (item.gameObject.name.Contains("Beam Geometry"))
            {
                continue;
            }

            Material[] materials = new Material[item.materials.Length];
            for (int i = 0; i < item.materials.Length; i++)
            {
                Material material;
                //-- マテリアル設定する部分
                //-- Resources/Material以下に置く
                if (item.materials[i].name.Contains("BaseFlatNoShadow"))
                {
                    material = (Material)Resources.Load("Material/" + materialType + "/FlatNoShadow");
                }
                else if (item.materials[i].name.Contains("BaseFlat"))
                {
                    material = (Material)Resources.Load("Material/" + materialType + "/Flat");
                }
                else if (item.materials[i].name.Contains("BaseGradientLowNoShadow"))
                {
                    material = (Material)Resources.Load("Material/" + materialType + "/GradientNoShadow");
                }
                else if (item.materials[i].name.Contains("BaseGradientLow"))
                {
                    material = (Material)Resources.Load("Material/" + materialType + "/Gradient");
                }
                else if (item.materials[i].name.Contains("BaseMoverNoShadow"))
                {
                    material = (Material)Resources.Load("Material/BaseMoverNoShadow");
                }
                else if (item.materials[i].name.Contains("BaseMover"))
                {
                    material = (Material)Resources.Load("Material/BaseMover");
                }
                else if (item.materials[i].name.Contains("BaseGradientNoShadow"))
                {
                    material = (Material)Resources.Load("Material/" + materialType + "/GradientNoShadow");
                }
                else if (item.materials[i].name.Contains("BaseFlag"))
                {
                    // NOTE フラグとゴールの光る演出を出すかどうか
                    if (ABTest.IsFlagAndGoalShinyEnabled())
                    {
                        material = (Material)Resources.Load("Material/" + materialType + "/Flag");
                    }
                    else
                    {
                        material = (Material)Resources.Load("Material/" + materialType + "/FlatNoShadow");
                    }
                }
                else if (item.materials[i].name.Contains("DebugRoad"))
                {
                    //-- 廊下テクスチャがDebugRoadで通ってくるので追加しておいた
                    material = (Material)Resources.Load("Material/" + materialType + "/Gradient");
                }
                else if (item.materials[i].name.Contains("Crystal"))
                {
                    //-- Crystalは上述の子オブジェクト（高速化目的で親では1つのマテリアルしか持たせない）
                    //-- Crystalマテリアルの場合とりあえずいじらないでプレハブ通りにしておく
                    material = item.materials[i];
                }
                else
                {
                    //-- 名前の条件にかからない場合
                    //-- スケーリングリミットを外しているとき、ColliderBaseObjectとか名前で、Cubeを生で出した時のマテリアルの参照とか入ってくるみたいだったので今は、
                    //-- name CubeだったときにGradientのマテリアルを入れるようにしている（あまり満足はしていない。スケーリング緩和してたりすると変な位置からマテリアル入ってくる）
                    material = (Material)Resources.Load("Material/" + materialType + "/Gradient");
                }
                materials[i] = material;
            }
            item.materials = materials;
        }
    }

    /**
     * ダイヤを生成する
     * 色は環境リソースと同じものを適用する
     */
    private Crystal CreateCrystal()
    {
        GameObject prefab = (GameObject)Resources.Load("Crystal/Crystal_diamond");
        if (prefab == null)
        {
            Debug.LogError("Crystal not found");
        }
        // Parenting to the container makes the crystal turn and move with the shape.
        GameObject clone = Instantiate(prefab, m_Container.transform);
        return clone.GetComponent<Crystal>();
    }


    public bool IsGoalShape()
    {
        return m_bGoal;
    }

    /**
     * 現在いるゴールシェイプがゴールされているかどうかを返す
     */
    public bool DetectedTouchingGoal()
    {
        // StageContinuous polls this in each Idle frame to start a fall or reach the goal.
        return m_Goal.IsPlayerDetected();
    }

    /**
     * ゴール側のシェイプへ伸びる、足場への着地角度調整用の点を返す
     */
    public Vector3 GetGoalPosition()
    {
        return m_Goal.transform.position;
    }

    /**
     * シェイプ中間点を返す
     */
    public Vector3 GetMidPosition()
    {
        // Midpoint of the shape origin and the goal point. Example: origin (0, 0, 0) and goal (0,
        // -4, 10) give (0, -2, 5).
        return (m_Goal.transform.position + transform.position) / 2;
    }

    /// <summary>
    /// シェイプを非表示にする
    /// </summary>
    public void Fadeout()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// シェイプを表示する
    /// </summary>
    public void Fadein()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Setup uses all four references, so this must run first. A missing child path makes Find
    /// return null, and the lookup then throws.
    /// </summary>
    void Awake()
    {
        m_Container = this.transform.Find("container").gameObject;
        m_Goal = this.transform.Find("container/Goal").GetComponent<Goal>();
        m_GoalBottom = this.transform.Find("container/GoalBottom").gameObject;
        m_FlagPosition = this.transform.Find("container/FlagPosition").GetComponent<FlagPosition>();
    }

    /// <summary>
    /// ゴールライトを再生する
    /// </summary>
    public void PlayGoalLight()
    {
        this.m_GoalLight.PlayGoalAnimation();
    }

    /// <summary>
    /// Destroys the goal light created in Setup along with this shape.
    /// </summary>
    void OnDestroy()
    {
        // NOTE オブジェクト削除の時に、削除しておかないといけないと思う
        if (m_GoalLight != null)
        {
            Destroy(m_GoalLight.gameObject);
        }
    }
}

/*
 * Drives a follow camera that must be set up before it moves. Awake caches the Camera and Skybox,
 * and Setup places the camera by screen orientation, pulls it along its view axis to fit the fixed
 * design size and records its offset from the player. LateUpdate then eases it toward player plus
 * offset every frame. PlayOverview suspends that by setting m_bOverview and flies a DOTween path
 * over the stage, and the sequence's OnComplete clears the flag again.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    [SerializeField]
    private float Speed = 8f;

    private GameObject m_Player;

    private Vector3 m_Offset;

    private bool m_bOverview;

    private Sequence m_OverviewSquence;

    // 縦・横用の initial 座標
    private readonly Vector3 INIT_POS_PORTRAIT = new Vector3(0.0f, 11.2f, -13.0f);

    private readonly Vector3 INIT_POS_LANDSCAPE = new Vector3(0.0f,  6.5f, -7.4f);

    private readonly float OVERVIEW_DURATION_PER_SHAPE = 0.8f;

    // カメラ参照 (Awakeで取得する)
    private Camera m_Camera;
    private Skybox m_Skybox;

    private void Awake()
    {
        m_Camera  = GetComponent<Camera>();
        m_Skybox = GetComponent<Skybox>();
    }

    /// <summary>
    /// Must run before Reset, Trace or PlayOverview do anything, since they rely on m_Player and
    /// m_Offset.
    /// </summary>
    public void Setup(GameObject player, ScreenOrientation orientation)
    {
        float c_width, c_height;
        switch(orientation)
        {
            case ScreenOrientation.Portrait:
            case ScreenOrientation.PortraitUpsideDown:
                c_width  = Constant.FIX_WIDTH;
                c_height = Constant.FIX_HEIGHT;
                this.transform.position = INIT_POS_PORTRAIT;
                break;
            default:
                c_width  = Constant.FIX_HEIGHT;
                c_height = Constant.FIX_WIDTH;
                this.transform.position = INIT_POS_LANDSCAPE;
                break;
        }

        // Measured from the world origin, not from the player, using the orientation's start
        // position.
        float distance = Vector3.Distance(Vector3.zero, this.transform.position);
        
        float screenViewHeight = 2.0f * distance * Mathf.Tan(m_Camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        
        // Computes the height that would cover the design width at the current aspect, then the
        // distance that gives that height. For example, with a design ratio of 0.5625 and a device
        // aspect of 0.5, the needed height is 1.125 times the current one, so the camera backs off
        // by 0.125 of the distance.
        float aimScreenViewHeight = screenViewHeight * c_width / c_height;
        float arspectDeterminedHeight = aimScreenViewHeight / m_Camera.aspect;
        float backwardDist = (arspectDeterminedHeight * 0.5f) / Mathf.Tan(m_Camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        // Uses the forward direction the camera has before the LookAt below. A negative amount
        // moves the camera backward.
        this.transform.Translate(m_Camera.transform.forward * (distance - backwardDist), Space.World);

        // The offset is captured after the fit, so following keeps the fitted distance.
        m_Offset = this.transform.position - player.transform.position;
        m_Player = player;

        m_bOverview = false;
        this.transform.LookAt(player.transform);
    }

    public void Reset()
    {
        this.transform.position = m_Player.transform.position + m_Offset;
    }

    private void LateUpdate()
    {
        Trace();
    }

    public void Trace()
    {
        if(m_Player == null)
            return;

        if(m_bOverview)
            return;

        Vector3 aim = m_Player.transform.position + m_Offset;
        // Covers Speed times the frame time of the remaining gap each frame. At 8 and 1/60 s that
        // is about 13 percent, and Lerp clamps the factor so a long frame snaps the camera to the
        // target.
        Vector3 pos = Vector3.Lerp(this.transform.position, aim, Speed * Time.smoothDeltaTime);

        this.transform.position = pos;
    }

    /// <summary>
    /// The stage needs at least one shape, since pos[0] is read. A single shape only takes the i ==
    /// 0 branch.
    /// </summary>
    public void PlayOverview(Vector3 posEnd, Stage stage)
    {
        m_bOverview = true;

        var pos = new List<Vector3>();
        int i = 0;
        foreach(var shape in stage.GetShapes())
        {
            if(i == 0)
            {
                pos.Add(posEnd + m_Offset);
            }
            else if(i == stage.GetShapeNum() - 1)
            {
                pos.Add(shape.GetGoalPosition() + m_Offset * 1.5f);
            }
            else
            {
                pos.Add(shape.GetMidPosition() + m_Offset * 1.5f);
            }
            i++;
        }
        // Reversing makes the flight start at the last shape's goal and end at posEnd plus the
        // normal offset, where Trace takes over without a jump.
        pos.Reverse();
        
        this.transform.position = pos[0];

        // 最初に少しだけディレイをかける
        m_OverviewSquence = DOTween.Sequence();
        m_OverviewSquence.PrependInterval(0.1f);
        // The duration scales with the shape count; 5 shapes give 4 s after the 0.1 s delay.
        m_OverviewSquence.Append(this.transform.DOPath(pos.ToArray(), stage.GetShapeNum() * OVERVIEW_DURATION_PER_SHAPE, PathType.CatmullRom, PathMode.Full3D, 5).SetEase(Ease.Linear));
        m_OverviewSquence.OnComplete(() => {
            m_bOverview = false;
        });
        m_OverviewSquence.Play();
    }

    public bool IsOverviewFinished()
    {
        return !m_bOverview;
    }

    public void ForceFinishOverview()
    {
        // Complete jumps to the path end and fires OnComplete, which clears the flag. The guard
        // avoids touching a sequence that was never created.
        if(m_bOverview) m_OverviewSquence.Complete();
    }

    private void SetSkybox(Material m)
    {
        m_Camera.clearFlags = CameraClearFlags.Skybox;
        m_Skybox.material = m;
    }

    private void SetSkybox(string pattern)
    {
        // Loads from Resources at "Material/<pattern>/Skybox". The clear flags are switched first
        // so the skybox is drawn instead of a solid color.
        var skyboxMat = (Material)Resources.Load("Material/" + pattern + "/Skybox");
        SetSkybox(skyboxMat);
    }

    private void SetSolidColor(Color c)
    {
        m_Camera.clearFlags     = CameraClearFlags.SolidColor;
        m_Camera.backgroundColor = c;
    }

    public void SetPattern(string pattern)
    {
        SetSkybox(pattern);
    }

    public void SetEnvironment(int environmentId)
    {
    }
}

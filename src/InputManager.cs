/*
 * Turns player input into rotation of a target shape around the player. FixedUpdate runs the swipe
 * path, which adds first-touch drag to a tilt target clamped to 45 degrees of pitch and roll. It
 * then turns the shape a limited step toward that target, about the player's position. UpdateGyro
 * uses the same target-and-step scheme, driven by device attitude or filtered acceleration. Both
 * paths need SetPlayer and SetTargetShape first and stop while paused.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    Constant.PlayMode m_PlayMode;

    private Vector3 m_LastValue = Vector3.zero;
    private Vector2 m_LastPosition = Vector2.zero;
    private float m_Sensitivity = 0.1f;
    private const float LowPassKernelWidthInSeconds = 0.1f;
    private bool m_bGyroSupport;
    private Vector3 lowPassValue = Vector3.zero;
    private bool isPaused;
    private Transform m_Player;
    private Transform m_TargetShape;

    void Awake()
    {
        // Without gyro, the filter is seeded with the current acceleration so that it does not
        // start from zero.
        m_bGyroSupport = Input.gyro.enabled;
        if (!m_bGyroSupport)
        {
            lowPassValue = Input.acceleration;
        }
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;
    }

    public void SetPlayer(Transform t)
    {
        m_Player = t;
    }

    public void SetTargetShape(Transform t)
    {
        m_TargetShape = t;
        // Clearing the accumulated swipe makes the new shape's target start level.
        m_LastValue = Vector3.zero;
    }

    void FixedUpdate()
    {
        UpdateSwipe();
    }

    void UpdateGyro()
    {
        if (isPaused) return;
        if (m_Player == null || m_TargetShape == null) return;
        Debug.Log("Gyro");
        Quaternion rot;
        {
            Quaternion q = Input.gyro.attitude;
            // Reorders and negates the attitude components into the axes used below.
            rot = new Quaternion(-q.x, -q.z, -q.y, q.w);
        }
        
        Vector3 eulerRot = rot.eulerAngles;
        if (!m_bGyroSupport)
        {
            // Low-pass step: with a 0.02 s fixed step, each call moves 0.2 of the way toward the
            // new reading.
            lowPassValue = Vector3.Lerp(lowPassValue, Input.acceleration, Time.fixedDeltaTime / LowPassKernelWidthInSeconds);
            eulerRot = new Vector3(lowPassValue.y, -lowPassValue.z, -lowPassValue.x) * 90;
        }
        // DeltaAngle maps 0 to 360 onto -180 to 180, so 350 becomes -10 before the 45-degree
        // clamp.
        eulerRot.x = Mathf.Clamp(Mathf.DeltaAngle(0, eulerRot.x), -45f, 45f);
        eulerRot.y = 0;
        eulerRot.z = Mathf.Clamp(Mathf.DeltaAngle(0, eulerRot.z), -45f, 45f);

        rot = Quaternion.Euler(eulerRot);

        var rotDiff = rot * Quaternion.Inverse(m_TargetShape.rotation);

        var eulerRotDiff = new Vector3(
            Mathf.DeltaAngle(0, rotDiff.eulerAngles.x),
            Mathf.DeltaAngle(0, rotDiff.eulerAngles.y),
            Mathf.DeltaAngle(0, rotDiff.eulerAngles.z));

        eulerRotDiff.x = Mathf.Clamp(eulerRotDiff.x, -3f, 3f);
        eulerRotDiff.y = Mathf.Clamp(eulerRotDiff.y, -3f, 3f);
        eulerRotDiff.z = Mathf.Clamp(eulerRotDiff.z, -3f, 3f);

        m_TargetShape.RotateAround(m_Player.position, eulerRotDiff, 180 * eulerRotDiff.magnitude * Time.fixedDeltaTime);
    }

    void UpdateSwipe()
    {
        Vector2 delta = Vector2.zero;
        // Only the first touch counts. Began and Moved update the last position even while paused,
        // so the next drag after Resume starts from the current finger position.
        if (Input.touchCount <= 0) return;

        Touch touch = Input.GetTouch(0);
        switch (touch.phase)
        {
            case TouchPhase.Began:
                m_LastPosition = touch.position;
                return;

            case TouchPhase.Moved:
                delta = touch.position - m_LastPosition;
                m_LastPosition = touch.position;
                break;
            default:
                return;
        }
        if (isPaused) return;
        if (m_Player == null || m_TargetShape == null) return;

        Vector3 swipe = new Vector3(delta.x, 0, delta.y);
        swipe *= m_Sensitivity;
        // A Lerp with t = fixedDeltaTime adds swipe scaled by that step. A 50-pixel rightward drag
        // with a 0.02 s step adds 0.1 to x, which is -9 degrees of roll. m_LastValue itself is not
        // clamped, so drag past the limit has to be undone before the tilt changes again.
        m_LastValue = Vector3.Lerp(m_LastValue, m_LastValue + swipe, Time.fixedDeltaTime);

        Vector3 eulerRot = new Vector3(m_LastValue.z, m_LastValue.y, -m_LastValue.x) * 90;

        eulerRot.x = Mathf.Clamp(eulerRot.x, -45f, 45f);
        eulerRot.y = 0;
        eulerRot.z = Mathf.Clamp(eulerRot.z, -45f, 45f);

        var rot = Quaternion.Euler(eulerRot);

        var rotDiff = rot * Quaternion.Inverse(m_TargetShape.rotation);

        var eulerRotDiff = new Vector3(
            Mathf.DeltaAngle(0, rotDiff.eulerAngles.x),
            Mathf.DeltaAngle(0, rotDiff.eulerAngles.y),
            Mathf.DeltaAngle(0, rotDiff.eulerAngles.z));

        // Each axis of the difference is capped at 3, and the turn angle is 180 × magnitude ×
        // fixedDeltaTime. For example, (3, 0, 0) at 0.02 s turns 10.8 degrees about that axis.
        eulerRotDiff.x = Mathf.Clamp(eulerRotDiff.x, -3f, 3f);
        eulerRotDiff.y = Mathf.Clamp(eulerRotDiff.y, -3f, 3f);
        eulerRotDiff.z = Mathf.Clamp(eulerRotDiff.z, -3f, 3f);

        m_TargetShape.RotateAround(m_Player.position, eulerRotDiff, 180 * eulerRotDiff.magnitude * Time.fixedDeltaTime);
    }

    public bool IsFlat()
    {
        // Swipe mode always counts as flat. Otherwise the gyro attitude must be within 25 degrees
        // of level on both x and z.
        if (m_PlayMode == Constant.PlayMode.Swipe)
        {
            return true;
        }

        Quaternion q = Input.gyro.attitude;
        Quaternion rot = new Quaternion(-q.x, -q.z, -q.y, q.w);
        Quaternion rotDiff = rot * Quaternion.Inverse(Quaternion.Euler(new Vector3(0, 0, 0)));
        Vector3 eulerRot = new Vector3(Mathf.DeltaAngle(0, rotDiff.eulerAngles.x), Mathf.DeltaAngle(0, rotDiff.eulerAngles.y), Mathf.DeltaAngle(0, rotDiff.eulerAngles.z));
        if (Mathf.Abs(eulerRot.x) > 25f)
        {
            return false;
        }
        if (Mathf.Abs(eulerRot.z) > 25f)
        {
            return false;
        }

        return true;
    }
}

/*
 * Moves the player through a chain of shapes with a state machine: Update watches goal contact and
 * the player's height to go Idle, FallFromShape, FallToShape and back to Idle, or Goal on the goal
 * shape. ChangeState runs the old state's exit step (landing callback or haptic pause) before the
 * new state's entry step. During falls the next shape is placed below the player and FixedUpdate
 * caps the fall speed. Setup and SetPlayer must both run before the falling states are reached,
 * since they use m_Shapes and the player's Rigidbody.
 */
using System.Collections.Generic;
using UnityEngine;

public class Stage : MonoBehaviour {
    /// <summary>
    /// Distance the player falls below a shape's goal before the next shape is placed, and how far
    /// below the player that shape is placed.
    /// </summary>
    static readonly float ENOUGH_FALLING_DISTANCE = -12.0f;
    /// <summary>
    /// Margin above the next shape's origin at which the player counts as landed.
    /// </summary>
    static readonly float ENOUGH_CLOSE_DISTANCE = 0.5f;
    /// <summary>
    /// Distance below the current shape at which IsDead reports true.
    /// </summary>
    static readonly float DISTANCE_SUFFICIENT_TO_JUDGE_DEATH = -20;

    enum State {
        Idle,
        FallFromShape,
        FallToShape,
        Goal,
    }
    /// <summary>
    /// Called with the new shape on entering Idle and with null while falling between shapes; it is
    /// invoked without a null check.
    /// </summary>
    System.Action<StageShape> onShapeChanged { get; set; }
    /// <summary>
    /// Receives the index after the landing and the total shape count.
    /// </summary>
    System.Action<int, int> onLand  { get; set; }

    List<StageShape> m_Shapes;

    GameObject m_Player;
    Rigidbody  m_PlayerRigidbody;
    PlayerControl m_PlayerControl;

    StageShape m_GoalShape;

    int  m_CurrentIndex;
    bool m_bGoal;

    float m_FallFromShapeY;
    float m_FallToShapeY;

    string m_Material;

    State m_TransitionState;
    public string GetMaterial() { return m_Material; }

    public void Setup(List<StageShape> shapes, string material, int beginningShapeIndex, bool bVisibleAll, System.Action<StageShape> onShapeChanged, System.Action<int, int> onLand) {
        m_Material = material;
        m_Shapes = shapes;
        m_CurrentIndex = beginningShapeIndex;
        m_bGoal = false;
        m_FallFromShapeY = 0.0f;
        m_FallToShapeY   = 0.0f;
        this.onShapeChanged = onShapeChanged;
        this.onLand = onLand;

        // From beginningShapeIndex on, each shape is set 24 below the previous shape's goal; the
        // first one keeps its position.
        if (bVisibleAll) {
            StageShape prev = null;
            
            int i = 0;
            foreach (var shape in shapes) {
                if(i < beginningShapeIndex) {
                    i++;
                    continue;
                }
                if (prev != null) {
                    var goalPos = prev.GetGoalPosition();
                    goalPos.y += ENOUGH_FALLING_DISTANCE * 2.0f;
                    shape.transform.position = goalPos;
                }
                shape.gameObject.SetActive(true);
                prev = shape;
                i++;
            }
        }

        // GoalShapeを記録しておき、DeactivateしたりActivateしたりする対象とする
        m_GoalShape = null;
        // The last goal shape found is kept, and any ordinary shape after a goal shape logs an
        // error.
        foreach (var shape in shapes) {
            if (shape.IsGoalShape()) {
                m_GoalShape = shape;
            } else {
                if(m_GoalShape != null) {
                    Debug.LogError("GoalShapeより後ろにShapeが存在している");
                }
            }
        }

        // Entering Idle activates the starting shape and reports it through onShapeChanged.
        ChangeState(State.Idle);
    }

    void Update() {
        var shape = m_Shapes[m_CurrentIndex];

        switch (m_TransitionState) {
            case State.Idle: {
                if (shape.DetectedTouchingGoal()) {
                    // 最後のShapeなら
                    if (shape.IsGoalShape()) {
                        ChangeState(State.Goal);
                    } else {
                        ChangeState(State.FallFromShape);
                    }
                }
                break;
            }
            // 下降・落下（分岐無）
            case State.FallFromShape: {
                var pos = m_Player.transform.position;
                // With a goal at y 5, the switch happens once the player is at y -7 or lower.
                if (pos.y <= m_FallFromShapeY) {
                    ChangeState(State.FallToShape);
                }
                break;
            }
            case State.FallToShape: {
                // Landing is reached 0.5 above the next shape's origin.
                if (m_Player.transform.position.y <= m_FallToShapeY) {
                    ChangeState(State.Idle);
                }
                break;
            }
        }
    }

    void FixedUpdate() {
        switch (m_TransitionState) {
            case State.FallFromShape:
            case State.FallToShape: {
                // Limits the speed to 40 during both fall states.
                var vel = Vector3.ClampMagnitude(m_PlayerRigidbody.velocity, 40);
                m_PlayerRigidbody.velocity = vel;
                break;
            }
            default: {
                break;
            }
        }
    }

    void ChangeState(State state) {
        // Exit steps for the state being left.
        switch (m_TransitionState) {
            case State.FallToShape: {
                if (onLand != null) {
                    // The index was already advanced on entering FallToShape, so falling from
                    // shape 0 reports 1.
                    onLand(m_CurrentIndex, m_Shapes.Count);
                }
                break;
            }
            case State.Idle: {
                if (m_PlayerControl != null) {
                    m_PlayerControl.PauseHaptic();
                }
                break;
            }
        }

        m_TransitionState = state;
        switch (m_TransitionState) {
            case State.Goal: {
                m_bGoal = true;
                break;
            }
            case State.Idle: {
                var shape = m_Shapes[m_CurrentIndex];
                shape.gameObject.SetActive(true);
                if (m_PlayerControl != null) {
                    m_PlayerControl.ResumeHaptic();
                }
                onShapeChanged(shape);
                break;
            }
            // 下降・落下（分岐無）
            case State.FallFromShape: {
                var shape = m_Shapes[m_CurrentIndex];
                // Threshold is 12 below the current shape's goal.
                m_FallFromShapeY = shape.GetGoalPosition().y + ENOUGH_FALLING_DISTANCE;
                break;
            }
            case State.FallToShape: {
                var shape = m_Shapes[m_CurrentIndex];
                // Only reached from a shape that is not the goal shape, so a following shape is
                // expected.
                var nextShape = m_Shapes[m_CurrentIndex + 1];
                // Keeps only vertical speed so the player drops straight onto the next shape.
                m_PlayerRigidbody.velocity = new Vector3(0, m_PlayerRigidbody.velocity.y, 0);
                var pos = m_Player.transform.position;
                pos.y += ENOUGH_FALLING_DISTANCE;
                // With the player at y -7, the next shape's origin is set to -19 and landing is at
                // -18.5.
                nextShape.transform.position = pos;
                shape.gameObject.SetActive(false);
                nextShape.gameObject.SetActive(true);
                m_FallToShapeY = nextShape.transform.position.y + ENOUGH_CLOSE_DISTANCE;

                // Null reports that no shape is current during the fall.
                onShapeChanged(null);
                m_CurrentIndex++;
                break;
            }
        }
    }

    public void SetPlayer(GameObject player) {
        m_Player = player;
        m_PlayerRigidbody = m_Player.GetComponent<Rigidbody>();
        m_PlayerControl = m_Player.GetComponent<PlayerControl>();
    }

    public void SetSkybox(Material material) {
        RenderSettings.skybox = material;
    }

    public void SetSkybox(string pattern) {
        var material = Resources.Load("Material/" + pattern + "/Skybox") as Material;
        SetSkybox(material);
    }

    public Material GetSkybox() {
        return RenderSettings.skybox;
    }

    public bool IsDead() {
        switch (m_TransitionState) {
            case State.Idle: {
                var shape = m_Shapes[m_CurrentIndex];
                var pos = m_Player.transform.position;
                // Only checked in Idle; the lower of the shape origin and its goal, minus 20, is
                // the death line.
                return pos.y <= Mathf.Min(shape.transform.position.y, shape.GetGoalPosition().y) + DISTANCE_SUFFICIENT_TO_JUDGE_DEATH;
            }
            default: {
                return false;
            }
        }
    }

    public bool DetectedTouchingGoal() {
        return m_bGoal;
    }

    public Vector3 GetGoalPosition() {
        // m_GoalShape stays null when no shape reports itself as the goal.
        return m_GoalShape.GetGoalPosition();
    }

    public int GetCurrentIndex() {
        return m_CurrentIndex;
    }
    public int GetShapeNum() {
        return m_Shapes.Count;
    }

    public List<StageShape> GetShapes() {
        return m_Shapes;
    }

    public void ActivateCurrentShapeAndDeactivateOthers() {
        var shapeIndex = 0;
        foreach (var shape in m_Shapes) {
            // Leaves only the shape at m_CurrentIndex active.
            shape.gameObject.SetActive(m_CurrentIndex == shapeIndex);
            shapeIndex++;
        }
    }

    public void PlayGoalLight() {
        m_GoalShape.PlayGoalLight();
    }

    public void SetMaterial(string pattern) {
        m_Material = pattern;

        foreach (var shape in m_Shapes) {
            shape.SetMaterial(pattern);
        }
    }
}

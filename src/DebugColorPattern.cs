/*
 * Holds only an inspector-assigned StageShape reference and defines no behavior.
 */
using UnityEngine;

public class DebugColorPattern : MonoBehaviour
{
    [SerializeField]
    private StageShape m_Shape;
}

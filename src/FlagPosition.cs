/*
 * Marks a scene point with a small cyan editor gizmo and returns its world position.
 */
using UnityEngine;

public class FlagPosition : MonoBehaviour
{
  void OnDrawGizmos ()
  {
    Gizmos.color = Color.cyan;
    Gizmos.DrawSphere (transform.position, 0.05f);
  }

  public Vector3 GetPosition ()
  {
    return transform.position;
  }
}

/*
 * Marks a point in the scene: the editor draws a blue sphere of radius 0.5 there, and GetPosition
 * returns its world position.
 */
using UnityEngine;

public class CrystalPosition : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(transform.position, 0.5f);
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }
}

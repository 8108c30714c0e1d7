/*
 * Latches true when a collider tagged Player enters this trigger, and stays true until Reset
 * clears it.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
    private bool isPlayerDetected;

    public void Reset()
    {
        this.isPlayerDetected = false;
    }

    public bool IsPlayerDetected()
    {
        return this.isPlayerDetected;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            this.isPlayerDetected = true;
        }
    }
}

/*
 * Keeps the first instance alive across scene loads and destroys any later duplicate GameObject.
 */
using UnityEngine;

public class SingletonObject : MonoBehaviour {
    private static SingletonObject s_Instance;

    private void Awake() {
        if (s_Instance != null) {
            Destroy(gameObject);
        } else {
            s_Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}

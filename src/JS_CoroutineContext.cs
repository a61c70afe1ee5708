/*
 * Keeps one instance alive across scene loads and exposes the most recently awakened one through a
 * static field.
 */
using UnityEngine;

public class JS_CoroutineContext : MonoBehaviour {
    static public JS_CoroutineContext context;

    void Awake () {
        DontDestroyOnLoad(this.gameObject);
        context = this;
    }
}

/*
 * Destroys its GameObject time seconds after Start, 2 by default.
 */
using UnityEngine;

public class destroyObj : MonoBehaviour {

    public float time = 2;

    void Start() {
        Invoke("destroy", time);
    }

    void destroy() {
        Destroy(this.gameObject);
    }
}

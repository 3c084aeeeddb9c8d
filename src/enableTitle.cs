/*
 * Activates object t 1.5 seconds after enable() is called.
 */
using UnityEngine;

public class enableTitle : MonoBehaviour {
    public GameObject t;

    public void enable() {
        Invoke("enable1", 1.5f);
    }

    void enable1() {
        t.SetActive(true);
    }

}

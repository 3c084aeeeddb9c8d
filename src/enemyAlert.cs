/*
 * When an object tagged "enemy" enters, turns it toward the parent enemyCtrl's player, then
 * deactivates this object.
 */
using UnityEngine;

public class enemyAlert : MonoBehaviour
{
    void OnTriggerEnter(Collider coll) {
        if (coll.tag == "enemy") {
            if (transform.parent.GetComponent<enemyCtrl>() != null) {
                coll.transform.LookAt(transform.parent.GetComponent<enemyCtrl>().player.transform);
            }

            gameObject.SetActive(false);
        }
    }
}

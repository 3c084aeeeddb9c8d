using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player: takes enemy hits and keeps the objects still in play for the mission objectives.
/// </summary>
public class mainCharacterCtrl : MonoBehaviour {

    public static mainCharacterCtrl Instance;
    public int hp = 100;
    public List<Transform> allItems = new List<Transform>();
    public List<Transform> allObjs = new List<Transform>();
    public AudioClip[] clips;
    public GameObject infoHP;
    public Transform canVas;

    void Awake() {
        Instance = this;
    }

    public void myHp() {
        hp -= 10;
    }

    /// <summary>
    /// The caller has already taken the barrel out of allObjs.
    /// </summary>
    public void barrelsObjective() {
        if (!allObjs.Exists(x => x.tag == "beczka"))
            Debug.Log("All barrels destroyed");
    }

    /// <summary>
    /// The caller has already taken the dead guard out of allObjs.
    /// </summary>
    public void checkMissionObjective() {
        if (!allObjs.Exists(x => x.GetComponent<enemyCtrl>() != null))
            Debug.Log("Mission complete");
    }
}

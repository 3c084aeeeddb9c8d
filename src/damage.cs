/*
 * Applies this particle system's hits. The tag of the struck collider picks the damage and hit
 * animation, breaks a barrel toward an objective, or calls the main character's HP routine.
 * odejmujHP either subtracts HP or calls toDie, which unregisters the enemy from
 * mainCharacterCtrl's lists, disables its colliders and starts its changeTex dissolve. setAnimBool
 * raises an animator bool for 0.5 s and spawns blood at the hit point. Headshots also start a
 * brief slow motion, and floating text and blood are capped by the lists they are tracked in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
public class damage : MonoBehaviour {
    /// <summary>
    /// Reusable buffer for GetCollisionEvents; setAnimBool grows it to the system's safe size when
    /// 16 is not enough.
    /// </summary>
    ParticleCollisionEvent[] collisionEvents = new ParticleCollisionEvent[16];
    /// <summary>
    /// Bool name and animator last set by setAnimBool; the default case of OnParticleCollision
    /// clears that bool.
    /// </summary>
    string previousAnimName;
    Animator animOfEnemy;
    public GameObject headShotEffect;
    enemyCtrl eCtrl;
    public GameObject prefabOfBlood;
    /// <summary>
    /// Live blood instances; destroyed ones are pruned, and new blood is only spawned while fewer
    /// than 5 remain.
    /// </summary>
    public List<GameObject> countOf = new List<GameObject>();
    /// <summary>
    /// Live floating text objects; createObjInfo only spawns a new one while fewer than 3 are
    /// listed.
    /// </summary>
    public List<GameObject> hpInfo = new List<GameObject>();
    /// <summary>
    /// Keeps a second headshot from restarting slow motion while one is already running.
    /// </summary>
    bool slowMotionStarted;

    /// <summary>
    /// Damage per tag: head 100 with a forced kill, body 50, each arm 10, each leg 5.
    /// </summary>
    void OnParticleCollision(GameObject other) {
        switch (other.tag) {

            case "coll_head":
                odejmujHP(other, 100, "headshot", true);
                break;

            case "coll_body":
                odejmujHP(other, 50, "stomach_hit", false);

                break;
            case "coll_lt_arm":
                odejmujHP(other, 10, "lf_arm_hit", false);
                break;

            case "coll_rt_arm":
                odejmujHP(other, 10, "rt_arm_hit", false);
                break;

            case "coll_lt_leg":
                odejmujHP(other, 5, "lf_leg_hit", false);

                break;
            case "coll_rt_leg":
                odejmujHP(other, 5, "rt_leg_hit", false);
                break;

            case "beczka":
                // The barrel's nested marker (child 1, its child 0, that child's child 0) is
                // removed from allItems and the barrel itself from allObjs.
                mainCharacterCtrl.Instance.allItems.Remove(other.transform.GetChild(1).GetChild(0).GetChild(0));
                mainCharacterCtrl.Instance.allObjs.Remove(other.transform);

                // Removing the collider and clearing the tag sends later particle hits on this
                // barrel to the default case, so it is counted only once.
                if (other.GetComponent<BoxCollider>() != null)
                    Destroy(other.GetComponent<BoxCollider>());

                other.tag = "Untagged";
                // Activates child 0, and inside child 1 hides its first child and shows its
                // second, switching the barrel's visuals.
                other.transform.GetChild(0).gameObject.SetActive(true);

                Transform child = other.transform.GetChild(1);
                child.GetChild(0).gameObject.SetActive(false);
                child.GetChild(1).gameObject.SetActive(true);
                mainCharacterCtrl.Instance.barrelsObjective();
                break;

            case "Player":
                mainCharacterCtrl.Instance.myHp();
                break;

            default:
                if (animOfEnemy != null)
                    animOfEnemy.SetBool(previousAnimName, false);
                break;
        }
    }


    /// <summary>
    /// A headshot kills whatever HP remains. Other hits subtract while myHP &gt; 0, and the kill
    /// happens on the next hit after HP drops to 0 or below. Example at level 1 (myHP 110): body
    /// hits give 60, then 10, then -40, and a fourth hit calls toDie.
    /// </summary>
    void odejmujHP(GameObject other, int hp, string anim, bool headShot) {
        if (headShot == true) {
            eCtrl = other.transform.root.GetComponent<enemyCtrl>();

            if (eCtrl != null) {
                eCtrl.alarm.SetActive(true);

                if (eCtrl.pytajnik.activeInHierarchy)
                    eCtrl.pytajnik.SetActive(false);
            }

            toDie(other, "HEADSHOT!");
            // Turns the enemy's root toward the player.
            other.transform.root.LookAt(mainCharacterCtrl.Instance.transform);
            StartCoroutine("slowMotion");

            // The headshot effect is spawned 1 unit above the struck collider.
            Instantiate(headShotEffect, new Vector3(other.transform.position.x, other.transform.position.y + 1, other.transform.position.z), Quaternion.identity);
        } else {
            eCtrl = other.transform.root.GetComponent<enemyCtrl>();
            eCtrl.alarm.SetActive(true);

            // Hits on an enemy already marked dead are ignored.
            if (eCtrl.die == false) {
                if (eCtrl.myHP > 0) {
                    eCtrl.myHP -= hp;
                    setAnimBool(anim, other);
                    StartCoroutine("createObjInfo", "-" + hp + "HP");
                    other.transform.root.LookAt(mainCharacterCtrl.Instance.transform);

                } else {
                    Destroy(eCtrl.bcTrigger);
                    toDie(other, "UUgghh..");
                }
            }
        }
    }

    /// <summary>
    /// Death sequence shared by both kill paths. Every death plays the "headshot" bool and the
    /// sound in clips[2]. StopAllCoroutines ends the enemy's chase, shoot and look-around loops,
    /// and it runs before changeTex is started so the dissolve is not stopped.
    /// </summary>
    void toDie(GameObject other, string txt) {
        mainCharacterCtrl.Instance.allItems.Remove(eCtrl.minimapIdenticator.transform);
        mainCharacterCtrl.Instance.allObjs.Remove(eCtrl.transform);

        eCtrl.aSource.PlayOneShot(mainCharacterCtrl.Instance.clips[2]);
        Destroy(eCtrl.bcTrigger);
        StartCoroutine("createObjInfo", txt);
        setAnimBool("headshot", other);
        eCtrl.disableColls();
        eCtrl.die = true;
        eCtrl.myHP = 0;
        eCtrl.StopAllCoroutines();
        eCtrl.StartCoroutine("changeTex");
    }

    /// <summary>
    /// Sets timeScale to 0.2 and holds it for 0.15 scaled seconds (about 0.75 real seconds). It
    /// then raises timeScale by 2×deltaTime per frame; deltaTime is scaled, so the ramp speeds up
    /// as time speeds up.
    /// </summary>
    IEnumerator slowMotion() {
        if (slowMotionStarted == false) {
            slowMotionStarted = true;
            Time.timeScale = 0.2f;
            Time.fixedDeltaTime = 0.02f;
            yield return new WaitForSeconds(0.15f);

            while (Time.timeScale < 1) {
                Time.timeScale += 2f * Time.deltaTime;
                yield return null;
            }

            // The ramp can overshoot 1, so the scale is snapped back exactly.
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;

            slowMotionStarted = false;
        }
        yield break;
    }

    /// <summary>
    /// Places text under the canvas at a random x offset of ±40. After 1 s it drops list entries
    /// whose objects have been destroyed by then.
    /// </summary>
    IEnumerator createObjInfo(string x) {
        if (hpInfo.Count < 3) {
            GameObject g = Instantiate(mainCharacterCtrl.Instance.infoHP, Vector3.zero, Quaternion.identity, mainCharacterCtrl.Instance.canVas);
            g.transform.localPosition = new Vector3(Random.Range(-40f, 40f), 0, 0);
            g.transform.GetChild(0).GetComponent<Text>().text = x;
            g.SetActive(true);
            hpInfo.Add(g);
        }

        yield return new WaitForSeconds(1f);
        hpInfo.RemoveAll(y => y == null);
    }

    /// <summary>
    /// Captures animOfEnemy now because a hit on another enemy within 0.5 s would overwrite the
    /// field.
    /// </summary>
    IEnumerator boolToDisable(string x) {
        Animator animToReset = animOfEnemy;
        yield return new WaitForSeconds(0.5f);
        animToReset.SetBool(x, false);
        yield break;
    }

    /// <summary>
    /// Finds the Animator on the hit object's root, sets the bool, and schedules its reset after
    /// 0.5 s.
    /// </summary>
    public void setAnimBool(string toSet, GameObject g) {
        animOfEnemy = g.transform.root.GetComponent<Animator>();
        animOfEnemy.SetBool(toSet, true);
        previousAnimName = toSet;
        StartCoroutine("boolToDisable", toSet);

        if (countOf.Count < 5) {
            // Resizing to the safe size keeps GetCollisionEvents from dropping events.
            int safeLength = GetComponent<ParticleSystem>().GetSafeCollisionEventSize();
            if (collisionEvents.Length < safeLength)
                collisionEvents = new ParticleCollisionEvent[safeLength];

            GetComponent<ParticleSystem>().GetCollisionEvents(g, collisionEvents);
            // Blood is placed at the first collision event's intersection point.
            Vector3 intersection = collisionEvents[0].intersection;
            GameObject blood = Instantiate(prefabOfBlood, intersection, Quaternion.identity);
            countOf.Add(blood);
        }

        // Prunes blood objects that have been destroyed so the cap of 5 counts only live ones.
        countOf.RemoveAll(x => x == null);
    }
}

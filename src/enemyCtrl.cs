/*
 * Enemy AI run by coroutines. Idle, it spins in place through lookAround. A Player entering its
 * trigger stops that and starts catchPlayer, which keeps re-aiming, moving the nav agent and
 * firing through shootToPlayer. Leaving the trigger stores the player's last position and resumes
 * lookAround. The isCatchingRunning, isShooting and die flags coordinate these loops. The file
 * also holds search, raycast scanning and investigate routines, and changeTex, which runs the
 * death dissolve and destroys the object.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class enemyCtrl : MonoBehaviour {

    /// <summary>
    /// Hit colliders that disableColls switches off on death.
    /// </summary>
    public BoxCollider[] mcoll;
    /// <summary>
    /// Overwritten in Start according to the selected level.
    /// </summary>
    public int myHP = 90;
    public NavMeshAgent nma;
    public Animator anim;
    public GameObject pytajnik;
    public Animator pytajnikAnim;
    /// <summary>
    /// Set by damage and changeTex; ends the catchPlayer and shootToPlayer loops.
    /// </summary>
    public bool die;
    [HideInInspector]
    public bool inConsidiration;
    public Transform myWeapons;
    public SkinnedMeshRenderer myRenderer;
    public Material dissolveMat;
    public Material dissolveMatWeapons;
    GameObject myActiveWeapon;
    public Transform catcher;
    [HideInInspector]
    public bool hasTarget;
    [HideInInspector]
    public bool checkingArea;
    RaycastHit targetHit;
    public float catcherMultiplier = 40;
    public AudioSource aSource;
    public AudioClip[] gunClips;
    Vector3 lastPosOfTarget;
    /// <summary>
    /// Home position; searchPlayer and goToTarget walk back here.
    /// </summary>
    Vector3 currentPos;
    NavMeshPath nmp;
    string animToSet;
    /// <summary>
    /// True while chasing; shootToPlayer keeps firing only while this holds.
    /// </summary>
    public bool isCatchingRunning;
    Coroutine searchP;
    [HideInInspector]
    public Collider player;
    public GameObject alarm;
    public GameObject minimapIdenticator;
    /// <summary>
    /// Lets each catchPlayer cycle start shootToPlayer only once.
    /// </summary>
    bool isShooting;
    public BoxCollider bcTrigger;

    ParticleSystem ps;
    ParticleSystem ps2;

    #region ----------------init----------------
    void Start() {
        // Example: level 2 gives 100 + 2×10 = 120 HP.
        myHP = 100 + (PlayerPrefs.GetInt("lvlSelected") * 10);
        // Uses the first active weapon child; its children 0 and 1 supply the two particle
        // systems.
        for (int i = 0; i < myWeapons.childCount; i++)
        {

            if (myWeapons.GetChild(i).gameObject.activeInHierarchy)
            {
                myActiveWeapon = myWeapons.GetChild(i).gameObject;
                ps = myActiveWeapon.transform.GetChild(0).GetComponent<ParticleSystem>();
                ps2 = myActiveWeapon.transform.GetChild(1).GetComponent<ParticleSystem>();
                break;
            }
        }

        nmp = new NavMeshPath();
        currentPos = transform.position;
        StartCoroutine("lookAround");
    }
    #endregion




    #region ----------------lookAround----------------
    /// <summary>
    /// Waits 1–2 s, turns about the Y axis at ±200°/s (random direction) for about one second, then
    /// restarts itself by name. This makes an endless loop that StopCoroutine("lookAround") can
    /// end.
    /// </summary>
    IEnumerator lookAround() {
        yield return new WaitForSeconds(Random.Range(1f, 2f));

        float dir = 0;
        if (Random.Range(0, 2) == 0)
            dir = -200;
        else
            dir = 200;

        for (float i = 0; i < 1; i += Time.deltaTime)
        {
            transform.RotateAround(transform.position, Vector3.up, dir * Time.deltaTime);
            yield return null;
        }
        StartCoroutine("lookAround");
        yield break;
    }
    #endregion




    #region ----------------CollHandleling----------------
    /// <summary>
    /// Records the player collider, stops spinning and starts the chase.
    /// </summary>
    void OnTriggerEnter(Collider coll) {
        if (coll.tag == "Player") {
            player = coll;
            StopCoroutine("lookAround");
            StartCoroutine("catchPlayer");
        }
    }
    void OnTriggerStay(Collider coll) {
        if (coll.tag == "Player") {
            // A stationary agent shows the pistol idle pose; a moving one shows the run pose.
            if (nma.velocity.magnitude == 0) {
                anim.SetBool("run", false);
                anim.SetBool("idle_pistol", true);

            } else {
                anim.SetBool("idle_pistol", false);
                anim.SetBool("run", true);
            }
        }
    }
    void OnTriggerExit(Collider coll)
    {
        if (coll.tag == "Player") {
            isCatchingRunning = false;
            isShooting = false;
            // Kept for searchPlayer as the spot where the player was last seen.
            lastPosOfTarget = coll.transform.position;
            anim.SetBool("run", false);
            StopCoroutine("catchPlayer");
            StopCoroutine("shootToPlayer");
            StartCoroutine("lookAround");            
        }
    }


    #endregion




    #region ----------------CatchPlayer----------------

    /// <summary>
    /// Each cycle slerps the rotation toward the player over about 0.5 s, with t equal to elapsed
    /// time. It then picks a stopping distance of 5–7, re-targets the agent and restarts itself by
    /// name. The destination is therefore refreshed about twice a second until die is set or
    /// OnTriggerExit stops it.
    /// </summary>
    IEnumerator catchPlayer() {
        if (!die) {
            isCatchingRunning = true;
            for (float i = 0; i < 0.5f; i += Time.deltaTime) {
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(player.transform.position - transform.position), i);
                yield return null;
            }

            if (nma.velocity.magnitude == 0)
                anim.SetInteger("shoot_behevior", Random.Range(0, 2));

            nma.stoppingDistance = Random.Range(5f, 7f);
            nma.SetDestination(player.transform.position);

            if (!isShooting) {
                isShooting = !isShooting;
                StartCoroutine("shootToPlayer");
            }

            StartCoroutine("catchPlayer");
        }
        yield break;
    }

    IEnumerator shootToPlayer() {
        while (isCatchingRunning && !die) {
            // Aims one unit above the player's position.
            ps.transform.LookAt(player.transform.position + Vector3.up, Vector3.forward);
            aSource.PlayOneShot(gunClips[0], 1);
            ps.Emit(1);
            ps2.Emit(1);
            // Random delay of 0.5–2 s between shots.
            yield return new WaitForSeconds(Random.Range(.5f, 2));
        }
        yield break;
    }
    #endregion




    #region ----------------SearchPlayerInLT----------------
    /// <summary>
    /// After 4 s, walks a computed path to the last seen position and looks around for 5–10 s. It
    /// then paths back to currentPos and clears isCatchingRunning.
    /// </summary>
    IEnumerator searchPlayer() {
        yield return new WaitForSeconds(4f);
        nma.CalculatePath(lastPosOfTarget, nmp);
        yield return new WaitUntil(() => nmp.status == NavMeshPathStatus.PathComplete);
        // With a stopping distance of 0, remainingDistance can reach 0, which the WaitUntil below
        // depends on.
        nma.stoppingDistance = 0;
        nma.SetPath(nmp);
        animToSet = "run";
        anim.SetBool(animToSet, true);
        yield return new WaitUntil(() => nma.remainingDistance == 0);
        anim.SetBool(animToSet, false);
        StartCoroutine(lookAround());
        yield return new WaitForSeconds(Random.Range(5f, 10f));
        StopCoroutine(lookAround());
        nma.CalculatePath(currentPos, nmp);
        yield return new WaitUntil(() => nmp.status == NavMeshPathStatus.PathComplete);
        nma.SetPath(nmp);
        anim.SetBool(animToSet, true);
        yield return new WaitUntil(() => nma.remainingDistance == 0);
        anim.SetBool(animToSet, false);
        isCatchingRunning = false;
        yield break;
    }
    /// <summary>
    /// Sweeps the catcher between local Y angles 0 and 171 at catcherMultiplier degrees per second,
    /// raycasting every frame until hasTarget is set. The 170 and 1 thresholds end each sweep just
    /// before RotateTowards lands exactly on its goal.
    /// </summary>
    IEnumerator scanning() {
        while (!hasTarget) {
            while (catcher.localEulerAngles.y <= 170 && !hasTarget) {
                catcher.localRotation = Quaternion.RotateTowards(catcher.localRotation, Quaternion.Euler(Vector3.up * 171), catcherMultiplier * Time.deltaTime);
                checkingForTarget();
                yield return null;
            }
            while (catcher.localEulerAngles.y >= 1 && !hasTarget) {
                catcher.localRotation = Quaternion.RotateTowards(catcher.localRotation, Quaternion.Euler(Vector3.zero), catcherMultiplier * Time.deltaTime);
                checkingForTarget();
                yield return null;
            }           

            yield return new WaitUntil(() => !hasTarget);
            catcher.localEulerAngles = Vector3.zero;
        }
        yield break;
    }

    void checkingForTarget() {

        // A miss leaves targetHit without a collider, so the else branch clears player.
        Physics.Raycast(catcher.transform.position, catcher.forward, out targetHit, 20);
        Debug.DrawRay(catcher.transform.position, catcher.forward * 20, Color.green, 0.1f);

        if (targetHit.collider != null) {
            if (targetHit.collider.tag == "Player") {
                if (searchP != null)
                    StopCoroutine(searchP);

                nma.stoppingDistance = 5;
                anim.SetBool(animToSet, false);
                // Setting the destination to its own position halts the agent.
                nma.SetDestination(transform.position);
                StopCoroutine("lookAround");
                hasTarget = true;
                player = targetHit.collider;
                if (!isCatchingRunning) {
                    StartCoroutine(catchPlayer());
                }
            }
        } else {
            player = null;
        }
    }
    #endregion




    #region ---------------ConsiderAbout-----------------
    /// <summary>
    /// Investigates target. It shows the pytajnik object, waits 0.5–2 s, and runs until within
    /// stoppingDistance 5. It then hides the indicator, pauses 1–5 s and returns to the spot it
    /// started from with stoppingDistance 0.
    /// </summary>
    IEnumerator goToTarget(Transform target) {
        if (!die) {

            if (!inConsidiration) {

                inConsidiration = !inConsidiration;
                currentPos = transform.position;
                nma.stoppingDistance = 5;
                pytajnik.SetActive(true);
                pytajnikAnim.Play("show");
                StartCoroutine("lookAt");
                yield return new WaitForSeconds(Random.Range(0.5f, 2));
                nma.SetDestination(target.position);
                anim.SetBool("run", true);
                yield return new WaitUntil(() => nma.pathStatus == NavMeshPathStatus.PathComplete);
                yield return new WaitUntil(() => nma.remainingDistance <= nma.stoppingDistance);
                pytajnikAnim.Play("hide");
                anim.SetBool("run", false);
                yield return new WaitForSeconds(Random.Range(1f, 5f));
                pytajnik.SetActive(false);
                anim.SetBool("run", true);
                nma.stoppingDistance = 0;
                nma.SetDestination(currentPos);
                yield return new WaitUntil(() => nma.pathStatus == NavMeshPathStatus.PathComplete);
                yield return new WaitUntil(() => nma.remainingDistance <= nma.stoppingDistance);
                anim.SetBool("run", false);
                inConsidiration = !inConsidiration;
            }
        }
        yield break;

    }

    /// <summary>
    /// Death sequence. The BoxCollider check means the minimap, objective and stop steps run only
    /// while that collider still exists, since it is destroyed here. After 2.5 s the body and
    /// weapon switch to dissolve materials, keeping the body's texture.
    /// </summary>
    public IEnumerator changeTex() {
        die = true;

        if (GetComponent<BoxCollider>() != null)
        {
            Destroy(minimapIdenticator);
            mainCharacterCtrl.Instance.checkMissionObjective();
            Destroy(GetComponent<BoxCollider>());
            nma.SetDestination(transform.position);
        }

        yield return new WaitForSeconds(2.5f);



        dissolveMat.mainTexture = myRenderer.material.mainTexture;
        myRenderer.material = dissolveMat;
        Renderer myActiveWeaponRen = myActiveWeapon.GetComponent<Renderer>();
        myActiveWeaponRen.material = dissolveMatWeapons;



        // _SliceAmount grows by deltaTime/10 per frame, so going from 0 to 0.9 takes about 9
        // seconds before the object is destroyed.
        while (myRenderer.material.GetFloat("_SliceAmount") < 0.9f){
            myRenderer.material.SetFloat("_SliceAmount", myRenderer.material.GetFloat("_SliceAmount") + Time.deltaTime / 10);
            myActiveWeaponRen.material.SetFloat("_SliceAmount", myActiveWeaponRen.material.GetFloat("_SliceAmount") + Time.deltaTime / 10);
            yield return null;
        }
        Destroy(this.gameObject);
        yield break;
    }
    /// <summary>
    /// While pytajnik is active, copies the main camera's rotation onto it every frame so it faces
    /// the view.
    /// </summary>
    IEnumerator lookAt() {
        while (pytajnik.activeInHierarchy) {
            pytajnik.transform.eulerAngles = Camera.main.transform.eulerAngles;
            yield return null;
        }
    }

    #endregion


    public void disableColls() {
        for (int i = 0; i < mcoll.Length; i++)
            mcoll[i].enabled = false;
    }

}

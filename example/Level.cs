/*
 * Assembles a test scene in code for the example run, wiring each script's public fields straight
 * to the objects made here rather than through a scene file. Build first wipes the engine's object
 * lists, then creates the player, gun, guards, barrel, wall and title in that order. It registers
 * each guard and the barrel in the player's allObjs and their markers in allItems. Shoot, Shots
 * and Label let the host fire the gun and read back a muzzle's particle count and the newest
 * label's text, all by walking the child order set up here.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the level's scene would hold: the player with its gun, two guards, a barrel,
/// a wall and a title. Placeholders only, nothing is drawn.
/// </summary>
public class Level {

    public mainCharacterCtrl player;
    public damage gun;
    public enemyCtrl[] guards;
    public GameObject barrel;
    public GameObject wall;
    public enableTitle title;

    public static Level Build(int lvlSelected) {
        // Clears the previous level's objects, routines and pending destroys and puts timeScale
        // back to 1, so Build can run again in the same process.
        Engine.Reset();
        // Stored before any script wakes: Awake and Start run only at the next Engine.Frame, so a
        // script that reads lvlSelected there sees this value.
        PlayerPrefs.SetInt("lvlSelected", lvlSelected);
        Level l = new Level();
        // Camera.main looks for an active object carrying this tag.
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        // Prefabs are kept under an inactive holder, so only their copies come alive.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        GameObject p = new GameObject("Player") { tag = "Player" };
        // Twenty units behind the first guard, which stands at the origin.
        p.transform.position = new Vector3(0, 0, -20);
        p.AddComponent<BoxCollider>();
        l.player = p.AddComponent<mainCharacterCtrl>();
        l.player.clips = new[] { new AudioClip(), new AudioClip(), new AudioClip() };
        // The inactive InfoHP template becomes the canvas's first child, so anything added to the
        // canvas later sits after it, which Label and Program's label count rely on.
        l.player.canVas = new GameObject("Canvas", p.transform).transform;
        l.player.infoHP = new GameObject("InfoHP", l.player.canVas);
        new GameObject("Text", l.player.infoHP.transform).AddComponent<Text>();
        // Shorter than the one second after which damage drops destroyed labels from its count.
        l.player.infoHP.AddComponent<destroyObj>().time = 0.8f;
        l.player.infoHP.SetActive(false);

        GameObject gun = new GameObject("Gun", p.transform);
        gun.AddComponent<ParticleSystem>();
        l.gun = gun.AddComponent<damage>();
        l.gun.prefabOfBlood = new GameObject("Blood", prefabs.transform);
        l.gun.prefabOfBlood.AddComponent<destroyObj>();
        l.gun.headShotEffect = new GameObject("HeadShotEffect", prefabs.transform);
        l.gun.headShotEffect.AddComponent<destroyObj>();

        l.guards = new[] { Guard(l, new Vector3(0, 0, 0)), Guard(l, new Vector3(6, 0, 0)) };

        // barrelsObjective searches allObjs for this tag.
        l.barrel = new GameObject("Barrel") { tag = "beczka" };
        l.barrel.transform.position = new Vector3(-6, 0, 0);
        l.barrel.AddComponent<BoxCollider>();
        // Program reads the barrel's children by index: 0 is this explosion and 1 the models
        // holder, whose child 0 is Whole and child 1 is Broken.
        new GameObject("Explosion", l.barrel.transform).SetActive(false);
        GameObject models = new GameObject("Models", l.barrel.transform);
        Transform marker = new GameObject("Marker", new GameObject("Whole", models.transform).transform).transform;
        new GameObject("Broken", models.transform).SetActive(false);
        l.player.allObjs.Add(l.barrel.transform);
        l.player.allItems.Add(marker);

        l.wall = new GameObject("Wall");
        l.title = new GameObject("Title").AddComponent<enableTitle>();
        l.title.t = new GameObject("T", l.title.transform);
        l.title.t.SetActive(false);
        return l;
    }

    static enemyCtrl Guard(Level l, Vector3 position) {
        GameObject g = new GameObject("Guard") { tag = "enemy" };
        g.transform.position = position;
        enemyCtrl e = g.AddComponent<enemyCtrl>();
        e.anim = g.AddComponent<Animator>();
        e.nma = g.AddComponent<NavMeshAgent>();
        e.aSource = g.AddComponent<AudioSource>();
        e.gunClips = new[] { new AudioClip() };
        // The guard's own trigger box; Program passes it as the collider entering the other
        // guard's alarm.
        e.bcTrigger = g.AddComponent<BoxCollider>();
        e.myRenderer = g.AddComponent<SkinnedMeshRenderer>();
        e.myRenderer.material = new Material { mainTexture = new Texture() };
        e.dissolveMat = new Material();
        e.dissolveMatWeapons = new Material();

        // Each collider's tag equals its name, and Program picks them by index: 0 the head, 1 the
        // body, 2 and 3 the left and right arm, 4 and 5 the legs.
        string[] parts = { "coll_head", "coll_body", "coll_lt_arm", "coll_rt_arm", "coll_lt_leg", "coll_rt_leg" };
        e.mcoll = new BoxCollider[parts.Length];
        for (int i = 0; i < parts.Length; i++)
            e.mcoll[i] = new GameObject(parts[i], g.transform) { tag = parts[i] }.AddComponent<BoxCollider>();

        e.myWeapons = new GameObject("Weapons", g.transform).transform;
        GameObject pistol = new GameObject("Pistol", e.myWeapons);
        pistol.AddComponent<Renderer>().material = new Material();
        // Two muzzles are made, but Shots reads only the first one's particle count.
        for (int i = 0; i < 2; i++) {
            GameObject muzzle = new GameObject("Muzzle", pistol.transform);
            muzzle.AddComponent<ParticleSystem>();
            muzzle.AddComponent<damage>();
        }

        e.pytajnik = new GameObject("QuestionMark", g.transform);
        e.pytajnikAnim = e.pytajnik.AddComponent<Animator>();
        e.pytajnik.SetActive(false);
        e.alarm = new GameObject("Alarm", g.transform);
        e.alarm.AddComponent<enemyAlert>();
        e.alarm.SetActive(false);
        e.minimapIdenticator = new GameObject("Marker", g.transform);
        e.catcher = new GameObject("Catcher", g.transform).transform;

        // Guards join allObjs so checkMissionObjective finds them for as long as they stay in the
        // list.
        l.player.allObjs.Add(g.transform);
        l.player.allItems.Add(e.minimapIdenticator.transform);
        return e;
    }

    /// <summary>
    /// A particle of the player's gun strikes target, as the engine's physics would report it.
    /// </summary>
    public void Shoot(GameObject target) {
        gun.GetComponent<ParticleSystem>().Hit(target, target.transform.position);
    }

    /// <summary>
    /// Emit only adds to particleCount and nothing lowers it, so this is a running total of shots;
    /// to count shots over a span, take the difference between two readings.
    /// </summary>
    public static int Shots(enemyCtrl e) => e.myWeapons.GetChild(0).GetChild(0).GetComponent<ParticleSystem>().particleCount;

    /// <summary>
    /// Reads the Text under the canvas's last child, the most recently added label; with none added
    /// yet it reads the InfoHP template's unset text.
    /// </summary>
    public string Label() => player.canVas.GetChild(player.canVas.childCount - 1).GetChild(0).GetComponent<Text>().text;
}

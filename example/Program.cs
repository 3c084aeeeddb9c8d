/*
 * Drives the scenario end to end by alternating two moves: it fakes the engine's physics callbacks
 * with SendMessage and ParticleSystem.Hit, and it advances time with Engine.Frame and Engine.Run.
 * The level number comes from the first argument, or 1 if there is none. Every step shares the one
 * Level and its two guards, so each check starts from the state the earlier ones left behind.
 */
using UnityEngine;

/// <summary>
/// Plays the engine's part: builds the level, runs its frames, delivers what physics would (triggers
/// and particle hits) and prints what each of the game's jobs did.
/// </summary>
public class Program {

    static Level level;

    public static void Main(string[] args) {
        // int.Parse throws when the first argument is not a whole number.
        int lvl = args.Length > 0 ? int.Parse(args[0]) : 1;
        level = Level.Build(lvl);
        enemyCtrl a = level.guards[0], b = level.guards[1];
        Collider player = level.player.GetComponent<Collider>();

        // One frame first, so every script's Awake and Start have run before any time is counted.
        Engine.Frame();
        // 3.1 s rounds to 186 frames at the stub's fixed 60 frames per second.
        Engine.Run(3.1f);
        Print($"guard idle: HP {a.myHP} at level {lvl}, looked around to {a.transform.eulerAngles.y:F0} degrees");

        a.gameObject.SendMessage("OnTriggerEnter", player);
        // 180 frames, three seconds, with the player staying inside the guard's trigger.
        for (int i = 0; i < 180; i++) {
            a.gameObject.SendMessage("OnTriggerStay", player);
            Engine.Frame();
        }
        Print($"guard chases: run {a.anim.GetBool("run")}, {Vector3.Distance(a.transform.position, player.transform.position):F1} from the player, shots {Level.Shots(a)}");
        // Fires the guard's first muzzle at the player, the same muzzle Shots counts.
        a.myWeapons.GetChild(0).GetChild(0).GetComponent<ParticleSystem>().Hit(player.gameObject, player.transform.position);
        Print($"enemy fire hits the player: player HP {level.player.hp}");
        a.gameObject.SendMessage("OnTriggerExit", player);
        // particleCount only grows, so shots after the player leaves are measured as the
        // difference across the next run.
        int shots = Level.Shots(a);
        Engine.Run(3);
        Print($"player leaves: shots in the next 3 s {Level.Shots(a) - shots}");

        // flags[i] is the animator bool read after a hit on mcoll[parts[i]]: 1 the body, 2 the
        // left arm, 4 the left leg.
        string[] flags = { "stomach_hit", "lf_arm_hit", "lf_leg_hit" };
        int[] parts = { 1, 2, 4 };
        for (int i = 0; i < parts.Length; i++) {
            level.Shoot(a.mcoll[parts[i]].gameObject);
            Print($"shot on {a.mcoll[parts[i]].tag}: HP {a.myHP}, label {level.Label()}, blood {level.gun.countOf.Count}, {flags[i]} {a.anim.GetBool(flags[i])}");
            // 36 frames, after which the second line shows whether the hit flag is still set.
            Engine.Run(0.6f);
            Print($"  0.6 s later: {flags[i]} {a.anim.GetBool(flags[i])}");
        }
        level.Shoot(a.mcoll[3].gameObject);
        // Fired in the same frame as the arm shot, with no frame run between the two.
        level.Shoot(level.wall);
        Print($"shot on the wall right after one on the right arm: rt_arm_hit {a.anim.GetBool("rt_arm_hit")}");
        Engine.Run(2.1f);
        // A destroyed entry compares equal to null through Object's ==, so the filter counts only
        // blood objects not yet destroyed.
        Print($"destroyObj: labels left {level.player.canVas.childCount - 1}, blood left {level.gun.countOf.FindAll(x => x != null).Count}");

        Transform noise = new GameObject("Noise").transform;
        // Fifteen units straight ahead of guard b, which stands at (6, 0, 0).
        noise.position = new Vector3(6, 0, 15);
        b.gameObject.SendMessage("goToTarget", noise);
        bool shown = b.pytajnik.activeSelf;
        float nearest = float.MaxValue;
        // 840 frames, fourteen seconds, keeping the closest approach, because the guard's final
        // position is printed separately.
        for (int i = 0; i < 14 * 60; i++) {
            Engine.Frame();
            nearest = System.Math.Min(nearest, Vector3.Distance(b.transform.position, noise.position));
        }
        Print($"guard investigates a point: question mark {shown}, came within {nearest:F1} of it, back at {b.transform.position.z:F1}, question mark {b.pytajnik.activeSelf}");

        Vector3 toPlayer = (player.transform.position - b.transform.position).normalized;
        a.alarm.SendMessage("OnTriggerEnter", b.bcTrigger);
        // Both vectors have unit length, so the distance is 0 when facing exactly and 2 when
        // facing directly away.
        Print($"alarm: the other guard now faces the player (off by {Vector3.Distance(b.transform.forward, toPlayer):F2}), alarm {a.alarm.activeSelf}");

        level.Shoot(a.mcoll[0].gameObject);
        Print($"headshot: label {level.Label()}, dead {a.die}, time scale {Time.timeScale}");
        Engine.Run(2);
        Print($"  2 s later: time scale {Time.timeScale}, fixed step {Time.fixedDeltaTime}");
        Engine.Run(12);
        // a == null holds once the guard has been destroyed, because a destroyed object compares
        // equal to null.
        Print($"guard death: dissolved to {a.dissolveMat.GetFloat("_SliceAmount"):F2}, destroyed {a == null}, objects in play {level.player.allObjs.Count}");

        level.Shoot(level.barrel);
        Transform models = level.barrel.transform.GetChild(1);
        Print($"barrel shot: explosion {level.barrel.transform.GetChild(0).gameObject.activeSelf}, whole {models.GetChild(0).gameObject.activeSelf}, broken {models.GetChild(1).gameObject.activeSelf}");

        do {
            Engine.Run(1.2f);
            // One body shot every 72 frames until die is set; the loop has no other exit.
            level.Shoot(b.mcoll[1].gameObject);
        } while (!b.die);
        Print($"last guard shot until its HP ran out: label {level.Label()}, objects in play {level.player.allObjs.Count}");

        level.title.enable();
        // 84 frames and then 12 more, so the two readings bracket the title's appearance between
        // 1.4 s and 1.6 s.
        Engine.Run(1.4f);
        bool early = level.title.t.activeSelf;
        Engine.Run(0.2f);
        Print($"title: shown after 1.4 s {early}, after 1.6 s {level.title.t.activeSelf}");
    }

    static void Print(string line) {
        System.Console.WriteLine(line);
    }
}

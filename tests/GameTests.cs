/*
 * Drives a built level through the Engine and Level helpers and checks guard, barrel, gun, title
 * and mission behaviour from outward state. xUnit creates a fresh instance per test, so the
 * constructor builds level 1 each time, captures console output into log and picks the first two
 * guards and the player's collider. Tests send trigger messages and shots directly, advance time
 * with Engine.Frame or Engine.Run, then assert on fields, animator flags, time scale and logged
 * text.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {

    Level level = Level.Build(1);
    /// <summary>
    /// The constructor redirects console output here, so barrel and mission messages can be
    /// searched with log.ToString().
    /// </summary>
    StringWriter log = new StringWriter();
    enemyCtrl a, b;
    Collider player;

    public GameTests() {
        System.Console.SetOut(log);
        Engine.Frame();
        a = level.guards[0];
        b = level.guards[1];
        player = level.player.GetComponent<Collider>();
    }

    [Fact]
    public void GuardIdleTakesHpFromTheLevelAndLooksAround() {
        // Replaces the level-1 build with level 3; after 3.1 s the first guard is expected at 130
        // HP and turned to a yaw between 150 and 210 degrees.
        level = Level.Build(3);
        Engine.Run(3.1f);
        Assert.Equal(130, level.guards[0].myHP);
        Assert.InRange(level.guards[0].transform.eulerAngles.y, 150, 210);
    }

    [Fact]
    public void GuardChasesAndFiresUntilThePlayerLeaves() {
        a.gameObject.SendMessage("OnTriggerEnter", player);
        for (int i = 0; i < 120; i++) {
            a.gameObject.SendMessage("OnTriggerStay", player);
            Engine.Frame();
        }
        Assert.True(Level.Shots(a) > 0);
        Assert.True(a.anim.GetBool("run"));
        Assert.True(a.transform.position.z < -1);
        a.gameObject.SendMessage("OnTriggerExit", player);
        // The shot count is taken at exit; three more seconds must add none.
        int shots = Level.Shots(a);
        Engine.Run(3);
        Assert.Equal(shots, Level.Shots(a));
    }

    [Fact]
    public void GuardStillFiresAfterThePlayerLeftBeforeItsFirstShot() {
        a.gameObject.SendMessage("OnTriggerEnter", player);
        Engine.Run(0.2f);
        a.gameObject.SendMessage("OnTriggerExit", player);
        // Leaving after 0.2 s and re-entering must not cancel firing: within one more second at
        // least one shot is counted.
        a.gameObject.SendMessage("OnTriggerEnter", player);
        Engine.Run(1);
        Assert.True(Level.Shots(a) > 0);
    }

    [Fact]
    public void GuardInvestigatesOnePointAtATimeAndComesBack() {
        Transform first = new GameObject("Noise").transform, second = new GameObject("Noise").transform;
        first.position = new Vector3(6, 0, 15);
        second.position = new Vector3(6, 0, -15);
        // The two points are sent back to back and the second lies at z -15, so keeping z >= 0 for
        // all 840 frames shows only the first is pursued.
        b.gameObject.SendMessage("goToTarget", first);
        b.gameObject.SendMessage("goToTarget", second);
        Assert.True(b.pytajnik.activeSelf);
        float nearest = 15;
        for (int i = 0; i < 14 * 60; i++) {
            Engine.Frame();
            nearest = System.Math.Min(nearest, Vector3.Distance(b.transform.position, first.position));
            Assert.True(b.transform.position.z >= 0);
        }
        // The guard closes to about 5 units of the first point, then ends near z 0 with pytajnik
        // hidden again.
        Assert.InRange(nearest, 4.9f, 5.1f);
        Assert.True(b.transform.position.z < 0.01f);
        Assert.False(b.pytajnik.activeSelf);
    }

    [Fact]
    public void BodyShotTakesHpWithLabelBloodAndAShortHitFlag() {
        level.Shoot(a.mcoll[1].gameObject);
        // One hit on mcoll[1] takes 50 HP and leaves 60, so the guard starts at 110 in level 1.
        Assert.Equal(60, a.myHP);
        Assert.Equal("-50HP", level.Label());
        Assert.Single(level.gun.countOf);
        Assert.True(a.alarm.activeSelf);
        Assert.True(a.anim.GetBool("stomach_hit"));
        Engine.Run(0.6f);
        Assert.False(a.anim.GetBool("stomach_hit"));
    }

    [Fact]
    public void HitFlagIsClearedOnEachGuardHitNotOnlyTheLast() {
        level.Shoot(a.mcoll[2].gameObject);
        level.Shoot(b.mcoll[4].gameObject);
        Engine.Run(0.6f);
        Assert.False(a.anim.GetBool("lf_arm_hit"));
    }

    [Fact]
    public void GuardDiesOnTheHitAfterItsHpRunsOut() {
        for (int i = 0; i < 3; i++)
            level.Shoot(a.mcoll[1].gameObject);
        // Three 50-HP hits from 110 give -40, yet die stays false until another hit lands 1.5 s
        // later.
        Assert.Equal(-40, a.myHP);
        Assert.False(a.die);
        Engine.Run(1.5f);
        level.Shoot(a.mcoll[1].gameObject);
        Assert.True(a.die);
        Assert.Equal("UUgghh..", level.Label());
    }

    [Fact]
    public void HeadshotKillsInSlowMotionAndTheGuardDissolves() {
        a.pytajnik.SetActive(true);
        level.Shoot(a.mcoll[0].gameObject);
        Assert.True(a.die);
        Assert.Equal("HEADSHOT!", level.Label());
        Assert.False(a.pytajnik.activeSelf);
        // A headshot sets Time.timeScale to 0.2; after 2 s it and fixedDeltaTime are back at 1 and
        // 0.02.
        Assert.Equal(0.2f, Time.timeScale);
        Assert.DoesNotContain(a.transform, level.player.allObjs);
        Assert.DoesNotContain(a.minimapIdenticator.transform, level.player.allItems);
        Engine.Run(2);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime);
        Engine.Run(12);
        Assert.True(a.dissolveMat.GetFloat("_SliceAmount") >= 0.9f);
        // Unity's overloaded == makes a destroyed component equal null, so this checks the guard
        // was destroyed after the dissolve.
        Assert.True(a == null);
    }

    [Fact]
    public void OnlyOneSlowMotionRunsAtATime() {
        level.Shoot(a.mcoll[0].gameObject);
        Engine.Run(1);
        level.Shoot(b.mcoll[0].gameObject);
        // The second headshot, 1 s into the first slow motion, must not push the scale back down
        // to 0.2.
        Assert.True(Time.timeScale > 0.2f);
    }

    [Fact]
    public void DeadGuardIgnoresFurtherHits() {
        level.Shoot(a.mcoll[0].gameObject);
        Engine.Run(3);
        level.Shoot(a.mcoll[1].gameObject);
        // HP stays at 0 after the headshot, no label is added and every collider in mcoll is
        // disabled.
        Assert.Equal(0, a.myHP);
        Assert.Empty(level.gun.hpInfo);
        Assert.All(a.mcoll, c => Assert.False(c.enabled));
    }

    [Fact]
    public void LabelsAndBloodAreCapped() {
        for (int i = 0; i < 7; i++)
            level.Shoot(a.mcoll[4].gameObject);
        // Seven hits leave only 3 entries in hpInfo and 5 in countOf.
        Assert.Equal(3, level.gun.hpInfo.Count);
        Assert.Equal(5, level.gun.countOf.Count);
    }

    [Fact]
    public void BarrelShotBlowsItUp() {
        level.Shoot(level.barrel);
        // After the blast child 0 is shown, and of the two objects under child 1 the first is
        // hidden and the second shown.
        Transform models = level.barrel.transform.GetChild(1);
        Assert.True(level.barrel.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(models.GetChild(0).gameObject.activeSelf);
        Assert.True(models.GetChild(1).gameObject.activeSelf);
        Assert.Equal("Untagged", level.barrel.tag);
        Assert.DoesNotContain(level.barrel.transform, level.player.allObjs);
        Assert.Contains("All barrels destroyed", log.ToString());
    }

    [Fact]
    public void EnemyFireHurtsThePlayer() {
        a.myWeapons.GetChild(0).GetChild(0).GetComponent<ParticleSystem>().Hit(player.gameObject, player.transform.position);
        Assert.Equal(90, level.player.hp);
    }

    [Fact]
    public void ShotOnAnythingElseClearsTheLastHitFlag() {
        level.Shoot(a.mcoll[3].gameObject);
        level.Shoot(level.wall);
        // A shot at the wall must clear the rt_arm_hit flag set by the previous guard hit.
        Assert.False(a.anim.GetBool("rt_arm_hit"));
    }

    [Fact]
    public void AlarmTurnsAnotherGuardTowardThePlayerOnce() {
        a.gameObject.SendMessage("OnTriggerEnter", player);
        level.Shoot(a.mcoll[1].gameObject);
        a.alarm.SendMessage("OnTriggerEnter", b.bcTrigger);
        Vector3 toPlayer = (player.transform.position - b.transform.position).normalized;
        // b must face the player to within 0.01 of the normalized direction, and a's alarm turns
        // off after it triggers.
        Assert.True(Vector3.Distance(toPlayer, b.transform.forward) < 0.01f);
        Assert.False(a.alarm.activeSelf);
    }

    [Fact]
    public void LabelsAndBloodAreDestroyedAfterTheirTime() {
        level.Shoot(a.mcoll[1].gameObject);
        GameObject blood = level.gun.countOf[0];
        // Blood survives 1.9 s but is gone by 2.1 s, and meanwhile the canvas holds just the one
        // label.
        Engine.Run(1.9f);
        Assert.True(blood != null);
        Assert.Equal(1, level.player.canVas.childCount);
        Engine.Run(0.2f);
        Assert.True(blood == null);
    }

    [Fact]
    public void TitleShowsOneAndAHalfSecondsLater() {
        level.title.enable();
        Engine.Run(1.4f);
        Assert.False(level.title.t.activeSelf);
        Engine.Run(0.2f);
        Assert.True(level.title.t.activeSelf);
    }

    [Fact]
    public void MissionCompletesOnlyWithTheLastGuard() {
        level.Shoot(a.mcoll[0].gameObject);
        Assert.DoesNotContain("Mission complete", log.ToString());
        level.Shoot(b.mcoll[0].gameObject);
        Assert.Contains("Mission complete", log.ToString());
    }
}

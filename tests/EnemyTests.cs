/*
 * Exercises enemy behaviour inside the shared World fixture. Each test spawns a player and enemies
 * through Scenes helpers, advances time with Host.Run or Host.Frame, and then checks positions,
 * the shared handler's health, animator flags and the FMOD one-shot log. Trigger callbacks are
 * invoked directly with SendMessage. Because RuntimeManager.oneShots keeps growing through a test,
 * sound checks are either exact totals or before-and-after differences, so the order of steps
 * matters.
 */
using System.Linq;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class EnemyTests : World
{
    /// <summary>
    /// Counts every logged one-shot whose path matches exactly. Callers subtract an earlier count
    /// to isolate the sounds played in one window.
    /// </summary>
    static int Count(string path) => RuntimeManager.oneShots.Count(s => s.path == path);

    [Fact]
    public void TheBlackboardTurnsWalksInAndThrowsChalkThatHurtsThePlayerUntilAWallBlocksIt()
    {
        GameObject player = MakePlayer();
        RangedEnemyAI enemy = Scenes.BlackboardEnemy(new Vector3(0, 0, 20));
        // The isTurret copy must stay at its spawn point while the other blackboard walks in.
        RangedEnemyAI turret = Scenes.BlackboardEnemy(new Vector3(10, 0, 20), ("isTurret", true));
        enemy.transform.rotation = Quaternion.identity;
        Host.Run(0.1f);
        // The enemy starts facing +z and must turn to -z, towards the player's side, within 0.1 s.
        Assert.True((enemy.transform.forward - new Vector3(0, 0, -1)).magnitude < 0.01f);
        Host.Run(2.4f);
        // After 2.5 s in total it has advanced from z=20 and stopped at about z=15.
        Assert.InRange(enemy.transform.position.z, 14.9f, 15.1f);
        Assert.Equal(new Vector3(10, 0, 20), turret.transform.position);

        int thrown = Count("event:/Blackboard/ChalkThrow");
        Host.Run(3);
        // In 3 s the throw count rises by 2 or 3, depending on where in its cycle the cooldown
        // falls.
        Assert.InRange(Count("event:/Blackboard/ChalkThrow") - thrown, 2, 3);

        // Frames run until a new throw is logged, so the last Projectile_1 found is the fresh
        // chalk.
        thrown = Count("event:/Blackboard/ChalkThrow");
        while (Count("event:/Blackboard/ChalkThrow") == thrown) Host.Frame();
        Projectile_1 chalk = Object.FindObjectsOfType<Projectile_1>().Last();
        Vector3 head = player.transform.position + Vector3.up * 0.8f;
        // Runs up to 60 frames, until the chalk is within 1 unit of a point 0.8 above the player's
        // position; the trigger is then fired by hand.
        for (int i = 0; i < 60 && (chalk.transform.position - head).magnitude > 1; i++) Host.Frame();
        chalk.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Host.Frame();
        // One chalk hit costs one point, taking the shared handler from 10 to 9.
        Assert.Equal(9, Scenes.Handler.currentHealth);
        // Unity's overloaded == reports a destroyed object as null. Assert.Null would only see the
        // C# reference, so == is used to confirm the chalk was destroyed on hit.
        Assert.True(chalk == null);
        Assert.True(Count("event:/Blackboard/ChalkHit") == 1);

        // A wall 10 wide and 4 tall at z=7 stands between the enemy at about z=15 and the player.
        // After 1.1 s to settle, the next 2 s must log no throws.
        Scenes.Add<BoxCollider>(Scenes.Make("Wall", null, new Vector3(0, 0, 7)), ("center", new Vector3(0, 2, 0)), ("size", new Vector3(10, 4, 0.5f)));
        Host.Run(1.1f);
        thrown = Count("event:/Blackboard/ChalkThrow");
        Host.Run(2);
        Assert.Equal(thrown, Count("event:/Blackboard/ChalkThrow"));
    }

    [Fact]
    public void HitsTakeTheBlackboardsHealthAndAtZeroItDiesWithAPuffAndASound()
    {
        MakePlayer();
        RangedEnemyAI enemy = Scenes.BlackboardEnemy(new Vector3(0, 0, 20));
        Host.Frame();
        enemy.TakeDamage(1);
        Host.Run(0.05f);
        // The health label spells out the subtraction, so "3 - 1 = 2" shows this blackboard
        // started at 3.
        Assert.Equal("3 - 1 = 2", Field<TMP_Text>(enemy, "healthText").text);
        Assert.True(Count("event:/Blackboard/Hit") == 1);
        enemy.TakeDamage(2);
        Host.Frame();
        // A further 2 damage brings it to zero. It is destroyed, a DeathPuff clone appears and the
        // death sound plays exactly once.
        Assert.True(enemy == null);
        Assert.NotNull(GameObject.Find("DeathPuff(Clone)"));
        Assert.True(Count("event:/Enemy/Death") == 1);
    }

    [Fact]
    public void TheBroccoliniChasesJumpsAtThePlayerHurtingOnceAJumpAndBacksOffWhenTooClose()
    {
        GameObject player = MakePlayer();
        BroccoliniAI broc = Scenes.BroccoliniEnemy(new Vector3(0, 0, 15));
        // The second broccolini starts 2.5 units behind the player, which is too close, so within
        // 0.5 s it must retreat past z=-3.
        BroccoliniAI close = Scenes.BroccoliniEnemy(new Vector3(0, 0, -2.5f));
        Host.Run(0.5f);
        Assert.InRange(broc.transform.position.z, 10, 13.5f);
        Assert.True(close.transform.position.z < -3);
        // Removing it leaves only broc's jumps to account for in the health checks that follow.
        Object.Destroy(close.gameObject);
        Host.Run(2.5f);
        Assert.Equal(9, Scenes.Handler.currentHealth);
        Assert.True(Count("event:/Broccolini/Hit") == 1);
        Host.Run(1);
        // A further second passes with no new damage, showing that one jump hurts only once.
        Assert.Equal(9, Scenes.Handler.currentHealth);
        Host.Run(3);
        // By then a second jump has landed: health is 8, two hit sounds are logged and broc is
        // back on the ground at y=0.
        Assert.Equal((8, 2, 0f), (Scenes.Handler.currentHealth, Count("event:/Broccolini/Hit"), broc.transform.position.y));

        broc.TakeDamage(1);
        // TakeDamage lowers broc's own handler, not the player's shared handler.
        Assert.Equal(3, broc.handler.currentHealth);
        Assert.True(Count("event:/Broccolini/Hurt") == 1);
    }

    [Fact]
    public void TheBedMonsterPopsOutWalksInAndSlamsWithAShockwaveAndItsBedEachHurtingOnce()
    {
        GameObject player = MakePlayer();
        BedMonsterAI bed = Scenes.BedMonsterEnemy(new Vector3(0, 0, 10));
        Animator animator = Field<Animator>(bed, "bedMonsterAnimator");
        Collider bedCollider = Field<GameObject>(bed, "bed").GetComponent<Collider>();
        Host.Run(0.5f);
        // Within 0.5 s it is popping out but has not yet left z=10.
        Assert.True(animator.GetBool("isPopping?"));
        Assert.Equal(10, bed.transform.position.z);
        Host.Run(1);
        Assert.True(bed.transform.position.z < 10);
        // Out of bed it keeps seeing the player, at whatever frame rate, without popping again.
        for (int i = 0; i < 72; i++) { Host.Frame(1 / 144f); Assert.False(animator.GetBool("isPopping?")); }
        // Once out of bed, the monster's capsule collider is enabled.
        Assert.True(Field<CapsuleCollider>(bed, "monsterCollider").enabled);

        // Waits up to 600 frames for canSquish; by that point attacked must already be set.
        for (int i = 0; i < 600 && !bed.canSquish; i++) Host.Frame();
        Assert.True(bed.attacked);
        player.SendMessage("OnTriggerEnter", bedCollider);
        // Two entries of the bed collider take health only from 10 to 8, so the bed's damage is
        // applied once per slam.
        player.SendMessage("OnTriggerEnter", bedCollider);
        Assert.Equal(8, Scenes.Handler.currentHealth);

        Shockwave wave = null;
        // Polls up to 60 frames for the slam's Shockwave, then checks it has radius 8, duration 1
        // and damage 2.
        for (int i = 0; i < 60 && wave == null; i++) { Host.Frame(); wave = Object.FindObjectOfType<Shockwave>(); }
        Assert.Equal((8f, 1f, 2), (wave.radius, wave.duration, wave.damage));
        Host.Frame();
        wave.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        wave.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        // Again two entries but one hit: health goes from 8 to 6.
        Assert.Equal(6, Scenes.Handler.currentHealth);
        Host.Run(1.1f);
        // After its 1 s duration plus margin, the shockwave has been destroyed.
        Assert.True(wave == null);
    }

    [Fact]
    public void AShotgunPelletOrTheDuckOnTheBedStunsTheMonsterButNotDuringASlam()
    {
        GameObject player = MakePlayer();
        BedMonsterAI bed = Scenes.BedMonsterEnemy(new Vector3(0, 0, 8));
        Animator animator = Field<Animator>(bed, "bedMonsterAnimator");
        Host.Frame();
        Transform look = GameObject.Find("FreeLook").transform;
        // Aims the FreeLook camera at the monster's middle so the pencil shot reaches the bed.
        look.LookAt(bed.transform.position + Vector3.up * 0.5f);
        Host.Frame();
        Actions(player).RangedAttack.Press();
        Host.Frame();
        Actions(player).RangedAttack.Release();
        Assert.True(Count("event:/Weapons/PencilHitBed") == 1);
        Assert.Equal(6, bed.handler.currentHealth);

        // Resets the aim to straight ahead before firing the shotgun.
        look.rotation = Quaternion.identity;
        Host.Frame();
        // The shotgun must be in the handler's weapon list before Weapon2 has anything to select.
        Scenes.Handler.weapons.Add(Weapons.Shotgun);
        Actions(player).Weapon2.Press();
        Actions(player).RangedAttack.Press();
        Host.Frame();
        Actions(player).RangedAttack.Release();
        // A pellet knocks it away: the animator flag is set, the NavMeshAgent is disabled and the
        // shield-hurt sound plays once. After 1.5 s both are restored.
        Assert.True(animator.GetBool("isKnockedAway?"));
        Assert.False(bed.GetComponent<NavMeshAgent>().enabled);
        Assert.True(Count("event:/BedMonster/ShieldHurt") == 1);
        Host.Run(1.5f);
        Assert.False(animator.GetBool("isKnockedAway?"));
        Assert.True(bed.GetComponent<NavMeshAgent>().enabled);

        // Waits for attacked. Broadcasting MoveBed at that point must not set isKnockedAway?.
        for (int i = 0; i < 600 && !bed.attacked; i++) Host.Frame();
        bed.gameObject.BroadcastMessage("MoveBed");
        Assert.False(animator.GetBool("isKnockedAway?"));

        bed.TakeDamage(2);
        // TakeDamage(2) lowers its handler from 6 to 4.
        Assert.Equal(4, bed.handler.currentHealth);
    }

    [Fact]
    public void TheMeleeEnemyFollowsWithinItsPerceptionStopsAtAttackRangeAndStaysInvulnerableAfterAHit()
    {
        MakePlayer();
        // Adds the NavMeshAgent before MeleeEnemyAI, with perception range 10, attack range 2,
        // speed 4 and a 0.5 s invulnerability timer.
        MeleeEnemyAI Melee(Vector3 position)
        {
            GameObject go = Scenes.Make("Melee", null, position);
            go.AddComponent<NavMeshAgent>();
            return Scenes.Add<MeleeEnemyAI>(go, ("perceptionRange", 10f), ("attackRange", 2f), ("moveSpeed", 4f), ("invulnerabilityTimer", 0.5f),
                ("layerMask", (LayerMask)LayerMask.GetMask("Default", "Player")));
        }
        MeleeEnemyAI near = Melee(new Vector3(0, 0, 8)), far = Melee(new Vector3(0, 0, -20));
        Host.Run(3);
        // The near one starts 8 away, inside perception, and stops about 2 from the player at its
        // attack range. The far one, 20 away, never moves.
        Assert.InRange(near.transform.position.z, 1.9f, 2.1f);
        Assert.Equal(-20, far.transform.position.z);

        // damagedRecently still holds at 0.4 s and has cleared by 0.6 s, bracketing the 0.5 s
        // timer.
        near.gameObject.BroadcastMessage("TakeDamage", 1);
        Assert.True(near.damagedRecently);
        Host.Run(0.4f);
        Assert.True(near.damagedRecently);
        Host.Run(0.2f);
        Assert.False(near.damagedRecently);
    }

    [Fact]
    public void WavesShowOneAtATimeTheNextAfterTheCooldownThenAllAreCleared()
    {
        GameObject spawner = Scenes.Make("Waves");
        // The spawner stays inactive while its waves and WaveSpawning are added, so the component
        // starts only once the whole hierarchy exists.
        spawner.SetActive(false);
        GameObject first = Scenes.Make("Wave1", spawner.transform), second = Scenes.Make("Wave2", spawner.transform);
        GameObject enemy1 = Scenes.Make("Enemy", first.transform), enemy2 = Scenes.Make("Enemy", second.transform);
        WaveSpawning waves = Scenes.Add<WaveSpawning>(spawner, ("waveCooldown", 1f));
        spawner.SetActive(true);
        Host.Frame();
        Assert.Equal((true, false), (first.activeSelf, second.activeSelf));

        Object.Destroy(enemy1);
        // With timeScale at 0, the 1 s cooldown still runs: no wave is shown at 0.9 s and the
        // second appears by 1.1 s.
        Time.timeScale = 0;
        Host.Run(0.9f);
        Assert.Equal((false, false), (first.activeSelf, second.activeSelf));
        Host.Run(0.2f);
        Assert.True(second.activeSelf);

        Object.Destroy(enemy2);
        Host.Run(0.1f);
        // Destroying the last wave's enemy sets allWavesCleared and deactivates the spawner
        // itself.
        Assert.True(waves.allWavesCleared);
        Assert.False(spawner.activeSelf);
    }

    [Fact]
    public void OnlyThePlayerEnteringTheTriggerShowsTheEnemyGroup()
    {
        GameObject player = MakePlayer();
        RangedEnemyAI other = Scenes.BlackboardEnemy(new Vector3(0, 0, 20));
        GameObject group = Scenes.Make("Enemies");
        group.SetActive(false);
        GameObject trigger = Scenes.Make("Trigger");
        Scenes.Add<EnemyTriggerSpawn>(trigger, ("Enemies", group));
        // An enemy's collider entering the trigger leaves the group hidden; only the player's
        // collider shows it.
        trigger.SendMessage("OnTriggerEnter", other.colliderB);
        Assert.False(group.activeSelf);
        trigger.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Assert.True(group.activeSelf);
    }
}

/*
 * Tests the player controller, HUD and weapons against the shared handler. Input is driven with
 * Actions(player) and time is advanced with Host.Run and Host.Frame. The tests then inspect the
 * rigidbody, the model's animator, HUD rect positions and enemy handlers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : World
{
    [Fact]
    public void WalkingFollowsTheCameraJumpingNeedsTheGroundAndDashWaitsItsCooldown()
    {
        GameObject player = MakePlayer();
        var input = Actions(player);
        Rigidbody rb = player.GetComponent<Rigidbody>();
        Animator animator = player.transform.GetChild(0).GetComponent<Animator>();
        Scenes.Handler.jumpPower = 12.5f;
        Host.Frame();

        // Forward input with the default camera moves along +z, with x held at 0.
        input.Movement.Press(new Vector2(0, 1));
        Host.Run(0.5f);
        Assert.True(player.transform.position.z > 1);
        Assert.Equal(0, player.transform.position.x, 3);
        input.Movement.Release();
        Host.Run(0.1f);
        // After release, speed decays rather than stopping. Over 0.1 s it falls to between 0.01
        // and 70% of its earlier value.
        float coasting = rb.velocity.z;
        Host.Run(0.1f);
        Assert.InRange(rb.velocity.z, 0.01f, coasting * 0.7f);

        input.Jump.Press();
        // A jump sets vertical velocity to exactly jumpPower, here 12.5.
        Assert.Equal(12.5f, rb.velocity.y);
        Host.Run(0.1f);
        input.Jump.Press();
        // Pressing jump again in the air does not reset it; velocity stays between 0 and 12. The
        // player is back at y=0 after 1.5 s.
        Assert.InRange(rb.velocity.y, 0, 12);
        Host.Run(1.5f);
        Assert.Equal(0, player.transform.position.y);

        input.Movement.Press(new Vector2(1, 0));
        input.Dash.Press();
        Assert.True(animator.GetBool("isDashing?"));
        // The dash mask starts at x 0 when a dash begins.
        Assert.Equal(0, player.GetComponent<BasePlayer>().dashMask.rectTransform.anchoredPosition.x);
        Host.Run(0.3f);
        // In 0.3 s the dash covers between 2 and 6 units along +x.
        Assert.InRange(player.transform.position.x, 2, 6);
        Host.Run(0.2f);
        // A dash press at 0.5 s is refused; one at 1.4 s succeeds.
        input.Dash.Press();
        Assert.False(animator.GetBool("isDashing?"));
        Host.Run(0.9f);
        input.Dash.Press();
        Assert.True(animator.GetBool("isDashing?"));
    }

    [Fact]
    public void TheModelTurnsToTheCameraAndPropellerModeSpinsTheHat()
    {
        GameObject player = MakePlayer();
        Transform model = player.transform.GetChild(0);
        Host.Frame();
        // The camera is turned 90 degrees about y. After a grenade press and 1 s, the model faces
        // +x.
        GameObject.Find("FreeLook").transform.rotation = Quaternion.Euler(0, 90, 0);
        Actions(player).Grenade.Press();
        Host.Run(1);
        Assert.True((model.forward - Vector3.right).magnitude < 0.01f);

        Scenes.Handler.propellerMode = true;
        Host.Frame();
        Transform hat = model.Find("PropellerHat");
        RotateObject propeller = hat.GetChild(0).GetComponent<RotateObject>();
        Assert.True(hat.gameObject.activeSelf);
        // In propeller mode the hat is shown, the bow is scaled to zero and the propeller idles at
        // speed 0.25.
        Assert.Equal(0.25f, propeller.speed);
        Assert.Equal(Vector3.zero, model.Find("Bow").localScale);
        Scenes.Handler.jumpPower = 12.5f;
        Scenes.Handler.gravity = 0.2f;
        Actions(player).Jump.Press();
        Host.Run(0.1f);
        // While airborne the propeller spins at 8. After landing at y=0 it drops back to 0.25.
        Assert.Equal(8, propeller.speed);
        Assert.True(propeller.transform.localRotation != Quaternion.identity);
        Host.Run(1.3f);
        Assert.Equal((0f, 0.25f), (player.transform.position.y, propeller.speed));
    }

    [Fact]
    public void WeaponKeysSelectAndSwapAndTheHudFollows()
    {
        GameObject player = MakePlayer();
        var input = Actions(player);
        ShootingTest shooting = player.GetComponent<ShootingTest>();
        BasePlayer hud = player.GetComponent<BasePlayer>();
        Transform model = player.transform.GetChild(0);
        Host.Frame();

        input.Weapon2.Press();
        // With only the pencil owned, Weapon2 keeps the pencil selected.
        Assert.Equal(Weapons.Pencil, shooting.selectedWeapon);
        Scenes.Handler.weapons.Add(Weapons.Shotgun);
        input.Weapon2.Press();
        Host.Frame();
        Assert.Equal(Weapons.Shotgun, shooting.selectedWeapon);
        // Selecting the shotgun switches to reticles[1] at size 850x850, shows the shotgun model
        // and sets ShotgunSelected.
        Assert.Same(hud.reticles[1], hud.reticle.sprite);
        Assert.Equal(new Vector2(850, 850), hud.reticle.rectTransform.sizeDelta);
        Assert.Equal((false, true), (model.Find("Pencil").gameObject.activeSelf, model.Find("Shotgun").gameObject.activeSelf));
        Assert.True(model.GetComponent<Animator>().GetBool("ShotgunSelected"));

        // The swap button flips back to the pencil and reticles[0].
        input.WeaponSwapButton.Press();
        Host.Frame();
        Assert.Equal(Weapons.Pencil, shooting.selectedWeapon);
        Assert.Same(hud.reticles[0], hud.reticle.sprite);
        // A scroll of +120 selects the next weapon and -120 the previous one.
        input.WeaponSwapValue.Press(new Vector2(0, 120));
        Host.Frame();
        input.WeaponSwapValue.Release();
        Host.Frame();
        Assert.Equal(Weapons.Shotgun, shooting.selectedWeapon);
        input.WeaponSwapValue.Press(new Vector2(0, -120));
        Host.Run(0.1f);
        Assert.Equal(Weapons.Pencil, shooting.selectedWeapon);
        input.WeaponSwapValue.Release();

        Scenes.Handler.currentHealth = 7;
        Host.Frame();
        // At health 7 the health bar sits at y=-48. With no kills the enemy text reads "- 0", and
        // a full shotgun reads "2/2".
        Assert.Equal(-48, hud.HealthBar.rectTransform.anchoredPosition.y, 3);
        Assert.Equal(("- 0", "2/2"), (hud.EnemyText.text, hud.ShotgunText.text));
    }

    [Fact]
    public void TheDuckMaskRefillsOverTheCooldownAndIsNotRestartedWhileFilling()
    {
        GameObject player = MakePlayer();
        BasePlayer hud = player.GetComponent<BasePlayer>();
        Host.Frame();
        // DuckCooldown empties the mask to x 0. After 1 s it reads between 60 and 90.
        hud.DuckCooldown();
        Assert.Equal(0, hud.duckMask.rectTransform.anchoredPosition.x);
        Host.Run(1);
        float half = hud.duckMask.rectTransform.anchoredPosition.x;
        Assert.InRange(half, 60, 90);
        // A second call while filling neither restarts the mask nor plays the ready sound.
        hud.DuckCooldown();
        Assert.Equal(half, hud.duckMask.rectTransform.anchoredPosition.x);
        Assert.False(Played("event:/Duck/Ready"));
        Host.Run(1.1f);
        // By 2.1 s the mask has reached 150 or more and the ready sound has played.
        Assert.True(hud.duckMask.rectTransform.anchoredPosition.x >= 150);
        Assert.True(Played("event:/Duck/Ready"));
    }

    [Fact]
    public void ThePencilHurtsAnEnemyItHitsAtItsFireRateAndAMissHurtsNothing()
    {
        GameObject player = MakePlayer();
        RangedEnemyAI enemy = Scenes.BlackboardEnemy(new Vector3(0, 0, 10));
        Host.Frame();
        Actions(player).RangedAttack.Press();
        Host.Frame();
        // The first frame with fire held hits the enemy once, leaving it at 2.
        Assert.Equal(2, enemy.handler.currentHealth);
        Assert.True(Played("event:/Weapons/PencilHit"));
        Host.Run(0.3f);
        // The next shot lands between 0.3 and 0.6 s later.
        Assert.Equal(2, enemy.handler.currentHealth);
        Host.Run(0.3f);
        Assert.Equal(1, enemy.handler.currentHealth);

        // With the camera turned 90 degrees, a further second of fire misses and health stays at
        // 1.
        GameObject.Find("FreeLook").transform.rotation = Quaternion.Euler(0, 90, 0);
        Host.Run(1);
        Assert.Equal(1, enemy.handler.currentHealth);
    }

    [Fact]
    public void TheShotgunFiresNinePelletsTwiceThenWaitsForItsReload()
    {
        // The blackboard template is raised to 30 health before the enemy spawns, so it survives
        // several blasts.
        Scenes.Blackboard.maxHealth = 30;
        Scenes.Blackboard.currentHealth = 30;
        GameObject player = MakePlayer();
        RangedEnemyAI enemy = Scenes.BlackboardEnemy(new Vector3(0, 0, 6));
        var input = Actions(player);
        Host.Frame();
        Scenes.Handler.weapons.Add(Weapons.Shotgun);
        input.Weapon2.Press();
        void Shoot() { input.RangedAttack.Press(); Host.Frame(); input.RangedAttack.Release(); }

        Shoot();
        // Nine pellets each deal one damage: 30 falls to 21 and ammo to 1.
        Assert.Equal((21, 1f), (enemy.handler.currentHealth, Scenes.Handler.shotgunAmmo));
        Host.Run(0.6f);
        Shoot();
        Assert.Equal((12, 0f), (enemy.handler.currentHealth, Scenes.Handler.shotgunAmmo));
        Host.Run(1);
        // With no ammo left, the shot deals nothing and isFiring? stays false.
        Shoot();
        Assert.Equal(12, enemy.handler.currentHealth);
        Assert.False(Field<Animator>(player.GetComponent<ShootingTest>(), "girlAnimator").GetBool("isFiring?"));
        Host.Run(1.1f);
        // After the reload ammo is back to 2, and the next blast takes 12 to 3.
        Assert.Equal(2, Scenes.Handler.shotgunAmmo);
        Shoot();
        Assert.Equal(3, enemy.handler.currentHealth);
    }

    [Fact]
    public void TheDuckIsThrownOnlyOnceCollectedAndEachBounceGrowsTheBlastAndShortensTheFuse()
    {
        Scenes.Blackboard.maxHealth = 10;
        Scenes.Blackboard.currentHealth = 10;
        GameObject player = MakePlayer();
        RangedEnemyAI enemy = Scenes.BlackboardEnemy(new Vector3(0, 0, 30));
        BedMonsterAI bed = Scenes.BedMonsterEnemy(new Vector3(4.5f, 0, 26));
        var input = Actions(player);
        Host.Frame();
        // Without Ducky owned, the grenade press spawns no DuckGrenade.
        input.Grenade.Press();
        Host.Run(0.5f);
        Assert.Null(Object.FindObjectOfType<DuckGrenade>());

        Scenes.Handler.weapons.Add(Weapons.Ducky);
        input.Grenade.Press();
        Assert.Equal(Weapons.Ducky, player.GetComponent<ShootingTest>().selectedWeapon);
        Host.Run(0.25f);
        DuckGrenade duck = Object.FindObjectOfType<DuckGrenade>();
        // Throwing the duck empties the duck mask to between 0 and 10.
        Assert.InRange(player.GetComponent<BasePlayer>().duckMask.rectTransform.anchoredPosition.x, 0, 10);
        Host.Run(2.3f);
        // The duck is still alive at 2.55 s and gone by 2.85 s, after exactly one bounce.
        Assert.False(duck == null);
        Host.Run(0.3f);
        Assert.True(duck == null);
        Assert.Single(FMODUnity.RuntimeManager.oneShots, s => s.path == "event:/Duck/Bounce");
        Transform blast = GameObject.Find("ExplosionVFX(Clone)").transform;
        // The blast sits at y=0 with its first child scaled to 0.4.
        Assert.Equal((0f, 0.4f), (blast.position.y, blast.GetChild(0).localScale.x));
        // The explosion takes the blackboard from 10 to 7 and knocks the nearby bed monster away.
        Assert.Equal(7, enemy.handler.currentHealth);
        Assert.True(Played("event:/Duck/Explosion"));
        Assert.True(Field<Animator>(bed, "bedMonsterAnimator").GetBool("isKnockedAway?"));
    }

    [Fact]
    public void HurtingPlaysTheHurtAndHealthAtZeroEndsTheRunInTheDeathScene()
    {
        GameObject player = MakePlayer();
        BasePlayer bp = player.GetComponent<BasePlayer>();
        Animator animator = player.transform.GetChild(0).GetComponent<Animator>();
        Host.Frame();
        Scenes.Handler.runDone = false;
        // A hurt of 3 takes health from 10 to 7 and plays the hurt sound. isDamaged? is set at
        // 0.05 s and cleared by 0.35 s.
        bp.PlayerHurt(3);
        Assert.Equal(7, Scenes.Handler.currentHealth);
        Assert.True(Played("event:/Player/Hurt"));
        Host.Run(0.05f);
        Assert.True(animator.GetBool("isDamaged?"));
        Host.Run(0.3f);
        Assert.False(animator.GetBool("isDamaged?"));
        Scenes.Handler.currentHealth = 50;
        // Health is clamped to the maximum, so setting 50 reads back as 10.
        Assert.Equal(10, Scenes.Handler.currentHealth);

        bp.PlayerHurt(10);
        Assert.Equal((10, true), (Scenes.Handler.currentHealth, Scenes.Handler.runDone));
        Assert.Equal(("10", "1"), (SavedLines[0], SavedLines[^1]));
        Host.Frame();
        Assert.Equal("DeathScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HardModeToughensOnlyTheEnemiesPresentAtTheStart()
    {
        RangedEnemyAI board = Scenes.BlackboardEnemy(new Vector3(0, 0, 30));
        RangedEnemyAI sniper = Scenes.BlackboardEnemy(new Vector3(5, 0, 30), ("isSniper", true));
        BroccoliniAI broc = Scenes.BroccoliniEnemy(new Vector3(-20, 0, 30));
        BedMonsterAI bed = Scenes.BedMonsterEnemy(new Vector3(20, 0, 30));
        MakePlayer();
        // Hard mode is set before the first frame, so it applies only to enemies that already
        // exist.
        Scenes.Handler.hardMode = true;
        Scenes.Handler.propellerMode = true;
        Host.Frame();
        RangedEnemyAI later = Scenes.BlackboardEnemy(new Vector3(-5, 0, 30));
        Host.Frame();

        EnemyHandler b = board.handler, s = sniper.handler, c = broc.handler, m = bed.handler;
        // The blackboard doubles its health from 4 to 8; the sniper and the other enemies get
        // their own tougher values.
        Assert.Equal((8, 8, 35f, 27.5f, 3, 50f), (b.maxHealth, b.currentHealth, b.detectionRadius, b.attackRadius, b.blackboardProjDamage, b.blackboardProjSpeed));
        Assert.Equal((4, 4, 3, 60f), (s.maxHealth, s.currentHealth, s.blackboardProjDamage, s.blackboardProjSpeed));
        Assert.Equal((2, 15f, 17f, 40f), (c.broccoliniHeadbuttDamage, c.attackRadius, c.stopRadius, c.moveSpeed));
        Assert.Equal((8.5f, 8.4f, 3, 12f, 2.5f), (m.attackRadius, m.stopRadius, m.monsterShockwaveDamage, m.monsterShockwaveRadius, m.moveSpeed));
        // An enemy spawned after the first frame keeps 3 health, and the shared template is left
        // at 3.
        Assert.Equal(3, later.handler.maxHealth);
        Assert.Equal(3, Scenes.Blackboard.maxHealth);
        // Hard mode turns propeller mode off.
        Assert.False(Scenes.Handler.propellerMode);
    }

    [Fact]
    public void APickupAddsItsWeaponOnceAndSelectsItAndTheDuckReturnsToThePreviousWeapon()
    {
        GameObject player = MakePlayer();
        RangedEnemyAI enemy = Scenes.BlackboardEnemy(new Vector3(0, 0, 30));
        ShootingTest shooting = player.GetComponent<ShootingTest>();
        Host.Frame();
        ItemCollection Pickup(Weapons weapon)
        {
            // Builds a pickup with a child model and the pickup sound, keyed by the weapon type.
            GameObject go = Scenes.Make(weapon + "Pickup");
            GameObject model = Scenes.Make("Model", go.transform);
            return Scenes.Add<ItemCollection>(go, ("weaponType", weapon), ("weaponObject", model), ("weaponPickup", Scenes.Event("event:/Weapons/Pickup")));
        }

        ItemCollection shotgun = Pickup(Weapons.Shotgun);
        // An enemy's collider does not collect the pickup.
        shotgun.gameObject.SendMessage("OnTriggerEnter", enemy.colliderB);
        Assert.Single(Scenes.Handler.weapons);
        shotgun.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        // Two entries add the shotgun once, select it and remove the model child. The sound
        // instance is started and released.
        shotgun.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Host.Frame();
        Assert.Equal(new[] { Weapons.Pencil, Weapons.Shotgun }, Scenes.Handler.weapons);
        Assert.Equal(Weapons.Shotgun, shooting.selectedWeapon);
        Assert.Equal(0, shotgun.transform.childCount);
        var sound = FMODUnity.RuntimeManager.Instances.Single();
        Assert.Equal(("event:/Weapons/Pickup", true, true), (sound.path, sound.started, sound.released));

        Pickup(Weapons.Ducky).gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Assert.Equal(Weapons.Ducky, shooting.selectedWeapon);
        Host.Run(1.1f);
        // Picking up the duck selects it, and 1.1 s later the previously held shotgun is selected
        // again.
        Assert.Equal(Weapons.Shotgun, shooting.selectedWeapon);
    }

    [Fact]
    public void TheKillBoxHurtsThePlayerAndPutsItBackWhereItLastStoodAndDestroysAnEnemy()
    {
        GameObject player = MakePlayer(new Vector3(2, 0, 0));
        RangedEnemyAI enemy = Scenes.BlackboardEnemy(new Vector3(0, 0, 30));
        GameObject box = Scenes.Make("KillBox");
        box.AddComponent<KillBox>();
        // 0.6 s at (2,0,0) makes that the last standing spot.
        Host.Run(0.6f);
        player.transform.position = new Vector3(5, -10, 0);
        box.SendMessage("OnCollisionEnter", new Collision(player));
        // The kill box costs 2 health and puts the player back at (2,0,0).
        Assert.Equal(8, Scenes.Handler.currentHealth);
        Assert.Equal(new Vector3(2, 0, 0), player.transform.position);

        box.SendMessage("OnCollisionEnter", new Collision(enemy.gameObject));
        Host.Frame();
        // An enemy touching the kill box is destroyed.
        Assert.True(enemy == null);
    }
}

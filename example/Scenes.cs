/*
 * Builds the game's world in code. The constructor resets the host, declares the layers and the
 * scene build list, tunes the shared player, level and enemy assets, and makes the reusable
 * prefabs, then hands Fill to the host so each scene loaded by name gets one builder. Every
 * builder makes objects through Make and components through Add, and Add writes fields by name
 * through Host.Set. Objects that carry scripts are made inactive, filled, then activated, so their
 * scripts start with their references already set. The handler assets are single instances passed
 * to every scene built later, so values written to them are seen across loads.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the game: the assets and placeholder prefabs the editor would hold, and the
/// scenes (main menu, rooms, cutscene, death screen) built as the game's scene files hold them. Layer 3
/// is the enemies' Entity layer.
/// </summary>
public class Scenes
{
    /// <summary>
    /// Layer numbers the builders give to bodies; the constructor registers them by name before any
    /// builder calls LayerMask.GetMask.
    /// </summary>
    public const int Entity = 3, Bed = 6, PlayerLayer = 7;
    /// <summary>
    /// Registered in this order with the host's build list; Fill treats every name but the first
    /// three as a room.
    /// </summary>
    public static readonly string[] BuildList = { "MainMenu", "Cutscene", "DeathScene", "Room1", "Room2", "BossRoom" };

    /// <summary>
    /// One instance of each asset, handed to the components of every scene, so health, weapons and
    /// the level order live on these objects rather than on scene objects.
    /// </summary>
    public readonly PlayerHandler Handler = ScriptableObject.CreateInstance<PlayerHandler>();
    public readonly LevelSO Levels = ScriptableObject.CreateInstance<LevelSO>();
    public readonly EnemyHandler Blackboard = ScriptableObject.CreateInstance<EnemyHandler>();
    public readonly EnemyHandler Broccolini = ScriptableObject.CreateInstance<EnemyHandler>();
    public readonly EnemyHandler BedMonster = ScriptableObject.CreateInstance<EnemyHandler>();
    /// <summary>
    /// Later prefabs look up earlier ones through the indexer, which throws on a missing key, so
    /// the order of creation in the constructor matters.
    /// </summary>
    public readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

    /// <summary>Resets the engine, declares layers and the build list, makes the assets and prefabs,
    /// and fills each scene as it loads.</summary>
    public Scenes(string saveFolder)
    {
        // Must run first, since everything below registers with or creates objects in the host it
        // resets; Session later reads saveFile.txt from this same folder.
        Host.Reset(saveFolder);
        Host.Layer(Entity, "Entity");
        Host.Layer(Bed, "Bed");
        Host.Layer(PlayerLayer, "Player");
        Host.BuildList.AddRange(BuildList);
        // Each load calls Fill with the scene's name.
        Host.SceneLoaded = Fill;

        // Current health starts equal to maximum, and weapons holds only the pencil, so the
        // shotgun and duck values apply once those weapons are added.
        Handler.maxHealth = 10;
        Handler.currentHealth = 10;
        Handler.topSpeed = 10;
        Handler.accelerationTime = 0.2f;
        Handler.gravity = 1.75f;
        Handler.deadZone = 0.1f;
        Handler.drag = 0.9f;
        Handler.weapons = new List<Weapons> { Weapons.Pencil };
        Handler.pencilDamage = 1;
        Handler.pencilFireRate = 2;
        Handler.shotgunPelletDamage = 1;
        Handler.shotgunRange = 20;
        Handler.shotgunFireRate = 2;
        Handler.shotgunAmmoCooldown = 2;
        Handler.duckDamage = 3;
        Handler.duckRadius = 3;
        Handler.duckRadiusPerBounce = 1;
        Handler.duckCooldown = 2;

        // Four slots: slot 0 left empty, slots 1 and 2 drawing from layouts[0] (Room1 or Room2),
        // slot 3 fixed to BossRoom.
        Levels.levels = new List<Level>
        {
            new Level { roomType = RoomType.None },
            new Level { roomType = RoomType.Random, layoutIndex = 0 },
            new Level { roomType = RoomType.Random, layoutIndex = 0 },
            new Level { roomType = RoomType.Curated, scene = "BossRoom" },
        };
        // One slot per level, as the asset holds once a run has been generated: the save file keeps one line per slot.
        Levels.levelOrder = new List<string>(new string[Levels.levels.Count]);
        // The only layout, index 0, which both Random slots point at.
        Levels.layouts = new List<Layout> { new Layout { scenes = new List<string> { "Room1", "Room2" } } };

        // As with the player, each enemy asset starts with currentHealth equal to maxHealth.
        Blackboard._type = EnemyType.Blackboard;
        Blackboard.maxHealth = 3;
        Blackboard.currentHealth = 3;
        Blackboard.attackRadius = 15;
        Blackboard.stopRadius = 10;
        Blackboard.detectionRadius = 25;
        Blackboard.moveSpeed = 3;
        Blackboard.blackboardProjDamage = 1;
        Blackboard.blackboardProjRange = 30;
        Blackboard.blackboardProjSpeed = 20;

        Broccolini._type = EnemyType.Broccolini;
        Broccolini.maxHealth = 4;
        Broccolini.currentHealth = 4;
        Broccolini.attackRadius = 4;
        Broccolini.stopRadius = 8;
        Broccolini.detectionRadius = 20;
        Broccolini.moveSpeed = 5;
        Broccolini.broccoliniHeadbuttDamage = 1;
        Broccolini.broccoliniFallCooldown = 1;
        Broccolini.broccoliniJumpForceX = 1;
        Broccolini.broccoliniJumpForceY = 8;

        BedMonster._type = EnemyType.BedMonster;
        BedMonster.maxHealth = 6;
        BedMonster.currentHealth = 6;
        BedMonster.attackRadius = 5;
        BedMonster.stopRadius = 4.9f;
        BedMonster.detectionRadius = 20;
        BedMonster.moveSpeed = 2;
        BedMonster.monsterBedDamage = 2;
        BedMonster.monsterShockwaveDamage = 2;
        BedMonster.monsterShockwaveDuration = 1;
        BedMonster.monsterShockwaveRadius = 8;

        // Each effect prefab is an empty root with two children, Effect and Ring; ExplosionVFX has
        // to exist before the Duck prefab below looks it up.
        foreach (string name in new[] { "DeathPuff", "ChalkBreak", "FootPuff", "PencilVFX", "BlastVFX", "Transition", "ExplosionVFX", "BroccHit", "SlamEffect" })
        {
            Prefabs[name] = Host.Prefab(name);
            Make("Effect", Prefabs[name].transform);
            Make("Ring", Prefabs[name].transform);
        }
        // The shockwave keeps its trigger box and script on the root, unlike the chalk, whose
        // trigger sits on a child.
        GameObject shockwave = Host.Prefab("Shockwave");
        Add<BoxCollider>(shockwave, ("isTrigger", true));
        Add<Shockwave>(shockwave);
        Prefabs["Shockwave"] = shockwave;
        GameObject chalk = Host.Prefab("Chalk");
        // The 0.3-unit trigger box and Projectile_1 go on the child Sphere; Projectile_1 moves and
        // destroys transform.root, so the whole Chalk prefab travels and disappears as one.
        GameObject sphere = Make("Sphere", chalk.transform);
        Add<BoxCollider>(sphere, ("isTrigger", true), ("size", Vector3.one * 0.3f));
        Add<Projectile_1>(sphere);
        Prefabs["Chalk"] = chalk;

        // The Rigidbody puts the duck under the ground's physics step, which holds it at y 0 and,
        // once it has been above y 0.01, sends it OnCollisionEnter when it comes down.
        GameObject duck = Host.Prefab("Duck");
        Add<Rigidbody>(duck);
        Add<BoxCollider>(duck, ("size", Vector3.one * 0.5f));
        Add<MeshRenderer>(Make("Mesh", duck.transform), ("material", new Material()));
        Add<DuckGrenade>(duck, ("_liveTime", 3f), ("_timePerBounce", 0.5f), ("_launchVelocityForward", 500f), ("_launchVelocityUp", 200f),
            ("_explosionVFX", Prefabs["ExplosionVFX"]), ("_duckGradient", new Gradient()), ("scalePerBounce", 0.3f),
            ("_duckBounce", Event("event:/Duck/Bounce")), ("_duckExplosion", Event("event:/Duck/Explosion")));
        Prefabs["Duck"] = duck;
    }

    public static EventReference Event(string path) => new EventReference(path);

    public static GameObject Make(string name, Transform parent = null, Vector3 position = default, bool ui = false)
    {
        // UI objects get a RectTransform at construction, which the UI components added to them
        // sit on.
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // With worldPositionStays false the position is then a local offset: the player's Pencil
        // at (0.3, 1.2, 0.5) sits that far from the model, not from the world origin.
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>Adds a component and sets its serialized fields by name, as the inspector does.</summary>
    public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component, new()
    {
        // Host.Set runs once per pair in the order given, so when two pairs name the same field
        // the later one is applied last.
        T component = go.AddComponent<T>();
        foreach (var (field, value) in fields) Host.Set(component, field, value);
        return component;
    }

    /// <summary>
    /// Each image gets its own new Material rather than sharing one.
    /// </summary>
    static Image UIImage(string name, Transform parent) => Add<Image>(Make(name, parent, ui: true), ("material", new Material()));

    static TMP_Text Text(string name, Transform parent) => Add<TextMeshProUGUI>(Make(name, parent, ui: true));

    /// <summary>A labelled slider: the label is the first child of the slider's parent.</summary>
    static Slider LabelledSlider(string name, Transform parent)
    {
        GameObject group = Make(name, parent, ui: true);
        // The label is made before the slider, so it is child 0 of the group.
        Text("Label", group.transform);
        return Add<Slider>(Make("Slider", group.transform, ui: true));
    }

    void Fill(string scene)
    {
        // Only three names are matched; Room1, Room2, BossRoom and any other loaded name all get
        // the same room with one blackboard.
        switch (scene)
        {
            case "MainMenu": MainMenu(); break;
            case "Cutscene": Cutscene(); break;
            case "DeathScene": DeathScene(); break;
            default: Room(); break;
        }
    }

    public static Camera MainCamera(Vector3 position)
    {
        // The CinemachineBrain moves this camera onto the enabled virtual camera of highest
        // Priority after each Update, so the position given here holds only while no virtual
        // camera exists.
        GameObject go = Make("Main Camera", null, position);
        go.tag = "MainCamera";
        Add<CinemachineBrain>(go);
        return Add<Camera>(go);
    }

    /// <summary>A scene's manager object: its LevelManager and, unless the player holds it, a SaveFile.</summary>
    GameObject Manager(string name, bool saves = true)
    {
        GameObject go = Make(name);
        // Made inactive so SaveFile and LevelManager have their asset fields set before their
        // scripts start; each caller activates it after adding its own components.
        go.SetActive(false);
        // Rooms pass false because the player object carries the SaveFile there, so a room ends up
        // with one SaveFile.
        if (saves) Add<SaveFile>(go, ("playerHandler", Handler), ("levelHandler", Levels));
        Add<LevelManager>(go, ("levelManager", Levels));
        return go;
    }

    public void MainMenu()
    {
        MainCamera(Vector3.zero);
        GameObject menu = Manager("Menu");
        var cameras = new List<(string, object)>();
        // Used verbatim as field names, credtisCamera included; each camera is a root object
        // spaced 10 units along x, at x 0, 10, 20, 30 and 40.
        string[] names = { "playCamera", "optionsCamera", "quitCamera", "startGameCamera", "credtisCamera" };
        for (int i = 0; i < names.Length; i++)
            cameras.Add((names[i], Add<CinemachineVirtualCamera>(Make(names[i], null, new Vector3(i * 10, 2, 0)))));
        GameObject canvas = Make("Canvas", null, default, true);
        Add<Canvas>(canvas);
        GameObject credits = Make("Credits", canvas.transform, ui: true);
        GameObject quit = Make("Quit", canvas.transform, ui: true);
        Text("QuitText", quit.transform);
        UIImage("Fade", quit.transform);
        GameObject toggle = Make("HardMode", canvas.transform, ui: true);
        Add<Toggle>(toggle);
        // The camera pairs and these UI pairs go to CameraSwitching in a single Add call, so all
        // its fields are set before the menu is activated.
        cameras.AddRange(new (string, object)[] { ("creditsCanvas", credits), ("quitCanvas", quit), ("continueButton", Make("Continue", canvas.transform, ui: true)),
            ("transitionPrefab", Prefabs["Transition"]), ("hardModeToggle", toggle), ("handler", Handler) });
        Add<CameraSwitching>(menu, cameras.ToArray());
        Transform settings = Make("Settings", canvas.transform, ui: true).transform;
        Add<MainMenuSettings>(menu, ("handler", Handler), ("xSensSlider", LabelledSlider("XSens", settings)), ("ySensSlider", LabelledSlider("YSens", settings)),
            ("masterVolSlider", LabelledSlider("Master", settings)), ("musicVolSlider", LabelledSlider("Music", settings)),
            ("sfxVolSlider", LabelledSlider("SFX", settings)), ("ambienceVolSlider", LabelledSlider("Ambience", settings)),
            ("resolutionDropdown", Add<TMP_Dropdown>(Make("Resolution", settings, ui: true))), ("propellerToggle", Add<Toggle>(Make("Propeller", settings, ui: true))));
        menu.SetActive(true);

        MenuMusic(Event("event:/Music/MainMenu"));
    }

    /// <summary>The menu's music object, kept across scene loads unless staysOnLoad is false.</summary>
    public MainMenuMusic MenuMusic(EventReference music, bool staysOnLoad = true)
    {
        // Inactive while Add sets the music, handler and StaysOnLoad fields, so MainMenuMusic
        // starts with them in place.
        GameObject go = Make("Music");
        go.SetActive(false);
        MainMenuMusic component = Add<MainMenuMusic>(go, ("_mainMenuMusic", music), ("handler", Handler), ("StaysOnLoad", staysOnLoad));
        go.SetActive(true);
        return component;
    }

    public void Cutscene()
    {
        MainCamera(Vector3.zero);
        // LevelManager saves through the object tagged Player, which here is the cutscene's manager.
        GameObject go = Manager("Cutscene");
        go.tag = "Player";
        Add<CutsceneTransition>(go, ("cutsceneTime", 5f));
        go.SetActive(true);
    }

    public void DeathScene()
    {
        MainCamera(Vector3.zero);
        GameObject go = Manager("DeathScreen");
        // Gets the same Handler instance as the rooms, so it sees the health and weapons the run
        // left there.
        Add<DeathScreenUI>(go, ("handler", Handler), ("_playButton", Event("event:/UI/Play")), ("_returnToMenu", Event("event:/UI/ReturnToMenu")));
        go.SetActive(true);
    }

    /// <summary>A room: its manager, the player at the origin and a blackboard 10 units ahead.</summary>
    public void Room()
    {
        // The same point the FreeLook starts at when the player is at the origin, (0, 1.5, -6).
        MainCamera(new Vector3(0, 1.5f, -6));
        Manager("Level", false).SetActive(true);
        // The player is built first so the ground's step can compare each body against it; the
        // blackboard, 10 units along +z, faces back toward it.
        Ground(Player(Vector3.zero));
        BlackboardEnemy(new Vector3(0, 0, 10));
    }

    /// <summary>A floor with its top at y 0 that holds up every body over it, sends a body that lands on
    /// it OnCollisionEnter and, while the player stands on it, reports the contact to the player's
    /// ground trigger on each physics step.</summary>
    public static void Ground(GameObject player)
    {
        GameObject ground = Make("Ground", null, new Vector3(0, -0.5f, 0));
        ground.tag = "Ground";
        BoxCollider floor = Add<BoxCollider>(ground, ("size", new Vector3(200, 1, 200)));
        HashSet<Rigidbody> above = new HashSet<Rigidbody>();
        // Assigned with = rather than +=, so each call replaces the step set by an earlier Ground.
        Host.PhysicsStep = () =>
        {
            // Does nothing once the ground object has been destroyed, since the step outlives it.
            if (!ground) return;
            foreach (Rigidbody rb in UnityEngine.Object.FindObjectsOfType<Rigidbody>())
            {
                Vector3 position = rb.transform.position;
                // Bodies outside the 200 by 200 footprint, more than 100 units from the centre on
                // x or z, are left alone.
                if (Math.Abs(position.x) > floor.size.x / 2 || Math.Abs(position.z) > floor.size.z / 2) continue;
                // A body more than 0.01 above the top is recorded as airborne; at or below that it
                // is snapped to y 0.
                if (position.y > 0.01f) { above.Add(rb); continue; }
                rb.transform.position = new Vector3(position.x, 0, position.z);
                // Only downward velocity is cleared, so a body moving up keeps its lift and rises
                // on the next step.
                if (rb.velocity.y < 0) rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                // Fires once per landing: a body at y 0.5 goes into above, and the first step that
                // finds it at or below 0.01 removes it and sends the message. A body that starts
                // on the floor, like the player at the origin, never gets one.
                if (above.Remove(rb)) rb.gameObject.SendMessage("OnCollisionEnter", new Collision(ground));
                // The player gets OnTriggerStay with the floor collider on every step it rests
                // here, the first step included.
                if (rb.gameObject == player) player.SendMessage("OnTriggerStay", floor);
            }
        };
    }

    /// <summary>The player as the rooms hold it: scripts on the root with its Rigidbody and capsule,
    /// the model (with the mask under it) as first child, the HUD, pause menu and free-look camera.</summary>
    public GameObject Player(Vector3 position)
    {
        GameObject player = Make("Player", null, position);
        player.SetActive(false);
        player.tag = "Player";
        player.layer = PlayerLayer;
        Add<Rigidbody>(player);
        Add<CapsuleCollider>(player, ("center", new Vector3(0, 1, 0)));
        // The model is created before any other child, so it is child 0 of the player, and Mask is
        // child 0 of the model.
        GameObject model = Make("Model", player.transform);
        Make("Mask", model.transform);
        Animator animator = Add<Animator>(model);
        // Pencil and Shotgun share one hand position; the Bill sits at head height, and the hat
        // and bow both sit at y 2 on the model.
        GameObject pencil = Make("Pencil", model.transform, new Vector3(0.3f, 1.2f, 0.5f));
        GameObject shotgun = Make("Shotgun", model.transform, new Vector3(0.3f, 1.2f, 0.5f));
        GameObject bill = Make("Bill", model.transform, new Vector3(0, 1.5f, 0.3f));
        GameObject hat = Make("PropellerHat", model.transform, new Vector3(0, 2, 0));
        Add<RotateObject>(Make("Propeller", hat.transform));
        GameObject bow = Make("Bow", model.transform, new Vector3(0, 2, 0));
        Make("AimingPoint", player.transform, new Vector3(0, 1.5f, 2));

        // HUD and pause menu hang under the player, so each room has them with it; the pause menu
        // starts hidden.
        Transform hud = Make("HUD", player.transform, ui: true).transform;
        Add<Canvas>(hud.gameObject);
        GameObject pause = Make("PauseMenu", hud, ui: true);
        pause.SetActive(false);
        GameObject pauseSettings = Make("PauseSettings", pause.transform, ui: true);
        // A root object rather than a child, 1.5 up and 6 behind the player; it is the only
        // virtual camera a room builds, so it is what the main camera follows.
        GameObject freeLook = Make("FreeLook", null, position + new Vector3(0, 1.5f, -6));
        CinemachineFreeLook look = Add<CinemachineFreeLook>(freeLook);
        look.m_XAxis.m_MaxSpeed = 300;
        look.m_YAxis.m_MaxSpeed = 2;

        Add<BasePlayer>(player, ("_handler", Handler), ("reticle", UIImage("Reticle", hud)), ("reticles", new[] { new Sprite(), new Sprite(), new Sprite() }),
            ("HealthBar", UIImage("HealthBar", hud)), ("EnemyText", Text("EnemyText", hud)), ("ShotgunText", Text("ShotgunText", hud)),
            ("PencilsImage", UIImage("Pencils", hud)), ("ShotgunsImage", UIImage("Shotguns", hud)),
            ("ShotgunUI", Make("ShotgunUI", hud, ui: true)), ("DuckUI", Make("DuckUI", hud, ui: true)),
            ("duckMask", UIImage("DuckMask", hud)), ("dashMask", UIImage("DashMask", hud)), ("_duckReady", Event("event:/Duck/Ready")),
            ("girlAnimator", animator), ("pencilObj", pencil), ("shotgunObj", shotgun), ("billObj", bill),
            ("_playerHurt", Event("event:/Player/Hurt")), ("_shotgunWeaponSwitch", Event("event:/Weapons/ShotgunSwitch")),
            ("_pencilWeaponSwitch", Event("event:/Weapons/PencilSwitch")));
        Add<PlayerMovement>(player, ("dashCooldown", 1f), ("dashDistance", 6f), ("dashSpeed", 0.3f), ("dashSteps", 6f), ("girlAnimator", animator),
            ("_playerFootstep", Event("event:/Player/Footstep")), ("leftFoot", Make("LeftFoot", model.transform)), ("rightFoot", Make("RightFoot", model.transform)),
            ("_footPuff", Prefabs["FootPuff"]), ("_firstStepPercent", 25f), ("_secondStepPercent", 50f), ("_stepDelayPercent", 25f),
            ("bow", bow), ("propellerHat", hat));
        // duckTransform gets the Bill's transform, and _shotgunBlastObject gets the same Shotgun
        // object as shotgunTransform.
        Add<ShootingTest>(player, ("duckGrenade", Prefabs["Duck"]), ("girlAnimator", animator), ("pencilTransform", pencil.transform),
            ("shotgunTransform", shotgun.transform), ("duckTransform", bill.transform), ("defaultLine", new Material()),
            ("_shotgunShot", Event("event:/Weapons/ShotgunShot")), ("_shotgunHit", Event("event:/Weapons/ShotgunHit")),
            ("_pencilThrow", Event("event:/Weapons/PencilThrow")), ("_pencilHit", Event("event:/Weapons/PencilHit")),
            ("_duckThrow", Event("event:/Duck/Throw")), ("_pencilHitBed", Event("event:/Weapons/PencilHitBed")),
            ("_shotgunBlastObject", shotgun), ("_BlastVFX", Prefabs["BlastVFX"]), ("_pencilVFX", Prefabs["PencilVFX"]));
        Add<SaveFile>(player, ("playerHandler", Handler), ("levelHandler", Levels));
        // The pause menu gets its own labelled sliders and dropdown under PauseSettings, separate
        // from the main menu's.
        Add<PauseMenu>(player, ("pauseMenu", pause), ("pauseMain", Make("PauseMain", pause.transform, ui: true)), ("pauseSettings", pauseSettings),
            ("freeLook", freeLook), ("gifs", new[] { Make("Gif1", pause.transform, ui: true), Make("Gif2", pause.transform, ui: true) }),
            ("xSensSlider", LabelledSlider("XSens", pauseSettings.transform)), ("ySensSlider", LabelledSlider("YSens", pauseSettings.transform)),
            ("masterVolSlider", LabelledSlider("Master", pauseSettings.transform)), ("musicVolSlider", LabelledSlider("Music", pauseSettings.transform)),
            ("sfxVolSlider", LabelledSlider("SFX", pauseSettings.transform)), ("ambienceVolSlider", LabelledSlider("Ambience", pauseSettings.transform)),
            ("resolutionDropdown", Add<TMP_Dropdown>(Make("Resolution", pauseSettings.transform, ui: true))),
            ("_pauseOpen", Event("event:/UI/PauseOpen")), ("_pauseClose", Event("event:/UI/PauseClose")), ("_returnToMenu", Event("event:/UI/ReturnToMenu")));
        player.SetActive(true);
        return player;
    }

    /// <summary>A blackboard: agent and scripts on the root, its body box on the Entity layer, facing -z.</summary>
    public RangedEnemyAI BlackboardEnemy(Vector3 position, params (string field, object value)[] fields)
    {
        GameObject enemy = Make("Blackboard", null, position);
        enemy.SetActive(false);
        enemy.tag = "Enemy";
        // Facing -z turns it from its spawn at z 10 toward the origin, where Room puts the player.
        enemy.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
        Add<NavMeshAgent>(enemy);
        GameObject body = Make("Body", enemy.transform);
        body.layer = Entity;
        // The box spans y 0 to 3 above the root, 2 wide and 0.5 deep; its centre, 1.5 up, is the
        // point Session aims at.
        BoxCollider box = Add<BoxCollider>(body, ("center", new Vector3(0, 1.5f, 0)), ("size", new Vector3(2, 3, 0.5f)));
        // The mask holds Default and Player only, which leaves out the Entity layer the body is
        // on.
        var all = new List<(string, object)> { ("_baseHandler", Blackboard), ("projectile", Prefabs["Chalk"]), ("startPos", Make("StartPos", enemy.transform, new Vector3(0, 2, 0))),
            ("layerMask", (LayerMask)LayerMask.GetMask("Default", "Player")), ("colliderB", box), ("blackboardAnim", Add<Animator>(body)),
            ("healthText", Text("HealthText", enemy.transform)), ("projectileDistance", 1f),
            ("_chalkThrow", Event("event:/Blackboard/ChalkThrow")), ("_chalkHit", Event("event:/Blackboard/ChalkHit")),
            ("_blackboardHit", Event("event:/Blackboard/Hit")), ("_enemyDeath", Event("event:/Enemy/Death")),
            ("deathPuff", Prefabs["DeathPuff"]), ("_chalkBreak", Prefabs["ChalkBreak"]) };
        // Caller pairs are appended after the defaults, so a pair naming a default field is
        // applied last.
        all.AddRange(fields);
        RangedEnemyAI ai = Add<RangedEnemyAI>(enemy, all.ToArray());
        enemy.SetActive(true);
        return ai;
    }

    /// <summary>A broccolini: agent, Rigidbody and script on the root, its model (the first child)
    /// carrying the hitbox on the Entity layer.</summary>
    public BroccoliniAI BroccoliniEnemy(Vector3 position)
    {
        GameObject enemy = Make("Broccolini", null, position);
        enemy.SetActive(false);
        enemy.tag = "Enemy";
        Add<NavMeshAgent>(enemy);
        // The Rigidbody on the root puts the broccolini under the ground's step, which holds it up
        // and reports its landings.
        Add<Rigidbody>(enemy);
        GameObject model = Make("Model", enemy.transform);
        model.layer = Entity;
        BroccoliniAI ai = Add<BroccoliniAI>(enemy, ("_baseHandler", Broccolini), ("broccoliniAnimator", Add<Animator>(model)),
            ("hitbox", Add<CapsuleCollider>(model, ("center", new Vector3(0, 1, 0)))), ("layerMask", (LayerMask)LayerMask.GetMask("Default", "Player")),
            ("_brocHit", Event("event:/Broccolini/Hit")), ("_brocHurt", Event("event:/Broccolini/Hurt")), ("_brocAttack", Event("event:/Broccolini/Attack")),
            ("_enemyDeath", Event("event:/Enemy/Death")), ("deathPuff", Prefabs["DeathPuff"]), ("_broccHit", Prefabs["BroccHit"]),
            ("_headPoint", Make("Head", model.transform, new Vector3(0, 2, 0))));
        enemy.SetActive(true);
        return ai;
    }

    /// <summary>A bed monster: agent and script on the root, the bed (tagged and named Bed, on the Bed
    /// layer) and the monster's body (Entity layer) under it.</summary>
    public BedMonsterAI BedMonsterEnemy(Vector3 position)
    {
        GameObject enemy = Make("BedMonster", null, position);
        enemy.SetActive(false);
        enemy.tag = "Enemy";
        Add<NavMeshAgent>(enemy);
        GameObject bed = Make("Bed", enemy.transform);
        bed.tag = "Bed";
        bed.layer = Bed;
        // The bed's box is 2 by 1 by 3 with its base at the root, a separate collider from the
        // body's capsule on the Entity layer.
        Add<BoxCollider>(bed, ("center", new Vector3(0, 0.5f, 0)), ("size", new Vector3(2, 1, 3)));
        GameObject body = Make("Body", enemy.transform);
        body.layer = Entity;
        // ShockwavePoint is given no offset, so it sits at the enemy's own origin.
        BedMonsterAI ai = Add<BedMonsterAI>(enemy, ("_baseHandler", BedMonster), ("bedMonsterAnimator", Add<Animator>(body)), ("bed", bed),
            ("monsterCollider", Add<CapsuleCollider>(body, ("center", new Vector3(0, 1.5f, 0)))), ("shockwavePoint", Make("ShockwavePoint", enemy.transform)),
            ("shockwavePrefab", Prefabs["Shockwave"]), ("layerMask", (LayerMask)LayerMask.GetMask("Default", "Player")),
            ("_bedMonAttack", Event("event:/BedMonster/Attack")), ("_bedMonHit", Event("event:/BedMonster/Hit")), ("_bedMonHurt", Event("event:/BedMonster/Hurt")),
            ("_bedMonShieldHurt", Event("event:/BedMonster/ShieldHurt")), ("_enemyDeath", Event("event:/Enemy/Death")),
            ("_slamEffect", Prefabs["SlamEffect"]), ("deathPuff", Prefabs["DeathPuff"]));
        enemy.SetActive(true);
        return ai;
    }
}

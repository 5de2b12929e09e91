/*
 * Drives the game's set-piece and menu scripts one at a time on objects built by Scenes and checks
 * where they leave transforms, UI and text. Tests advance time with Host.Frame and Host.Run, move
 * the pointer with Host.Mouse, and fire triggers with SendMessage, so each script runs without
 * physics contacts. Positions are compared with Near or exact equality, and rotations with the ==
 * operator, which Unity treats as approximate.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class SetPieceTests : World
{
    /// <summary>
    /// Vectors count as equal when less than 0.01 apart, which absorbs float rounding from
    /// rotations and projections.
    /// </summary>
    static bool Near(Vector3 a, Vector3 b) => (a - b).magnitude < 0.01f;

    [Fact]
    public void TheTriggerMovesCthulhuTheHeadWatchesThePlayerTheHandRisesAwayAndTheTeleporterMovesThePlayer()
    {
        GameObject player = MakePlayer();
        GameObject cthulhu = Scenes.Make("Cthulhu", null, new Vector3(0, 0, 50));
        cthulhu.tag = "Cthulhu";
        cthulhu.AddComponent<MoveObject>();
        ChangeCthuluPos change = Scenes.Add<ChangeCthuluPos>(Scenes.Make("CthulhuTrigger"), ("Cthulhu", cthulhu),
            ("NewCthulhuPos", new Vector3(10, 0, 40)), ("NewCthulhuRot", Quaternion.Euler(0, 90, 0)));
        // A collider that is not the player's must leave Cthulhu where it is, as the next assert
        // checks.
        change.gameObject.SendMessage("OnTriggerEnter", GameObject.Find("Ground").GetComponent<Collider>());
        Assert.Equal(new Vector3(0, 0, 50), cthulhu.transform.position);
        change.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        // Half a second of frames passes before the check, so the move does not have to finish
        // inside the trigger call.
        Host.Run(0.5f);
        Assert.Equal(new Vector3(10, 0, 40), cthulhu.transform.position);
        Assert.True(cthulhu.transform.rotation == Quaternion.Euler(0, 90, 0));

        Transform head = Scenes.Make("Head", null, new Vector3(0, 5, 10)).transform;
        head.gameObject.AddComponent<CthulhuLookAt>();
        Host.Frame();
        Vector3 look = Quaternion.LookRotation(player.transform.position - head.position).eulerAngles;
        // The expected pose is the look rotation from the head to the player with 10 degrees added
        // to the pitch; the other two angles are unchanged.
        Assert.True(head.rotation == Quaternion.Euler(look.x + 10, look.y, look.z));

        GameObject hand = Scenes.Make("Hand", null, new Vector3(0, 1, 0));
        // Starting at y 1 and scale 0.004, one frame should lift the hand to y 1.1 and shrink it
        // to 0.0025, and another 0.05 seconds should destroy it.
        hand.transform.localScale = Vector3.one * 0.004f;
        hand.AddComponent<CthulhuHandDisappear>();
        Host.Frame();
        Assert.Equal(1.1f, hand.transform.position.y, 4);
        Assert.Equal(0.0025f, hand.transform.localScale.x, 5);
        Host.Run(0.05f);
        Assert.True(hand == null);

        // The rotation is set through the field named NewCthuluRot, yet the test expects it on the
        // player.
        OneWayTeleporter teleporter = Scenes.Add<OneWayTeleporter>(Scenes.Make("Teleporter"), ("NewPlayerPos", new Vector3(3, 0, 4)), ("NewCthuluRot", Quaternion.Euler(0, 180, 0)));
        teleporter.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Assert.Equal(new Vector3(3, 0, 4), player.transform.position);
        Assert.True(player.transform.rotation == Quaternion.Euler(0, 180, 0));
    }

    [Fact]
    public void TheHeadKeepsItsPoseInTheMainMenu()
    {
        // The same head and player as in the test above, but inside the main menu scene, where the
        // head must stay at identity.
        Load("MainMenu");
        MakePlayer();
        Transform head = Scenes.Make("Head", null, new Vector3(0, 5, 10)).transform;
        head.gameObject.AddComponent<CthulhuLookAt>();
        Host.Frame();
        Assert.True(head.rotation == Quaternion.identity);
    }

    [Fact]
    public void TheFakeMirrorsTheTrackedOffsetAcrossTheBetweenObjectAndTurnsByTheCamera()
    {
        Scenes.MainCamera(new Vector3(0, 0, -10));
        Transform tracked = Scenes.Make("Tracked", null, new Vector3(2, 0, 3)).transform;
        Transform between = Scenes.Make("Between").transform;
        GameObject fake = Scenes.Make("Fake", null, new Vector3(2, 0, -3));
        // With the between object at the origin, the tracked offset (2,0,3) mirrors in z to
        // (2,0,-3). Facing the camera at (0,0,-10) from there gives the direction (-2,0,-7),
        // normalized.
        Scenes.Add<MoveFake>(fake, ("_toTrack", tracked), ("_betweenObject", between));
        Host.Frame();
        Assert.True(Near(new Vector3(2, 0, -3), fake.transform.position));
        Assert.True(Near(new Vector3(-2, 0, -7).normalized, fake.transform.forward));
    }

    [Fact]
    public void HoveringAButtonOnEachKindOfCanvasGrowsItAndShowsItsReticleAndLeavingEasesItBack()
    {
        Camera camera = Scenes.MainCamera(Vector3.zero);
        // Builds one canvas and button for a render mode. World-space buttons get a 2 by 1
        // collider for pointer hits, screen-space-camera buttons are scaled to 0.01, and overlay
        // buttons keep scale 1.
        UIButtonScript Button(RenderMode mode, Vector3 position)
        {
            GameObject canvas = Scenes.Make("Canvas", null, default, true);
            Scenes.Add<Canvas>(canvas, ("renderMode", mode), ("worldCamera", camera));
            GameObject button = Scenes.Make("Button", canvas.transform, position, true);
            ((RectTransform)button.transform).sizeDelta = new Vector2(100, 40);
            if (mode == RenderMode.WorldSpace) Scenes.Add<BoxCollider>(button, ("size", new Vector3(2, 1, 0.1f)));
            else button.transform.localScale = mode == RenderMode.ScreenSpaceCamera ? Vector3.one * 0.01f : Vector3.one;
            return Scenes.Add<UIButtonScript>(button, ("pointerPosition", Scenes.Make("Pointer", null, new Vector3(7, 8, 9))),
                ("buttonReticle", Scenes.Make("Reticle")), ("scaleFactor", 1.5f));
        }
        UIButtonScript overlay = Button(RenderMode.ScreenSpaceOverlay, new Vector3(200, 100, 0));
        UIButtonScript onCamera = Button(RenderMode.ScreenSpaceCamera, new Vector3(-3, 0, 10));
        UIButtonScript inWorld = Button(RenderMode.WorldSpace, new Vector3(3, 0, 10));
        // Only the screen-space-camera button starts below scale 1, so its growth is measured
        // against this value.
        Vector3 startScale = onCamera.transform.localScale;

        foreach (UIButtonScript button in new[] { overlay, onCamera, inWorld })
        {
            // The overlay button is hovered at a point 10 pixels right of and above its position;
            // the others are hovered where the camera projects their centres.
            Vector3 screen = button == overlay ? new Vector3(210, 110, 0) : camera.WorldToScreenPoint(button.transform.position);
            Host.Mouse(screen);
            Host.Run(0.5f);
            Assert.True(button.buttonReticle.activeSelf);
            // The reticle is expected at the pointer object's position of (7,8,9), not at the
            // button.
            Assert.Equal(new Vector3(7, 8, 9), button.buttonReticle.transform.position);
            // A scaleFactor of 1.5 must give more than a 1.2 times growth after half a second of
            // easing.
            Assert.True(button.transform.localScale.x > (button == onCamera ? startScale.x : 1) * 1.2f);
        }
        // This point lies away from every button, so the overlay eases back to within 1% of scale
        // 1.
        Host.Mouse(new Vector3(1900, 1000, 0));
        Host.Run(0.5f);
        Assert.False(overlay.buttonReticle.activeSelf);
        Assert.InRange(overlay.transform.localScale.x, 1, 1.01f);
    }

    [Fact]
    public void DriftingMovesSidewaysAndEffectsGoAfterTheirParticleDuration()
    {
        GameObject drift = Scenes.Make("Drift", null, new Vector3(0, 2, 3));
        Scenes.Add<UIMoveHorizontal>(drift, ("amplitude", 1f));
        GameObject effect = Scenes.Make("Effect");
        // The effect stays inactive while its particle system is given a 2 second duration, so
        // VFXDestroy is only enabled once that duration is set.
        effect.SetActive(false);
        effect.AddComponent<ParticleSystem>();
        var main = effect.GetComponent<ParticleSystem>().main;
        main.duration = 2;
        effect.AddComponent<VFXDestroy>();
        effect.SetActive(true);
        // At 1.9 seconds the effect is still there, and at 2.1 seconds it is gone; the drifting
        // object has moved in x only.
        Host.Run(1.9f);
        Assert.True(effect != null);
        Assert.NotEqual(0, drift.transform.position.x);
        Assert.Equal((2f, 3f), (drift.transform.position.y, drift.transform.position.z));
        Host.Run(0.2f);
        Assert.True(effect == null);
    }

    [Fact]
    public void AClickOnGroundPutsTheMarkerAboveTheHitPointAndAClickElsewhereLeavesIt()
    {
        Camera camera = Scenes.MainCamera(new Vector3(0, 10, -10));
        camera.transform.LookAt(Vector3.zero);
        // A 1-high box centred at y -0.5 puts the ground's top face at y 0.
        GameObject ground = Scenes.Make("Ground", null, new Vector3(0, -0.5f, 0));
        ground.tag = "Ground";
        Scenes.Add<BoxCollider>(ground, ("size", new Vector3(100, 1, 100)));
        // The crate spans x 29 to 31, so a ray aimed at (29,0,0) meets the crate before the
        // ground.
        Scenes.Add<BoxCollider>(Scenes.Make("Crate", null, new Vector3(30, 0, 0)), ("size", new Vector3(2, 40, 40)));
        GameObject marker = Scenes.Make("Marker", null, new Vector3(5, 5, 5));
        marker.transform.localScale = new Vector3(1, 0.5f, 1);
        TargetController target = Scenes.Add<TargetController>(marker, ("cam", camera), ("layerMask", (LayerMask)LayerMask.GetMask("Default")));

        // This pointer position is expected to send the ray onto the ground at the origin, which
        // puts the marker at (0,0.5,0).
        Host.Mouse(new Vector3(960, 540, 0));
        // Move is called directly with an empty callback context; the test relies only on the
        // pointer position set just before.
        target.Move(default(InputAction.CallbackContext));
        Assert.True(Near(new Vector3(0, 0.5f, 0), marker.transform.position));
        Host.Mouse(camera.WorldToScreenPoint(new Vector3(29, 0, 0)));
        target.Move(default(InputAction.CallbackContext));
        // The click on the crate must leave the marker where the ground click put it.
        Assert.True(Near(new Vector3(0, 0.5f, 0), marker.transform.position));
    }

    [Fact]
    public void TheDropdownSampleShowsTheSelectionOrAnError()
    {
        GameObject go = Scenes.Make("Sample");
        TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
        TMP_Dropdown plain = go.AddComponent<TMP_Dropdown>(), withPlaceholder = Scenes.Make("Placeholder").AddComponent<TMP_Dropdown>();
        DropdownSample sample = Scenes.Add<DropdownSample>(go, ("text", text), ("dropdownWithoutPlaceholder", plain), ("dropdownWithPlaceholder", withPlaceholder));
        // A value of -1 on the dropdown with a placeholder counts as no selection, whatever the
        // other dropdown holds.
        withPlaceholder.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
        plain.value = 2;
        withPlaceholder.value = 0;
        sample.OnButtonClick();
        // The dropdown without a placeholder is listed first, so 2 comes before 0.
        Assert.Equal("Selected values:\n2 - 0", text.text);
    }
}

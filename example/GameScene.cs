// The host's part: the fight's scene, its prefabs and resources, and the stand-in of the fighter's
// animator controller asset; blank placeholders for art.
using UnityEngine;

public static class GameScene
{
    /// <summary>
    /// Passed as the last argument of every condition-less return to Idle or Empty below; the Roll
    /// to Crouch return uses 0.5 instead.
    /// </summary>
    const float Short = 0.3f;

    /// <summary>Only the states that Fighter names, with a forward root-motion speed on Run.</summary>
    public static RuntimeAnimatorController FighterController()
    {
        // Builds two layers: a base layer for movement, knockdowns and kicks that starts in Idle,
        // and Layer2 for chops, throws and deflects that starts in Empty. Both are driven by the
        // Animator's bools, the Speed float and the StanceHeight integer.
        RuntimeAnimatorController c = new RuntimeAnimatorController { name = "FighterController" };
        // Transitions with null as their first argument are added before the state-to-state ones.
        // KnockedDown and Crouch each get a way back to Idle once their bool clears.
        c.AddLayer("Base Layer", "Idle")
            .AddState("Walk").AddState("Run", 6f).AddState("Crouch").AddState("Roll").AddState("KnockedDown")
            .AddState("LowKick").AddState("JumpKick").AddState("RecoilBig").AddState("Eaten")
            .AddTransition(null, "Eaten", a => a.GetBool("Eaten"))
            .AddTransition(null, "KnockedDown", a => a.GetBool("KnockedDown"))
            .AddTransition("KnockedDown", "Idle", a => !a.GetBool("KnockedDown"))
            .AddTransition(null, "RecoilBig", a => a.GetBool("RecoilBig"))
            .AddTransition(null, "LowKick", a => a.GetBool("LowKick"))
            .AddTransition(null, "JumpKick", a => a.GetBool("JumpKick"))
            .AddTransition(null, "Roll", a => a.GetBool("Roll"))
            .AddTransition("Roll", "Crouch", null, 0.5f)
            .AddTransition("Crouch", "Idle", a => !a.GetBool("Crouch"));
        // Crouch is reached this way only from the three locomotion states; Roll reaches it
        // through its timed transition instead.
        foreach (string from in new[] { "Idle", "Walk", "Run" }) c.AddTransition(from, "Crouch", a => a.GetBool("Crouch"));
        // The thresholds pair up with no gap: at Speed 0.6 Walk stays Walk, at 0.61 Walk moves to
        // Run, and 0.6 brings Run back. There is no direct Run to Idle transition, so a stop
        // passes through Walk.
        c.AddTransition("Idle", "Walk", a => a.GetFloat("Speed") > 0.1f)
            .AddTransition("Walk", "Run", a => a.GetFloat("Speed") > 0.6f)
            .AddTransition("Run", "Walk", a => a.GetFloat("Speed") <= 0.6f)
            .AddTransition("Walk", "Idle", a => a.GetFloat("Speed") <= 0.1f);
        // Kicks and the big recoil carry no condition, only the Short argument.
        foreach (string timed in new[] { "LowKick", "JumpKick", "RecoilBig" }) c.AddTransition(timed, "Idle", null, Short);

        c.AddLayer("Layer2", "Empty")
            .AddState("ChopLow").AddState("ChopMid").AddState("ChopHigh").AddState("ThrowSmall").AddState("Deflect")
            .AddTransition(null, "ChopLow", a => a.GetBool("Chop") && a.GetInteger("StanceHeight") == -1)
            .AddTransition(null, "ChopMid", a => a.GetBool("Chop") && a.GetInteger("StanceHeight") == 0)
            .AddTransition(null, "ChopHigh", a => a.GetBool("Chop") && a.GetInteger("StanceHeight") == 1)
            .AddTransition(null, "ThrowSmall", a => a.GetBool("ThrowSmall"))
            .AddTransition(null, "Deflect", a => a.GetBool("Deflect"));
        foreach (string timed in new[] { "ChopLow", "ChopMid", "ChopHigh", "ThrowSmall", "Deflect" }) c.AddTransition(timed, "Empty", null, Short);
        return c;
    }

    /// <summary>
    /// Builds one fighter prefab. Both FighterPrefab1 and FighterPrefab2 come from here with the
    /// same controller and differ only in name.
    /// </summary>
    static GameObject Fighter(string name, RuntimeAnimatorController controller)
    {
        // Authored on Ignore Raycast, so the spawn's floor ray passes through it (the weapon, which keeps its
        // own layer, stays there); the fighter's first Update moves it to Fighter.
        GameObject f = Host.CreatePrefab(name);
        f.layer = LayerMask.NameToLayer("Ignore Raycast");
        Fighter fighter = f.AddComponent<Fighter>();
        fighter.chopSoundArray = new AudioClip[0];
        fighter.deflectSoundArray = new AudioClip[0];
        fighter.dieSoundArray = new AudioClip[0];
        f.AddComponent<Animator>().runtimeAnimatorController = controller;
        Rigidbody rb = f.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        // The capsule is centred 1 unit up with radius 0.4.
        CharacterController cc = f.AddComponent<CharacterController>();
        cc.center = new Vector3(0, 1, 0);
        cc.radius = 0.4f;

        // Body parts are triggers tagged for the ragdoll; the legs stay clear of the floor.
        GameObject root = Scenes.Obj("Root", f.transform, 0, 1.1f, 0);
        Scenes.Box(root, new Vector3(0.6f, 0.8f, 0.4f), true);
        GameObject head = Scenes.Obj("Head", root.transform, 0, 0.7f, 0);
        SphereCollider skull = head.AddComponent<SphereCollider>();
        skull.radius = 0.25f;
        skull.isTrigger = true;
        // The legs span y 0.1 to 0.8, so with the floor's top at y 0 they stay 0.1 above it.
        GameObject legs = Scenes.Obj("Legs", f.transform, 0, 0.45f, 0);
        Scenes.Box(legs, new Vector3(0.5f, 0.7f, 0.4f), true);
        foreach (GameObject part in new[] { root, head, legs })
        {
            part.tag = "RagdollTarget";
            // Copies the layer set above, so the parts also sit on Ignore Raycast; this must stay
            // after that assignment.
            part.layer = f.layer;
            part.AddComponent<FighterBodyPart>();
        }
        // The attach point is 0.2 above the torso centre and 0.5 ahead, which is y 1.3 on the
        // fighter.
        Scenes.Obj("WeaponAttach", root.transform, 0, 0.2f, 0.5f);
        Scenes.Paint(Scenes.Obj("MicroMale", f.transform), Color.white);
        return f;
    }

    /// <summary>
    /// Prefabs are registered under a key; the zone background uses ZoneData/0/, the same key form
    /// as the map's level dialog.
    /// </summary>
    static void RegisterPrefabs()
    {
        GameObject shuriken = Host.CreatePrefab("Shuriken");
        shuriken.AddComponent<ThrownObject>();
        shuriken.AddComponent<Rigidbody>().useGravity = false;
        Scenes.Box(shuriken, new Vector3(0.3f, 0.3f, 0.3f));
        shuriken.AddComponent<TrailRenderer>();
        Host.RegisterPrefab("Shuriken", shuriken);

        GameObject stars = Host.CreatePrefab("DizzyStars");
        stars.AddComponent<ParticleSystem>();
        Host.RegisterPrefab("DizzyStars", stars);

        GameObject background = Host.CreatePrefab("ZoneBackgroundPrefab");
        Scenes.Paint(background, Color.cyan);
        Host.RegisterPrefab("ZoneData/0/ZoneBackgroundPrefab", background);
    }

    /// <summary>
    /// Builds six GUI buttons named by id plus player number, such as LeftButton1 or AttackButton2,
    /// at fixed viewport x positions. Up and Down sit 0.1 above and below the row. When pad is
    /// true, a 100 by 100 DirectionPad is added at x 0.35.
    /// </summary>
    static GameObject Hud(string name, int player, float row, bool pad)
    {
        GameObject hud = Scenes.Obj(name);
        string n = player.ToString();
        foreach (var b in new[] { new { id = "Left", x = 0.05f, y = 0f }, new { id = "Right", x = 0.2f, y = 0f }, new { id = "Up", x = 0.125f, y = 0.1f },
                                  new { id = "Down", x = 0.125f, y = -0.1f }, new { id = "Jump", x = 0.8f, y = 0f }, new { id = "Attack", x = 0.92f, y = 0f } })
        {
            Button button = Scenes.GuiButton(b.id + "Button" + n, b.x, row + b.y, hud.transform);
            // Overrides Gui's default 128 by 48 inset with a 60 by 60 square centred on the point.
            button.guiTexture.pixelInset = new Rect(-30, -30, 60, 60);
        }
        if (pad)
        {
            GameObject p = Scenes.Obj("Pad" + n, hud.transform, 0.35f, row);
            Scenes.Gui(p, 100, 100);
            p.AddComponent<DirectionPad>();
        }
        return hud;
    }

    /// <summary>
    /// Each text name becomes a child at the viewport centre whose GUIText shows that same name, so
    /// LevelWinOverlay shows WinText.
    /// </summary>
    static GameObject Overlay(string name, params string[] texts)
    {
        GameObject overlay = Scenes.Obj(name);
        // MoveTo is added with no target set here.
        overlay.AddComponent<MoveTo>();
        foreach (string text in texts) Scenes.Label(Scenes.Obj(text, overlay.transform, 0.5f, 0.5f), text);
        return overlay;
    }

    public static void Build()
    {
        // Builds the floor only when no object named Level1 is found, so a second one isn't added.
        if (!Host.FindAny("Level1")) Scenes.FightFloor();
        // One controller instance is shared by both fighter prefabs.
        RuntimeAnimatorController controller = FighterController();
        RegisterPrefabs();

        Camera camera = Scenes.MainCamera(0, 2, -11);
        camera.gameObject.AddComponent<GradientBackground>();
        GameObject background = Scenes.Obj("Background", null, 0, 5, 20);
        Scenes.Paint(background, Color.blue);
        background.AddComponent<FollowTarget>().followCamera = true;

        FightManager manager = Scenes.Obj("FightManager").AddComponent<FightManager>();
        manager.fighterPrefab1 = Fighter("FighterPrefab1", controller);
        manager.fighterPrefab2 = Fighter("FighterPrefab2", controller);
        manager.fighter1Material = new Material(Scenes.PlainShader) { name = "Fighter1Colors", color = Color.white };
        manager.fighter2Material = new Material(Scenes.PlainShader) { name = "Fighter2Colors", color = Color.red };

        GameObject weapon = Host.CreatePrefab("Weapon");
        weapon.layer = LayerMask.NameToLayer("Ignore Raycast");
        Scenes.Box(weapon, new Vector3(1f, 0.6f, 0.4f), true);
        manager.weaponPrefab = weapon.AddComponent<Weapon>();
        Scenes.Obj("HeavyTrail", weapon.transform).AddComponent<TrailRenderer>();
        Scenes.Obj("LightTrail", weapon.transform).AddComponent<TrailRenderer>();

        GameObject gate = Host.CreatePrefab("SectionGate");
        Scenes.Paint(gate, Color.gray);
        manager.sectionGatePrefab = gate;

        GameObject dragon = Host.CreatePrefab("EndDragon");
        // The 3 unit box spans -1.5 to 1.5 on each axis, so the mouth at (0, 1.5, 1.5) sits on its
        // top front edge.
        Scenes.Box(dragon, new Vector3(3, 3, 3), true);
        dragon.AddComponent<Rigidbody>().isKinematic = true;
        Animation clips = dragon.AddComponent<Animation>();
        // Clips are added under the names bite and runForward, each one second long.
        clips.AddClip(new AnimationClip { length = 1f }, "bite");
        clips.AddClip(new AnimationClip { length = 1f }, "runForward");
        EndDragon endDragon = dragon.AddComponent<EndDragon>();
        endDragon.mouth = Scenes.Obj("Mouth", dragon.transform, 0, 1.5f, 1.5f).transform;
        GameObject end = Host.CreatePrefab("EndTrigger");
        Scenes.Box(end, new Vector3(2, 10, 10), true);
        // The end trigger holds the dragon prefab's EndDragon component, not its GameObject.
        end.AddComponent<GameEndTrigger>().dragonPrefab = endDragon;
        manager.endTriggerPrefab = end;

        // The single-player HUD and player 1's HUD are built with the same arguments at row 0.15;
        // player 2's HUD sits at 0.85.
        manager.singlePlayerHud = Hud("SinglePlayerHud", 1, 0.15f, true);
        manager.player1Hud = Hud("Player1Hud", 1, 0.15f, true);
        manager.player2Hud = Hud("Player2Hud", 2, 0.85f, true);

        Scenes.Gui(Scenes.Obj("LeftArrow", null, 0.05f, 0.5f), 64, 64);
        Scenes.Gui(Scenes.Obj("RightArrow", null, 0.95f, 0.5f), 64, 64);
        // Solid walls one unit thick at x -10 and 10, ten units tall; Box leaves them as
        // non-triggers.
        Scenes.Box(Scenes.Obj("LeftEdgeCollider", null, -10, 5, 0), new Vector3(1, 10, 10));
        Scenes.Box(Scenes.Obj("RightEdgeCollider", null, 10, 5, 0), new Vector3(1, 10, 10));
        manager.hitParticles = Scenes.Obj("HitParticles");
        manager.hitParticles.AddComponent<ParticleSystem>();

        GraphicsLevel graphics = Scenes.Obj("GraphicsLevel").AddComponent<GraphicsLevel>();
        GameObject water = Scenes.Obj("Water", null, 0, -3, 5);
        // Paint makes a fresh material for each object, so changing its shader here affects only
        // the water.
        Scenes.Paint(water, Color.blue).sharedMaterial.shader = new Shader("WaterReflective");
        MoveTexture scroll = water.AddComponent<MoveTexture>();
        scroll.movementSpeed = new Vector2(0.1f, 0.05f);
        scroll.oscillationRate = new Vector2(1, 1);
        scroll.oscillationSpeed = new Vector2(0.02f, 0.02f);
        // The water gets WaterReflective while lowWaterShader holds WaterSimple; medium and high
        // detail each hold one empty object.
        graphics.waterArray = new[] { water };
        graphics.mediumDetailArray = new[] { Scenes.Obj("Bushes") };
        graphics.highDetailArray = new[] { Scenes.Obj("Grass") };
        graphics.terrain = Scenes.Obj("Terrain", null, 0, -1, 30).AddComponent<Terrain>();
        graphics.lowWaterShader = new Shader("WaterSimple");

        FogTriggerObject fog = Scenes.Obj("FogTriggerObject", null, 0, -5, 0).AddComponent<FogTriggerObject>();
        fog.fogColor = new Color(0.2f, 0.3f, 0.4f);
        fog.volumeFogObject = Scenes.Obj("VolumeFog", null, 0, -6, 0);

        GameObject intro = Overlay("LevelIntroOverlay", "IntroTitleText", "LevelObjectiveText");
        Scenes.GuiButton("GoButton", 0.8f, 0.2f, intro.transform);
        Scenes.Paint(Scenes.Obj("HighlightQuad", intro.transform), Color.white);
        Scenes.Obj("DialogCharacter", intro.transform, -2, 0, 0);
        GameObject win = Overlay("LevelWinOverlay", "WinText");
        // Award1 to Award3, each painted yellow.
        for (int i = 1; i <= 3; i++) Scenes.Paint(Scenes.Obj("Award" + i, win.transform), Color.yellow);
        Overlay("LevelLoseOverlay", "LoseText");
        Scenes.Obj("GameOverlayManager").AddComponent<GameOverlayManager>();

        Scenes.Obj("GameBackgroundLoader").AddComponent<GameBackgroundLoader>();
        Scenes.Obj("ExitConfirmationManager").AddComponent<ExitConfirmationManager>();
        GameObject exit = Scenes.GuiButton("ExitLevelButton", 0.95f, 0.95f).gameObject;
        exit.AddComponent<ExitLevelButton>();
    }
}

// The host's part: builders for the menu scenes and the shared prefabs, with blank placeholders for art.
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Shared by every material that Paint and the fight scene's fighter materials make.
    /// </summary>
    public static readonly Shader PlainShader = new Shader("Diffuse");

    // ---- helpers ----

    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        // The parent is set before localPosition, so coordinates are relative to it. GUI objects
        // read x and y as viewport fractions, with 0.5, 0.5 the centre.
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Deactivates and returns the same object, so it can wrap a call to Obj.
    /// </summary>
    public static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }

    public static Renderer Paint(GameObject go, Color color)
    {
        // Creates a new material on each call, so editing one object's material leaves the others
        // alone.
        Renderer r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(PlainShader) { color = color };
        return r;
    }

    public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
    {
        BoxCollider b = go.AddComponent<BoxCollider>();
        b.size = size;
        b.isTrigger = trigger;
        return b;
    }

    /// <summary>A GUITexture of w x h pixels centred on a viewport point.</summary>
    public static GUITexture Gui(GameObject go, float w = 128, float h = 48)
    {
        GUITexture t = go.AddComponent<GUITexture>();
        // Centres the inset on the point: the default 128 by 48 gives a rect starting at (-64,
        // -24).
        t.pixelInset = new Rect(-w / 2, -h / 2, w, h);
        t.color = Color.white;
        return t;
    }

    public static Button GuiButton(string name, float x, float y, Transform parent = null)
    {
        GameObject go = Obj(name, parent, x, y);
        Gui(go);
        return go.AddComponent<Button>();
    }

    public static TextMesh Text(GameObject go, string text)
    {
        Paint(go, Color.white);
        TextMesh t = go.AddComponent<TextMesh>();
        t.text = text;
        return t;
    }

    public static GUIText Label(GameObject go, string text)
    {
        GUIText t = go.AddComponent<GUIText>();
        t.text = text;
        return t;
    }

    public static Camera MainCamera(float x, float y, float z, float pitch = 0)
    {
        GameObject go = Obj("Main Camera", null, x, y, z);
        // The MainCamera tag is what lets Camera.main find this camera; pitch turns it about the x
        // axis.
        go.tag = "MainCamera";
        go.transform.eulerAngles = new Vector3(pitch, 0, 0);
        return go.AddComponent<Camera>();
    }

    // ---- shared prefabs ----

    public static void RegisterShared()
    {
        // Built once in Setup and registered by name, so it is available to every scene.
        GameObject overlay = Host.CreatePrefab("ExitConfirmationOverlay");
        overlay.AddComponent<ExitConfirmationOverlay>();
        GuiButton("ExitButton", 0.4f, 0.5f, overlay.transform);
        GuiButton("ContinueButton", 0.6f, 0.5f, overlay.transform);
        Host.RegisterPrefab("ExitConfirmationOverlay", overlay);

        GameObject settings = Host.CreatePrefab("SettingsOverlay");
        Gui(settings, 400, 300);
        Host.RegisterPrefab("SettingsOverlay", settings);
    }

    // ---- scenes ----

    public static void TitleScene()
    {
        MainCamera(0, 1, -10);

        GameObject title = Obj("TitleController");
        TitleController controller = title.AddComponent<TitleController>();
        // The three split screen panels sit at z 5 and are each painted gray below.
        controller.splitScreen1 = Obj("SplitScreen1", null, 0, 0, 5);
        controller.splitScreen2 = Obj("SplitScreen2", null, 0, 0, 5);
        controller.splitScreen3 = Obj("SplitScreen3", null, 0, 0, 5);
        foreach (GameObject split in new[] { controller.splitScreen1, controller.splitScreen2, controller.splitScreen3 }) Paint(split, Color.gray);

        // Starts inactive, together with its PressStartText child.
        GameObject graphics = Inactive(Obj("TitleGraphics"));
        Paint(graphics, Color.white);
        GameObject pressStart = Obj("PressStartText", graphics.transform, 0, -2, 0);
        Text(pressStart, "Press Attack");
        pressStart.AddComponent<FlashText>();
        controller.titleGraphics = graphics;

        GameObject controls = Inactive(Obj("ControlsOverlay"));
        GameObject controlsGo = Obj("ControlsGoButton", controls.transform, 0, -3, 0);
        Box(controlsGo, new Vector3(2, 1, 0.1f));
        controller.controlsOverlay = controls;
        controller.controlsGoButton = controlsGo.AddComponent<ButtonIn3D>();

        string[] top = { "OnePlayerButton", "TwoPlayerButton", "ControlsButton" };
        string[] difficulty = { "EasyButton", "MediumButton", "HardButton" };
        controller.topMenuArray = new Button[3];
        controller.difficultyMenuArray = new Button[3];
        // Row i sits at y 0.5, 0.4 and 0.3. The top and difficulty buttons share each spot, and
        // only the top row starts active.
        for (int i = 0; i < 3; i++)
        {
            // Menu buttons glide back to their place after the menu resets them off screen.
            controller.topMenuArray[i] = MenuButton(top[i], 0.5f - i * 0.1f, true);
            controller.difficultyMenuArray[i] = MenuButton(difficulty[i], 0.5f - i * 0.1f, false);
        }

        Button moreGames = GuiButton("MoreGamesButton", 0.1f, 0.1f);
        moreGames.gameObject.AddComponent<MoreGamesButton>();
        controller.moreGamesButton = moreGames;

        Button music = GuiButton("MusicButton", 0.9f, 0.1f);
        music.gameObject.AddComponent<AudioSource>();
        music.gameObject.AddComponent<MusicManager>();

        Obj("ExitConfirmationManager").AddComponent<ExitConfirmationManager>();
        GuiButton("SettingsButton", 0.9f, 0.9f).gameObject.AddComponent<SettingsButton>();
        Obj("FpsCounter").AddComponent<FpsCounter>();

        GameObject splash = Obj("Splash", null, 0, 0, 1);
        Gui(splash, Screen.width, Screen.height);
        Fade fade = splash.AddComponent<Fade>();
        fade.StartColor = Color.white;
        fade.EndColor = Color.clear;
        fade.StartTime = 0.25f;
        fade.EndTime = 0.75f;
        fade.destroyOnFadeComplete = true;

        GameObject glow = Obj("TitleGlow", null, 0.5f, 0.8f);
        Gui(glow, 300, 100).color = new Color(1, 1, 1, 0.8f);
        glow.AddComponent<Flash>();
    }

    static Button MenuButton(string name, float y, bool active)
    {
        Button button = GuiButton(name, 0.5f, y);
        button.gameObject.AddComponent<MoveTo>().targetPosition = new Vector3(0.5f, y, 0);
        button.gameObject.SetActive(active);
        return button;
    }

    /// <summary>
    /// Three titles, matching the three level objects that LevelSelect hands to SceneLoader.
    /// </summary>
    public static readonly string[] LevelTitles = { "Bamboo Forest", "Mountain Pass", "Temple Roof" };

    public static void LevelSelect()
    {
        MainCamera(0, 2, -12);

        GameObject loader = Obj("SceneLoader");
        // FightFloor supplies Level1; the other two are empty objects.
        GameObject[] levels = { FightFloor(), Obj("Level2"), Obj("Level3") };
        loader.AddComponent<SceneLoader>().levelObjects = levels;

        GameObject select = Obj("LevelSelectController");
        LevelSelectController controller = select.AddComponent<LevelSelectController>();
        controller.levelTitle = Text(Obj("LevelTitle", null, 0, 4, 0), "");
        controller.levelDisplayTitlesArray = LevelTitles;
        controller.comingSoonQuad = Obj("ComingSoonQuad", null, 0, 0, -2);
        Paint(controller.comingSoonQuad, Color.gray);
        GameObject go = Obj("GoQuad", null, 0, 0, -2);
        Box(go, new Vector3(2, 1, 0.1f));
        controller.goQuad = go.AddComponent<ButtonIn3D>();
    }

    /// <summary>The first level: the floor the fight stands on, a solid box at y = 0 from x = -250 to 250.</summary>
    public static GameObject FightFloor()
    {
        // The floor is 10 units deep, spanning z -5 to 5.
        GameObject level = Obj("Level1");
        GameObject floor = Obj("Floor", level.transform, 0, -0.5f, 0);
        Box(floor, new Vector3(500, 1, 10));
        Paint(floor, Color.green);
        return level;
    }

    public static void DialogScene()
    {
        MainCamera(0, 0, -10);
        GuiButton("GoButton", 0.8f, 0.2f).gameObject.AddComponent<GoButton>();
    }
}

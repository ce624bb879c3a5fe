// The host's part: the level map's scene, with blank placeholders for art. The debug keys are on here:
// they are the only way to finish a level, since the game that sets LevelClear is not part of this code.
using UnityEngine;

public static class MapScene
{
    /// <summary>
    /// Indexed by ColorSwitcher.SwitchColor, so only indexes 0, 1 and 2 are valid.
    /// </summary>
    public static readonly Color[] AwardColors = { new Color(0.8f, 0.5f, 0.2f), Color.gray, Color.green };

    /// <summary>
    /// Builds a level button: a 3 by 3 box collider at height 3 inside its zone's container. It has
    /// empty ScoreText and Text labels, an award quad that switches among AwardColors, and
    /// Oscillate added but disabled.
    /// </summary>
    static void LevelButton(string name, Transform zoneLevels, float x, float z)
    {
        GameObject button = Scenes.Obj(name, zoneLevels, x, 3, z);
        Scenes.Box(button, new Vector3(3, 1, 3));
        Scenes.Text(Scenes.Obj("ScoreText", button.transform, 0, 1, -1), "");
        Scenes.Text(Scenes.Obj("Text", button.transform, 0, 1, 0), "");
        GameObject award = Scenes.Obj("AwardQuad", button.transform, 1, 1, 0);
        Scenes.Paint(award, Color.white);
        award.AddComponent<ColorSwitcher>().colors = AwardColors;
        Scenes.Paint(Scenes.Obj("Image", button.transform), Color.white);
        button.AddComponent<Oscillate>().enabled = false;
        button.AddComponent<LevelButton>();
    }

    /// <summary>
    /// Builds a zone: a 40 by 40 box at depth z with an empty ZoneObjects child and the Zone
    /// script.
    /// </summary>
    static void Zone(string name, float z)
    {
        GameObject zone = Scenes.Obj(name, null, 0, 0, z);
        Scenes.Box(zone, new Vector3(40, 2, 40));
        Scenes.Obj("ZoneObjects", zone.transform);
        zone.AddComponent<Zone>();
    }

    public static void Build()
    {
        GameObject dialog = Host.CreatePrefab("LevelDialog1");
        // Registered under ZoneData/0/, the same key form the fight scene uses for its zone
        // background.
        Host.RegisterPrefab("ZoneData/0/LevelDialog1", dialog);

        // The camera sits at height 30 and z 20, pitched down 60 degrees.
        Camera camera = Scenes.MainCamera(0, 30, 20, 60);
        GameObject eye = camera.gameObject;
        // The target is set to where the camera already is, so MoveTo starts with nowhere to go.
        eye.AddComponent<MoveTo>().targetPosition = eye.transform.position;
        eye.AddComponent<TouchSlide>();
        PinchZoom zoom = eye.AddComponent<PinchZoom>();
        zoom.min = 15;
        zoom.max = 50;
        eye.AddComponent<MapManager>().debugKeysEnabled = true;
        eye.AddComponent<ExitConfirmationManager>();

        Scenes.Text(Scenes.Obj("Zone Name Text"), "");
        Scenes.Text(Scenes.Obj("Total Score Text"), "");
        Scenes.GuiButton("GoButton", 0.9f, 0.1f).gameObject.AddComponent<MapGoButton>();
        Scenes.Obj("ZoneRevealParticles").AddComponent<ParticleSystem>();
        Scenes.Obj("LevelRevealParticles").AddComponent<ParticleSystem>();
        Scenes.Obj("ZoneUnlockOverlay", null, 0, 18, 0).AddComponent<MoveTo>().targetPosition = new Vector3(0, 18, 0);

        Zone("Forest0", 40);
        Zone("Mountain1", 80);
        GameObject levels = Scenes.Obj("ZoneLevels");
        // Containers 0 and 1 each hold buttons 1 to 3 at x -10, 0 and 10. The formula z = 40 +
        // zone * 40 puts them at 40 and 80, over Forest0 and Mountain1.
        for (int zone = 0; zone < 2; zone++)
        {
            Transform container = Scenes.Obj(zone.ToString(), levels.transform).transform;
            for (int level = 1; level <= 3; level++) LevelButton(level.ToString(), container, (level - 2) * 10, 40 + zone * 40);
        }

        // The ground spans z 10 to 110 and x -50 to 50, with its top at y 0.
        GameObject ground = Scenes.Obj("Ground", null, 0, -0.5f, 60);
        Scenes.Box(ground, new Vector3(100, 1, 100));
        Scenes.Paint(ground, Color.green);
        Scenes.Obj("Terrain").AddComponent<Terrain>();

        GameObject bouncy = Scenes.Obj("BouncyCharacter", null, -5, 1, 35);
        Scenes.Box(bouncy, new Vector3(1, 1, 1));
        bouncy.AddComponent<Rigidbody>();
        bouncy.AddComponent<ConstantForce>();
        bouncy.AddComponent<MapCharacter>().type = MapCharacter.MovementType.Bouncy;

        GameObject animal = Scenes.Obj("AnimalCharacter", null, 5, 0, 35);
        animal.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
        animal.AddComponent<Animator>();
        animal.AddComponent<MapCharacter>().type = MapCharacter.MovementType.Animal;
    }
}

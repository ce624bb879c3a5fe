/*
 * Builds a small "Parts" scene in code, with a camera and an object pool, and attaches single
 * scripts to new objects to check their timing and input behaviour. The constructor registers the
 * scene and loads it, so the static Pool and PoolPrefab refer to the current test's objects. The
 * other tests add their objects to that loaded scene. Time is advanced either with "wait" commands
 * or with Host.Step, one frame per call. OverlayAndZoneTests loads GameScene or MapScene and calls
 * the overlay, map and zone statics directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The public calls that no scene of this code makes, through the scripts on the stand-in.</summary>
public class PartTests : GameTest
{
    /// <summary>
    /// Static so the scene callback, which runs at load, can pass its objects to the tests; each
    /// constructor reassigns them.
    /// </summary>
    static GameObject Pool;
    static GameObject PoolPrefab;

    public PartTests()
    {
        Host.RegisterScene("Parts", () =>
        {
            Scenes.MainCamera(0, 0, -10);
            // The prefab has scale 2, which lets the pool test tell prefab scale apart from a
            // child's changed scale.
            PoolPrefab = Host.CreatePrefab("Pooled");
            PoolPrefab.transform.localScale = new Vector3(2, 2, 2);
            Pool = Scenes.Obj("Pool", null, 5, 0, 0);
            GameObjectPool pool = Pool.AddComponent<GameObjectPool>();
            pool.prefab = PoolPrefab;
            // With size 3 the pool creates three inactive children at start, each pointing back to
            // it through PooledGameObject.parentPool.
            pool.poolSize = 3;
        });
        Load("Parts");
    }

    static GameObject GuiObject(string name, float x, float y, float w, float h)
    {
        // Position is in screen fractions from 0 to 1 and size is in pixels; the drag test
        // converts pixels by a 1024 x 768 screen.
        GameObject go = Scenes.Obj(name, null, x, y);
        Scenes.Gui(go, w, h);
        return go;
    }

    [Fact]
    public void PoolFillsItselfAndHandsOutRoundRobin()
    {
        GameObjectPool pool = Pool.GetComponent<GameObjectPool>();
        Assert.Equal(3, Pool.transform.childCount);
        for (int i = 0; i < 3; i++)
        {
            GameObject slot = Pool.transform.GetChild(i).gameObject;
            Assert.False(slot.activeSelf);
            Assert.Equal(pool, slot.GetComponent<PooledGameObject>().parentPool);
        }
        GameObject first = Pool.transform.GetChild(0).gameObject;
        first.transform.localScale = Vector3.one;
        // Four requests from three objects: the fourth repeats the first, so hand-out is round
        // robin. Each object handed out is active and has no parent. It is back at the prefab's
        // scale 2, even though the first one was set to 1.
        GameObject[] handed = Enumerable.Range(0, 4).Select(i => pool.GetNextObject()).ToArray();
        Assert.Equal(3, handed.Distinct().Count());
        Assert.Equal(handed[0], handed[3]);
        Assert.Equal(first, handed[0]);
        Assert.All(handed, h => { Assert.True(h.activeSelf); Assert.Null(h.transform.parent); Assert.Equal(new Vector3(2, 2, 2), h.transform.localScale); });
    }

    [Fact]
    public void FallingTextureSpeedsUpThenAttaches()
    {
        GameObject area = GuiObject("AttachArea", 0.5f, 0.2f, 300, 100);
        area.tag = "Attach";
        GameObject falling = GuiObject("Falling", 0.5f, 0.9f, 50, 50);
        Button button = falling.AddComponent<Button>();
        button.isDragable = true;
        FallingGuiTexture fall = falling.AddComponent<FallingGuiTexture>();
        Do("wait 0.2");
        float y1 = falling.transform.position.y;
        Do("wait 0.2");
        float y2 = falling.transform.position.y;
        Do("wait 0.2");
        // Each 0.2 s drop is longer than the one before, so the fall speeds up.
        Assert.True(0.9f - y1 < y1 - y2 && y1 - y2 < y2 - falling.transform.position.y);
        Do("wait 2");
        // On landing, the script disables itself, takes the "Attach" tag, stops dragging and
        // zeroes velocity, with its centre inside the area; after that it stays put.
        Assert.False(fall.enabled);
        Assert.Equal("Attach", falling.tag);
        Assert.False(button.isDragable);
        Assert.Equal(0f, fall.velocity);
        Assert.True(area.guiTexture.HitTest(falling.guiTexture.GetScreenRect().center));
        float y = falling.transform.position.y;
        Do("wait 0.5");
        Assert.Equal(y, falling.transform.position.y);
    }

    [Fact]
    public void DragableButtonFollowsThePointerWhileHeld()
    {
        GameObject go = GuiObject("Dragable", 0.5f, 0.5f, 100, 100);
        go.AddComponent<Button>().isDragable = true;
        Do("hold Dragable");
        // While held, the button sits at the mouse position over 1024 x 768: (532, 404) becomes
        // about (0.5195, 0.5260). After release, moving the mouse no longer moves it.
        Host.SetMousePosition(new Vector3(532, 404));
        Do("wait 0.04");
        Assert.Equal(new Vector3(532f / 1024, 404f / 768, 0), go.transform.position);
        Do("release");
        Host.SetMousePosition(new Vector3(600, 404));
        Do("wait 0.04");
        Assert.Equal(532f / 1024, go.transform.position.x);
    }

    [Fact]
    public void FadeReachesHalfwayBetweenItsTimesAndRestartsWhenReenabled()
    {
        GameObject go = GuiObject("Fader", 0.5f, 0.5f, 10, 10);
        Fade fade = go.AddComponent<Fade>();
        fade.StartColor = Color.black;
        fade.EndColor = Color.white;
        fade.StartTime = 1;
        fade.EndTime = 3;
        Host.Step();
        // The clock starts 0.1 s after the first Update; halfway is 2 s after that.
        for (int i = 0; i < 105; i++) Host.Step();
        // The 105 steps cover 2.1 s at 0.02 s each, the 0.1 s offset plus the 2 s to halfway, so
        // red is midway from black to white.
        Assert.Equal(0.5f, go.guiTexture.color.r, 2);
        // Past EndTime the colour is white and the script turns itself off. Re-enabling it resets
        // the colour to StartColor at once and restarts the fade.
        Do("wait 1.2");
        Assert.Equal(Color.white, go.guiTexture.color);
        Assert.False(fade.enabled);
        fade.enabled = true;
        Assert.Equal(Color.black, go.guiTexture.color);
        Do("wait 2");
        Assert.True(go.guiTexture.color.r > 0.2f && go.guiTexture.color.r < 0.8f);
    }

    [Fact]
    public void FlashAndFlashTextFollowTheirInterval()
    {
        GameObject flash = GuiObject("Flash", 0.5f, 0.5f, 10, 10);
        flash.guiTexture.color = new Color(1, 1, 1, 0.8f);
        flash.AddComponent<Flash>();
        GameObject text = Scenes.Obj("FlashText");
        Scenes.Text(text, "Press Attack");
        text.AddComponent<FlashText>();
        // Expected alpha after each half-second mark: both alternate between half and full of
        // their start value, 0.8 for the texture and 1 for the text.
        float[] flashAlpha = { 0.4f, 0.8f, 0.4f }, textAlpha = { 0.5f, 1f, 0.5f };
        Host.Step();
        for (int q = 0; q < 3; q++)
        {
            while (Time.time < 0.5f * (q + 1) - 0.001f) Host.Step();
            Host.Step();
            Assert.Equal(flashAlpha[q], flash.guiTexture.color.a, 2);
            Assert.Equal(textAlpha[q], text.renderer.material.color.a, 2);
        }
    }

    [Fact]
    public void FpsCounterShowsFramesPerSecondAndF1TogglesIt()
    {
        // After 2.5 s the label reads 51.00 frames per second; F1 hides it and a second F1 shows
        // it again.
        Scenes.Obj("Fps").AddComponent<FpsCounter>();
        Do("wait 2.5");
        Assert.Contains("FPS : 51.00", Host.GuiLabels);
        Do("press F1");
        Assert.Empty(Host.GuiLabels);
        Do("press F1");
        Assert.Single(Host.GuiLabels);
    }
}

public class OverlayAndZoneTests : GameTest
{
    [Fact]
    public void IntroOverlayAttributes()
    {
        Load("GameScene");
        Do("wait 0.1");
        GameObject intro = GameOverlayManager.introOverlay;
        Vector3 place = intro.transform.Find("DialogCharacter").position;
        GameObject character = Scenes.Obj("Sensei", null, 9, 9, 9);
        // The new character is parented to the intro overlay at the old DialogCharacter's
        // position, and it has taken that name's place by the next frame.
        GameOverlayManager.SetIntroOverlayAttributes("Bamboo Duel", "", null, character);
        Assert.Equal("Bamboo Duel", intro.transform.Find("IntroTitleText").guiText.text);
        Assert.Equal("LevelObjectiveText", intro.transform.Find("LevelObjectiveText").guiText.text);
        Assert.Equal(intro.transform, character.transform.parent);
        Assert.Equal(place, character.transform.position);
        Do("wait 0.04");
        Assert.Equal(character, intro.transform.Find("DialogCharacter").gameObject);
        GameOverlayManager.SetIntroOverlayAttributes("Bamboo Duel", "Win twice");
        Assert.Equal("Win twice", intro.transform.Find("LevelObjectiveText").guiText.text);
    }

    [Fact]
    public void WinAndLoseSequences()
    {
        Load("GameScene");
        Do("wait 0.1");
        MonoBehaviour runner = Object.FindObjectOfType<GameOverlayManager>();
        GameObject win = GameOverlayManager.winOverlay;
        // Award 2 shows only the second of three award objects. The overlay and isSequenceRunning
        // last past 4.4 s and are both off by 4.6 s.
        runner.StartCoroutine(GameOverlayManager.DoWinSequence("Victory", 2));
        Assert.True(win.activeSelf);
        Assert.Equal(new[] { false, true, false }, new[] { "Award1", "Award2", "Award3" }.Select(a => win.transform.Find(a).gameObject.activeSelf));
        Assert.Equal("Victory", win.transform.Find("WinText").guiText.text);
        Do("wait 4.4");
        Assert.True(win.activeSelf && GameOverlayManager.isSequenceRunning);
        Do("wait 0.2");
        Assert.False(win.activeSelf || GameOverlayManager.isSequenceRunning);
        // Calling with no arguments hides every award but keeps the previous win text.
        runner.StartCoroutine(GameOverlayManager.DoWinSequence());
        Assert.All(new[] { "Award1", "Award2", "Award3" }, a => Assert.False(win.transform.Find(a).gameObject.activeSelf));
        Assert.Equal("Victory", win.transform.Find("WinText").guiText.text);

        GameObject lose = GameOverlayManager.loseOverlay;
        runner.StartCoroutine(GameOverlayManager.DoLoseSequence("Try again"));
        Assert.True(lose.activeSelf);
        Assert.Equal("Try again", lose.transform.Find("LoseText").guiText.text);
        // The lose overlay is gone within 4.6 s.
        Do("wait 4.6");
        Assert.False(lose.activeSelf);
    }

    [Fact]
    public void VisibleZoneNameFollowsTheCamera()
    {
        Load("MapScene");
        Do("wait 0.1");
        // The camera position picks the zone name: z 20 gives Forest and z 60 gives Mountain,
        // while x 100 lies outside both and returns an empty name.
        Camera.main.transform.position = new Vector3(0, 30, 20);
        Assert.Equal("Forest Zone", MapManager.GetVisibleZoneName());
        Camera.main.transform.position = new Vector3(0, 30, 60);
        Assert.Equal("Mountain Zone", MapManager.GetVisibleZoneName());
        Camera.main.transform.position = new Vector3(100, 30, 60);
        Assert.Equal("", MapManager.GetVisibleZoneName());
    }

    [Fact]
    public void ZoneVisibilityManagerHidesUnlistedZonesAndPlacesTheCamera()
    {
        Load("MapScene");
        GameObject view = Scenes.Obj("ZoneView", null, 5, 40, 10);
        view.transform.eulerAngles = new Vector3(45, 0, 0);
        // Only zone 1 is listed, so after one step Forest0 is hidden and Mountain1 kept. The main
        // camera also takes the view object's position and 45-degree pitch.
        view.AddComponent<ZoneVisibilityManager>().activeZoneNumbers = new[] { 1 };
        Host.Step();
        Assert.False(Find("Forest0").activeSelf);
        Assert.True(Find("Mountain1").activeSelf);
        Assert.Equal(view.transform.position, Camera.main.transform.position);
        Assert.Equal(45f, Camera.main.transform.eulerAngles.x, 3);
    }
}

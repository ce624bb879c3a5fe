/*
 * Drives the fight scene through a test host and checks it: section changes and the end-of-level
 * sequence, camera following, graphics levels, fog, the intro overlay, zone background loading,
 * the exit menu and the direction pad. Each class starts a fight in its constructor. Tests then
 * move time and input with scripted commands passed to Do ("wait", "press", "axis", "tap"), place
 * fighters directly, and read back scene objects, statics, the current scene name and the captured
 * Errors and Log.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SectionTests : FightTest
{
    public SectionTests() { StartFight(); }

    /// <summary>
    /// Reads the private currentSection field of the scene's FightManager on every access, so it
    /// always shows the manager's live value.
    /// </summary>
    static int Section { get { return Private<int>(Object.FindObjectOfType<FightManager>(), "currentSection"); } }

    /// <summary>
    /// Marks the winner, teleports it to x on the ground, then waits 0.1 s so the scene's scripts
    /// can react to the new position.
    /// </summary>
    void WinAndReach(Fighter winner, float x)
    {
        FightManager.SetWinner(winner);
        winner.transform.position = new Vector3(x, 0, 0);
        Do("wait 0.1");
    }

    [Fact]
    public void WinnerReachingTheSectionEdgeMovesTheFightOn()
    {
        // The old F2 is kept because F2 later returns a different fighter; the NotEqual check
        // relies on that to prove a new opponent was spawned.
        Fighter loser = F2;
        WinAndReach(F1, 49.3f);
        Assert.Equal(1, Section);
        Assert.True(Camera.main.transform.position.x > 45f);
        Assert.True(loser.isDead);
        Assert.NotEqual(loser, F2);
        // The new opponent appears ahead in the next section, between x 50 and 60, while the
        // winner stays near 49 to 51.
        Assert.InRange(F2.transform.position.x, 50f, 60f);
        Assert.InRange(F1.transform.position.x, 49f, 51f);
        Assert.DoesNotContain(Errors, e => e.Contains("Exception"));
    }

    [Fact]
    public void FighterTwoWinningGoesTheOtherWay()
    {
        // Mirror case: F2 wins at the negative edge, so the section counts down to -1 and the
        // camera and the new F1 move to negative x.
        WinAndReach(F2, -49.3f);
        Assert.Equal(-1, Section);
        Assert.True(Camera.main.transform.position.x < -45f);
        Assert.InRange(F1.transform.position.x, -60f, -50f);
        Assert.DoesNotContain(Errors, e => e.Contains("Exception"));
    }

    [Fact]
    public void WinningTheLastSectionEndsTheLevelWithTheDragon()
    {
        // Two wins take the section from 0 to 1 to 2. After the last one, no opponent is spawned
        // (F2 is null) and an active end trigger sits at x 200.
        WinAndReach(F1, 49.3f);
        WinAndReach(F1, 149.3f);
        Assert.Equal(2, Section);
        Do("wait 0.1");
        Assert.Null(F2);
        GameObject end = Host.SceneObjects.First(go => go.name == "EndTrigger(Clone)" && go.activeSelf);
        Assert.Equal(200f, end.transform.position.x);
        EndDragon dragon = Host.FindAny("EndDragon(Clone)").GetComponent<EndDragon>();
        Assert.False(dragon.gameObject.activeSelf);
        // Timing chain: the dragon is still inactive before this 15 s wait and active after it. It
        // then eats F1 within 4 s, holds F1 at its mouth 0.5 s later, and the title loads after
        // 4.5 s more.
        Do("wait 15");
        Assert.True(dragon.gameObject.activeSelf);
        Assert.True(Within(4f, () => F1.isEaten));
        Do("wait 0.5");
        Assert.True(Vector3.Distance(F1.transform.position, dragon.mouth.position) < 0.5f);
        Assert.Equal("GameScene", Scene);
        Do("wait 4.5");
        Assert.Equal("TitleScene", Scene);
    }

    [Fact]
    public void TouchingTheEndTriggerLoadsTheTitleFiveSecondsLater()
    {
        WinAndReach(F1, 49.3f);
        WinAndReach(F1, 149.3f);
        Do("wait 1");
        // Placing F1 at x 199 next to the trigger at 200: the title has not loaded at 4.5 s but
        // has by 5.7 s, which brackets a delay of about five seconds.
        F1.transform.position = new Vector3(199f, 0, 0);
        Do("wait 4.5");
        Assert.Equal("GameScene", Scene);
        Do("wait 1.2");
        Assert.Equal("TitleScene", Scene);
    }

    [Fact]
    public void FighterHeldOffScreenConcedesTheLead()
    {
        FightManager.SetWinner(F1);
        Fighter f2 = F2;
        // F2 is pinned at x -30 each step. It must survive 0.9 s and be gone within another 0.3 s,
        // so removal falls between about 0.9 and 1.2 s. The if guard skips moving it once Unity
        // treats the destroyed object as false.
        Assert.False(Within(0.9f, () => { f2.transform.position = new Vector3(-30, 0, 0); return !f2; }));
        Assert.True(Within(0.3f, () => { if (f2) f2.transform.position = new Vector3(-30, 0, 0); return !f2; }));
        Assert.Equal(F1, FightManager.winningFighter);
    }

    [Fact]
    public void CameraLeadsTheWinnerAndZoomsWithTheSpread()
    {
        Do("wait 2");
        // At rest the camera sits near z -11; after Face(0.4f) and three seconds it settles near z
        // -8.
        Assert.InRange(Camera.main.transform.position.z, -11.01f, -10.9f);
        Face(0.4f);
        Do("wait 3");
        Assert.InRange(Camera.main.transform.position.z, -8.1f, -7.99f);
        // With F2 removed and F1 winning, holding right for 2 s must leave the camera x above 3
        // and above F1's x minus 1. After reversing, Within must time out, meaning the camera x
        // never drops by more than 1e-3 within one second.
        FightManager.DestroyFighter(F2);
        FightManager.SetWinner(F1);
        Do("axis Horizontal 1\nwait 2");
        float x = Camera.main.transform.position.x;
        Assert.True(x > F1.transform.position.x - 1f && x > 3f);
        Do("axis Horizontal -1");
        Assert.False(Within(1f, () => Camera.main.transform.position.x < x - 1e-3f));
    }
}

public class GameSceneTests : FightTest
{
    public GameSceneTests() { StartFight(); }

    [Fact]
    public void GraphicsLevelsSwitchWaterAndDetail()
    {
        GameObject water = Find("Water");
        MoveTexture scroll = water.GetComponent<MoveTexture>();
        // Alpha1 to Alpha3 select levels: simple water with no scrolling, bushes or grass and
        // density 0.1; reflective water scrolling at 15 fps with bushes and density 0.5; then 30
        // fps with grass, density 1 and level High.
        Do("press Alpha1");
        Assert.Equal("WaterSimple", water.renderer.material.shader.name);
        Assert.False(scroll.enabled);
        Assert.False(Find("Bushes").activeSelf || Find("Grass").activeSelf);
        Assert.Equal(0.1f, Get<Terrain>("Terrain").detailObjectDensity);
        Do("press Alpha2");
        Assert.Equal("WaterReflective", water.renderer.material.shader.name);
        Assert.True(scroll.enabled);
        Assert.Equal(15, scroll.framesPerSecond);
        Assert.True(Find("Bushes").activeSelf);
        Assert.False(Find("Grass").activeSelf);
        Assert.Equal(0.5f, Get<Terrain>("Terrain").detailObjectDensity);
        Do("press Alpha3");
        Assert.Equal(30, scroll.framesPerSecond);
        Assert.True(Find("Grass").activeSelf);
        Assert.Equal(1f, Get<Terrain>("Terrain").detailObjectDensity);
        Assert.Equal(GraphicsLevel.Level.High, Get<GraphicsLevel>("GraphicsLevel").currentLevel);
    }

    [Fact]
    public void WaterScrollsAndTheBackgroundKeepsTheCamerasX()
    {
        Vector2 offset = Find("Water").renderer.material.mainTextureOffset;
        Do("wait 0.5");
        Assert.NotEqual(offset, Find("Water").renderer.material.mainTextureOffset);
        Camera.main.transform.position += new Vector3(5, 0, 0);
        Do("wait 0.02");
        // After the camera moves 5 units, one 0.02 s wait is enough for the background's x to
        // match the camera's to three decimals.
        Assert.Equal(Camera.main.transform.position.x, Find("Background").transform.position.x, 3);
    }

    [Fact]
    public void FogComesBelowTheTriggerAndGoesAboveIt()
    {
        GradientBackground background = Camera.main.GetComponent<GradientBackground>();
        // The original top colour is saved first so the test can check that it is restored when
        // fog turns off.
        Color top = background.topColor;
        Color fogColor = Get<FogTriggerObject>("FogTriggerObject").fogColor;
        // Below the trigger (y -6) linear fog uses the trigger's colour, which also becomes the
        // background top colour, and VolumeFog is off; above it (y 2) all of these revert.
        Camera.main.transform.position = new Vector3(0, -6, -11);
        Do("wait 0.1");
        Assert.True(RenderSettings.fog);
        Assert.Equal(fogColor, RenderSettings.fogColor);
        Assert.Equal(FogMode.Linear, RenderSettings.fogMode);
        Assert.Equal(fogColor, background.topColor);
        Assert.False(Find("VolumeFog").activeSelf);
        Camera.main.transform.position = new Vector3(0, 2, -11);
        Do("wait 0.1");
        Assert.False(RenderSettings.fog);
        Assert.Equal(FogMode.ExponentialSquared, RenderSettings.fogMode);
        Assert.Equal(top, background.topColor);
        Assert.True(Find("VolumeFog").activeSelf);
    }

    [Fact]
    public void IntroOverlaySlidesOffWhenGoIsTapped()
    {
        GameObject intro = Find("LevelIntroOverlay");
        Assert.True(intro.activeSelf);
        Assert.True(GameOverlayManager.isIntroSequenceRunning);
        Do("tap GoButton");
        // Go sets the MoveTo target to y 18. The overlay is still active at 0.4 s and inactive by
        // 0.6 s, and the sequence flag is cleared.
        Assert.Equal(18f, intro.GetComponent<MoveTo>().targetPosition.y);
        Do("wait 0.4");
        Assert.True(intro.activeSelf);
        Do("wait 0.2");
        Assert.False(intro.activeSelf);
        Assert.False(GameOverlayManager.isSequenceRunning);
    }

    [Fact]
    public void BackgroundLoaderLoadsTheSavedZonesBackground()
    {
        // The first load, with no saved zone, logs this error. Saving Zone as Forest0 and
        // reloading makes that zone's background prefab appear.
        Assert.Contains("error: LoadZoneBackground could not find ZoneData//ZoneBackgroundPrefab", Log);
        PlayerPrefs.SetString("Zone", "Forest0");
        Load("GameScene");
        Do("wait 0.1");
        Assert.NotNull(Find("ZoneBackgroundPrefab(Clone)"));
    }

    [Fact]
    public void ExitConfirmationInTheFightGoesBackToTheTitle()
    {
        Do("press Escape\nwait 0.1");
        Assert.True(Find("ExitConfirmationOverlay(Clone)").activeSelf);
        // Vertical -1 moves the menu selection and Attack confirms it; the test expects the title
        // scene one second later.
        Do("axis Vertical -1\nwait 0.1\npress Attack\nwait 1");
        Assert.Equal("TitleScene", Scene);
    }

    [Fact]
    public void DirectionPadGivesDirectionsWithItsDeadZone()
    {
        DirectionPad pad = GameObject.Find("Pad1").GetComponent<DirectionPad>();
        Rect r = pad.guiTexture.GetScreenRect();
        Host.MouseDown(0);
        Host.SetMousePosition(new Vector3(r.xMax - 0.01f, r.center.y));
        Do("wait 0.04");
        // The right edge of the pad gives x of about 1, which also reaches F1.horizontalInput.
        Assert.Equal(1f, pad.position.x, 2);
        Assert.Equal(1f, F1.horizontalInput, 2);

        pad.deadZone = new Vector2(0.2f, 0.2f);
        // With a 0.2 dead zone, x at 0.6 is outside it and kept, while y at 0.1 falls inside it
        // and becomes 0. With normalize on, x is rescaled as (0.6 - 0.2) / (1 - 0.2) = 0.5.
        Host.SetMousePosition(new Vector3(r.center.x + r.width / 2 * 0.6f, r.center.y + r.height / 2 * 0.1f));
        Do("wait 0.04");
        Assert.Equal(0.6f, pad.position.x, 3);
        Assert.Equal(0f, pad.position.y);
        pad.normalize = true;
        Do("wait 0.04");
        Assert.Equal(0.5f, pad.position.x, 3);
        // Releasing the mouse returns the pad position to zero.
        Host.MouseUp(0);
        Do("wait 0.04");
        Assert.Equal(Vector2.zero, pad.position);
    }
}

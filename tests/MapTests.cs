/*
 * Drives the map scene through scripted key presses, axis moves, taps and drags, then reads back
 * the level buttons, the saved records, the camera and the current scene. Each MapTests case loads
 * MapScene and waits half a second in its constructor, so every test starts from the same
 * first-visit state. ZoneRuleTests loads the same scene without that wait and calls Zone's static
 * methods directly. Progress is read mostly from the "LevelRecords" string in PlayerPrefs and the
 * static LevelButton.selectedLevelButton. Because of that, several expectations depend on the
 * exact order in which levels are finished.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
    /// <summary>
    /// Every case here begins after this half second, so the selection, the scaling and the camera
    /// glide checked on a first visit are already in place.
    /// </summary>
    public MapTests() { Load("MapScene"); Do("wait 0.5"); }

    /// <summary>
    /// Buttons are found by a "zone/level" path such as "0/2"; the order checked in
    /// LevelsAreRevealedInNumericOrder shows that zone 0 is Forest0 and zone 1 is Mountain1.
    /// </summary>
    static LevelButton Level(string path) { return Get<LevelButton>(path); }
    /// <summary>
    /// Each finished level appends one line of dash-joined fields: zone name with number, level,
    /// score and award. For example, "Forest0-2-100-0" is level 2 of Forest0 with score 100 and
    /// award 0.
    /// </summary>
    static string Records { get { return PlayerPrefs.GetString("LevelRecords"); } }

    [Fact]
    public void FirstVisitSelectsTheFirstLevel()
    {
        LevelButton first = Level("0/1");
        Assert.True(first.isButtonActive);
        Assert.Equal(first, LevelButton.selectedLevelButton);
        // The selected button is shown at scale 1.5 and oscillates; AxesAndTapsChooseLevels checks
        // that a deselected one goes back to scale 1.
        Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), first.transform.localScale);
        Assert.True(first.GetComponent<Oscillate>().enabled);
        Assert.False(Level("0/2").isButtonActive);
        Assert.True(Find("GoButton").activeSelf);
        // Objects of a zone whose first level is still locked stay hidden, while the starting
        // zone's objects are shown.
        Assert.False(Find("Mountain1/ZoneObjects").activeSelf);
        Assert.True(Find("Forest0/ZoneObjects").activeSelf);
        Assert.Equal("Forest", Get<TextMesh>("Zone Name Text").text);
        // The camera glides toward the selected button: its target shares the button's x, and
        // after the constructor's wait the camera is already within one unit of that target.
        MoveTo glide = Camera.main.GetComponent<MoveTo>();
        Assert.Equal(first.transform.position.x, glide.targetPosition.x);
        Assert.True(Vector3.Distance(Camera.main.transform.position, glide.targetPosition) < 1f);
    }

    [Fact]
    public void FinishingLevelsRecordsThemAndRevealsTheNext()
    {
        // Judging by the records that follow, Q finishes the selected level with score 0 and award
        // 0, and A finishes it with score 100.
        Do("press Q");
        Assert.Equal("Forest0-1-0-0\n", Records);
        Assert.Equal(Level("0/2"), LevelButton.selectedLevelButton);
        Do("press A");
        Assert.Equal("Forest0-1-0-0\nForest0-2-100-0\n", Records);
        Assert.Equal(Level("0/3"), LevelButton.selectedLevelButton);
        // The slide range is saved here so the test can show that unlocking Mountain1 pushes max z
        // out by more than 30.
        float maxZ = Camera.main.GetComponent<TouchSlide>().max.z;
        Assert.False(Find("Mountain1/ZoneObjects").activeSelf);
        // The third level finished is Forest0's last one. It writes 0/2's score of 100 onto that
        // button and into the total, unlocks Mountain1, selects 1/1 and raises the unlock overlay.
        Do("press Q");
        Assert.Equal("100", Level("0/2").transform.Find("ScoreText").GetComponent<TextMesh>().text);
        Assert.Equal("Score : 100", Get<TextMesh>("Total Score Text").text);
        Assert.True(Find("Mountain1/ZoneObjects").activeSelf);
        Assert.Equal(Level("1/1"), LevelButton.selectedLevelButton);
        Assert.True(Find("ZoneUnlockOverlay").activeSelf);
        Assert.True(Camera.main.GetComponent<TouchSlide>().max.z > maxZ + 30f);
        // The reveal is timed: the particles play by about 1.1 s, and by 3.1 s the overlay has
        // been sent to y 18.
        Do("wait 1.1");
        Assert.True(Get<ParticleSystem>("ZoneRevealParticles").isPlaying);
        Do("wait 2");
        Assert.Equal(18f, Get<MoveTo>("ZoneUnlockOverlay").targetPosition.y);
        // After this tap and one more Q, the records still hold exactly three lines, one per
        // Forest0 level.
        Do("tap 0/2\npress Q");
        Assert.Equal("Forest0-1-0-0\nForest0-2-100-0\nForest0-3-0-0\n", Records);
    }

    [Fact]
    public void AxesAndTapsChooseLevels()
    {
        // Two Qs leave 0/3 selected. Horizontal -1 steps back to 0/2, vertical -1 goes to 0/1 and
        // vertical +1 returns to 0/2, with each move released to 0 before the next.
        Do("press Q\npress Q\nwait 0.1");
        Do("axis Horizontal -1\nwait 0.1\naxis Horizontal 0\nwait 0.1");
        Assert.Equal(Level("0/2"), LevelButton.selectedLevelButton);
        Do("axis Vertical -1\nwait 0.1\naxis Vertical 0\nwait 0.1");
        Assert.Equal(Level("0/1"), LevelButton.selectedLevelButton);
        Assert.Equal(new Vector3(1, 1, 1), Level("0/2").transform.localScale);
        Do("axis Vertical 1\nwait 0.1\naxis Vertical 0\nwait 0.1");
        Assert.Equal(Level("0/2"), LevelButton.selectedLevelButton);
        // Tapping an unlocked button selects it and saves its level number as the string
        // "SelectedLevel". Tapping the locked 1/1 leaves both the selection and the camera target
        // on 0/3.
        Do("wait 1\ntap 0/3");
        Assert.Equal(Level("0/3"), LevelButton.selectedLevelButton);
        Assert.Equal("3", PlayerPrefs.GetString("SelectedLevel"));
        Do("tap 1/1");
        Assert.Equal(Level("0/3"), LevelButton.selectedLevelButton);
        Assert.Equal(Level("0/3").transform.position.x, Camera.main.GetComponent<MoveTo>().targetPosition.x);
    }

    [Fact]
    public void GoOpensTheLevelsDialogOrTheFight()
    {
        // With nothing finished, Go on 0/1 saves that level's dialog path and opens DialogScene.
        // After a reload and one finished level, Go leads to GameScene instead.
        Do("tap GoButton\nwait 1");
        Assert.Equal("ZoneData/0/LevelDialog1", PlayerPrefs.GetString("DialogPath"));
        Assert.Equal("DialogScene", Scene);
        Load("MapScene");
        Do("wait 0.1\npress Q\ntap GoButton\nwait 1");
        Assert.Equal("GameScene", Scene);
    }

    [Fact]
    public void ComingBackRestoresLevelsScoresAndSelection()
    {
        // Finishes 0/1 with 100 and 0/2 with 0, steps the selection back to 0/2 and starts it. The
        // test then returns through DialogScene's Go button to see what the map restores.
        Do("press A\npress Q\nwait 0.1\naxis Horizontal -1\nwait 0.1\naxis Horizontal 0\ntap GoButton\nwait 1");
        Assert.Equal("GameScene", Scene);
        Load("DialogScene");
        Do("wait 0.1\ntap GoButton\nwait 1");
        Assert.Equal("MapScene", Scene);
        Do("wait 0.1");
        Assert.Equal(Level("0/2"), LevelButton.selectedLevelButton);
        Assert.True(Level("0/3").isButtonActive);
        Assert.Equal(100, Level("0/1").score);
        Assert.Equal("Score : 100", Get<TextMesh>("Total Score Text").text);
    }

    [Fact]
    public void FinishingEveryLevelWinsTheMapOnce()
    {
        // Five Qs finish Forest0's three levels and Mountain1's first two while staying on the
        // map; the sixth finishes the last level and opens the win dialog.
        for (int i = 0; i < 5; i++) Do("press Q");
        Assert.Equal("MapScene", Scene);
        Do("press Q\nwait 1");
        Assert.Equal("DialogScene", Scene);
        Assert.Equal("WinDialog", PlayerPrefs.GetString("DialogPath"));
        Assert.Equal(1, PlayerPrefs.GetInt("HasWon"));
        // After a win, reloading the map does not open the dialog again, but W with "DialogPath"
        // cleared reopens it.
        Load("MapScene");
        Do("wait 1");
        Assert.Equal("MapScene", Scene);
        PlayerPrefs.SetString("DialogPath", "");
        Do("press W\nwait 1");
        Assert.Equal("DialogScene", Scene);
        Assert.Equal("WinDialog", PlayerPrefs.GetString("DialogPath"));
    }

    [Fact]
    public void DebugKeys()
    {
        // L takes one life, Z reveals Mountain1, and X relocks everything down to 0/1 without
        // logging "not implemented".
        Do("press L");
        Assert.Equal(LifeManager.MaxLives - 1, PlayerPrefs.GetInt("Lives"));
        Do("press Z");
        Assert.True(Find("Mountain1/ZoneObjects").activeSelf);
        Do("press Q\npress Q\npress X");
        Assert.True(Level("0/1").isButtonActive);
        Assert.False(Level("0/2").isButtonActive || Level("0/3").isButtonActive);
        Assert.Equal(Level("0/1"), LevelButton.selectedLevelButton);
        Assert.DoesNotContain(Log, l => l.Contains("not implemented"));
        // C empties the records and reloads the map, which the log shows as a second "scene:
        // MapScene" entry; once reloaded, 0/2 is locked again.
        Do("press C\nwait 1");
        Assert.Equal("", Records);
        Assert.Equal(2, Log.Count(l => l == "scene: MapScene"));
        Do("wait 0.1");
        Assert.False(Level("0/2").isButtonActive);
    }

    [Fact]
    public void LivesNeverGoBelowZero()
    {
        // Decrementing two more times than MaxLives still leaves 0 lives, so the count is clamped
        // at zero.
        for (int i = 0; i < LifeManager.MaxLives + 2; i++) LifeManager.DecrementLives();
        Assert.Equal(0, PlayerPrefs.GetInt("Lives"));
    }

    [Fact]
    public void ExitGoesToTheTitleThroughTheMapsHandler()
    {
        // Escape opens the exit confirmation, down highlights Exit and Attack confirms. The fade
        // must target TitleScene, and no log line may report that the exit event went unhandled.
        Do("press Escape\nwait 0.1\naxis Vertical -1\nwait 0.1\npress Attack");
        Assert.Equal("TitleScene", Private<string>(Object.FindObjectOfType<SceneTransitionManager>(), "sceneName"));
        Do("wait 1");
        Assert.Equal("TitleScene", Scene);
        Assert.DoesNotContain(Log, l => l.Contains("ExitConfirmationExitScene has no receiver"));
    }

    [Fact]
    public void DragsPanAndZoomTheCameraWithinRange()
    {
        // A drag names its start and end screen points. Dragging 200 pixels to the left moves the
        // camera more than 5 units right, and repeated drags stop exactly at the slide's max x.
        Do("wait 2");
        Vector3 start = Camera.main.transform.position;
        Do("drag 500 300 300 300");
        Assert.True(Camera.main.transform.position.x > start.x + 5f);
        for (int i = 0; i < 5; i++) Do("drag 500 300 100 300");
        TouchSlide slide = Camera.main.GetComponent<TouchSlide>();
        Assert.Equal(slide.max.x, Camera.main.transform.position.x, 3);
        // Drags marked "right" change the camera height instead, which is held between 15 and 50
        // whichever way they go.
        for (int i = 0; i < 10; i++) Do("drag 100 100 900 700 right");
        Assert.Equal(50f, Camera.main.transform.position.y, 3);
        for (int i = 0; i < 10; i++) Do("drag 900 700 100 100 right");
        Assert.Equal(15f, Camera.main.transform.position.y, 3);
    }

    [Fact]
    public void MapCharactersFollowTheSelectedLevel()
    {
        Transform bouncy = Find("BouncyCharacter").transform, animal = Find("AnimalCharacter").transform;
        Vector3 target = LevelButton.selectedLevelButton.transform.position;
        // Distance is measured on the ground plane only, x and z, so the characters' height does
        // not count.
        float Flat(Transform t) { return Vector2.Distance(new Vector2(t.position.x, t.position.z), new Vector2(target.x, target.z)); }
        float b = Flat(bouncy), a = Flat(animal);
        Do("wait 3");
        Assert.True(Flat(bouncy) < b - 1f);
        Assert.True(Flat(animal) < a - 1f);
        // After 8 s the animal is within 4.5 units and is no longer walking.
        Do("wait 5");
        Assert.True(Flat(animal) <= 4.5f);
        Assert.True(animal.GetComponent<Animator>().GetBool("idle") || !animal.GetComponent<Animator>().GetBool("walk"));
        // Three Qs finish Forest0 and select 1/1; right after that, both characters are still
        // within 19.5 units of the new target.
        Do("press Q\npress Q\npress Q\nwait 0.1");
        Assert.Equal(Level("1/1"), LevelButton.selectedLevelButton);
        target = LevelButton.selectedLevelButton.transform.position;
        Assert.True(Flat(bouncy) <= 19.5f && Flat(animal) <= 19.5f);
        Assert.DoesNotContain(Errors, e => e.Contains("MAP CHARACTER"));
    }
}

public class ZoneRuleTests : GameTest
{
    /// <summary>
    /// There is no wait here; the tests that need the map started wait on their own.
    /// </summary>
    public ZoneRuleTests() { Load("MapScene"); }

    [Fact]
    public void RecordsAreParsedWithOrWithoutATime()
    {
        Do("wait 0.1");
        // Score 250 and award 3 activate the button and show AwardQuad coloured with
        // AwardColors[2], so award n takes index n - 1.
        Zone.SetCompletedLevel("Forest0-2-250-3");
        LevelButton two = Get<LevelButton>("0/2");
        Assert.True(two.isButtonActive);
        Assert.Equal(250, two.score);
        Assert.Equal(3, two.award);
        Assert.True(two.transform.Find("AwardQuad").gameObject.activeSelf);
        Assert.Equal(MapScene.AwardColors[2], two.transform.Find("AwardQuad").renderer.material.color);
        // An optional fifth field is a time: 12.5 is stored, and ScoreText shows it with two
        // decimals as "12.50". Recording a Mountain1 level also shows that zone's objects.
        Zone.SetCompletedLevel("Mountain1-3-0-1-12.5");
        LevelButton three = Get<LevelButton>("1/3");
        Assert.Equal(12.5f, three.time);
        Assert.Equal("12.50", three.transform.Find("ScoreText").GetComponent<TextMesh>().text);
        Assert.True(Find("Mountain1/ZoneObjects").activeSelf);
        // A record with too few fields, or one naming an unknown zone, is logged as an error
        // rather than thrown.
        Zone.SetCompletedLevel("Forest0-2");
        Assert.Contains(Errors, e => e.Contains("invalid record [Forest0-2]"));
        Zone.SetCompletedLevel("Desert7-1-0-0");
        Assert.Contains(Errors, e => e.Contains("Zone not found: Desert7"));
    }

    [Fact]
    public void ZoneNamesAndNumbers()
    {
        // ExtractNumberString keeps only the first run of digits, giving "12" from "Zone12b4".
        // With no digits at all, ExtractNumberInt throws FormatException.
        Assert.Equal("Forest", Zone.ExtractName("Forest3"));
        Assert.Equal("12", Zone.ExtractNumberString("Zone12b4"));
        Assert.Equal(12, Zone.ExtractNumberInt("Zone12b4"));
        Assert.Equal("", Zone.ExtractNumberString("Forest"));
        Assert.Throws<System.FormatException>(() => Zone.ExtractNumberInt("Forest"));
    }

    [Fact]
    public void LevelsAreRevealedInNumericOrder()
    {
        // Copies of level 3 named "10" and "9" are added in that order. Selection must then run 3,
        // 9, 10, which is neither child order nor string order (where "10" sorts before "3").
        Transform zoneOne = Find("ZoneLevels/1").transform;
        foreach (string name in new[] { "10", "9" })
        {
            GameObject level = Object.Instantiate(Find("ZoneLevels/1/3")) as GameObject;
            level.name = name;
            level.transform.parent = zoneOne;
        }
        // Five Qs walk Forest0 and then Mountain1 from its first level, so the next three
        // selections are the reordered tail.
        Do("wait 0.1\npress Z\ntap 1/1");
        string order = "";
        for (int i = 0; i < 5; i++)
        {
            order += LevelButton.selectedLevelButton.parentZone.name + ":" + LevelButton.selectedLevelButton.name + " ";
            Do("press Q");
        }
        Assert.Equal("Forest0:1 Forest0:2 Forest0:3 Mountain1:1 Mountain1:2 ", order);
        for (int i = 0; i < 3; i++) { order += LevelButton.selectedLevelButton.name + " "; Do("press Q"); }
        Assert.EndsWith("3 9 10 ", order);
    }
}

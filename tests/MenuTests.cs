/*
 * Checks the title, level-select and dialog scenes by loading each one and driving it with taps,
 * key presses and axis moves. Results are read from scene objects, PlayerPrefs and the host's
 * records of opened URLs, quits and loaded scenes. Most title tests first wait 3 seconds, until
 * the intro has finished. The highlighted menu entry is read from GUITexture colour, where white
 * marks the selected entry.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// One menu step down: push the vertical axis, wait, release it and wait again.
    /// </summary>
    const string Down = "axis Vertical -1\nwait 0.1\naxis Vertical 0\nwait 0.1";

    public MenuTests() { Load("TitleScene"); }

    [Fact]
    public void TitleIntroShowsSplitScreensTitleAndPlaysMusic()
    {
        // At 0.5 s the split screens are hidden and no music plays; by 3 s all four intro parts
        // are shown and the music has started.
        Do("wait 0.5");
        Assert.False(Find("SplitScreen1").activeSelf);
        Assert.False(Get<AudioSource>("MusicButton").isPlaying);
        Do("wait 2.5");
        foreach (string name in new[] { "SplitScreen1", "SplitScreen2", "SplitScreen3", "TitleGraphics" }) Assert.True(Find(name).activeSelf, name);
        Assert.True(Get<AudioSource>("MusicButton").isPlaying);
    }

    [Fact]
    public void OnePlayerGameAtChosenDifficulty()
    {
        // Attack on the first entry swaps the top menu for the difficulty buttons. One step down
        // and Attack then save one player at AI level 2 and load LevelSelect.
        Do("wait 3\npress Attack");
        Assert.True(Find("EasyButton").activeSelf);
        Assert.False(Find("OnePlayerButton").activeSelf);
        Do(Down + "\npress Attack");
        Assert.Equal(1, PlayerPrefs.GetInt("Players"));
        Assert.Equal(2, PlayerPrefs.GetInt("AILevel"));
        Do("wait 1");
        Assert.Equal("LevelSelect", Scene);
    }

    [Fact]
    public void TwoPlayerGame()
    {
        // The second entry saves two players with AI level 0.
        Do("wait 3\n" + Down + "\npress Attack\nwait 1");
        Assert.Equal(2, PlayerPrefs.GetInt("Players"));
        Assert.Equal(0, PlayerPrefs.GetInt("AILevel"));
        Assert.Equal("LevelSelect", Scene);
    }

    [Fact]
    public void ControlsOverlayShowsAndJumpHidesIt()
    {
        // The third entry opens the controls overlay and hides the title and the music button;
        // Jump restores both.
        Do("wait 3\n" + Down + "\n" + Down + "\npress Attack");
        Assert.True(Find("ControlsOverlay").activeSelf);
        Assert.False(Find("TitleGraphics").activeSelf);
        Assert.False(Find("MusicButton").activeSelf);
        Do("press Jump");
        Assert.False(Find("ControlsOverlay").activeSelf);
        Assert.True(Find("TitleGraphics").activeSelf);
        Assert.True(Find("MusicButton").activeSelf);
    }

    [Fact]
    public void MusicButtonTurnsMusicOffAndOn()
    {
        // Horizontal +1 from the first entry reaches the music button, and Attack there stops the
        // music; a tap on the button starts it again.
        Do("wait 3\naxis Horizontal 1\nwait 0.1\naxis Horizontal 0\nwait 0.1\npress Attack");
        Assert.False(Get<AudioSource>("MusicButton").isPlaying);
        Do("tap MusicButton");
        Assert.True(Get<AudioSource>("MusicButton").isPlaying);
    }

    [Fact]
    public void MoreGamesOpensTheStoreByTapAndByMenu()
    {
        // Tapping the button and choosing it with horizontal -1 open the same store address. Each
        // opening is recorded by the host and logged as "url: " followed by the address.
        const string url = "http://appstore.example/s?brand=Studio%20Games";
        Do("wait 3\ntap MoreGamesButton");
        Assert.Equal(new[] { url }, Host.OpenedUrls);
        Do("axis Horizontal -1\nwait 0.1\naxis Horizontal 0\nwait 0.1\npress Attack");
        Assert.Equal(new[] { url, url }, Host.OpenedUrls);
        Assert.Contains("url: " + url, Log);
    }

    [Fact]
    public void SettingsButtonTogglesTheOverlay()
    {
        // Each tap on the settings button flips the overlay's visibility.
        Do("wait 0.1\ntap SettingsButton");
        Assert.True(Find("SettingsOverlay(Clone)").activeSelf);
        Do("tap SettingsButton");
        Assert.False(Find("SettingsOverlay(Clone)").activeSelf);
    }

    [Fact]
    public void ExitConfirmationOnTheTitle()
    {
        // Continue starts highlighted; down moves the highlight to Exit and up moves it back.
        // Tapping Continue closes the overlay without quitting.
        Do("wait 3\npress Escape\nwait 0.1");
        Assert.True(Find("ExitConfirmationOverlay(Clone)").activeSelf);
        Assert.Equal(Color.white, Get<GUITexture>("ContinueButton").color);
        Assert.NotEqual(Color.white, Get<GUITexture>("ExitButton").color);
        Do("axis Vertical -1\nwait 0.1");
        Assert.Equal(Color.white, Get<GUITexture>("ExitButton").color);
        Do("axis Vertical 1\nwait 0.1\naxis Vertical 0");
        Assert.Equal(Color.white, Get<GUITexture>("ContinueButton").color);
        Do("tap ContinueButton");
        Assert.False(Find("ExitConfirmationOverlay(Clone)").activeSelf);
        Assert.False(Host.QuitRequested);
        // Escape twice in a row ends in a quit request and a "quit" log line.
        Do("press Escape\npress Escape");
        Assert.True(Host.QuitRequested);
        Assert.Contains("quit", Log);
    }

    [Fact]
    public void MenuIndexStaysInRange()
    {
        Do("wait 3");
        // Four steps down stop at Controls and four up stop at One Player, with no errors logged,
        // so the vertical index is clamped at both ends instead of wrapping.
        for (int i = 0; i < 4; i++) Do(Down);
        Assert.Equal(Color.white, Get<GUITexture>("ControlsButton").color);
        for (int i = 0; i < 4; i++) Do("axis Vertical 1\nwait 0.1\naxis Vertical 0\nwait 0.1");
        Assert.Equal(Color.white, Get<GUITexture>("OnePlayerButton").color);
        Assert.Empty(Errors);
    }

    [Fact]
    public void SecondFadeRequestIsIgnored()
    {
        // A fade requested while another is still running is dropped. The first target loads, and
        // afterwards only one object named SceneTransition or GoButton exists.
        SceneTransitionManager.StartFadeToNextScreen("DialogScene");
        Do("wait 0.3");
        SceneTransitionManager.StartFadeToNextScreen("LevelSelect");
        Do("wait 1");
        Assert.Equal("DialogScene", Scene);
        Assert.Single(Host.SceneObjects, go => go.name == "SceneTransition" || go.name == "GoButton");
    }

    [Fact]
    public void MoreGamesOnABarnesAndNobleDeviceOpensItsStore()
    {
        // The device model is set before reloading so the title sees it when it starts; with this
        // model, More Games opens a different store address.
        Host.SetDeviceModel("BN LLC NOOK");
        Load("TitleScene");
        Do("wait 0.1\ntap MoreGamesButton");
        Assert.Equal(new[] { "http://ebookstore.example/c/studio-games" }, Host.OpenedUrls);
    }

    [Fact]
    public void MoreGamesButtonIsRemovedOnAnAmazonSetTopBox()
    {
        // With this model the More Games button is removed from the scene entirely.
        Host.SetDeviceModel("Amazon AFTB");
        Load("TitleScene");
        Do("wait 0.1");
        Assert.Null(Find("MoreGamesButton"));
    }
}

public class LevelSelectTests : GameTest
{
    public LevelSelectTests() { Load("LevelSelect"); }

    [Fact]
    public void ChoosingALevel()
    {
        Do("wait 0.1");
        // Vertical +1 moves from the first level to the second. That shows Level2 and a
        // coming-soon marker instead of Go, and Attack there stays on LevelSelect.
        Assert.Equal("Bamboo Forest", Get<TextMesh>("LevelTitle").text);
        Do("axis Vertical 1\nwait 0.1\naxis Vertical 0\nwait 0.1");
        Assert.Equal("Mountain Pass", Get<TextMesh>("LevelTitle").text);
        Assert.True(Find("Level2").activeSelf);
        Assert.False(Find("Level1").activeSelf);
        Assert.True(Find("ComingSoonQuad").activeSelf);
        Assert.False(Find("GoQuad").activeSelf);
        Do("press Attack\nwait 1");
        Assert.Equal("LevelSelect", Scene);
        // Back on the first level, Attack loads GameScene, and Level1 is still active there.
        Do("axis Vertical -1\nwait 0.1\naxis Vertical 0\npress Attack\nwait 1");
        Assert.Equal("GameScene", Scene);
        Assert.True(Find("Level1").activeSelf);
    }

    [Fact]
    public void EscapeGoesBackToTheTitle()
    {
        Do("wait 0.1\npress Escape\nwait 1");
        Assert.Equal("TitleScene", Scene);
    }

    [Fact]
    public void TappingTheGoQuadStartsTheFight()
    {
        Do("wait 0.1\ntap GoQuad\nwait 1");
        Assert.Equal("GameScene", Scene);
    }

    [Fact]
    public void SceneLoaderKeepsOneSetOfLevels()
    {
        // Leaving LevelSelect and coming back leaves exactly one Level1 and three entries in the
        // permanent list. Assert.True(level) relies on Unity's object-to-bool conversion, which is
        // false for destroyed objects.
        Do("wait 0.1");
        Load("TitleScene");
        Load("LevelSelect");
        Do("wait 0.1");
        Assert.Single(Host.SceneObjects, go => go.name == "Level1");
        Assert.Equal(3, SceneLoader.permanentObjectList.Count);
        Assert.All(SceneLoader.permanentObjectList, level => Assert.True(level));
    }

    [Fact]
    public void DialogGoButtonGoesToTheMap()
    {
        // DialogScene's Go button leads to the map.
        Load("DialogScene");
        Do("wait 0.1\ntap GoButton\nwait 1");
        Assert.Equal("MapScene", Scene);
    }
}

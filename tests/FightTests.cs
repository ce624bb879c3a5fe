/*
 * Plays the fight scene frame by frame: Load opens a scene, Do runs newline-separated steps such
 * as waits, axis values and presses, and Host.Step advances one frame. FightTest adds fight
 * helpers over these. The tests then set inputs, place the fighters and wait before checking
 * fighter state, animator states, HUD objects and shurikens.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class FightTest : GameTest
{
    /// <summary>
    /// FightManager's fields are read on every access, so after a respawn these give the new
    /// fighter; the respawn test keeps its own reference to the old one.
    /// </summary>
    protected static Fighter F1 { get { return FightManager.fighter1; } }
    protected static Fighter F2 { get { return FightManager.fighter2; } }

    protected static void StartFight(int players = 2, int aiLevel = 0)
    {
        PlayerPrefs.SetInt("Players", players);
        PlayerPrefs.SetInt("AILevel", aiLevel);
        Load("GameScene");
        Do("wait 0.5");
    }

    /// <summary>Both fighters on the floor around x = 0, facing each other with their blade tips gap apart.</summary>
    protected static void Face(float gap)
    {
        // For gap 0.4, F1 goes to x = -1.2 and F2 to x = 1.2, 2.4 apart, so each blade tip lies 1
        // unit in front of its fighter; y is reset to 0.
        F1.transform.position = new Vector3(-gap / 2 - 1f, 0, 0);
        F2.transform.position = new Vector3(gap / 2 + 1f, 0, 0);
        Do("wait 0.1");
    }

    protected static bool InState(Fighter f, string state, int layer = 0)
    {
        // The state name must carry its layer prefix, such as Base Layer.RecoilBig or
        // Layer2.ChopHigh, because it is hashed whole and compared with the current state's
        // nameHash on that layer.
        return f.GetComponent<Animator>().GetCurrentAnimatorStateInfo(layer).nameHash == Animator.StringToHash(state);
    }

    /// <summary>Steps frame by frame, true once the condition has held on some frame.</summary>
    protected static bool Within(float seconds, System.Func<bool> condition)
    {
        // The condition is checked only after each step; with a frame time of 0.02, Within(0.5,
        // ...) runs up to 25 frames and returns at the first one where the condition holds.
        for (int i = 0; i < seconds / Host.FrameTime; i++) { Host.Step(); if (condition()) return true; }
        return false;
    }

    protected static ThrownObject Throw(Fighter f)
    {
        f.DoThrowItem();
        // The new shuriken is taken as the last one returned, so a throw made while an earlier
        // ThrownObject still exists relies on that order.
        return Object.FindObjectsOfType<ThrownObject>().Last();
    }
}

public class FightTests : FightTest
{
    [Fact]
    public void OnePlayerMatchStartsAgainstTheAiAtTheChosenDifficulty()
    {
        PlayerPrefs.SetInt("Players", 1);
        PlayerPrefs.SetInt("AILevel", 2);
        Load("GameScene");
        Host.Step();
        Assert.Equal(new Vector3(-8, 0, 0), F1.transform.position);
        Assert.InRange(F2.transform.position.x, 7.5f, 8.5f);
        Do("wait 0.1");
        Assert.True(F1.isGrounded && F2.isGrounded);
        Assert.Equal(InputSource.AI, F2.inputSource);
        FighterAI ai = F2.GetComponent<FighterAI>();
        Assert.Equal(0.7f, Private<float>(ai, "attackInterval"));
        Assert.True(Find("SinglePlayerHud").activeSelf);
        Assert.False(Find("Player1Hud").activeSelf);
        Assert.False(Find("Player2Hud").activeSelf);
    }

    [Fact]
    public void TwoPlayerMatchGivesFighterTwoToThePlayer()
    {
        StartFight();
        Assert.Equal(InputSource.Player2, F2.inputSource);
        Assert.Null(F2.GetComponent<FighterAI>());
        Assert.True(Find("Player1Hud").activeSelf);
        Assert.True(Find("Player2Hud").activeSelf);
        Assert.False(Find("SinglePlayerHud").activeSelf);
    }

    [Fact]
    public void HorizontalInputWalksThenRunsRight()
    {
        StartFight();
        float start = F1.transform.position.x;
        // The axis stays at 1 through the later waits, so walking must turn into running with no
        // further input.
        Do("axis Horizontal 1");
        Assert.True(Within(0.5f, () => F1.isWalking));
        Assert.True(Within(0.8f, () => F1.isRunning));
        Do("wait 0.5");
        Assert.Equal(90f, F1.heading);
        Assert.True(F1.transform.position.x > start + 2f);
    }

    [Fact]
    public void StanceAttackAndJump()
    {
        StartFight();
        // A 0.1 s tap of up leaves High stance, and 0.04 s after Attack the chop shows on animator
        // layer 1.
        Do("axis Vertical 1\nwait 0.1\naxis Vertical 0\nwait 0.1");
        Assert.Equal(Fighter.Stance.High, F1.stance);
        Do("press Attack\nwait 0.04");
        Assert.True(F1.isChopping);
        Assert.True(InState(F1, "Layer2.ChopHigh", 1));
        Do("wait 0.5\npress Jump\nwait 0.1");
        Assert.False(F1.isGrounded);
        Assert.True(F1.transform.position.y > 1f);
        Do("wait 1");
        Assert.True(F1.isGrounded);
        Assert.InRange(F1.transform.position.y, -0.05f, 0.05f);
    }

    [Fact]
    public void UpWithAttackThrowsAShurikenThatFlies()
    {
        StartFight();
        // Up and Attack in the same frame must throw at once, with no frame in between.
        Do("axis Vertical 1\npress Attack\naxis Vertical 0");
        ThrownObject shuriken = Object.FindObjectOfType<ThrownObject>();
        Assert.Equal(F1, shuriken.owner);
        float x = shuriken.transform.position.x;
        Do("wait 0.2");
        Assert.True(shuriken.transform.position.x > x + 2f);

        // Fighters without a CharacterController move by their rigidbody and throw the same way.
        Load("GameScene");
        FightManager manager = Object.FindObjectOfType<FightManager>();
        // The prefabs are edited after the reload and before any frame runs.
        foreach (GameObject prefab in new[] { manager.fighterPrefab1, manager.fighterPrefab2 })
        {
            Object.DestroyImmediate(prefab.GetComponent<CharacterController>());
            prefab.AddComponent<CapsuleCollider>();
        }
        Do("wait 0.5");
        Assert.Equal(F1, Throw(F1).owner);
        Assert.Equal(F2, Throw(F2).owner);
    }

    [Fact]
    public void HeldHudButtonAndPadMoveTheFighter()
    {
        StartFight();
        Do("hold RightButton1\nwait 0.2");
        Assert.Equal(1f, F1.horizontalInput);
        Do("release\nwait 0.1");
        Rect pad = GameObject.Find("Pad1").guiTexture.GetScreenRect();
        // One pixel inside the pad's left edge at its vertical middle must read as nearly full
        // left input.
        Host.SetMousePosition(new Vector3(pad.xMin + 1, pad.center.y));
        Host.MouseDown(0);
        Do("wait 0.1");
        Assert.True(F1.horizontalInput < -0.9f);
        Host.MouseUp(0);
    }

    [Fact]
    public void FightersWalkingIntoEachOtherBothRecoil()
    {
        StartFight();
        Face(3f);
        Do("axis Horizontal 1\naxis Horizontal2 -1");
        // The flags are or-ed on every frame, since one fighter may leave RecoilBig before the
        // other enters it.
        bool recoil1 = false, recoil2 = false;
        Within(1.5f, () =>
        {
            recoil1 |= InState(F1, "Base Layer.RecoilBig");
            recoil2 |= InState(F2, "Base Layer.RecoilBig");
            return recoil1 && recoil2;
        });
        Assert.True(recoil1 && recoil2);
        Assert.False(F1.isDead || F2.isDead);
    }

    [Fact]
    public void ChopInAnotherStanceKillsAndTheStrikerLeads()
    {
        StartFight();
        Face(0.4f);
        // A 0.06 s tap of up puts F1 in High stance while F2 keeps its own, so the chop kills.
        Do("axis Vertical 1\nwait 0.06\naxis Vertical 0\nwait 0.1\npress Attack\nwait 0.4");
        Assert.True(F2.isDead);
        Assert.Null(F2.GetComponent<Animator>());
        Assert.NotNull(F2.transform.Find("Root").GetComponent<Rigidbody>());
        Assert.False(F1.isDead);
        Assert.Equal(F1, FightManager.winningFighter);
        Assert.True(Find("RightArrow").activeSelf);
        Assert.False(Find("LeftArrow").activeSelf);
    }

    [Fact]
    public void KilledFighterRespawnsAboutTwoSecondsLater()
    {
        StartFight();
        F2.Die(true);
        Fighter dead = F2;
        // The same fighter must still be F2 at 1.8 s and a new, living one by 2.2 s.
        Do("wait 1.8");
        Assert.Equal(dead, F2);
        Do("wait 0.4");
        Assert.NotEqual(dead, F2);
        Assert.False(F2.isDead);
    }
}

public class CombatRuleTests : FightTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test here starts from a fresh two-player
    /// fight.
    /// </summary>
    public CombatRuleTests() { StartFight(); }

    [Fact]
    public void ChopInTheSameStanceMakesBothRecoil()
    {
        Face(0.4f);
        Do("press Attack");
        Assert.True(Within(0.4f, () => InState(F2, "Base Layer.RecoilBig")));
        // F1 may already have left RecoilBig, so its animator's RecoilBig parameter is also
        // accepted.
        Assert.True(InState(F1, "Base Layer.RecoilBig") || F1.GetComponent<Animator>().GetBool("RecoilBig"));
        Assert.False(F1.isDead || F2.isDead);
    }

    [Fact]
    public void MidSwingPassesOverACrouchingFighterAndALowSwingKillsIt()
    {
        Face(0.4f);
        Do("axis Vertical2 -1\nwait 0.6");
        Assert.True(F2.isCrouching);
        // F1 is put at x = -0.6 before each swing so both swings start from the same spot.
        F1.transform.position = new Vector3(-0.6f, 0, 0);
        Do("wait 0.1\npress Attack\nwait 0.4");
        Assert.False(F2.isDead);
        F1.transform.position = new Vector3(-0.6f, 0, 0);
        Do("wait 0.3\naxis Vertical -1\nwait 0.06\naxis Vertical 0\nwait 0.1");
        Assert.Equal(Fighter.Stance.Low, F1.stance);
        Do("press Attack\nwait 0.4");
        Assert.True(F2.isDead);
        Assert.Equal(F1, FightManager.winningFighter);
    }

    [Fact]
    public void KnockedDownFighterRecoversOnlyAfterASecond()
    {
        F1.DoKnockDown();
        Do("wait 0.1");
        Assert.True(F1.isKnockedDown);
        // Recovery is refused 0.1 s after the knock-down; a second later Attack recovers the
        // fighter instead of starting a chop.
        Assert.False(F1.RecoverFromKnockedDown());
        Do("wait 1\npress Attack\nwait 0.1");
        Assert.False(F1.isKnockedDown);
        Assert.False(F1.isChopping);
    }

    [Fact]
    public void DeadFightersInputIsForcedToZero()
    {
        F1.Die(false);
        F1.SetInput(1f, -1f);
        Assert.Equal(0f, F1.horizontalInput);
        Assert.Equal(0f, F1.verticalInput);
    }

    /// <summary>
    /// Each row is AI level, state change interval, attack interval and maximum throws.
    /// </summary>
    [Theory]
    [InlineData(1, 7f, 1f, 1)]
    [InlineData(2, 5f, 0.7f, 2)]
    [InlineData(3, 3f, 0.3f, 3)]
    public void AiDifficultyFollowsTheMenuChoice(int level, float stateInterval, float attackInterval, int maxThrows)
    {
        StartFight(1, level);
        FighterAI ai = F2.GetComponent<FighterAI>();
        Assert.Equal(stateInterval, Private<float>(ai, "stateChangeInterval"));
        Assert.Equal(attackInterval, Private<float>(ai, "attackInterval"));
        Assert.Equal(maxThrows, Private<int>(ai, "maxThrows"));
    }

    [Fact]
    public void ShurikenSticksInAWalkingFighter()
    {
        Do("axis Horizontal2 1\nwait 0.3");
        ThrownObject shuriken = Throw(F1);
        Do("wait 1");
        // The stuck shuriken's ThrownObject is destroyed, which Unity's bool conversion reports as
        // false, while the object stays under F2, found by its TrailRenderer and clone name.
        Assert.False(shuriken);
        Transform stuck = Object.FindObjectsOfType<TrailRenderer>().Select(t => t.transform).Single(t => t.name == "Shuriken(Clone)");
        Assert.Equal(F2.transform, stuck.root);
        Assert.Equal(1, Private<int>(F2, "stuckObjectCount"));
    }

    [Fact]
    public void ShurikenIsDeflectedByACrouchingFighterAndByAnIdleBlade()
    {
        Do("axis Vertical2 -1\nwait 0.6");
        ThrownObject shuriken = Throw(F1);
        GameObject thrown = shuriken.gameObject;
        Do("wait 1");
        // Deflection removes ThrownObject, unparents the object, turns on gravity and moves it to
        // NoFighterCollisions.
        Assert.False(shuriken);
        Assert.Null(thrown.transform.parent);
        Assert.True(thrown.rigidbody.useGravity);
        Assert.Equal(LayerMask.NameToLayer("NoFighterCollisions"), thrown.layer);

        Do("axis Vertical2 0\nwait 0.5");
        thrown = Throw(F1).gameObject;
        Do("wait 1");
        Assert.Null(thrown.transform.parent);
        Assert.True(thrown.rigidbody.useGravity);
        Assert.Equal(0, Private<int>(F2, "stuckObjectCount"));
    }

    [Fact]
    public void ShurikenSticksInAWallAndExpiresInTheAir()
    {
        GameObject wall = Scenes.Obj("Wall", null, 0, 1, 0);
        Scenes.Box(wall, new Vector3(1, 4, 4));
        ThrownObject shuriken = Throw(F1);
        GameObject thrown = shuriken.gameObject;
        Do("wait 0.6");
        // Stuck in the wall, the shuriken loses its ThrownObject but stays as a kinematic object
        // with its collider off.
        Assert.False(shuriken);
        Assert.True(thrown);
        Assert.True(thrown.rigidbody.isKinematic);
        Assert.False(thrown.collider.enabled);

        // With the wall and F2 gone the second throw hits nothing, so its lifetime must lie
        // between 2.9 s and 3.1 s.
        Object.Destroy(wall);
        FightManager.DestroyFighter(F2);
        Do("wait 0.4");
        thrown = Throw(F1).gameObject;
        Do("wait 2.9");
        Assert.True(thrown);
        Do("wait 0.2");
        Assert.False(thrown);
    }
}

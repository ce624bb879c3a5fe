/*
 * Runs a two-fighter side-scrolling match. It spawns both fighters and reads each human player's
 * keyboard, joystick and on-screen controls, then every frame moves the camera, enforces the
 * screen-edge limits and checks whether play should advance to the next section. Update calls the
 * input, heading, arrow, offscreen and camera steps in that order, and the camera step then
 * recomputes the screen edges, constrains the fighters and checks the section boundary. The
 * current winner, the section bounds, the screen edges and the fighter instances are static, so
 * other scripts can call SetWinner, IncrementSection, DecrementSection and DestroyFighter without
 * a reference; those methods rely on instance, set in Awake. Crossing sectionCount sections in one
 * direction ends the level and loads the title scene after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FightManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake; the static methods below reach inspector fields and instance methods through
    /// it, so this component must have awoken in the scene before any of them is called.
    /// </summary>
    private static FightManager instance;

    public bool showDebug;

    /// <summary>
    /// Prefabs for the two fighters; SpawnFighter1 and SpawnFighter2 instantiate a fresh copy each
    /// time they run, including on respawn and on a section change.
    /// </summary>
    public GameObject fighterPrefab1;
    public GameObject fighterPrefab2;

    /// <summary>
    /// Overwritten by every spawn call and set to null by DoEndLevel and DestroyFighter; being
    /// static, they keep their values from one scene load to the next.
    /// </summary>
    private static GameObject fighterInstance1;
    private static GameObject fighterInstance2;

    public static Fighter fighter1
    {
        get
        {
            // Resolved on every access rather than cached; once the object is destroyed, Unity's
            // overloaded null comparison makes this return null, which is why callers test
            // fighter1 before using it.
            return fighterInstance1 == null ? null : fighterInstance1.GetComponent<Fighter>();
        }
    }
    public static Fighter fighter2
    {
        get
        {
            return fighterInstance2 == null ? null : fighterInstance2.GetComponent<Fighter>();
        }
    }

    //Move fighter textures:
    public Material fighter1Material;
    public Material fighter2Material;

    /// <summary>
    /// With the defaults, section i gets gates at ±(50 + 100i), so two sections give gates at ±50
    /// and ±150 and end triggers at ±200, all built in Start.
    /// </summary>
    public float sectionWidth = 100f;
    public int sectionCount = 2;

    public GameObject sectionGatePrefab;
    public GameObject endTriggerPrefab;

    private GameObject leftArrow;
    private GameObject rightArrow;

    private GameObject leftEdgeCollider;
    private GameObject rightEdgeCollider;

    public Weapon weaponPrefab;

    /// <summary>
    /// Stays -1 while no joystick name matches the remote; otherwise it holds the index of the last
    /// match, and that index decides whether the remote drives player 1 (index 0) or player 2
    /// (index 1).
    /// </summary>
    private int fireTvRemoteIndex = -1;

    /// <summary>
    /// Null while neither fighter leads. Only the winner can pull the camera along and open the
    /// next section: fighter1 moves rightwards, fighter2 leftwards.
    /// </summary>
    public static Fighter winningFighter { get; private set; }

    /// <summary>
    /// Signed count of sections crossed, positive when fighter1 has pushed right and negative for
    /// fighter2; reaching +sectionCount or -sectionCount ends the level.
    /// </summary>
    private static int currentSection;

    public AudioClip startSound;
    public AudioClip sectionChangeSound;
    public AudioClip winSectionSound;

    private static GameObject rightEnd;
    private static GameObject leftEnd;

    /// <summary>
    /// Found by name in FindHudButtons; each stays null when its scene object is missing.
    /// </summary>
    private Button attackButton1;
    private Button jumpButton1;

    private Button upButton1;
    private Button downButton1;
    private Button leftButton1;
    private Button rightButton1;

    private Button attackButton2;
    private Button jumpButton2;

    private Button upButton2;
    private Button downButton2;
    private Button leftButton2;
    private Button rightButton2;

    /// <summary>
    /// On-screen direction pads; UpdateFighterInput uses a pad's position only on an axis where it
    /// is non-zero.
    /// </summary>
    private DirectionPad pad1;
    private DirectionPad pad2;

    public GameObject singlePlayerHud;
    public GameObject player1Hud;
    public GameObject player2Hud;

    private GraphicsLevel graphicsLevel;

    /// <summary>
    /// Recomputed from scratch in every UpdateCamera call, then clamped to the current section.
    /// </summary>
    private float cameraTargetX;

    private int players = 2;
    private int aiLevel = 1;

    public bool useAiForPlayer2 = false;

    /// <summary>
    /// Seconds each fighter has spent outside the current screen x range. More than one second
    /// makes the opponent the winner and removes the fighter.
    /// </summary>
    private static float offscreenTime1 = 0f;
    private static float offscreenTime2 = 0f;

    /// <summary>
    /// Margin before the section edge: with sectionMax 50, a winning fighter1 triggers the next
    /// section once it reaches x ≥ 49.25.
    /// </summary>
    private float sectionBuffer = 0.75f;

    /// <summary>
    /// World x of the left and right screen edges on the z = 0 plane. They are recomputed from the
    /// camera each frame and read by the edge constraints, the offscreen timers and spawn
    /// placement.
    /// </summary>
    public static float leftScreenX { get; private set; }
    public static float rightScreenX { get; private set; }

    public GameObject hitParticles;

    public float respawnDelay = 2f;

    /// <summary>
    /// Stop a second respawn coroutine from starting while one is already waiting out respawnDelay.
    /// </summary>
    private bool isFighter1Respawning = false;
    private bool isFighter2Respawning = false;

    // used for Update Camera:
    private static bool isAtWinScreen = false; // set to true when we've won and stay there with flying dragon.

    // ============================================================================
    void Awake() {
        instance = this;

        Application.targetFrameRate = -1;
        // Awake runs before Start, so these values exist when Start spawns the fighters. Spawning
        // therefore first places fighter1 at -99 and fighter2 at 99, and Start then moves both.
        leftScreenX = -100f; // set this to something out of the way, gets updated before fighters ever move as offscreen.
        rightScreenX = 100f;

        // remove any rogue fighters
        Fighter[] fighters = GameObject.FindObjectsOfType<Fighter>();
        // Destroyed immediately rather than at the end of the frame, so only the two fighters
        // spawned in Start remain.
        foreach (Fighter fighter in fighters) {
            DestroyImmediate(fighter.gameObject);
        }
    }

    // ============================================================================
    void Start() {
        Camera.main.transparencySortMode = TransparencySortMode.Perspective;

        // Statics keep their values across scene loads, so the win flag, offscreen timers and
        // section counter from an earlier match are reset here.
        isAtWinScreen = false;

        offscreenTime1 = 0f;
        offscreenTime2 = 0f;
        currentSection = 0;

        // PlayerPrefs.GetInt returns 0 for a missing key. With no saved setting the else branch
        // runs and both fighters are human-controlled, and an aiLevel of 0 falls through to easy
        // in SpawnFighter2.
        players = PlayerPrefs.GetInt("Players");
        aiLevel = PlayerPrefs.GetInt("AILevel");

        if (players == 1) {
            useAiForPlayer2 = true;
            singlePlayerHud.SetActive(true);
            player1Hud.SetActive(false);
            player2Hud.SetActive(false);
        } else {
            useAiForPlayer2 = false;
            singlePlayerHud.SetActive(false);
            player1Hud.SetActive(true);
            player2Hud.SetActive(true);
        }

        // Create fighters:
        SpawnFighter1();
        // Must follow SpawnFighter1, because SpawnFighter2 turns fighter2 to look at
        // fighterInstance1, which has to exist already.
        SpawnFighter2();

        // Kludge to force a light collider update on the fighter before we set heading (which affects heading to move to).
        fighter1.transform.position = new Vector3(-8f, 2f, 0f);
        // GetHeightAtPosition ignores the y it is given and casts down from y = 10, so fighter1
        // lands on the floor below x = -8 whatever temporary height was set on the line before.
        fighter1.transform.position = new Vector3(-8f, GetHeightAtPosition(fighter1.transform.position), 0f);

        // Mirrors fighter1 at x = 8.
        fighter2.transform.position = new Vector3(8f, 2f, 0f);
        fighter2.transform.position = new Vector3(8f, GetHeightAtPosition(fighter2.transform.position), 0f);

        // Arrows:
        leftArrow = GameObject.Find("LeftArrow");
        // These scene objects must exist: UpdateGoArrows and UpdateEdgeColliders use the arrows
        // and edge colliders every frame without a check.
        rightArrow = GameObject.Find("RightArrow");

        // Edge Colliders
        leftEdgeCollider = GameObject.Find("LeftEdgeCollider");
        rightEdgeCollider = GameObject.Find("RightEdgeCollider");

        // SETUP SECTIONS:
        sectionMin = -sectionWidth / 2f;
        // With the default width of 100, section 0 spans [-50, 50]; IncrementSection and
        // DecrementSection shift both bounds by one width.
        sectionMax = sectionWidth / 2f;

        for (int i = 0; i < sectionCount; i++) {
            // Gates for section i go at ±(sectionWidth/2 + i·sectionWidth); with width 100 and i =
            // 1 that is x = ±150.
            float xAxisOffset = sectionWidth / 2f + (i * sectionWidth);

            GameObject gate = Instantiate(sectionGatePrefab) as GameObject;
            gate.transform.position = new Vector3(xAxisOffset, 0f, 0f);

            gate = Instantiate(sectionGatePrefab) as GameObject;
            gate.transform.position = new Vector3(-xAxisOffset, 0f, 0f);
        }

        // With the defaults endX is 200. Both end triggers start inactive, and the section methods
        // activate the one on the winner's side once the last section is crossed.
        float endX = sectionCount * sectionWidth;

        rightEnd = Instantiate(endTriggerPrefab) as GameObject;
        rightEnd.transform.position = new Vector3(endX, 0f, 0f);
        rightEnd.SetActive(false);

        leftEnd = Instantiate(endTriggerPrefab) as GameObject;
        leftEnd.transform.position = new Vector3(-endX, 0f, 0f);
        leftEnd.SetActive(false);
        // SECTIONS END

        winningFighter = null;

        if (startSound) {
            AudioSource.PlayClipAtPoint(startSound, new Vector3(0, 0, 0));
        }

        // Must run before the first Update, which reads these references through
        // UpdateFighterInput.
        FindHudButtons();

        // On web-player builds, in the Windows editor, or on a device whose model string contains
        // both checked substrings, every touch HUD is hidden, overriding the choice made above.
        if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.WindowsEditor || (SystemInfo.deviceModel.Contains("Amazon") && SystemInfo.deviceModel.Contains("AFT"))) {
            singlePlayerHud.SetActive(false);
            player1Hud.SetActive(false);
            player2Hud.SetActive(false);
        }

        // Find Fire TV remote if it's connected, we need to know the Joystick index to evaluate for input:
        for (int i = 0; i < Input.GetJoystickNames().Length; i++) {
            // Names are lower-cased before matching. The loop does not stop at the first match, so
            // if several joysticks match, the highest index wins.
            if (Input.GetJoystickNames()[i].ToLower().Contains("amazon fire tv remote")) {
                fireTvRemoteIndex = i;
            }
        }

        // Used by the 1/2/3 key shortcuts in UpdateInput.
        graphicsLevel = GameObject.FindObjectOfType<GraphicsLevel>();
    }

    // ============================================================================
    private void FindHudButtons() {
        // Each control is looked up by its scene name and left null when missing. The direction
        // buttons and pads are null-checked where they are read.
        GameObject buttonObject = GameObject.Find("AttackButton1");

        if (buttonObject) {
            attackButton1 = buttonObject.GetComponent<Button>();
        }

        buttonObject = GameObject.Find("JumpButton1");
        if (buttonObject) {
            jumpButton1 = buttonObject.GetComponent<Button>();
        }

        buttonObject = GameObject.Find("UpButton1");
        if (buttonObject) {
            upButton1 = buttonObject.GetComponent<Button>();
        }
        buttonObject = GameObject.Find("DownButton1");
        if (buttonObject) {
            downButton1 = buttonObject.GetComponent<Button>();
        }
        buttonObject = GameObject.Find("LeftButton1");
        if (buttonObject) {
            leftButton1 = buttonObject.GetComponent<Button>();
        }
        buttonObject = GameObject.Find("RightButton1");
        if (buttonObject) {
            rightButton1 = buttonObject.GetComponent<Button>();
        }

        buttonObject = GameObject.Find("AttackButton2");

        if (buttonObject) {
            attackButton2 = buttonObject.GetComponent<Button>();
        }

        buttonObject = GameObject.Find("JumpButton2");
        if (buttonObject) {
            jumpButton2 = buttonObject.GetComponent<Button>();
        }

        buttonObject = GameObject.Find("UpButton2");
        if (buttonObject) {
            upButton2 = buttonObject.GetComponent<Button>();
        }
        buttonObject = GameObject.Find("DownButton2");
        if (buttonObject) {
            downButton2 = buttonObject.GetComponent<Button>();
        }
        buttonObject = GameObject.Find("LeftButton2");
        if (buttonObject) {
            leftButton2 = buttonObject.GetComponent<Button>();
        }
        buttonObject = GameObject.Find("RightButton2");
        if (buttonObject) {
            rightButton2 = buttonObject.GetComponent<Button>();
        }
        buttonObject = GameObject.Find("Pad1");
        if (buttonObject) {
            pad1 = buttonObject.GetComponent<DirectionPad>();
        }
        buttonObject = GameObject.Find("Pad2");
        if (buttonObject) {
            pad2 = buttonObject.GetComponent<DirectionPad>();
        }
    }

    // ============================================================================
    void Update() {
        // Input runs first so that headings and the fighters see this frame's input.
        // UpdateOffscreen runs before UpdateCamera, so the zoom check reads this frame's timers.
        UpdateInput();
        UpdateHeadings();

        UpdateGoArrows();

        UpdateOffscreen();
        UpdateCamera();

        // Respawn a killed player after a short delay.
        if (fighter1 && fighter1.isDead) {
            // The win screen blocks respawning. The flag stops a new coroutine from starting every
            // frame while the previous one is still waiting.
            if (!isAtWinScreen && !isFighter1Respawning) {
                // A dead winner loses the lead, so the camera stops following it and no section
                // can open for it.
                if (winningFighter == fighter1) {
                    SetWinner(null); // prevent camera constraining one character after other character already scored.
                }
                StartCoroutine(RespawnFighter1());
        }
        }

        if (fighter2 && fighter2.isDead ) {
            if (!isAtWinScreen && !isFighter2Respawning) {
                if (winningFighter == fighter2) {
                    SetWinner(null); // prevent camera constraining one character after other character already scored.
                }
                StartCoroutine(RespawnFighter2());
        }
        }
    }

    private void UpdateInput() {
        // Checked with GetKey, so holding one of these keys calls SetLevel on every frame it is
        // held.
        if (Input.GetKey(KeyCode.Alpha1)) {
            graphicsLevel.SetLevel(GraphicsLevel.Level.Low);
        }
        if (Input.GetKey(KeyCode.Alpha2)) {
            graphicsLevel.SetLevel(GraphicsLevel.Level.Medium);
        }
        if (Input.GetKey(KeyCode.Alpha3)) {
            graphicsLevel.SetLevel(GraphicsLevel.Level.High);
        }

        UpdateFighterInput(fighter1);
        UpdateFighterInput(fighter2);
    }

    /// <summary>
    /// Builds one frame of input for a human-controlled fighter. Each later source replaces the
    /// earlier one: stick axes, then arrow axes, then a non-zero pad position, then held on-screen
    /// buttons. Missing, dead and AI-controlled fighters are skipped.
    /// </summary>
    private void UpdateFighterInput(Fighter fighter) {
        bool attack = false;
        bool jump = false;

        if (!fighter) {
            return;
        }

        if (fighter.isDead) {
            return;
        }

        if (fighter.inputSource == InputSource.AI) {
            return;
        }

        float horizontalInput = 0f;
        float verticalInput = 0f;

        // Attack and jump fire only on the frame a key goes down or a button is tapped, not while
        // held.
        attack = false;
        jump = false;

        if (fighter.inputSource == InputSource.Player1) {
            horizontalInput = Input.GetAxis("Horizontal");
            verticalInput = Input.GetAxis("Vertical");

            // With the remote as joystick 0, player 1's arrow axes replace the stick axes
            // outright, even when they read zero.
            if (fireTvRemoteIndex == 0) {
                horizontalInput = Input.GetAxis("HorizontalArrows");
                verticalInput = Input.GetAxis("VerticalArrows");
            }

            if (pad1) {
                // A centred pad reads 0 on that axis and leaves the earlier value in place.
                if (pad1.position.x != 0f) {
                    horizontalInput = pad1.position.x;
                }
            }

            if (pad1) {
                if (pad1.position.y != 0f) {
                    verticalInput = pad1.position.y;
                }
            }

            // UI BUTTONS:
            if (leftButton1 && leftButton1.IsHeld()) {
                horizontalInput = -1f;
            }

            // Checked after left, so holding both buttons gives 1; in the same way down, checked
            // after up, gives -1.
            if (rightButton1 && rightButton1.IsHeld()) {
                horizontalInput = 1f;
            }

            if (upButton1 && upButton1.IsHeld()) {
                verticalInput = 1f;
            }

            if (downButton1 && downButton1.IsHeld()) {
                verticalInput = -1f;
            }

            // A key press or an on-screen tap sets the same flag, so both count as one attack.
            if (Input.GetButtonDown("Attack") || attackButton1.IsTapped()) {
                attack = true;
            }

            if (fireTvRemoteIndex == 0 && Input.GetButtonDown("JumpFireRemote")) {
                jump = true;
            }

            if (Input.GetButtonDown("Jump") || jumpButton1.IsTapped()) {
                jump = true;
            }
        }

        if (fighter.inputSource == InputSource.Player2) {
            horizontalInput = Input.GetAxis("Horizontal2");
            verticalInput = Input.GetAxis("Vertical2");

            // Use arrows for player 2:
            if (fireTvRemoteIndex == -1 || fireTvRemoteIndex == 1) {
                // Player 2 uses the arrow axes only when no remote was found or the remote is
                // joystick 1, and only when they are non-zero, so an idle arrow axis doesn't
                // cancel the stick.
                if (Input.GetAxis("HorizontalArrows") != 0f) {
                    horizontalInput = Input.GetAxis("HorizontalArrows");
                }

                if (Input.GetAxis("VerticalArrows") != 0f) {
                    verticalInput = Input.GetAxis("VerticalArrows");
                }
            }

            if (pad2) {
                if (pad2.position.x != 0f) {
                    horizontalInput = pad2.position.x;
                }
            }

            if (pad2) {
                if (pad2.position.y != 0f) {
                    verticalInput = pad2.position.y;
                }
            }

            // UI BUTTONS:
            if (leftButton2 && leftButton2.IsHeld()) {
                horizontalInput = -1f;
            }

            if (rightButton2 && rightButton2.IsHeld()) {
                horizontalInput = 1f;
            }

            if (upButton2 && upButton2.IsHeld()) {
                verticalInput = 1f;
            }

            if (downButton2 && downButton2.IsHeld()) {
                verticalInput = -1f;
            }

            if (Input.GetButtonDown("Attack2") || attackButton2.IsTapped()) {
                attack = true;
            }

            if (fireTvRemoteIndex == 1 && Input.GetButtonDown("JumpFireRemote")) {
                jump = true;
            }

            if (Input.GetButtonDown("Jump2") || jumpButton2.IsTapped()) {
                jump = true;
            }
        }

        if (attack) {
            // If the attack is spent getting up, the method returns before the jump, the debug
            // keys and SetInput are handled this frame.
            if (fighter.RecoverFromKnockedDown()) {
                return;
            }

            // An attack while up is held past 0.1 throws instead: vertical 0.5 throws, 0.05
            // attacks.
            if (verticalInput > 0.1f) {
                fighter.DoThrowItem();
            } else {
                fighter.DoAttack();
            }
        }

        if (jump) {
            // A jump while knocked down is spent getting up instead, and SetInput is skipped for
            // this frame.
            if (fighter.isKnockedDown) {
                jump = false;
                fighter.RecoverFromKnockedDown();
                return;
            }

            fighter.DoJump();
        }

        // These keys act on every human fighter this method runs for, so in two-player mode one
        // press reaches both fighters.
        if (Input.GetKeyDown(KeyCode.C)) {
            fighter.DoWave();
        }

        if (Input.GetKeyDown(KeyCode.V)) {
            fighter.DoKnockDown();
        }

        if (Input.GetKeyDown(KeyCode.X)) {
            fighter.DoThrowItem();
        }

        // Reached only when none of the early returns above fired.
        fighter.SetInput(horizontalInput, verticalInput);
    }

    // ============================================================================
    private void UpdateOffscreen() {
        // Any frame spent back inside the screen, or a missing fighter, resets the timer to zero.
        if (fighter1) {
            if (fighter1.transform.position.x < leftScreenX || fighter1.transform.position.x > rightScreenX) {
                offscreenTime1 += Time.deltaTime;
            } else {
                offscreenTime1 = 0f;
            }
        } else {
            offscreenTime1 = 0f;
        }

        // At 60 fps the timer passes 1 after about 61 consecutive offscreen frames. It can only
        // exceed 1 while fighter1 exists, because the branch above zeroes it otherwise. Destroy
        // takes effect at the end of the frame, after which fighter1 reads null.
        if (offscreenTime1 > 1f) {
            SetWinner(fighter2);
            fighter1.Die(false);
            Destroy(fighter1.gameObject);
        }

        if (fighter2) {
            if (fighter2.transform.position.x < leftScreenX || fighter2.transform.position.x > rightScreenX) {
                offscreenTime2 += Time.deltaTime;
            } else {
                offscreenTime2 = 0f;
            }
        } else {
            offscreenTime2 = 0f;
        }

        if (offscreenTime2 > 1f) {
            SetWinner(fighter1);
            fighter2.Die(false);
            Destroy(fighter2.gameObject);
        }
    }

    /// <summary>
    /// An idle fighter with no horizontal input turns to face its opponent (90 is right and -90
    /// left, as in the spawn methods), but only while that opponent is alive, grounded, not
    /// crouching and not rolling.
    /// </summary>
    private void UpdateHeadings() {
        // Take input from running into the other character as heading change:
        // Update player headings, but only if they are open to do so, they are idle (ie not attacking),
        // and presumably not affected by the level edge constraint.
        if (fighter1) {
            if (fighter1.horizontalInput == 0f) {
                if (fighter1.isIdle) {
                    if (fighter2) {
                        if (!fighter2.isDead && fighter2.isGrounded && !fighter2.isCrouching && !fighter2.isRolling) {
                            if (fighter1.transform.position.x < fighter2.transform.position.x) {
                                fighter1.heading = 90f;
                            } else {
                                fighter1.heading = -90f;
                            }
                        }
                    }
                }
            }
        }

        if (fighter2) {
            if (fighter2.horizontalInput == 0f) {
                if (fighter2.isIdle) {
                    if (fighter1) {
                        if (!fighter1.isDead && fighter1.isGrounded && !fighter1.isCrouching && !fighter1.isRolling) {
                            if (fighter2.transform.position.x < fighter1.transform.position.x) {
                                fighter2.heading = 90f;
                            } else {
                                fighter2.heading = -90f;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// With showDebug on, draws the screen edges, the section bounds, the connected joystick names
    /// and the remote index at the centre of the screen.
    /// </summary>
    void OnGUI() {
        if (showDebug) {
            string joysticks = string.Empty;
            for (int i = 0; i < Input.GetJoystickNames().Length; i++) {
                joysticks += string.Format("\n\tJOYSTICK {0} = {1}\n", i, Input.GetJoystickNames()[i]);
            }

            GUI.Label(new Rect(Screen.width / 2, Screen.height / 2, 1200f, 200f), "Screen (min, max): " + leftScreenX.ToString("0.0") + ", " + rightScreenX.ToString("0.0")
                + ") - section " + currentSection + " (min, max): (" + sectionMin.ToString("0.0") + ", " + sectionMax.ToString("0.0")
                + ")\nJoysticks: " + joysticks
                + "\nFire remote index" + fireTvRemoteIndex);
        }
    }

    // ============================================================================
    // To keep fight sections a little isolated, we don't allow the camera to freely pan:
    private static float sectionMin = -50f;
    /// <summary>
    /// With sectionMin above, these are the bounds of the current section in world x. Start
    /// recomputes them from sectionWidth, and the camera clamp keeps the view inside them.
    /// </summary>
    private static float sectionMax = 50f;

    private void UpdateCamera() {
        // Without a winner the target is the camera's current x, so the camera holds still
        // sideways and only its z changes.
        if (winningFighter == null) {
                cameraTargetX = Camera.main.transform.position.x;
        } else if (winningFighter == fighter1) {
            // Leads by eight times the velocity: fighter1 at x = 10 with velocity 0.5 gives 14.
            // Outside the win screen the camera only moves right while fighter1 leads.
            cameraTargetX = fighter1.transform.position.x + (8f * fighter1.velocity);

            if (cameraTargetX < Camera.main.transform.position.x && isAtWinScreen == false) {
                cameraTargetX = Camera.main.transform.position.x;
            }
        } else if (winningFighter == fighter2) {
            // For fighter2 the lead is subtracted, and outside the win screen the camera only
            // moves left.
            cameraTargetX = fighter2.transform.position.x - (8f * fighter2.velocity);

            if (cameraTargetX > Camera.main.transform.position.x && isAtWinScreen == false) {
                cameraTargetX = Camera.main.transform.position.x;
            }
        }

        float cameraZ = -11f;

        // Zooms only while both fighters are alive and on screen. The z is -2 times the larger
        // distance to the target, clamped to [-11, -8]: distances 3 and 5 give -10, a distance of
        // 2 gives -4, clamped to -8, and 7 gives -14, clamped to -11.
        if (fighter1 && !fighter1.isDead && offscreenTime1 == 0f && fighter2 && !fighter2.isDead && offscreenTime2 == 0f) {
            float fighterDeltaCamera1 = Mathf.Abs(cameraTargetX - fighter1.transform.position.x);
            float fighterDeltaCamera2 = Mathf.Abs(cameraTargetX - fighter2.transform.position.x);
            float maxDelta = Mathf.Max(fighterDeltaCamera1, fighterDeltaCamera2);
            cameraZ = -maxDelta * 2f;
            cameraZ = Mathf.Clamp(cameraZ, -11f, -8f);
        }

        // The camera's z is negative, so this is its distance to the z = 0 plane.
        // ScreenToWorldPoint at that depth gives the world x of the screen's left and right edges
        // on that plane.
        float cameraDistToPlane = -Camera.main.transform.position.z;
        leftScreenX = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height / 2, cameraDistToPlane)).x;
        rightScreenX = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height / 2, cameraDistToPlane)).x;

        // get camera size, calculate clamping based on sections:
        float cameraEdgeWidth = (rightScreenX - Camera.main.transform.position.x) * 2f;
        // cameraEdgeWidth is the visible width at z = 0. With a width of 20 and section [-50, 50],
        // the camera centre is clamped to [-40, 40], so nothing outside the section is shown.
        float clampMin = sectionMin + cameraEdgeWidth / 2f;
        float clampMax = sectionMax - cameraEdgeWidth / 2f;

        cameraTargetX = Mathf.Clamp(cameraTargetX, clampMin, clampMax);

        Vector3 cameraPos = Camera.main.transform.position;
        cameraPos.x = cameraTargetX;
        cameraPos.z = cameraZ;

        // Moves deltaTime × 2 of the remaining distance each frame, about 3% at 60 fps, on both x
        // and z.
        Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, cameraPos, Time.deltaTime * 2f);

        // Runs after the camera has moved, so the edges and constraints use this frame's position.
        UpdateEdgeColliders();
        UpdateSection();
    }

    // Here we provide the anti-cheesing block to section opening, ie require not killed, enemy knocked-down, etc before we open next section.
    private void UpdateSection() {
        // Only the current winner, alive and on its feet, can open a section: fighter1 at the
        // right bound moves play right, fighter2 at the left bound moves it left.
        if (fighter1 && winningFighter == fighter1 && !fighter1.isDead && !fighter1.isKnockedDown) {
            if (fighter1.transform.position.x >= sectionMax - sectionBuffer) {
                IncrementSection();
            }
        }

        if (fighter2 && winningFighter == fighter2 && !fighter2.isDead && !fighter2.isKnockedDown) {
            if (fighter2.transform.position.x <= sectionMin + sectionBuffer) {
                DecrementSection();
            }
        }
    }

    // Prevent edge cases where if a character has inertia going right and their character sensor is slow to respond,
    // the collision box prevents them from picking up speed left and the character gets stuck at the screen edge.
    private void ConstrainLeftEdge(Fighter fighter) {
        if (!fighter || fighter.isDead) {
            return;
        }

        if (fighter.transform.position.x < leftScreenX) {
            // Moves the fighter back to exactly the edge through its controller: at x = -12.3 with
            // the edge at -12 it moves +0.3.
            fighter.controller.Move(new Vector3(leftScreenX - fighter.transform.position.x, 0, 0));
        }
    }

    private void ConstrainRightEdge(Fighter fighter) {
        if (!fighter || fighter.isDead) {
            return;
        }

        if (fighter.transform.position.x > rightScreenX) {
            // Mirror of the left edge: at x = 12.4 with the edge at 12 it moves -0.4.
            fighter.controller.Move(new Vector3(rightScreenX - fighter.transform.position.x, 0, 0));
        }
    }

    /// <summary>
    /// Recomputes the edges first because the section methods call this right after snapping the
    /// camera, before UpdateCamera runs again.
    /// </summary>
    private void UpdateEdgeColliders() {
        float cameraDistToPlane = -Camera.main.transform.position.z;
        leftScreenX = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height / 2, cameraDistToPlane)).x;
        rightScreenX = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height / 2, cameraDistToPlane)).x;

        // Each collider is placed just outside its edge, offset by its own half-width so that its
        // inner face lines up with the screen edge. Both colliders are then deactivated in this
        // same call.
        leftEdgeCollider.transform.position = new Vector3(leftScreenX - leftEdgeCollider.collider.bounds.extents.x,
                                                          leftEdgeCollider.transform.position.y, leftEdgeCollider.transform.position.z);

        rightEdgeCollider.transform.position = new Vector3(rightScreenX + rightEdgeCollider.collider.bounds.extents.x,
                                                          rightEdgeCollider.transform.position.y, rightEdgeCollider.transform.position.z);

        // Disabled now that I added the fighter position edge constraint:
        leftEdgeCollider.SetActive(false);
        rightEdgeCollider.SetActive(false);

        // With no winner, or on the win screen, both fighters are kept inside both edges. Once
        // either fighter has won, both branches enforce only fighter1's left edge and fighter2's
        // right edge, leaving fighter1 free past the right edge and fighter2 free past the left.
        if (winningFighter == null || isAtWinScreen) {
            ConstrainLeftEdge(fighter1);
            ConstrainLeftEdge(fighter2);
            ConstrainRightEdge(fighter1);
            ConstrainRightEdge(fighter2);
        } else if (winningFighter == fighter1) {
            ConstrainLeftEdge(fighter1);
            ConstrainRightEdge(fighter2);
        } else if (winningFighter == fighter2) {
            ConstrainLeftEdge(fighter1);
            ConstrainRightEdge(fighter2);
        }
    }

    /// <summary>
    /// Off the win screen, the arrow points the way the leader advances: right when winningFighter
    /// is fighter1, left when it is fighter2; otherwise both are hidden.
    /// </summary>
    private void UpdateGoArrows() {
        if (isAtWinScreen == false && winningFighter == fighter1) {
            leftArrow.SetActive(false);
            rightArrow.SetActive(true);
        } else if (isAtWinScreen == false && winningFighter == fighter2) {
            leftArrow.SetActive(true);
            rightArrow.SetActive(false);
        } else {
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);
        }
    }

    /// <summary>
    /// Static so that fighters and triggers can call it. With doSparkle, the particles play on
    /// fighter2 when fighter1 is passed and on fighter1 for anything else; passing null clears the
    /// lead.
    /// </summary>
    public static void SetWinner(Fighter fighter, bool doSparkle = false) {
        // if someone died, do a flashy effect so it's obvious it wasn't in section, ex falling off bottom of screen:
        if (doSparkle) {
            if (fighter == fighter1) {
                DoHitSparkle(fighter2);
            } else {
                DoHitSparkle(fighter1);
            }
        }

        winningFighter = fighter;
    }

    /// <summary>
    /// Reuses the single hitParticles object. It moves the effect 0.5 above the fighter, then
    /// stops, clears and rewinds it before Play, so a sparkle that is already running restarts from
    /// the beginning.
    /// </summary>
    private static void DoHitSparkle(Fighter fighter) {
        if (fighter != null && fighter.gameObject) {
            instance.hitParticles.SetActive(true);
            instance.hitParticles.transform.position = fighter.transform.position + new Vector3(0, 0.5f, 0);
            instance.hitParticles.particleSystem.Stop();
            instance.hitParticles.particleSystem.Clear();
            instance.hitParticles.particleSystem.time = 0;
            instance.hitParticles.particleSystem.Play();
        }
    }

    /// <summary>
    /// Casts straight down from y = 10 at the given x and z and returns the height of the first
    /// hit; with nothing below, it returns 10.
    /// </summary>
    private float GetHeightAtPosition(Vector3 position) {
        position.y = 10f;
        Ray ray = new Ray(position, new Vector3(0f, -1f, 0f));

        // Move character to floor position: raycast down to find floor, adjust accordingly.
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit)) {
            return hit.point.y;
        }

        return 10f;
    }

    /// <summary>
    /// Places fighter1 one unit inside the current left screen edge, on the floor and facing right.
    /// It also gives fighter1 a new weapon, player 1 input and fighter1Material on its MicroMale
    /// child, which must exist.
    /// </summary>
    private void SpawnFighter1() {
        fighterInstance1 = Instantiate(fighterPrefab1) as GameObject;
        fighterInstance1.name = "Fighter1";

        // Place the player:
        Vector3 pos = fighterInstance1.transform.position;
        pos.x = leftScreenX + 1f;
        pos.y = GetHeightAtPosition(pos);

        fighterInstance1.transform.position = pos;
        fighterInstance1.GetComponent<Fighter>().heading = 90f; // right

        // fighter1 reads fighterInstance1, so from here on it refers to the object just created.
        fighter1.AttachWeapon(Instantiate(weaponPrefab) as Weapon);

        fighter1.inputSource = InputSource.Player1;

        // Player 1 colors to "good guy" colors, ie basic mapped colors
        Transform microMale = fighter1.transform.FindChild("MicroMale");
        microMale.renderer.material = fighter1Material;
    }

    /// <summary>
    /// After respawnDelay, spawns again only if fighter1 is still missing or dead and the level has
    /// not ended. A fighter already replaced in the meantime, for example by DecrementSection, is
    /// left alone.
    /// </summary>
    private IEnumerator RespawnFighter1() {
        if (isFighter1Respawning == false) {
            isFighter1Respawning = true;

            yield return new WaitForSeconds(respawnDelay);
            if (fighter1 == null || fighter1.isDead) {
                if (isAtWinScreen == false) {
                    SpawnFighter1();
                }
            }

            isFighter1Respawning = false;
        }
    }

    private void SpawnFighter2() {
        fighterInstance2 = Instantiate(fighterPrefab2) as GameObject;
        fighterInstance2.name = "Fighter2";

        // Place the player:
        Vector3 pos = fighterInstance2.transform.position;
        pos.x = rightScreenX - 1f;
        pos.y = GetHeightAtPosition(pos);

        fighterInstance2.transform.position = pos;

        // Faces fighter1's current object, so fighterInstance1 must be non-null whenever this
        // runs.
        fighterInstance2.transform.LookAt(fighterInstance1.transform);
        fighterInstance2.GetComponent<Fighter>().heading = -90f; // left

        fighter2.AttachWeapon(Instantiate(weaponPrefab) as Weapon);

        fighter2.inputSource = InputSource.Player2;

        // In one-player mode the input source becomes AI and a FighterAI is added: aiLevel 3 is
        // hard, 2 medium, and anything else easy.
        if (useAiForPlayer2) {
            fighter2.inputSource = InputSource.AI;

            FighterAI ai = fighter2.gameObject.AddComponent<FighterAI>();

            if (aiLevel == 3) {
                ai.SetHard();
            } else if (aiLevel == 2) {
                ai.SetMedium();
            } else {
                ai.SetEasy();
            }
        }

        //Player 2 colors to "bad guy" colors, ie primaries, red, blue
        Transform microMale = fighter2.transform.FindChild("MicroMale");
        microMale.renderer.material = fighter2Material;
    }

    private IEnumerator RespawnFighter2() {
        if (isFighter2Respawning == false) {
            isFighter2Respawning = true;

            yield return new WaitForSeconds(respawnDelay);
            if (fighter2 == null || fighter2.isDead) {
                if (isAtWinScreen == false) {
                    SpawnFighter2();
                }
            }

            isFighter2Respawning = false;
        }
    }

    // ============================================================================
    public static void IncrementSection() {
        // Once the level has ended, no further section change happens.
        if (isAtWinScreen) {
            return; // prevent this to avoid odd bugs, camera clamp shifting, etc.
        }

        // Cleared because both fighters are about to be moved and the screen edges jump to the new
        // section.
        offscreenTime1 = 0f;
        offscreenTime2 = 0f;

        currentSection += 1;

        if (instance.showDebug) {
            Debug.Log("Increment Section: " + currentSection);
        }

        // For example, from [-50, 50] to [50, 150] with the default width.
        sectionMin += instance.sectionWidth;
        sectionMax += instance.sectionWidth;

        // Needed before UpdateEdgeColliders call.
        // Cameras needs positioned:
        Vector3 cameraPos = Camera.main.transform.position;
        // The camera snaps here rather than easing, so UpdateEdgeColliders computes the new screen
        // edges, which SpawnFighter2 then uses to place fighter2 at rightScreenX - 1.
        cameraPos.x = sectionMin;
        Camera.main.transform.position = cameraPos;

        // update edge colliders before move fighters:
        instance.UpdateEdgeColliders();

        // Move the fighter next to the spawn point (so they aren't clipping platform from last spawn):
        fighter1.transform.position = new Vector3(sectionMin, 10f, 0f);
        // The line before lifts fighter1 to y = 10 at the new left bound, and the raycast here
        // drops it onto the floor. fighter1 must exist when this runs.
        fighter1.transform.position = new Vector3(sectionMin, instance.GetHeightAtPosition(fighter1.transform.position), 0f);

        if (fighter2) {
            fighter2.Die(true);
        }

        // With two sections, the first crossing spawns a new fighter2; the second makes
        // currentSection 2, which ends the level.
        if (currentSection >= instance.sectionCount) {
            instance.DoEndLevel(fighter1);

            rightEnd.SetActive(true);

            // Play win sound only if we won:
            if (instance.winSectionSound) {
                AudioSource.PlayClipAtPoint(instance.winSectionSound, new Vector3(0, 0, 0));
            }
        } else {
            instance.SpawnFighter2(); // spawn at this point to give players a split second breather

            if (instance.sectionChangeSound) {
                AudioSource.PlayClipAtPoint(instance.sectionChangeSound, new Vector3(0, 0, 0));
            }
        }
    }

    public static void DecrementSection() {
        // Mirror of IncrementSection for fighter2 moving left; it also does nothing once the level
        // has ended.
        if (isAtWinScreen) {
            return; // prevent this to avoid odd bugs, camera clamp shifting, etc.
        }

        offscreenTime1 = 0f;
        offscreenTime2 = 0f;

        currentSection -= 1;
        if (instance.showDebug) {
            Debug.Log("Decrement Section: " + currentSection);
        }

        // For example, [-50, 50] becomes [-150, -50].
        sectionMin -= instance.sectionWidth;
        sectionMax -= instance.sectionWidth;

        // Needed before UpdateEdgeColliders call.
        // Cameras needs positioned:
        Vector3 cameraPos = Camera.main.transform.position;
        // Snaps to the new right bound, so SpawnFighter1 places fighter1 at the recomputed
        // leftScreenX + 1.
        cameraPos.x = sectionMax;
        Camera.main.transform.position = cameraPos;

        // update edge colliders before move fighters:
        instance.UpdateEdgeColliders();

        // Move the fighter next to the spawn point (so they aren't clipping platform from last spawn):
        fighter2.transform.position = new Vector3(sectionMax, 10f, 0f);
        // Lifts fighter2 to y = 10 and then drops it onto the floor at the new right bound;
        // fighter2 must exist when this runs.
        fighter2.transform.position = new Vector3(sectionMax, instance.GetHeightAtPosition(fighter2.transform.position), 0f);

        if (fighter1) {
            fighter1.Die(true);
        }

        // The level ends at -sectionCount, which is -2 after two crossings with the defaults.
        if (currentSection <= -instance.sectionCount) {
            instance.DoEndLevel(fighter2);

            leftEnd.SetActive(true);

            // Play win sound only if we won:
            if (instance.winSectionSound) {
                AudioSource.PlayClipAtPoint(instance.winSectionSound, new Vector3(0, 0, 0));
            }
        } else {
            instance.SpawnFighter1(); // spawn at this point to give players a split second breather

            if (instance.sectionChangeSound) {
                AudioSource.PlayClipAtPoint(instance.sectionChangeSound, new Vector3(0, 0, 0));
            }
        }
    }

    // ============================================================================
    public void DoEndLevel(Fighter fighter) {
        if (showDebug) {
            Debug.Log("=============== WINNER " + fighter.name + " ========== need to implement level end here.");
        }

        // Set first, so respawn coroutines, section changes and the camera's one-way limit all
        // treat the match as over from now on.
        isAtWinScreen = true;

        // The loser's object is destroyed and its static reference cleared, so its fighter
        // property reads null from then on. Either way, the title scene loads 50 seconds later.
        if (fighter == fighter1) {
            Destroy(fighterInstance2);
            fighterInstance2 = null;

            StartCoroutine(LoadWithDelay(50f));
        } else {
            Destroy(fighterInstance1);
            fighterInstance1 = null;

            StartCoroutine(LoadWithDelay(50f));
        }
    }
 
        /// <summary>
        /// Anything not equal to fighter1, including null while fighter1 exists, destroys
        /// fighter2's object.
        /// </summary>
        public static void DestroyFighter(Fighter fighter) {
        if ( fighter == fighter1) {
            Destroy(fighterInstance1);
            fighterInstance1 = null;
        } else {
            Destroy(fighterInstance2);
            fighterInstance2 = null;
        }
    }

    /// <summary>
    /// Waits delay seconds, logs an error, then starts the fade to the scene named TitleScene.
    /// </summary>
    private IEnumerator LoadWithDelay(float delay) {
        yield return new WaitForSeconds(delay);
        Debug.LogError("LoadWithDelay from fightmanager should  never get called.  Is player really at end?  Is dragon not triggering after time?");
        SceneTransitionManager.StartFadeToNextScreen("TitleScene");
    }
}

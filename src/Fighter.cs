using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Contains all of the game logic for controlling the states, behavior, and sounds for a single game character capable of battling another player or CPU AI
/// 
/// All of the game logic for handling movement, combat, wall sticking, sounds, knock down, jumping, ragdolling, scoring, etc. is handled in this class
/// </summary>
public class Fighter : MonoBehaviour
{
    //+++++++++++--------
    //Member Variables/Properties
    //+++++++++++--------
    #region Member Variables/Properties
    //flag to include additional debug messages and text overlay
    public bool showDebug;

    //holds references to the animation states (e.g. walk, run, crouch)
    private Animator anim;

    //holds the AnimatorStateInfo describing the current animation state for the Base Layer
    private AnimatorStateInfo currentBaseState;
    private static int throwSmallState = Animator.StringToHash("Layer2.ThrowSmall");
    private static int chopLowState = Animator.StringToHash("Layer2.ChopLow");
    private static int chopMidState = Animator.StringToHash("Layer2.ChopMid");
    private static int chopHighState = Animator.StringToHash("Layer2.ChopHigh");
    private static int deflectState = Animator.StringToHash("Layer2.Deflect");
    private static int eatenState = Animator.StringToHash("Base Layer.Eaten");
    private static int idleState = Animator.StringToHash("Base Layer.Idle");
    private static int knockedDownState = Animator.StringToHash("Base Layer.KnockedDown");
    private static int runState = Animator.StringToHash("Base Layer.Run");
    private static int walkState = Animator.StringToHash("Base Layer.Walk");
    private static int jumpState = Animator.StringToHash("Base Layer.Jump");
    private static int lowKickState = Animator.StringToHash("Base Layer.LowKick");
    private static int jumpKickState = Animator.StringToHash("Base Layer.JumpKick");
    private static int jumpDownState = Animator.StringToHash("Base Layer.JumpDown");
    private static int fallState = Animator.StringToHash("Base Layer.Fall");
    private static int rollState = Animator.StringToHash("Base Layer.Roll");
    private static int recoilSmallState = Animator.StringToHash("Base Layer.RecoilSmall");
    private static int recoilBigState = Animator.StringToHash("Base Layer.RecoilBig");
    private static int crouchState = Animator.StringToHash("Base Layer.Crouch");

    //holds the AnimatorStateInfo describing the current animation state for Layer2
    private AnimatorStateInfo layer2CurrentState;

    //reference to the weapon currently attached to the current fighter
    private Weapon weapon;

    //container for all possible 'chop' sounds the fighter might make when he performs an attack
    public AudioClip[] chopSoundArray;

    //holds the sound to play when the fighter jumps
    public AudioClip jumpSound;

    //holds the sound to play when the fighter performs a low kick
    public AudioClip lowKickSound;

    //holds the sound to play when the fighter performs a jump kick
    public AudioClip jumpKickSound;

    //holds the sound to play when the fighter throws a weapon (i.e.Shuriken)
    public AudioClip throwSound;

    //holds the sound to play when the fighter sticks to a wall or something sticks into him
    public AudioClip stickSound;

    //holds possible sound to play when the fighter blocks an impending attack by an opponent
    public AudioClip[] deflectSoundArray;

    //holds the sound to play when the fighter's stance is changed
    public AudioClip stanceChangeSound;

    //holds possible sound to play when the fighter dies
    public AudioClip[] dieSoundArray;

    //holds the sound to play when the fighter is eaten
    public AudioClip eatCrunchSound;

    //reference to the CapsuleCollider that contains the collision bounds for the character
    private CapsuleCollider capsuleCollider;

    //height of the capsule collider
    private float startHeight;

    //center of the capsule collider
    private Vector3 startCenter;

    //number of objects stuck to this character.  This helps the character slow down as more objects are stuck to his body
    private int stuckObjectCount = 0;

    //holds references to all GameObjects that belong to the 'RagdollTarget' tag
    //this is used for when the fighter dies. 
    //We disable the Animator, enable Rigidbody components for each of the RagdollTargets, and apply a physics force to each of these targets to give a realistic ragdoll effect
    private GameObject[] ragdollTargets;

    //holds the particle effect that is enabled when a fighter is knocked down.  It wraps around his head for a few seconds.
    private GameObject dizzyStars;

    //holds a reference to the Head bone
    private Transform head;

    //the source of input that drives this fighter
    public InputSource inputSource = InputSource.AI;

    //determines rate of animation playback
    public float animSpeed = 1.5f;

    //gravity applied to the vertical velocity
    public float gravity = -100f;

    //rotation angle about the Y axis.  A heading of 90 faces the fighter to the right and a heading of -90 faces the fighter to the left
    public float heading = 90f;

    //how long the fighter stays knocked down before he can recover
    private float knockDownDuration = 1f;

    //time of the last throw
    private float lastThrowTime = -1000f;

    //time the fighter was knocked down
    private float knockDownStartTime;

    //rigidbody constraints saved while the fighter is knocked down
    private RigidbodyConstraints startingConstraints;

    //upward velocity applied when the fighter jumps
    public float jumpVelocity = 40f;

    //movement rate while walking or rolling
    public float walkMovementRate = 4f;

    //movement rate while chopping
    public float chopMovementRate = 4f;

    //movement rate while rolling or falling
    public float rollMovementRate = 2f;

    //movement rate while crouching
    public float crouchMovementRate = 5f;

    //movement rate while jump kicking
    public float jumpKickMovementRate = 12f;

    //true while the fighter is stuck to a wall
    private bool isWallStuck = false;

    //the y velocity applied when moving the character with the CharacterController
    private float yVelocity;

    //when this value is set to true, this prevents the character from moving along the Z axis.  This forces the character to remain in a 2D plane for the game
    public bool lockZ = true;

    //rate at which the velocity builds up while directional input is given
    public float acceleration = 1f;

    //holds the velocity of the character, which is used to determine if he starts walking or running
    public float velocity { get; private set; }

    //holds the current stance of the character (High, Mid, Low)
    //The stance determines how he defends himself against an impending attack. Based on the animations, this will determine if he survives a possible hit by an opponent.
    public Stance stance { get; private set; }

    //used to cache and then apply additive movement when the character is moved by the CharacterController
    private Vector3 accruedMovement = Vector3.zero;

    //this combined with accruedMovement slows the character down, which is increased as more objects are stuck to the character
    private float slowdownFactor = 1f;

    //timer that determines the low stance (crouch) hold time.  The low stance animation does not occur until the character has pressed crouch for sufficient time.
    private float lowStanceHoldTime;

    //time the character was last seen crouching
    private float lastCrouchTime;

    //bounds for all of the colliders contained on the object and all of it descendents
    //this is used to determine if the character is grounded or if he is wall stickable when thrown
    private Bounds colliderBounds;

    //used to prevent fighters from getting stuck.  Before the fighter is about to accidentally fall through a collider and off an edge, his last position is restored to prevent this.
    private Vector3 lastPosition;

    //when this value is set to true, collisions are still handled while either fighter is on the NoFighterCollisions layer (e.g. crouching)
    public bool bounceBackCrouch = false;

    //true if the character is standing on the ground
    public bool isGrounded { get; private set; }

    //this represents the CharacterController.  If this component is not attached, the character uses traditional rigid body physics
    public CharacterController controller
    {
        get;
        private set;
    }

    //Specifies whether we can move this character using the CharacterController rather than the usual Physics
    bool useCharacterController
    {
        get
        {
            return (controller != null);
        }
    }

    //the height at which the fighter holds his guard
    public enum Stance
    {
        Low = 0,
        Mid = 1,
        High = 2
    };

    //Corresponding weapon attachement point (bone). This is where the weapon is placed when the character grasps it.
    public Transform weaponAttach { get; private set; }

    //Prefab for the shuriken object.  This is a throwable object.
    private static ThrownObject shurikenPrefab = null;
    #endregion

    //+++++++++++--------
    //Start & Initialization Functions
    //+++++++++++--------
    #region Start & Initialization Functions
    //Use this for initialization
    void Start()
    {
        //get a reference to the CharacterController attached to this character if it exists.  If it doesn't exist, character is not manually controlled and instead uses physics
        controller = GetComponent<CharacterController>();

        //assign a reference to the shuriken object that can be instantiated during the fight when the character throws it
        if (shurikenPrefab == null)
        {
            // The prefab is cached in a static field and loaded once for all fighters.
            GameObject shurikenContainer = Resources.Load("Shuriken") as GameObject;
            if (shurikenContainer)
            {
                shurikenPrefab = shurikenContainer.GetComponent<ThrownObject>();
            }
        }

        //load the dizzy stars prefab based on it's name - this appears when the fighter is knocked down
        GameObject dizzyStarsContainer = Resources.Load("DizzyStars") as GameObject;

        //attach to head
        Transform foundHead = FindChildRecursive(transform, "Head");
        // When no Head is found, dizzyStars stays null and later knockdown and death calls on it
        // fail.
        if (foundHead)
        {
            //instantiate dizzy stars
            dizzyStars = Instantiate(dizzyStarsContainer) as GameObject;

            //position dizzy stars to be near the top of the character's head
            dizzyStars.transform.position = foundHead.position + new Vector3(0, .45f, 0);

            //attach to head so it moves along with rigidbody when he is knocked down
            dizzyStars.transform.parent = foundHead.transform;

            //hide the particle effect from the scene initially
            dizzyStars.SetActive(false);
        }
        else
        {
            Debug.LogError("Head not found: " + this.name);
        }

        //get the ragdoll targets
        ragdollTargets = FindChildrenWithTagRecursive(this.transform, "RagdollTarget").ToArray();

        //locate the bone named 'WeaponAttach'
        FindWeaponAttach();

        //locate the bone named 'head'
        FindHead();

        //attempt to assign our Animator reference
        anim = gameObject.GetComponent<Animator>();
        // Layer 2 only drives throws, chops and deflects at full weight; with one layer these
        // states are never read.
        if (anim.layerCount == 2)
        {
            //since we are using layer2 with additive animations, set it's default weight to 1
            anim.SetLayerWeight(1, 1);
        }

        //set default stance to mid
        stance = Stance.Mid;
    }

    //used to locate a bone object named 'head'
    void FindHead()
    {
        Transform targetHead = FindChildRecursive(transform, "Head");
        if (targetHead)
        {
            head = targetHead;
        }
        else
        {
            Debug.LogError("Head not found: " + this.name);
        }
    }

    //used to locate a bone object named 'WeaponAttach'
    void FindWeaponAttach()
    {
        Transform weaponBone = FindChildRecursive(transform, "WeaponAttach");
        if (weaponBone)
        {
            weaponAttach = weaponBone;
        }
        else
        {
            Debug.LogError("Weapon attachement point 'weaponAttach' not found: " + this.name);
        }
    }
    #endregion

    //+++++++++++--------
    //Character State/Status Properties - these properties are used to identify the state/status of the character which is used in other places within this class, and outside of this class  (e.g. The FighterAI class uses these properties to determine which action to perform next in the fighting logic)
    //+++++++++++--------
    #region Character State/Status Properties
    //returns true if character is walking
    public bool isWalking
    {
        get { return currentBaseState.nameHash == walkState; }
    }

    //returns true if character is idle - no animations like crouch, run, roll, etc...
    public bool isIdle
    {
        get { return currentBaseState.nameHash == idleState || currentBaseState.nameHash == deflectState; }
    }

    //returns true if character is chopping (attacking with his weapon)
    public bool isChopping
    {
        get
        {
            if (!anim)
            {
                return false;
            }
            return anim.GetBool("Chop") || layer2CurrentState.nameHash == chopLowState || layer2CurrentState.nameHash == chopMidState || layer2CurrentState.nameHash == chopHighState;
        }
    }

    //returns true if character is attacking
    public bool isAttacking
    {
        get
        {
            if (!anim)
            {
                return false;
            }
            return isChopping || anim.GetBool("LowKick") || currentBaseState.nameHash == lowKickState || anim.GetBool("JumpKick") || currentBaseState.nameHash == jumpKickState;
        }
    }

    //return true if character is running
    public bool isRunning
    {
        get { return currentBaseState.nameHash == runState; }
    }

    //returns true if character is crouching
    public bool isCrouching
    {
        get
        {
            if (!anim)
            {
                return false;
            }
            return currentBaseState.nameHash == crouchState || anim.GetBool("Crouch");
        }
    }

    //returns true if character is rolling
    public bool isRolling
    {
        get { return currentBaseState.nameHash == rollState; }
    }

    //returns true if character is performing a low kick
    public bool isLowKicking
    {
        get { return currentBaseState.nameHash == lowKickState; }
    }

    //returns true if the character is knocked down
    public bool isKnockedDown
    {
        get
        {
            if (!anim)
            {
                return false;
            }
            return currentBaseState.nameHash == knockedDownState || anim.GetBool("KnockedDown");
        }
    }

    //returns true if the character was crouching recently (within the last 1/10th of a second)
    public bool wasCrouching
    {
        get;
        private set;
    }

    //returns true if the character has been eaten
    public bool isEaten
    {
        get
        {
            if (!anim)
            {
                return false;
            }
            return anim.GetBool("Eaten") || layer2CurrentState.nameHash == eatenState;
        }
    }
    #endregion

    //+++++++++++--------
    //Update & FixedUpdate Functions
    //+++++++++++--------
    #region Update & FixedUpdate Functions
    // called each update cycle
    void Update()
    {
        //keep track of which animation state the character is in which is useful for general purpose logic
        UpdateIsGrounded();
        UpdateStance();
        UpdateCharacterMotion();
        UpdateWeaponTrails();

        //call the function which drives character controller movement
        if (useCharacterController)
        {
            UpdateCharacterControllerMovement();
        }
    }

    void FixedUpdate()
    {
    }
    #endregion

    //+++++++++++--------
    //Animation & Movement Control Functions
    //+++++++++++--------
    #region Animation & Movement Control Functions
    //switches between the heavy and light weapon trails depending on whether the fighter is chopping
    private void UpdateWeaponTrails()
    {
        if (isChopping)
        {
            weapon.TurnOnHeavyTrail();
            weapon.TurnOffLightTrail();
        }
        else
        {
            weapon.TurnOffHeavyTrail();
            weapon.TurnOnLightTrail();
        }
    }

    //applies pending movements to the character (if using CharacterController)
    private void ApplyCharacterControllerMotion()
    {
        //apply any accrued motion from animations
        Vector3 frameMove = accruedMovement;
        accruedMovement = Vector3.zero;

        //apply the vertical velocity to the character's movement
        frameMove.y += yVelocity * Time.deltaTime;

        //keep the character on the z = 0 plane
        if (lockZ)
        {
            // A Z delta of minus the current z pulls the fighter back to z = 0 in this same Move
            // call.
            frameMove.z = -transform.position.z;
        }

        //assign the final results computed above to the CharacterController
        controller.Move(frameMove);
    }

    //calculates the pending movements for the character (if using CharacterController)
    private void UpdateCharacterControllerMovement()
    {
        CharacterController controller = gameObject.GetComponent<CharacterController>();
        if (controller == null || !controller.enabled) return;

        // The grounded branch comes first, so landing always clears the wall stick, even while the
        // stick conditions are still met.
        if (controller.isGrounded)
        {
            //if hit the ground and we were wall stuck, clear the wall stick
            isWallStuck = false;
            anim.SetBool("WallStick", false);

            //character is grounded so vertical velocity resets to a small negative number to keep character glued to the floor
            yVelocity = -controller.stepOffset / Time.deltaTime;
        
        } else if (isWallStuck || (horizontalInput != 0 && yVelocity <= 0 && IsClearBelow() && IsAgainstStickyWall()))
        {
            //if this is the first frame of being stuck to the wall, play a sound to make the stick more realistic
            if (!isWallStuck && stickSound)
            {
                //wall stick sound
                AudioSource.PlayClipAtPoint(stickSound, Vector3.zero);
            }

            //we are wall sticking and falling
            isWallStuck = true;

            //set the animator parameter
            anim.SetBool("WallStick", true);

            //stop falling while stuck to the wall
            yVelocity = 0;
        }
        else if ((controller.collisionFlags & CollisionFlags.CollidedAbove) != 0)
        {
            //character hit his head - keep applying gravity
            yVelocity += gravity * Time.deltaTime;

            //if we are jumping then stop rising
            if (yVelocity > 0)
            {
                yVelocity = 0;
            }
        }
        else
        {
            //if we are in the air and were wall stuck, clear the wall stick
            anim.SetBool("WallStick", false);
            isWallStuck = false;

            //character is not grounded and did not hit his head while jumping
            yVelocity += gravity * Time.deltaTime;
        }

        //call the function which actually moves the character
        ApplyCharacterControllerMotion();
    }

    //called by the FighterAI class to update the horizontal and vertical fighter movement ratios of the character so the character knows which direction he is heading
    public float horizontalInput { get; private set; }
    public float verticalInput { get; private set; }
    public void SetInput(float h, float v)
    {
        horizontalInput = h;
        verticalInput = v;

        // A dead fighter's input is forced to zero, so callers need not check isDead.
        if (isDead)
        {
            horizontalInput = 0;
            verticalInput = 0;
        }
    }

    //recovers the character from a knockdown once the knockdown duration has passed
    public bool RecoverFromKnockedDown()
    {
        // Recovery takes knockDownDuration (1 s) after DoKnockDown; earlier calls do nothing and
        // return false.
        if (isKnockedDown && Time.time > knockDownStartTime + knockDownDuration)
        {
            head.collider.enabled = true;
            anim.SetBool("KnockedDown", false);
            dizzyStars.SetActive(false);

            //restore constraints so we can roam the field again!
            if (rigidbody)
            {
                // Restores the constraints saved in DoKnockDown, so they must be captured there
                // before being frozen.
                rigidbody.constraints = startingConstraints;
            }

            //true if fighter recovered from a knockdown
            return true;
        }
        else
        {
            //false if fighter is not knocked down or can't recover yet
            return false;
        }
    }

    //called when a fighter needs to be knocked down - sets a flag used to activate the KnockedDown animation
    public void DoKnockDown()
    {
        // A repeated knockdown does not restart the timer or overwrite the saved constraints.
        if (!isKnockedDown)
        {
            knockDownStartTime = Time.time;
            anim.SetBool("KnockedDown", true);

            //freeze the rigidbody while knocked down
            if (rigidbody)
            {
                startingConstraints = rigidbody.constraints;
                rigidbody.constraints = RigidbodyConstraints.FreezeAll;
            }

            //fighter's head tends to have dizzy stars orbiting around it when he is knocked down
            dizzyStars.SetActive(true);
        }
    }
    #endregion

    //+++++++++++--------
    //Action & Event Response Functions
    //+++++++++++--------
    #region Action & Event Response Functions
    //called by the FighterAI class when the AI it controlling calculates that it's time to attack, and sends the impulse to the Fighter
    public void DoAttack()
    {
        // A new attack is refused while one is still flagged or playing. The choice is low kick
        // when crouching, chop on the ground, and jump kick in the air.
        if (!isAttacking)
        {
            //if we were knocked down, recover so we can attack!
            RecoverFromKnockedDown();

            if (isCrouching)
            {
                if (lowKickSound)
                {
                    AudioSource.PlayClipAtPoint(lowKickSound, Vector3.zero);
                }
                //we are crouching - use the low kick animation
                anim.SetBool("LowKick", true);
            }
            else if (isGrounded)
            {
                //vary chop sounds
                if (chopSoundArray.Length > 0)
                {
                    // Random.Range with ints excludes the upper bound, so every index is valid.
                    AudioSource.PlayClipAtPoint(chopSoundArray[UnityEngine.Random.Range(0, chopSoundArray.Length)], Vector3.zero);
                }

                //character is on the ground so use the chop animation
                anim.SetBool("Chop", true);
            }
            else
            {
                if (jumpKickSound)
                {
                    AudioSource.PlayClipAtPoint(jumpKickSound, Vector3.zero);
                }

                //character is in the air - he should perform a jump kick
                anim.SetBool("JumpKick", true);
            }
        }
    }

    //prevents the thrown object from colliding with any enabled collider on this character
    static void IgnoreCollisionsRecursive(Collider ignoreCollider, Transform transform)
    {
        if (transform.collider && transform.collider.enabled && ignoreCollider.enabled)
        {
            Physics.IgnoreCollision(ignoreCollider, transform.collider);
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            IgnoreCollisionsRecursive(ignoreCollider, transform.GetChild(i));
        }
    }

    //called by the FighterAI class when the AI it controlling calculates that it's time to throw an object (e.g. Shuriken)
    public void DoThrowItem()
    {
        //don't throw if we are already throwing
        if (anim.GetBool("ThrowSmall"))
        {
            return;
        }

        //don't throw if wall sticking
        if (isWallStuck)
        {
            return;
        }

        //don't allow this to occur too often!
        if (Time.time < lastThrowTime + 0.3f) return;
        lastThrowTime = Time.time;

        if (throwSound)
        {
            AudioSource.PlayClipAtPoint(throwSound, Vector3.zero);
        }

        //we are currently in the throw animation (animation parameter visible inside Animator interface)
        anim.SetBool("ThrowSmall", true);

        //instantiate a new projectile
        GameObject projectileInstance = Instantiate(shurikenPrefab.gameObject) as GameObject;

        //start the projectile at the instantiating fighter's position
        projectileInstance.transform.position = transform.position;

        //apply a fixed offset as we throw
        float horizontalOffset = 0f;
        float verticalOffset = 1f; //a value of 1 puts the Shuriken slightly above the characters torso

        //if the character is spawning a projectile heading leftward then adjust accordingly
        if (heading < 0)
        {
            // horizontalOffset is 0, so negating it changes nothing; the throw starts only 1 ± 0.1
            // units above the fighter's position.
            horizontalOffset = -horizontalOffset;
        }

        //apply some random shift vertically so that thrown shuriken are not exactly placed to collide head-on with eachother
        projectileInstance.transform.position = projectileInstance.transform.position + new Vector3(horizontalOffset, verticalOffset + UnityEngine.Random.Range(-0.1f, 0.1f), 0);

        //launch the thrown object horizontally
        float horizontalSpeed = 17f + velocity * 11f;
        projectileInstance.rigidbody.velocity = new Vector3(horizontalSpeed, 0, 0);


        //rotate the object much faster around the z axis so it appears to have a spinning motion
        projectileInstance.rigidbody.angularVelocity = new Vector3(0, 0, -200);

        //if the character is heading leftward then fix the velocity and angular velocity to go that way instead!
        if (heading < 0)
        {
            // Negating both vectors mirrors the throw, sending it leftward with the opposite spin.
            projectileInstance.rigidbody.velocity = -projectileInstance.rigidbody.velocity;
            projectileInstance.rigidbody.angularVelocity = -projectileInstance.rigidbody.angularVelocity;
        }

        //associate the thrown object with the fighter that created it (to prevents collisions with the thrower)
        ThrownObject projectileWeapon = projectileInstance.GetComponent<ThrownObject>();
        // Init registers this fighter as the owner, so HandleThrownObjectCollision can ignore the
        // fighter's own projectiles.
        projectileWeapon.Init(this);

        //now that we have a reference to the instantiated weapon, ignore collisions with the character's weapon
        if (weapon.collider.enabled)
        {
            Physics.IgnoreCollision(projectileWeapon.collider, weapon.collider);
        }
        //ignore collisions with all of the colliders on the character's body
        IgnoreCollisionsRecursive(projectileWeapon.collider, transform);

        //ignore collision with character's character controller / capsule collider
        Physics.IgnoreCollision(projectileWeapon.collider, collider);

        //ignore collision with the opponent's character controller
        if (this == FightManager.fighter1)
        {
            if (FightManager.fighter2 && FightManager.fighter2.collider.enabled)
            {
                Physics.IgnoreCollision(projectileWeapon.collider, FightManager.fighter2.collider);
            }
        }
        else
        {
            if (FightManager.fighter1 && FightManager.fighter1.collider.enabled)
            {
                Physics.IgnoreCollision(projectileWeapon.collider, FightManager.fighter1.collider);
            }
        }
    }

    //called when the fighter is eaten
    public void DoEaten()
    {
        //prevent this from occurring more than once
        if (isEaten)
        {
            return;
        }

        //play the crunch sound
        if (eatCrunchSound)
        {
            AudioSource.PlayClipAtPoint(eatCrunchSound, Vector3.zero);
        }

        //play a sound when this fighter dies
        if (dieSoundArray.Length > 0)
        {
            AudioSource.PlayClipAtPoint(dieSoundArray[UnityEngine.Random.Range(0, dieSoundArray.Length)], Vector3.zero);
        }

        anim.SetBool("Eaten", true);

        // Being eaten freezes the body: the controller is disabled or the rigidbody made
        // kinematic. isDead is not set here.
        if (useCharacterController)
        {
            controller.enabled = false;
        }
        else
        {
            rigidbody.isKinematic = true;

            //turn off constant force after being eaten - if left on the body tends to rotate in place
            constantForce.enabled = false;
        }
    }

    //called when the fighter waves (this is used to trigger the Wave animation)
    public void DoWave()
    {
        anim.SetBool("Wave", true);
    }

    //called by the FighterAI class when the AI it controling wants his character to jump
    public void DoJump()
    {
        //prevent jump from occurring if we are performing another animation
        if (isRolling || isCrouching)
        {
            // Rolling or crouching blocks jumping completely, and a knocked-down fighter can only
            // get up, not jump, on the same call.
            return;
        }
        else if (isKnockedDown)
        {
            //if we are currently knocked down, allow the jump impulse to force us out of KnockedDown mode and into recovery mode
            RecoverFromKnockedDown();
        }
        else if (isGrounded || isWallStuck)
        {
            //reset low stance hold timer
            lowStanceHoldTime = 0f;

            //prevent animation from being in low stance when we jump
            anim.SetBool("Crouch", false);

            if (!useCharacterController)
            {
                //apply jump RigidBody velocity
                rigidbody.velocity = rigidbody.velocity + new Vector3(0, jumpVelocity, 0);
            }
            else
            {
                //apply jump velocity as a one off
                isWallStuck = false;
                isGrounded = false;

                //reset the position of the character off of the ground.  This prevents merging with collider and not having enough of an upward velocity set to lift the character off the ground.
                transform.position = transform.position + new Vector3(0, 1, 0);
                if (jumpSound)
                {
                    AudioSource.PlayClipAtPoint(jumpSound, Vector3.zero);
                }

                yVelocity = jumpVelocity;

                //move the character right away
                ApplyCharacterControllerMotion();
            }
        }
    }

    //called by the FighterAI class when the AI it controling wants his character to roll
    public void DoRoll()
    {
        //activate roll state and make sure we are in low stance
        anim.SetBool("Roll", true);
        // Rolling always drops the guard to Low stance.
        DoLowStance();
    }

    //called by the animator when root motion is applied (e.g. roll or walk)
    //This function allows animation to control motion instead of the character controller (if it exists)
    void OnAnimatorMove()
    {
        // Chopping moves the fighter forward only when the base layer is also idle. Chopping while
        // walking or running falls through to plain root motion.
        if (layer2CurrentState.nameHash == chopLowState || layer2CurrentState.nameHash == chopMidState || layer2CurrentState.nameHash == chopHighState)
        {
            //move forward when we chop while idle
            if (isIdle)
            {
                //move forward periodically while chopping
                ApplyMovement(anim.rootPosition + transform.forward * Time.deltaTime * chopMovementRate);
            }
        }
        else if (currentBaseState.nameHash == walkState || currentBaseState.nameHash == rollState)
        {
            //move accordingly given the speed of the walk animation
            ApplyMovement(anim.rootPosition + transform.forward * Time.deltaTime * walkMovementRate * slowdownFactor * velocity);
        }
        else
        {
            //we are using the RootMotion transform data from the animation
            ApplyMovement(anim.rootPosition);
        }

        //update rotation to match animation
        transform.rotation = anim.rootRotation;
    }

    //update the pending velocity of the character based on his current state and any ratio of input given
    private void UpdateVelocityAndHeading()
    {
        // While knocked down or dead, velocity, heading and the slowdown are frozen at their last
        // values.
        if (isKnockedDown || isDead)
        {
            return;
        }

        //apply acceleration
        if (Mathf.Abs(horizontalInput) > 0.1)
        {
            //momentum builds up on the ground, full speed in the air
            if (isGrounded)
            {
                //momentum is established over time
                velocity += acceleration * Time.deltaTime;
            }
            else
            {
                //no momentum - just run
                velocity = 1f;
            }
        }
        else
        {
            //release the momentum when we stop running/walking
            velocity -= acceleration * Time.deltaTime * 4f;
        }
        //limit to minimum of 0 and maximum of 1
        velocity = Mathf.Clamp(velocity, 0f, 1f);

        //sets the speed at which the character flies through the air and walks/runs along the battlefield
        anim.SetFloat("Speed", velocity);

        //the fighter's heading follows the horizontal input
        if (isWallStuck)
        {
            //keep the heading while wall stuck
        }
        else if (horizontalInput < 0.0f)
        {
            heading = -90.0f;
        }
        else if (horizontalInput > 0.0f)
        {
            heading = 90.0f;
        }
        //set the heading to left or right along the display
        gameObject.transform.eulerAngles = new Vector3(0.0f, heading, 0.0f);

        //as more objects are stuck to the character, he slows down proportionally
        if (stuckObjectCount > 0)
        {
            slowdownFactor = 1f - stuckObjectCount * .02f;
        }
        slowdownFactor = Mathf.Clamp(slowdownFactor, 0.5f, 1.0f);

        //sets the speed at which the leg movement cycles depending on the slowdown factor
        anim.SetFloat("RunSpeed", velocity * slowdownFactor);

        //sets the speed of the animations that control the character
        anim.speed = animSpeed;
    }

    //called by Update every frame to handle character motion
    void UpdateCharacterMotion()
    {
        //keep the character on the z = 0 plane
        if (lockZ && !useCharacterController)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        }

        //get some basic info from the animator - important!
        currentBaseState = anim.GetCurrentAnimatorStateInfo(0);

        //if the character is knocked back but is still standing up
        if (currentBaseState.nameHash == recoilSmallState || currentBaseState.nameHash == recoilBigState)
        {
            //clear the recoil and throw flags
            anim.SetBool("RecoilSmall", false);
            anim.SetBool("RecoilBig", false);
            anim.SetBool("ThrowSmall", false);

            //don't allow additional motion while still recovering from a recoil
            velocity = 0;
            return; //do nothing else while recovering
        }

        //update velocity and heading based on current input
        UpdateVelocityAndHeading();

        //crouch control
        if (verticalInput < 0)
        {
            // Pressing down while running starts a roll instead of a crouch.
            if (isGrounded && isRunning)
            {
                //pressing down while running starts a roll
                DoRoll();
            }
            else
            {
                // A crouch needs the low-stance hold over 0.2 s. The roll and crouch branches
                // below pin the hold at 100 or 1000, so a crouch then persists until the input is
                // released.
                if (lowStanceHoldTime > 0.2 && (isGrounded || isRolling || isCrouching))
                {
                    anim.SetBool("Crouch", true);
                }
                else
                {
                    anim.SetBool("Crouch", false);
                }
            }
        }
        else
        {
            anim.SetBool("Crouch", false);
        }

        //+++++++++++++++
        //Handles character animation logic
        //+++++++++++++++
        //enable colliders that may have been disabled earlier
        TurnOnFighterCollisions();
        if (weapon)
        {
            weapon.gameObject.SetActive(true);
            weapon.collider.enabled = true;
        }

        //reset the top weapon hold
        anim.SetBool("ForceTopHoldWeapon", false);

        // Idle keeps the defaults, so the weapon collider stays on and can deflect.
        if (currentBaseState.nameHash == idleState)
        {
            //do nothing!
        }
        else if (isKnockedDown || currentBaseState.nameHash == knockedDownState)
        {
            //disable the weapon and head colliders and fighter collisions while knocked down
            if (weapon)
            {
                weapon.collider.enabled = false;
            }
            head.collider.enabled = false;
            TurnOffFighterCollision();
        }
        else if (currentBaseState.nameHash == jumpKickState)
        {
            //using jumpKickMovementRate allows us to perform a dash forward during the jump kick
            ApplyMovement(anim.rootPosition + new Vector3(jumpKickMovementRate * transform.forward.x * Time.deltaTime, 0, 0));

            //reset the controller parameter
            if (isGrounded)
            {
                anim.SetBool("JumpKick", false);
            }

            //prevent fighter from blocking his own attack (especially on landing)
            if (weapon)
            {
                weapon.collider.enabled = false;
            }

        }
        else if (currentBaseState.nameHash == lowKickState)
        {
            //clear the low kick flag
            anim.SetBool("LowKick", false);

            //prevent fighter from blocking his own attack
            if (weapon)
            {
                weapon.collider.enabled = false;
            }

        }
        else if (currentBaseState.nameHash == rollState || anim.GetBool("Roll"))
        {

            //keep the crouch held after the roll
            lowStanceHoldTime = 100;
            TurnOffFighterCollision();

            //move in the heading of our rotated transform using rollMovementRate, in addition to the Animator Root motion
            ApplyMovement(anim.rootPosition + new Vector3(rollMovementRate * transform.forward.x * Time.deltaTime, 0, 0));

            //prevent fighter from blocking his own attack
            if (weapon)
            {
                weapon.collider.enabled = false;
            }

            //once in the roll state, go into crouch and clear the roll flag
            if (currentBaseState.nameHash == rollState)
            {
                anim.SetBool("Crouch", true);
                anim.SetBool("Roll", false);
            }
        }
        else if (currentBaseState.nameHash == runState)
        {
            //the weapon collider is only enabled while running if we are attacking
            if (weapon)
            {
                if (isAttacking)
                {
                    weapon.collider.enabled = true;
                }
                else
                {
                    weapon.collider.enabled = false;
                }
            }
        }
        else if (currentBaseState.nameHash == walkState)
        {
            //when the character is walking the sword should be held up at the top position
            anim.SetBool("ForceTopHoldWeapon", true);

            //disable weapon collider while walking
            if (weapon)
            {
                weapon.collider.enabled = false;
            }
        }
        else if (anim.GetBool("Crouch") || currentBaseState.nameHash == crouchState || currentBaseState.nameHash == rollState)
        {
            //disable weapon collider while crouching
            if (weapon)
            {
                weapon.collider.enabled = false;
            }

            //disable collision so fighter can move under other fighters
            TurnOffFighterCollision();

            //keep the crouch held
            lowStanceHoldTime = 1000;

            //move along the x axis while crouching
            ApplyMovement(anim.rootPosition + new Vector3(horizontalInput * crouchMovementRate * Time.deltaTime, 0, 0));
            // Written after UpdateVelocityAndHeading, so while crouching this overrides RunSpeed
            // with the raw input size.
            anim.SetFloat("RunSpeed", Mathf.Abs(horizontalInput));
        }
        else if (currentBaseState.nameHash == jumpState)
        {
            //clear the jump flag once the transition is over
            if (!anim.IsInTransition(0))
            {
                anim.SetBool("Jump", false);
            }
        }
        else if (currentBaseState.nameHash == fallState || currentBaseState.nameHash == jumpDownState)
        {
            TurnOffFighterCollision();

            //progress motion forward when falling / jumping downward a little
            ApplyMovement(anim.rootPosition + new Vector3(rollMovementRate * transform.forward.x * Time.deltaTime, 0, 0));
        }

        //+++++++++++++++
        //Handle layer2 adaptive animation state logic
        //+++++++++++++++
        if (anim.layerCount == 2)
        {
            // Layer-2 state is refreshed only here. When the animator has fewer than two layers,
            // the layer-2 checks used by isChopping, isEaten and OnAnimatorMove keep their default
            // values.
            layer2CurrentState = anim.GetCurrentAnimatorStateInfo(1);

            // Each one-shot flag is cleared once its state has been entered, so the animation
            // plays once and does not retrigger.
            if (layer2CurrentState.nameHash == throwSmallState)
            {
                //clear the throw flag
                anim.SetBool("ThrowSmall", false);
            }
            else if (layer2CurrentState.nameHash == deflectState)
            {
                //clear the deflect flag
                anim.SetBool("Deflect", false);
            }
            else if (layer2CurrentState.nameHash == chopLowState || layer2CurrentState.nameHash == chopMidState || layer2CurrentState.nameHash == chopHighState)
            {
                //clear the chop flag
                anim.SetBool("Chop", false);
            }
        }
    }

    //moves the controller/animation
    private void ApplyMovement(Vector3 location)
    {
        // With a CharacterController, positions become deltas from the current position and are
        // summed, so several ApplyMovement calls in one frame add up instead of replacing each
        // other.
        if (useCharacterController)
        {
            //using the CharacterController the movement is accrued and applied later
            accruedMovement += location - transform.position;
        }
        else
        {
            transform.position = location;
        }
    }

    //updates the stance animation
    void UpdateStance()
    {
        // wasCrouching refreshes on every frame spent crouching and stays set for 0.1 s
        // afterwards, giving the collision rules a short grace window.
        if (isCrouching)
        {
            lastCrouchTime = Time.time;
            wasCrouching = true;
        }
        if (Time.time - lastCrouchTime > 0.1f)
        {
            wasCrouching = false;
        }

        //stance changes only happen while idle
        if (!isIdle) return;

        //stop the low stance hold timer if we are in the mid or high stances
        if (stance == Stance.Low)
        {
            lowStanceHoldTime += Time.deltaTime;
        }
        else
        {
            lowStanceHoldTime = 0;
        }

        //assigns the appropriate stance animation based on fighter directional input given
        if (verticalInput == 0 || isRunning)
        {
            wasStanceInputGiven = false;
        }
        else if (verticalInput < 0.0f)
        {
            // Stepping down goes High to Mid to Low and stops at Low. Stepping up goes Low to Mid
            // to High and stops at High.
            if (wasStanceInputGiven == false)
            {
                if (stance == Stance.High)
                {
                    DoMidStance();
                }
                else if (stance == Stance.Mid)
                {
                    DoLowStance();
                }
            }
            wasStanceInputGiven = true;
        }
        else if (verticalInput > 0.0f)
        {
            // Pressing up cancels any low-stance hold that is building.
            lowStanceHoldTime = 0;
            if (wasStanceInputGiven == false)
            {
                if (stance == Stance.Low)
                {
                    DoMidStance();
                }
                else if (stance == Stance.Mid)
                {
                    DoHighStance();
                }
            }
            wasStanceInputGiven = true;
        }
    }
    private bool wasStanceInputGiven = false;

    //alters the animator to activate the high stance animation
    public void DoHighStance()
    {
        if (stanceChangeSound)
        {
            AudioSource.PlayClipAtPoint(stanceChangeSound, Vector3.zero);
        }
        // The animator's StanceHeight uses -1, 0 and 1 for Low, Mid and High. This differs from
        // the enum values 0, 1 and 2, so these must be kept in sync by hand.
        anim.SetInteger("StanceHeight", 1);
        stance = Stance.High;
    }

    //alters the animator to activate the mid stance animation
    public void DoMidStance()
    {
        if (stanceChangeSound)
        {
            AudioSource.PlayClipAtPoint(stanceChangeSound, Vector3.zero);
        }
        anim.SetInteger("StanceHeight", 0);
        stance = Stance.Mid;
    }

    //alters the animator to activate the low stance animation
    public void DoLowStance()
    {
        if (stanceChangeSound)
        {
            AudioSource.PlayClipAtPoint(stanceChangeSound, Vector3.zero);
        }

        anim.SetInteger("StanceHeight", -1);
        stance = Stance.Low;
    }

    //enables collisions with other fighters
    void TurnOnFighterCollisions()
    {
        //on - allow fighters to bump into eachother
        SetLayerRecursive(gameObject, LayerMask.NameToLayer("Fighter"));
    }

    //disables collisions with other fighters
    void TurnOffFighterCollision()
    {
        //off - allow fighters to slide under eachother
        SetLayerRecursive(gameObject, LayerMask.NameToLayer("NoFighterCollisions"));
    }
    #endregion

    //+++++++++++--------
    //Debugging Functions
    //+++++++++++--------
    #region Debugging Functions
    //used for debugging purposes
    void OnGUI()
    {
        int leftOffset = 0;
        // The second fighter's overlay starts at mid-screen so the two panels do not overlap.
        if (this == FightManager.fighter2)
        {
            leftOffset += Screen.width / 2;
        }
        if (showDebug)
        {
            bool debugIsGrounded = useCharacterController ? controller.isGrounded : isGrounded;
            GUI.Label(new Rect(leftOffset, 0, 1200f, 200f), "IsGrounded: " + debugIsGrounded + " - IsAttacking: " + isAttacking + " - anim.Attack: " + anim.GetBool("Attack") + " - anim.LowKick: " + anim.GetBool("LowKick"));
			GUI.Label(new Rect(leftOffset, 20, 800f, 200f), "Low Stance Hold Time: " + lowStanceHoldTime.ToString("0.00"));
            GUI.Label(new Rect(leftOffset, 40, 800f, 200f), "Anim Base State: " + currentBaseState.nameHash);
			GUI.Label(new Rect(leftOffset, 60, 800f, 200f), "velocity: " + velocity + "  -  yVelocity: " + yVelocity);
			GUI.Label(new Rect(leftOffset, 80, 800f, 200f), "(h, v, a, j): (" + horizontalInput.ToString("0.00") + ", " + verticalInput.ToString("0.00"));
            GUI.Label(new Rect(leftOffset, 100, 800f, 200f), "IsAgainstNoWallStick: " + IsAgainstStickyWall());
        }
    }
    #endregion

    //+++++++++++--------
    //Helper / Utility Functions
    //+++++++++++--------
    #region Helper / Utility Functions
    //moves the object and all of its children (except weapons) to a different layer with a single method call
    static void SetLayerRecursive(GameObject target, int layer)
    {
        // Weapon objects keep their own layer, but their children are still visited and changed.
        if (target.GetComponent<Weapon>() == null)
        {
            target.layer = layer;
        }
        for (int i = 0; i < target.transform.childCount; i++)
        {
            SetLayerRecursive(target.transform.GetChild(i).gameObject, layer);
        }
    }

    //attaches the given weapon to the weaponAttach bone of this character
    public void AttachWeapon(Weapon targetWeapon)
    {
        //if the weapon attach point was never assigned, assign it now
        if (weaponAttach == null)
        {
            FindWeaponAttach();
        }

        //move weapon to weaponAttach position
        targetWeapon.transform.position = weaponAttach.position;

        //attach weapon to weaponAttach bone
        targetWeapon.transform.parent = weaponAttach;

        //update the location of the weapon to appear properly aligned at the bone
        targetWeapon.transform.localEulerAngles = Vector3.zero;

        //cache a reference to the weapon the character is holding - weapons may be added/removed between battles!
        weapon = targetWeapon;
    }

    //called when two opponents bump into one another
    public void RecoilFromCollision()
    {
        if (showDebug)
        {
            Debug.Log("RecoilFromCollision");
        }

        //stop moving
        velocity = 0;
        if (deflectSoundArray.Length > 0)
        {
            AudioSource.PlayClipAtPoint(deflectSoundArray[UnityEngine.Random.Range(0, deflectSoundArray.Length)], Vector3.zero);
        }
        anim.SetBool("RecoilBig", true);
    }

    //returns the encapsulated bounds of all colliders (except weapons) belonging to this gameobject's root and any descendents
    public Bounds GetBoundsOfAllColliders()
    {
        //This combines the bounds across all colliders
        Collider[] allColliders = transform.root.GetComponentsInChildren<Collider>();

        //encapsulate the found colliders into a single bounds
        Bounds colliderBounds = new Bounds(allColliders[0].transform.position, Vector3.zero);
        foreach (Collider collider in allColliders)
        {
            // The weapon is left out so a raised sword does not stretch the bounds used for ground
            // and wall checks.
            if (collider.GetComponent<Weapon>() == null)
            {
                colliderBounds.Encapsulate(collider.bounds);
            }
        }

        //Let the caller know what we found
        return colliderBounds;
    }

    //returns true if there is nothing directly below the character
    bool IsClearBelow()
    {
        colliderBounds = GetBoundsOfAllColliders();
        // The ray starts 0.1 above the lowest collider point, so it cannot begin below the floor
        // surface.
        Vector3 startPosition = new Vector3(transform.position.x, colliderBounds.min.y + 0.1f, transform.position.z);
        Vector3 endPosition = startPosition + (Vector3.down * 2f);

        // Any hit within 2 units counts as ground beneath, which stops wall sticking close to the
        // floor.
        if (Physics.Raycast(startPosition, Vector3.down, 2f))
        {
            Debug.DrawLine(startPosition, endPosition, Color.green);
            return false;
        }

        Debug.DrawLine(startPosition, endPosition, Color.green);
        return true;
    }

    //returns true if the specified collider allows wall stick to latch onto it
    bool IsColliderWallStickable(Collider otherCollider)
    {
        //Can't wallstick against thrown objects
        if (otherCollider.GetComponent<ThrownObject>())
        {
            if (showDebug)
            {
                Debug.Log("SphereCast thrownobject " + otherCollider.name);
            }
            return false;
        }

        //Can't wall stick against weapons other than our own
        if (otherCollider.GetComponent<Weapon>() && otherCollider.GetComponent<Weapon>() != weapon)
        {
            if (showDebug)
            {
                Debug.Log("SphereCast weapon " + otherCollider.name + " : " + otherCollider.transform.root.name);
            }
            return false;
        }

        //Can't wall stick against our opponents
        if (otherCollider.GetComponent<Fighter>() && otherCollider.GetComponent<Fighter>() != this)
        {
            if (showDebug)
            {
                Debug.Log("SphereCast fighter " + otherCollider.name + " : " + otherCollider.transform.root.name);
            }
            return false;
        }

        //Can't wall stick against edge colliders
        if (otherCollider.name.ToLower().Contains("edgecollider"))
        {
            if (showDebug)
            {
                Debug.Log("SphereCast edge " + otherCollider.name + " : " + otherCollider.transform.root.name);
            }
            return false;
        }

        // Colliders tagged NoWeaponDeflect are not stickable either.
        if (otherCollider.tag == "NoWeaponDeflect")
        {
            if (showDebug)
            {
                Debug.Log("SphereCast no weapon deflect " + otherCollider.name + " : " + otherCollider.transform.root.name);
            }
            return false;
        }

        //Assume it's a wall because we didn't find anything conclusive
        if (showDebug)
        {
            Debug.Log("SphereCast - wall stick found!  " + otherCollider.name + " : " + otherCollider.transform.root.name);
        }
        return true;
    }

    //returns true if we are facing a wall where we are allowed to wall stick
    bool IsAgainstStickyWall()
    {
        //update combined bounds
        float stickOutDistance = 1f;
        colliderBounds = GetBoundsOfAllColliders();

        //Cast sideways from the vertical center of our bounds
        Vector3 startPosition = new Vector3(transform.position.x, colliderBounds.center.y, transform.position.z);

        RaycastHit hitInfo;
        float sphereCastExtents = .5f;

        //Pick the right direction to cast depending on the heading
        if (heading > 0)
        {
            Vector3 endPosition = startPosition + (Vector3.right * stickOutDistance);
            Debug.DrawLine(startPosition, endPosition, Color.magenta);

            //cast a sphere of radius sphereCastExtents towards the wall
            if (Physics.SphereCast(startPosition - new Vector3(sphereCastExtents, 0, 0), sphereCastExtents,
                Vector3.right, out hitInfo, stickOutDistance))
            {
                if (IsColliderWallStickable(hitInfo.collider))
                {
                    return true;
                }
            }
        }
        else
        {
            Vector3 endPosition = startPosition + (Vector3.left * stickOutDistance);
            Debug.DrawLine(startPosition, endPosition, Color.magenta);

            //cast a sphere of radius sphereCastExtents towards the wall
            if (Physics.SphereCast(startPosition + new Vector3(sphereCastExtents, 0, 0), sphereCastExtents,
                Vector3.left, out hitInfo, stickOutDistance))
            {
                if (IsColliderWallStickable(hitInfo.collider))
                {
                    return true;
                }
            }
        }

        return false;
    }

    //updates isGrounded - from the CharacterController if there is one, otherwise by a raycast below the collider bounds
    private void UpdateIsGrounded()
    {
        if (useCharacterController)
        {
            isGrounded = controller.isGrounded;
        }
        else
        {
            //This combines the bounds across all colliders
            colliderBounds = GetBoundsOfAllColliders();

            Debug.DrawLine(colliderBounds.min, colliderBounds.max, Color.blue);

            Vector3 startPosition = new Vector3(transform.position.x, colliderBounds.min.y + 0.1f, transform.position.z);
            Vector3 endPosition = startPosition + (Vector3.down * .2f);
            Debug.DrawLine(startPosition, endPosition, Color.white);

            //use raycast to see if he is on the ground
            isGrounded = Physics.Raycast(startPosition, Vector3.down, 0.2f);

            if (isGrounded)
            {
                //if the character is idle on the ground, restore his last known position
                if (isIdle && !isChopping && lastPosition != Vector3.zero)
                {
                    transform.position = lastPosition;
                }
            }

            //track last known position
            lastPosition = transform.position;
        }
    }

    //true if this character died and cannot go on anymore :(
    public bool isDead { get; private set; }

    //kills the character
    public void Die(bool useForce = true)
    {
        if (!isDead)
        {
            isDead = true;

            //play a sound when this fighter dies
            if (dieSoundArray.Length > 0)
            {
                AudioSource.PlayClipAtPoint(dieSoundArray[UnityEngine.Random.Range(0, dieSoundArray.Length)], Vector3.zero);
            }

            //stop dizzy stars if where active
            dizzyStars.SetActive(false);

            //random force applied to the ragdoll - upward component
            float upward = UnityEngine.Random.Range(300, 500);

            //z component
            float forward = UnityEngine.Random.Range(300, 500);

            //alternate the z direction of the throw
            if ((int)Time.time % 2 == 0)
            {
                forward = -100f;
            }

            //x component
            float sideways = UnityEngine.Random.Range(-300, 300);

            //optional - no force when character falls backward into pit!
            if (!useForce)
            {
                sideways = 0;
                forward = 0;
                upward = 0;
            }

            EnableRagdoll(new Vector3(sideways, upward, forward));

            //clean it up after 10 seconds
            Destroy(gameObject, 10f);

            //stop updating this fighter
            enabled = false;
        }
    }

    //turns off the character animator and enables the ragdoll
    public void EnableRagdoll(Vector3 force)
    {
        //disable the weapon before the force is applied to the character
        weapon.enabled = false;

        foreach (GameObject target in ragdollTargets)
        {
            //enable solid colliders on the ragdoll targets
            if (target.collider)
            {
                target.collider.enabled = true;
                target.collider.isTrigger = false;
            }

            //add a rigidbody to each ragdoll target
            target.AddComponent<Rigidbody>();

            //the root is heavier
            if (target.name == "Root")
            {
                target.rigidbody.mass = 10;
            }

            //apply the force if any
            if (force.magnitude > 0)
            {
                target.rigidbody.AddForce(force);
            }

            //use continuous collision detection and gravity
            target.rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            target.rigidbody.useGravity = true;
        }

        //connect the ragdoll targets with joints
        foreach (GameObject target in ragdollTargets)
        {
            //only targets whose parent is also a ragdoll target get a joint
            if (target.transform.parent.tag == "RagdollTarget")
            {
                //add ragdoll joint
                CharacterJoint lastJoint = target.AddComponent<CharacterJoint>();

                //connect to the parent's rigidbody
                lastJoint.connectedBody = target.transform.parent.gameObject.rigidbody;

                lastJoint.axis = new Vector3(1, 0, 0);

                lastJoint.swingAxis = new Vector3(0, 1, 0);
            }
        }

        //remove the animator
        Destroy(GetComponent<Animator>());

        //remove the main rigidbody and its constant force so the ragdoll moves naturally
        if (rigidbody)
        {
            rigidbody.constraints = RigidbodyConstraints.None;

            rigidbody.mass = 1;

            // The main rigidbody is made kinematic before its removal, so it exerts no force on
            // the ragdoll in the meantime.
            rigidbody.isKinematic = true;

            Destroy(constantForce);

            Destroy(rigidbody);
        }

        //turn off character controller - you already have a collider on the ragdoll
        if (controller)
        {
            controller.enabled = false;
        }

        //turn off collisions between the fighters - move back to the default layer
        SetLayerRecursive(gameObject, LayerMask.NameToLayer("Default"));
    }

    //calculate a list of gameobjects that have been specified using the SpecifiedTag
    static List<GameObject> FindChildrenWithTagRecursive(Transform target, string tag)
    {
        List<GameObject> found = new List<GameObject>();

        //recursively traverse deeper down the hierarchy
        for (int i = 0; i < target.childCount; i++)
        {
            found.AddRange(FindChildrenWithTagRecursive(target.GetChild(i), tag));
        }

        // Children are added before their parent, so the list runs deepest-first.
        if (target.tag == tag)
        {
            found.Add(target.gameObject);
        }

        //return a list of objects containing the specified tag
        return found;
    }

    //locates and returns the specified bone, or null if not found
    private static Transform FindChildRecursive(Transform target, string name)
    {
        // Transform.Find checks only direct children here; deeper matches are found depth-first,
        // so the first hit in hierarchy order wins.
        Transform foundChild = target.Find(name);

        //Did we find the bone - if so return it immediately
        if (foundChild)
        {
            return foundChild;
        }

        //Search the children
        for (int i = 0; i < target.childCount; i++)
        {
            //recursive call into sub children
            foundChild = FindChildRecursive(target.GetChild(i), name);

            //If we found the bone deeper down, return it
            if (foundChild)
            {
                return foundChild;
            }
        }

        //not found
        return foundChild;
    }

    //plays the deflect sound and animation
    public void Deflect()
    {
        if (deflectSoundArray.Length > 0)
        {
            AudioSource.PlayClipAtPoint(deflectSoundArray[UnityEngine.Random.Range(0, deflectSoundArray.Length)], Vector3.zero);
        }
        if (anim)
        {
            anim.SetBool("Deflect", true);
        }
    }

    //called when a thrown object sticks to the fighter's body
    public void DoHitFromStickyThrow()
    {
        if (stickSound)
        {
            AudioSource.PlayClipAtPoint(stickSound, Vector3.zero);
        }
        stuckObjectCount++;
    }
    #endregion

    //+++++++++++--------
    // Event Handlers/Delegates - handles collision events to this gameobject
    //+++++++++++--------
    //collisions are our primary detection mechanism for combat and running into other opponents (e.g. thrown projectiles)
    #region Event Handlers/Delegates
    private void HandleCollision(Collider otherCollider, Collider colliderThatWasHit = null)
    {
        //prevents the fighter from running into himself
        if (otherCollider.gameObject == gameObject || (otherCollider.transform.root.gameObject == gameObject))
        {
            return;
        }

        if (showDebug)
        {
            Debug.Log("Fighter Collision: " + otherCollider.name);
        }

        //Ignore all collisions while dead or knocked down
        if (isDead || isKnockedDown)
        {
            return;
        }

        //colliders tagged KillFighter kill the fighter
        if (otherCollider.gameObject.tag == "KillFighter")
        {
            // Touching a KillFighter collider clears this fighter's win, so a winner who falls
            // into a pit afterwards no longer counts. Die(false) adds no ragdoll force, so the
            // body drops straight down.
            if (FightManager.winningFighter == this)
            {
                FightManager.SetWinner(null, false);
            }
            // Handling continues after Die, but the isDead checks on later branches stop most
            // outcomes from firing a second time.
            Die(false);
        }

        //Handle collision with shuriken or any thrown object
        ThrownObject thrownObject = otherCollider.GetComponent<ThrownObject>();
        if (thrownObject)
        {
            // A thrown object can only stick when the struck body collider is known, which only
            // the solid-collision path supplies.
            if (colliderThatWasHit != null)
            {
                if (showDebug)
                {
                    Debug.Log("Thrown object hit fighter at: " + colliderThatWasHit.gameObject.name);
                }
                HandleThrownObjectCollision(thrownObject, colliderThatWasHit);
            }
            // Thrown objects never reach the fighter-versus-fighter rules below, even when no hit
            // collider was known.
            return; //if it was a thrown object, stop handling here
        }

        //ignore weapons other than our own
        Weapon otherWeapon = otherCollider.GetComponent<Weapon>();
        if (otherWeapon && otherWeapon != weapon)
        {
            return;
        }

        //unless bounceBackCrouch is set, ignore collisions while either fighter is on the NoFighterCollisions layer
        if (!bounceBackCrouch)
        {
            // Crouching, rolling, falling and knockdown move a fighter onto NoFighterCollisions,
            // so contacts in those states are skipped unless bounceBackCrouch is set.
            if (otherCollider.transform.root.gameObject.layer == LayerMask.NameToLayer("NoFighterCollisions"))
            {
                return;
            }

            if (transform.root.gameObject.layer == LayerMask.NameToLayer("NoFighterCollisions"))
            {
                return;
            }
        }

        //only handle fighter collisions while standing on the ground and not attacking, crouching or rolling
        if (isAttacking || isCrouching || isRolling || !isGrounded)
        {
            return;
        }

        //find the other fighter at the root of the collider
        Fighter otherFighter = otherCollider.transform.root.gameObject.GetComponent<Fighter>();
        if (otherFighter == null || otherFighter.isDead || otherFighter.isKnockedDown == true)
        {
            return;
        }

        if (showDebug)
        {
            Debug.Log("Fighter:HandleCollision - " + otherCollider.name);
        }

        //we were crouching when the other fighter ran into us - we lose
        if (wasCrouching)
        {
            Die(true);
            otherFighter.Deflect();
            FightManager.SetWinner(otherFighter, true);
            return;
        }

        //both fighters running into each other from opposite directions knock each other down
        if (isRunning && otherFighter.isRunning && heading != otherFighter.heading)
        {
            DoKnockDown();
            otherFighter.DoKnockDown();
        }

        //When another fighter is crouching and attacking, he knocks us down with a low kick
        if (otherFighter.isCrouching && otherFighter.isAttacking)
        {
            if (showDebug)
            {
                Debug.Log("Low kick hit!");
            }
            DoKnockDown();
            // Returning here keeps the recoil branch below from also running on the knocked-down
            // fighter.
            return;
        }
        else if (otherFighter.isGrounded == false)
        {
            //the other fighter is jumping into us
            if (otherFighter.isAttacking)
            {
                //if we are in high stance, the jumping attacker is defeated
                if (stance == Stance.High)
                {
                    if (showDebug)
                    {
                        Debug.Log("Jump kick - Kill from high stance!");
                    }

                    Deflect();
                    otherFighter.Die(true);
                    FightManager.SetWinner(this, true);
                }
                else
                {
                    if (showDebug)
                    {
                        Debug.Log("Jump kick hit!");
                    }
                    DoKnockDown();
                }
                return;
            }
            else
            {
                //we are defending while the other fighter is jumping
                if (stance == Stance.High)
                {
                    //we are high defense and stopped him
                    Deflect();
                    otherFighter.Die(true);
                    FightManager.SetWinner(this, true);
                }
            }
        }

        //both recoil when the other fighter is on the ground and not attacking, rolling or crouching
        if (otherFighter.isGrounded == true && otherFighter.isAttacking == false && otherFighter.isRolling == false && otherFighter.isCrouching == false)
        {
            Debug.DrawLine(transform.position - new Vector3(0, 1, 0), transform.position + new Vector3(0, 1, 0), Color.green);

            if (showDebug)
            {
                Debug.Log("Fighter RECOIL this.transform.root.name: " + transform.root.name + " - other: " + otherFighter.name);
            }
            RecoilFromCollision();
            otherFighter.RecoilFromCollision();
        }
    }

    //processes the collision of a thrown object against the fighter
    private void HandleThrownObjectCollision(ThrownObject thrownObject, Collider colliderThatWasHit)
    {
        //ignore our own thrown objects
        if (thrownObject.owner == this)
        {
            return;
        }

        // A fighter who is rolling or crouching lets thrown objects pass with no deflect and no
        // stick, so nothing below this point runs in either state.
        if (isRolling || isCrouching)
        {
            return;
        }

        //deflect the thrown object if we are idle or attacking
        if (thrownObject.deflectOnIdleCollision && !isDead)
        {
            // Because of the rolling/crouching early return above, this only passes while idle or
            // attacking.
            if (isIdle || isAttacking || isCrouching)
            {
                //move the thrown object back to the fighter layer
                if (isCrouching || isRolling)
                {
                    SetLayerRecursive(thrownObject.gameObject, LayerMask.NameToLayer("Fighter"));
                }

                // Only an idle fighter plays the deflect sound and animation. An attacking fighter
                // still bounces the object back, but silently.
                if (isIdle)
                {
                    Deflect();
                }

                thrownObject.Deflect();

                //do not continue processing hits when we deflect a projectile
                return;
            }
        }

        //stop the thrown object and disable its collider
        thrownObject.collider.attachedRigidbody.isKinematic = true;
        // The rigidbody is made kinematic before the collider is disabled and the object is
        // reparented, so it rides along with the hit bone instead of being pushed away by physics.
        thrownObject.collider.enabled = false;

        //stick to the body part that was hit
        thrownObject.collider.transform.parent = colliderThatWasHit.transform;

        // The ThrownObject component is switched off once stuck, so its own update logic stops
        // running while it stays parented to the fighter.
        thrownObject.enabled = false;

        // Each stuck object raises stuckObjectCount, which feeds the slowdownFactor reduction in
        // UpdateVelocityAndHeading.
        DoHitFromStickyThrow();
    }

    //called when a fighter runs into a trigger
    void OnTriggerEnter(Collider otherCollider)
    {
        // Triggers carry no contact data, so the hit body part is left null. A thrown object
        // arriving this way is then ignored by HandleCollision rather than stuck to the body.
        HandleCollision(otherCollider);
    }

    //called when a fighter collides with something solid
    void OnCollisionEnter(Collision collisionInfo)
    {
        // Only the first contact point is read, so when several body colliders touch at once the
        // thrown object is attributed to whichever part Unity lists first. Assumes the collision
        // reports at least one contact.
        HandleCollision(collisionInfo.collider, collisionInfo.contacts[0].thisCollider);
    }
    #endregion
}

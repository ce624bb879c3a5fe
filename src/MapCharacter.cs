/*
 * Moves a map character toward the selected level button, or toward its own target when none is
 * selected, at its current height. Update steers it each frame; Animal types drive a
 * CharacterController and Animator from the movement state, while Bouncy types hop through a
 * repeating coroutine that fires only after ground collisions set a flag. A character more than 20
 * units away teleports in with its own copy of the reveal particles.
 */
using System.Collections;
using UnityEngine;

public class MapCharacter : MonoBehaviour 
{
	public enum MovementState { Idle, Walk, Run };
	public enum MovementType { Bouncy, Animal };
	public GameObject target;
	public MovementType type;
	private Vector3 targetPosition = Vector3.zero;
	private float oscillationRate = 0;
	private MovementState movementState;

	private GameObject teleportParticles;
	private Terrain terrain;
	private bool isIdle = false;

	void Start()
	{
		terrain = Object.FindObjectOfType<Terrain>();
		teleportParticles = GameObject.Find( "LevelRevealParticles" );
		// Clones the scene's reveal particles so each character has its own system and does not
		// move the one the level buttons use.
		teleportParticles = Instantiate( teleportParticles ) as GameObject;

		teleportParticles.particleSystem.Stop();

		// set randome movement params
		oscillationRate = Random.Range( 2.1f, 8.0f );

		// Adds a downward pull of 20 per unit mass on top of whatever gravity the rigidbody has.
		if( constantForce )
			constantForce.force = new Vector3( 0, -20 * rigidbody.mass, 0 );

		// Bounce
		if( type == MovementType.Bouncy )
			StartCoroutine( Bounce() );
	}

	void Update ()
	{
		UpdateMovement ();

		// Update animation for animals
		if( type == MovementType.Animal )
			UpdateAnimalAnimation();
	}

	private void UpdateMovement()
	{
		// Update target position if there's a selected level button
		if( LevelButton.selectedLevelButton )
			targetPosition = LevelButton.selectedLevelButton.transform.position;
		else if( target ) // otherwise use set target
			targetPosition = target.transform.position;

		// Target on same floor as me
		targetPosition.y = transform.position.y;

		// Distance check
		float distance = Vector3.Distance( transform.position, targetPosition );

		// Teleport if too far
		if( distance > 20.0f )
		{
			// Set position
			Vector3 direction = Vector3.Normalize( targetPosition - transform.position );
			// Places it 19 units back along the line from the target; for example, from x 0 toward
			// a target at x 30 it lands at x 11, then 3 units above the terrain surface.
			transform.position = targetPosition - direction*19f;
			transform.position = new Vector3( transform.position.x, terrain.SampleHeight( transform.position ) + 3f + terrain.transform.position.y, transform.position.z );

			transform.LookAt( targetPosition );
			
			// Update effects
			teleportParticles.transform.position = transform.position;
			teleportParticles.particleSystem.time = 0;
			teleportParticles.particleSystem.Play();

			movementState = MovementState.Walk;
			if( type == MovementType.Animal )
				GetComponent<CharacterController>().SimpleMove( transform.forward * 3 );
		}
		else if( distance > 0.5f )
		{ //if within certain distance of map button then stop horizontal movement
			// Animals stop within 4 units, while bouncy characters keep steering until they are
			// within 0.5.
			if( type == MovementType.Animal && distance <= 4.0f )
			{
				movementState = MovementState.Idle;
			}
			else
			{
				// otherwise let's keep going!
				movementState = MovementState.Walk;

				// Animals move ahead and ignore oscillationrate 
				if( type == MovementType.Animal )
					GetComponent<CharacterController>().SimpleMove( transform.forward * 3 );

					// Target position oscillation as we move, depending on movement type of GameObject
					Vector3 temp = targetPosition;
					// These steering lines run for both movement types despite their indentation;
					// the sine adds a sideways wobble of up to one unit, so the heading weaves at
					// the random rate.
					temp.x += Mathf.Sin( Time.time * oscillationRate );
					temp.y = transform.position.y;
					transform.rotation = Quaternion.Slerp( transform.rotation, Quaternion.LookRotation( temp - transform.position ), 3.0f * Time.deltaTime );
				}
			}
		else
		{
			movementState = MovementState.Idle;
		}
	}

	private void UpdateAnimalAnimation()
	{
		Animator animator = GetComponent<Animator>();
		
		if( !animator )
			animator = transform.GetChild(0).gameObject.GetComponent<Animator>();
		
		// Reset all anim states
		animator.SetBool( "idle", false );
		animator.SetBool( "walk", false );
		animator.SetBool( "run", false );
		
		// The idle flag is raised only on the frame the state becomes Idle, tracked by isIdle;
		// every frame first clears all three flags.
		if( movementState == MovementState.Idle && !isIdle )
		{
			animator.SetBool( "idle", true );
			animator.speed = 1f;
			isIdle = true;
		}
		else if( movementState == MovementState.Walk )
		{
			isIdle = false;
			animator.SetBool( "walk", true );
			animator.speed = 0.5f;
		}
		else if( movementState == MovementState.Run )
		{
			animator.SetBool( "run", true );
			animator.speed = 1f;
			GetComponent<CharacterController>().SimpleMove( transform.forward * 4 );
		}
	}

	private IEnumerator Bounce()
	{
		float bounceDelayMin = 0.01f;
		float bounceDelayMax = 0.1f;

		// wait for a bit
		yield return new WaitForSeconds( Random.Range( bounceDelayMin, bounceDelayMax ) );

		// Forces scale with mass, so heavy and light bodies gain the same velocity: 250 up, and
		// 100 along the x and z of the forward direction.
		if( isGrounded )
		{
			isGrounded = false;
			float bounceForce = 250.0f;
			float forwardForce = 100.0f;
			rigidbody.AddForce( rigidbody.mass * forwardForce * transform.forward.x, rigidbody.mass * bounceForce, rigidbody.mass * forwardForce * transform.forward.z ); 
		}
		// Clearing the flag after every wait means the next hop needs a fresh collision report;
		// the coroutine then starts itself again for the next wait.
		isGrounded = false;
		StartCoroutine( Bounce() );
	}

	private bool isGrounded = false;

	private static bool isColliderGround( Collider otherCollider )
	{
		return ( otherCollider.name.ToLower() == "ground" || otherCollider.name.ToLower() == "terrain" );
	}

	private void OnCollisionEnter( Collision collisionInfo )
	{
		// Ground flag that lets map character bounce
		if( isColliderGround( collisionInfo.collider ) )
			isGrounded = true;
		else
			Debug.LogError( "MAP CHARACTER - Collision not wioth ground: " + collisionInfo.collider.name );
	}

	private void OnCollisionStay( Collision collisionInfo )
	{
		// Stay raises the flag again while the body rests on the ground, since Enter fires only on
		// first contact.
		if( isColliderGround( collisionInfo.collider ) )
			isGrounded = true;
	}
}

/*
 * A projectile that lives for lifespan seconds after Init records its start time, then ends either
 * stuck or deflected. Stick freezes it, optionally parented to a body part, and removes this
 * component so it stops ageing. Deflect moves it to a layer that skips fighters and sends it
 * tumbling. Hitting anything without a rigidbody sticks it with a 30-second destroy.
 */
using UnityEngine;

public class ThrownObject : MonoBehaviour
{
	#region Working
	
	public float lifespan = 3;
	private float startTime;
	public AudioClip stickSound;
	
	public bool showDebug = false;
	
	public bool deflectOnIdleCollision = true;
	
	
	private FightManager fightManager;
	
	private bool isInitialized = false;
	
	public Fighter owner { get; private set; }
	
	/// <summary>
	/// Before Init, startTime is zero, so the age is counted from the start of the game.
	/// </summary>
	void Update()
	{
		if (Time.time > startTime + lifespan)
		{
			Destroy(gameObject);
		}
	}
	
	public void Stick(Transform parent, float finalLifespan = 0)
	{
		if (stickSound)
		{
			AudioSource.PlayClipAtPoint(stickSound, Vector3.zero);
		}
		
		// Zero, the value FighterBodyPart passes, leaves the object with no timed destroy.
		if (finalLifespan > 0)
		{
			Destroy(gameObject, finalLifespan);
		}
		
		TrailRenderer renderer = gameObject.GetComponent<TrailRenderer>();
		renderer.enabled = false;
		
		rigidbody.isKinematic = true;
		
		if (parent != null)
		{
			transform.parent = parent;
		}
		
		collider.enabled = false;
		
		Destroy(this);
		
		gameObject.tag = "NoWeaponDeflect";
		enabled = false;
	}
	
	public void Deflect()
	{
		gameObject.layer = LayerMask.NameToLayer("NoFighterCollisions");
		
		rigidbody.constraints = RigidbodyConstraints.None;
		rigidbody.useGravity = true;
		
		float speed = Mathf.Abs(rigidbody.velocity.x);
		// Uses the old horizontal speed: at 8, x is -4 to -2, y is 0 to 4 and z is -4 to 4.
		rigidbody.velocity = new Vector3(Random.Range(-speed/4, -speed/2), Random.Range(0, speed/2), Random.Range(-speed/2, speed/2));
		Destroy(this);
		
		enabled = false;
	}
	
	public void Init(Fighter targetOwner)
	{
		// Repeat calls do nothing once it is initialised; a missing FightManager leaves it
		// uninitialised, so a later call retries.
		if (isInitialized)
		{	
			return;
		}
		
		startTime = Time.time;
		
		fightManager = GameObject.FindObjectOfType<FightManager>();
		
		owner = targetOwner; 
		
		if (fightManager == null)
		{
			Debug.LogError("Weapon fightManager == null");
			return;
		}
		
		if (owner == null)
		{
			Debug.LogError("Weapon owner == null - " + name);	
		}
		
		isInitialized = true;
	}
	
	void OnCollisionEnter(Collision collisionInfo)
	{
		if (collisionInfo.collider.attachedRigidbody == null)
		{	
			Stick(null, 30);
		}
	}
	#endregion
}

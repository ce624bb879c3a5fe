/*
 * Decides what a fighter's weapon contact does. Trigger and physics contacts both go to
 * HandleCollision. It ignores the owner's own body, deflects thrown objects, and makes a swing
 * into scenery recoil. Against a living opponent it weighs stance, heading, grounding and action
 * flags to ignore the hit, make both recoil, or kill the opponent and make the owner the winner.
 * The public bools switch single rules on or off, and the trail methods show or hide two child
 * objects.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
	public bool showDebug = false;
	public bool debugTurnOffCollisions = false;
	
	public bool recoilOnSameStanceCollisions = true;
	public bool recoilOnWeaponToWeaponCollisions = false;
	public bool recoilOnIdleOpponent = true;
	public bool killRunningOpponent = true;
	public bool killCrouchingOpponentWhenLow = true;
	public bool collideOnlyWhenAttacking = false;
	
	private Fighter fighter;
	private FightManager fightManager;
	private GameObject lightTrail;
	private GameObject heavyTrail;
	
	#region Working
	
	private bool isInitialized = false;
	
	void Start()
	{
		Init();
	}
	
	/// <summary>
	/// Runs from Start and from HandleCollision until it succeeds. It needs children named
	/// HeavyTrail and LightTrail, a FightManager in the scene and a Fighter on the root; without
	/// the last two it logs an error and stays uninitialised.
	/// </summary>
	private void Init()
	{
		if (isInitialized)
		{	
			return;
		}
		
		heavyTrail = transform.Find("HeavyTrail").gameObject;
		heavyTrail.SetActive(false);
		
		lightTrail = transform.Find("LightTrail").gameObject;
		lightTrail.SetActive(false);
		
		fightManager = GameObject.FindObjectOfType<FightManager>();
		fighter = transform.root.gameObject.GetComponent<Fighter>();
				
		if (fightManager == null)
		{
			Debug.LogError("Weapon fightManager == null");
			return;
		}
		
		if (fighter == null)
		{
			Debug.LogError("Weapon fighter == null - " + name);	
			return;
		}
		
		isInitialized = true;
	}
	
	public void TurnOnHeavyTrail()
	{
		// The trail is looked up again here, so these methods work even if called before Start.
		if (heavyTrail == null)
		{
			heavyTrail = transform.Find("HeavyTrail").gameObject;
		}
		
		heavyTrail.SetActive(true);
	}
	
	public void TurnOffHeavyTrail()
	{
		if (heavyTrail == null)
		{
			heavyTrail = transform.Find("HeavyTrail").gameObject;
		}
		
		heavyTrail.SetActive(false);	
	}
	
	public void TurnOnLightTrail()
	{
		if (lightTrail == null)
		{
			lightTrail = transform.Find("LightTrail").gameObject;
		}
		
		lightTrail.SetActive(true);	
	}
	
	public void TurnOffLightTrail()
	{
		if (lightTrail == null)
		{
			lightTrail = transform.Find("LightTrail").gameObject;
		}
		
		lightTrail.SetActive(false);		
	}
	
	private void HandleCollision(Collider otherCollider)
	{		
		if (debugTurnOffCollisions)
		{
			return;
		}
		
		if (isInitialized == false)
		{
			Init();
			
			// A contact that triggers initialisation is used only for that and otherwise dropped.
			return;
		}
		
		if (fighter == null)
		{
			Debug.LogError("Weapon:HandleCollision() no fighter found: " + fighter);	
			return;
		}
		
		// Contacts with any part of the owner's own hierarchy are ignored.
		if (otherCollider.transform.root.gameObject == fighter.gameObject)
		{
			return;
		}
		
		if (showDebug)
		{
			Debug.Log("Weapon:HandleCollision - " + otherCollider.name);
		}
		
		ThrownObject thrownObject = otherCollider.GetComponent<ThrownObject>();
		
		// The owner reacts to the deflection, and the checks below still run for the same
		// collider.
		if (thrownObject)
		{
			thrownObject.Deflect();
			fighter.Deflect();
		}
		
		Fighter otherFighter = otherCollider.transform.root.gameObject.GetComponent<Fighter>();
		
		// Wild swinging recoil from empty air
		if (fighter.isAttacking && otherFighter == null && otherCollider.GetComponent<Weapon>() == null)
		{
			// Objects tagged NoWeaponDeflect cause no recoil, and Stick gives stuck projectiles
			// that tag.
			if (otherCollider.gameObject.tag != "NoWeaponDeflect")
			{
				fighter.RecoilFromCollision();
			}
		}
		
		// Kill or knockdown other fighter
		if (otherFighter != null && fighter.isDead == false && otherFighter.isDead == false)
		{
			// A high or mid contact with a crouching or rolling opponent does nothing unless the
			// owner is swinging.
			if (otherFighter.isCrouching || otherFighter.isRolling)
			{
				if (fighter.stance == Fighter.Stance.High || fighter.stance == Fighter.Stance.Mid)
				{
					// Only on attack will the weapon do damage to (kill) Fighter
					if (fighter.isAttacking == false)
					{
						return;
					}
				}
			}
			
			// An airborne opponent who is attacking cannot be hit by this weapon.
			if (otherFighter.isGrounded == false && otherFighter.isAttacking)
			{
				return;
			}

			// Recoil whenever two weapons collide	
			bool thisCausesMutualDamage = (fighter.isAttacking || fighter.isWalking) && (otherFighter.isIdle || otherFighter.isWalking);
					
			// A clash happens when both are in the same stance and face different ways, with this
			// fighter attacking or walking and the other idle or walking. If either recoil flag
			// applies, both recoil (only on a swing when collideOnlyWhenAttacking is set) and the
			// contact ends here.
			if (fighter.stance == otherFighter.stance && thisCausesMutualDamage && fighter.heading != otherFighter.heading)
			{
				if ((otherCollider.gameObject.GetComponent<Weapon>() != null && recoilOnWeaponToWeaponCollisions) || recoilOnSameStanceCollisions)
				{
					if (showDebug)
					{
						Debug.Log("WEAPON TO WEAPON " + "this.transform.root.name: " + transform.root.name + " - other: " + otherFighter.name);
					}

					Debug.DrawLine(this.collider.bounds.min, this.collider.bounds.max, Color.yellow);
					
					if (collideOnlyWhenAttacking == false || fighter.isAttacking)
					{
						fighter.RecoilFromCollision();
						otherFighter.RecoilFromCollision();
					}
					
					return;
				}
			}
			
			/*
			 *  We only kill someone in our mid or high swing
			 *  We do not kill if the other has hit the deck / is low kicking
			 */
			
			// if (other state is not high)
			if (otherFighter.isCrouching || otherFighter.isRolling || otherFighter.isLowKicking) 
			{
				//if (state is high or mid)
				if (fighter.stance != Fighter.Stance.Low)
				{
					// High and mid swings pass over a crouching, rolling or low-kicking opponent.
					return;	
				}
			}
			
			Debug.DrawLine(this.collider.bounds.min, this.collider.bounds.max, Color.red);
			
			// These two cases allow a kill even when collideOnlyWhenAttacking is set: a low stance
			// against a crouching or rolling target, and a hit on an opponent who is running but
			// not attacking.
			bool killCrouchingOpponent = killCrouchingOpponentWhenLow && fighter.stance == Fighter.Stance.Low && (otherFighter.isCrouching || otherFighter.isRolling);
			bool killRunningOpponent2 = this.killRunningOpponent && (otherFighter.isRunning && otherFighter.isAttacking == false);
			
			// With collideOnlyWhenAttacking set, a kill also needs a swing, one of those cases, or
			// a grounded owner against an airborne opponent.
			if (collideOnlyWhenAttacking == false || fighter.isAttacking || killRunningOpponent2 || killCrouchingOpponent || (fighter.isGrounded == true && otherFighter.isGrounded == false))
			{
				// An idle, grounded opponent in the same stance and facing a different way makes
				// both fighters recoil instead of dying.
				if (recoilOnIdleOpponent && otherFighter.isIdle && fighter.stance == otherFighter.stance && fighter.heading != otherFighter.heading && fighter.isGrounded && otherFighter.isGrounded)
				{
					fighter.RecoilFromCollision();
					otherFighter.RecoilFromCollision();
				
					return;
				}
				
				otherFighter.Die(true);
				
				// An owner who was not swinging also reacts to the kill through Deflect.
				if (fighter.isAttacking == false)
				{
					fighter.Deflect();
				}
				
				FightManager.SetWinner(fighter, true);
			}
		}
	}
	
	void OnTriggerEnter(Collider otherCollider)
	{
		HandleCollision(otherCollider);
	}
	
	void OnCollisionEnter(Collision collisionInfo)
	{
		HandleCollision(collisionInfo.collider);
	}
	
	#endregion
}

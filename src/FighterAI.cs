/*
 * Drives a Fighter from code. Each frame it picks behaviour from a random state, turns that into
 * horizontal and vertical input, and passes the input to the fighter. Update finds the opponent
 * through FightManager's two fighter slots and measures the absolute per-axis distance to it. It
 * then runs UpdateState, UpdateStance and UpdateAttack in that order: UpdateState first zeroes the
 * shared horizontal and vertical fields, and UpdateStance may then overwrite vertical. The
 * next*Time fields space out state changes, stance flips and attacks, and SetEasy, SetMedium and
 * SetHard retune those intervals and the throw limit.
 */
using UnityEngine;

public class FighterAI : MonoBehaviour
{
	/// <summary>
	/// Member order matters: GenerateRandomState picks a uniform index over all five values, so
	/// adding a value changes the odds of each.
	/// </summary>
	private enum AIState
	{
		StandGround, // 0
		MoveTowards, // 1
		RunAway, // 2
		Jumpy, // 3
		Crouchy, // 4
	}

	#region Instance variables

	private AIState state;
	/// <summary>
	/// Absolute offset on each axis, so x is the horizontal gap whichever side the opponent is on;
	/// it keeps its last value while there is no opponent.
	/// </summary>
	private Vector3 distance;
	
	private Fighter otherFighter;
	private Fighter fighter;

	private float stateChangeInterval = 5;
	private float stanceChangeInterval = 5;
	private float attackInterval = 0.3f;

	private const float closeDistance = 6;

	private float horizontal;
	private float vertical;

	private float nextStateChangeTime = 0;
	private float nextStanceChangeTime = 0;
	private float nextAttackTime = 0;

	/// <summary>
	/// Counts throws since the last random state change and is reset in GenerateRandomState, so
	/// maxThrows caps throws per state.
	/// </summary>
	private int throwCount = 0;
	
	private int maxThrows = 3;
	
	public bool showDebug = false;
	
	/// <summary>
	/// Sign of horizontal input used by MoveTowards, Crouchy, Jumpy and while airborne. It is
	/// re-aimed only when the gap exceeds closeDistance, so up close the fighter keeps its last
	/// direction.
	/// </summary>
	private float steadyMoveDirection = -1;
	#endregion
	
	void Start()
	{
		fighter = GetComponent<Fighter>();
		state = AIState.StandGround;
		// The first attack waits at least one second plus attackInterval, and the first state
		// change waits twice the interval, which is 10 seconds at the default 5.
		nextAttackTime = Time.time + 1 + attackInterval;
		nextStateChangeTime = Time.time + (stateChangeInterval * 2);
	}
	
	public void SetEasy()
	{
		stateChangeInterval = 7;
		stanceChangeInterval = 7;
		attackInterval = 1;
		maxThrows = 1;
	}
	
	public void SetMedium()
	{
		stateChangeInterval = 5;
		stanceChangeInterval = 5;
		attackInterval = 0.7f;
		maxThrows = 2;
	}
	
	public void SetHard()
	{
		stateChangeInterval = 3;
		stanceChangeInterval = 2;
		attackInterval = 0.3f;
		maxThrows = 3;
	}
	
	void Update()
	{
		if (fighter.isDead)
		{
			return;
		}
		
		// Whichever slot this fighter is not in is the opponent; it is re-read every frame because
		// the slots may change or be emptied.
		if (fighter == FightManager.fighter1)
		{
			otherFighter = FightManager.fighter2;
		}
		else
		{
			otherFighter = FightManager.fighter1;
		}
		
		if (otherFighter)
		{
			distance = otherFighter.transform.position - this.transform.position;
			distance.x = Mathf.Abs(distance.x);
			distance.y = Mathf.Abs(distance.y);
			distance.z = Mathf.Abs(distance.z);
		}

		UpdateState();
		UpdateStance();
		UpdateAttack();

		// Input is pushed once, after all three updates, so only the final values of the frame
		// count.
		fighter.SetInput(horizontal, vertical);
	}

	private void GenerateRandomState()
	{
		// Random.Range with int arguments excludes the max, giving 0 to 4; the new state may equal
		// the old one.
		state = (AIState)Random.Range(0, System.Enum.GetNames(typeof(AIState)).Length);
		throwCount = 0;
	}

	void OnGUI()
	{
		if (showDebug)
		{
			GUI.Label(new Rect(Screen.width / 2, 200, 800, 200), "state: " + state);
		}
	}

	private void UpdateState()
	{
		horizontal = 0;
		vertical = 0;
		

		if (Time.time > nextStateChangeTime)
		{
			GenerateRandomState();
			// The next change lands at 80 to 120 percent of the interval, for example 4 to 6
			// seconds at 5.
			nextStateChangeTime = Time.time + Random.Range(stateChangeInterval * 0.8f, stateChangeInterval * 1.2f);
		}
	
		switch (state)
		{
			case AIState.StandGround: // 0
				horizontal = 0;	
				vertical = 0;	
				break;
				
			case AIState.MoveTowards: // 1
				horizontal = steadyMoveDirection;	
				
				// Equality means the last move touched only the sides, so walking into a wall
				// triggers a jump.
				if (fighter.controller.collisionFlags == CollisionFlags.Sides)
				{
					fighter.DoJump();
				}
				
				break;
				
			case AIState.Crouchy: // 4				
				// Without an opponent it re-rolls and returns, skipping the winner, airborne and
				// obstacle checks this frame.
				if (otherFighter == null)
				{
					GenerateRandomState();
					return;
				}
				
				if (distance.x > closeDistance || otherFighter.isKnockedDown || otherFighter.isDead)
				{
					GenerateRandomState();
				}
				else
				{
					vertical = -1;
					horizontal = steadyMoveDirection;	
				}
				
				break;
				
			case AIState.RunAway: // 2	
					// It re-rolls within one unit of either screen edge. Otherwise it moves to
					// positive x, or to negative x when the opponent is on the positive side.
					if (transform.position.x > FightManager.rightScreenX - 1)
					{
						GenerateRandomState();
					}
					else if (transform.position.x < FightManager.leftScreenX + 1)
					{
						GenerateRandomState();
					}
					else
					{
						horizontal = 1;
					
						if (otherFighter)
						{
							if (otherFighter.transform.position.x > transform.position.x)
							{
								horizontal = -1;
							}
						}
					}
					
				break;
				
			case AIState.Jumpy: // 3
				fighter.DoJump();
				horizontal = steadyMoveDirection;			
				// Jumpy lasts a single frame: one jump, then a new state.
				GenerateRandomState();
				break;
		}
	
		// Once this fighter is the winner, every state but RunAway moves toward negative x.
		if (fighter == FightManager.winningFighter && state != AIState.RunAway)
		{
			horizontal = -1;	
		}
		
		// In the air it always steers along steadyMoveDirection, overriding both the state and the
		// winner rule.
		if (!fighter.isGrounded)
		{
			horizontal = steadyMoveDirection;
		}
		
		JumpOverDeathPits();
		JumpOverBoxes();
		
		// Example: with the opponent at x=2 and self at x=10, the gap of 8 exceeds 6, so the
		// direction becomes -1.
		if (distance.x > closeDistance)
		{
			steadyMoveDirection = 1;
			
			if (otherFighter)
			{
				if (otherFighter.transform.position.x < transform.position.x)
				{
					steadyMoveDirection = -1;
				}
			}
		}	
	}
	
	private void JumpOverDeathPits()
	{
		// Casts 10 units down from a point one unit toward negative x and one unit up, and jumps
		// if the first non-fighter hit is tagged KillFighter.
		Ray ray = new Ray(transform.position + new Vector3(-1, 1, 0), new Vector3(0, -1, 0));
		RaycastHit rayHitInfo;
		int layerMask = 1 << LayerMask.NameToLayer("Fighter"); 
			// Bit shift the layer index to get a bit mask, then invert it to ignore fighters
			layerMask = ~layerMask;
		
		if (Physics.Raycast(ray, out rayHitInfo, 10, layerMask))
		{
			if (rayHitInfo.collider.gameObject.tag == "KillFighter")
			{
				fighter.DoJump();
			}
		}	
	}
	
	private void JumpOverBoxes()
	{
		// Casts one unit toward negative x, one unit above the feet; any hit that is neither a
		// Weapon nor a ThrownObject counts as an obstacle to jump.
		Ray ray = new Ray(transform.position + new Vector3(0, 1, 0), new Vector3(-1, 0, 0));
		RaycastHit rayHitInfo;
		int layerMask = 1 << LayerMask.NameToLayer("Fighter"); 
			// Bit shift the layer index to get a bit mask, then invert it to ignore fighters
			layerMask = ~layerMask;
		
		if (Physics.Raycast(ray, out rayHitInfo, 1, layerMask))
		{
			if (rayHitInfo.collider.gameObject.GetComponent<Weapon>() == null && rayHitInfo.collider.gameObject.GetComponent<ThrownObject>() == null)
			{
				fighter.DoJump();
			}
		}	
	}

	private void UpdateStance()
	{
		if (Time.time > nextStanceChangeTime)
		{
			// Even odds of up or down; this overwrites the vertical value from UpdateState for
			// this frame, including Crouchy's -1.
			vertical = 1;
			
			if (Random.Range(0,2) == 0)
			{
				vertical = -1;	
			}
			
			nextStanceChangeTime = Time.time + Random.Range(stanceChangeInterval * 0.8f, stanceChangeInterval * 1.2f);
		}	
	}
	
	private void UpdateAttack()
	{
		if (Time.time > nextAttackTime)
		{
			// It reschedules before acting, so a skipped throw still waits; at 0.3 the gap is 0.15
			// to 0.45 seconds.
			nextAttackTime = Time.time + Random.Range(attackInterval * 0.5f, attackInterval * 1.5f);
			
			if (distance.x > closeDistance)
			{
				// When far away it throws only if upright, not knocked down and under the cap;
				// when close it attacks.
				if (fighter.isCrouching == false && fighter.isKnockedDown == false && throwCount < maxThrows)
				{
					throwCount++;
					fighter.DoThrowItem();
				}
			}
			else
			{
				fighter.DoAttack();
			}
		}	
	}
}

/*
 * Handles a thrown object entering a body part's trigger. It finds the Fighter on the transform
 * root and deflects the object if that fighter is dead, knocked down or crouching; otherwise it
 * sticks the object to this part and reports the hit.
 */
using UnityEngine;

public class FighterBodyPart : MonoBehaviour
{
	// Use for body collisions
	void OnTriggerEnter(Collider otherCollider)
	{
		ThrownObject thrownObject = otherCollider.gameObject.GetComponent<ThrownObject>();
		
		if (thrownObject)
		{
			if (collider == null || collider.attachedRigidbody == null)
			{
				Debug.LogError("Body part without rigid body: " + collider.name);
				return;
			}
			
			Fighter fighter = collider.transform.root.GetComponent<Fighter>();
			
			if (fighter == null)
			{
				Debug.LogError("Body part without fighter: " + collider.name + " root: " + collider.transform.root.name);
				return;	
			}
			
			if (fighter.isDead)
			{
				thrownObject.Deflect();
				return;
			}
			
			if (fighter.isKnockedDown)
			{
				thrownObject.Deflect();
				return;	
			}
			
			if (fighter.isCrouching)
			{
				thrownObject.Deflect();
				return;	
			}
			
			thrownObject.Stick(this.transform);
			fighter.DoHitFromStickyThrow();
		}
	}
}

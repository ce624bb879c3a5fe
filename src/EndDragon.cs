/*
 * Drives a dragon that runs forward and keeps turning toward the target set by ChaseFighter until
 * it bites it. On trigger contact with that living target it slows, plays a bite, and after 0.2
 * seconds parents the fighter to the mouth and calls DoEaten.
 */
using UnityEngine;
using System.Collections;

public class EndDragon : MonoBehaviour {
		
	private Fighter target;
	public Transform mouth;

	// Used when eating the player
	private bool isBiting = false;
	private bool hasBitten = false;
	
	private float dragonRunSpeed = 20f;

	private void Update () {
		// Once bitten, the target is pulled a fifth of the remaining way toward the mouth each
		// frame, so it eases in rather than snapping.
		if (hasBitten && target && target.gameObject) {
			target.transform.position = Vector3.Slerp(target.transform.position, mouth.position, 0.2f);
		}
		if (isBiting) {
			transform.position += dragonRunSpeed/3 * Time.deltaTime * transform.forward;
		} else {
			transform.position += dragonRunSpeed * Time.deltaTime * transform.forward;
		}
		if (target && !target.isDead && !hasBitten) {
			transform.LookAt(target.transform);
		} else if (isBiting && animation["bite"].time >= (animation["bite"].length*3/4)) {
			animation.CrossFade("runForward");
			animation["bite"].speed = 1f;
			isBiting = false;
		}
	}

	public void ChaseFighter(Fighter newTarget) {
		target = newTarget;
		gameObject.SetActive(true);
	}

	private void OnTriggerEnter(Collider otherCollider) {
		if (!isBiting && !hasBitten) {
			Fighter fighter = null;
			if (otherCollider.attachedRigidbody) {
				fighter = otherCollider.attachedRigidbody.gameObject.GetComponent<Fighter>();
			} else {
				fighter = otherCollider.gameObject.transform.root.GetComponent<Fighter>();
			}
			if (fighter && !fighter.isDead && fighter == target) {
				isBiting = true;
				hasBitten = true;
				animation.CrossFade("bite");
				animation["bite"].speed = 1f;
				StartCoroutine(DestroyFighterDelayed(0.2f, fighter));
			}
		}
	}

	private IEnumerator DestroyFighterDelayed(float delay, Fighter fighter) {
		yield return new WaitForSeconds(delay);
		fighter.transform.parent = mouth.transform;
		fighter.DoEaten();
	}
}

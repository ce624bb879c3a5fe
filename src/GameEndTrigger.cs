/*
 * Ends a level with a dragon. Start spawns an inactive dragon at the trigger; after 15 seconds it
 * is sent after a fighter, and five seconds later the game fades to the title scene. A fighter
 * entering the trigger sends the dragon after it at once and schedules a fade five seconds on.
 */
using UnityEngine;
using System.Collections;

public class GameEndTrigger : MonoBehaviour
{
	public EndDragon dragonPrefab;
	private EndDragon dragon;
	private float dragonEatDelay = 5;
	
	
	void Start()
	{
		GameObject dragonGameObject = Instantiate(dragonPrefab.gameObject) as GameObject;
		dragon = dragonGameObject.GetComponent<EndDragon>();
		dragon.transform.position = this.transform.position;
		dragon.gameObject.SetActive(false);
		
		StartTimer();
	}
	
	public void StartTimer()
	{
		// Prefers fighter1 and falls back to fighter2.
		if (FightManager.fighter1)
		{
			StartCoroutine(ChaseWithDelay(15, FightManager.fighter1));
		}
		else
		{
			StartCoroutine(ChaseWithDelay(15, FightManager.fighter2));
		}
		
		StartCoroutine(LoadWithDelay(15 + dragonEatDelay));
	}
	
	void OnTriggerEnter(Collider otherCollider)
	{
		Rigidbody hitRigidBody = otherCollider.attachedRigidbody;
		Fighter fighter = null;
		
		// Looks for the Fighter on the rigidbody's object if there is one, else on the collider's
		// root.
		if (hitRigidBody)
		{
			fighter = otherCollider.attachedRigidbody.gameObject.GetComponent<Fighter>();
		}
		else
		{
			fighter = otherCollider.gameObject.transform.root.GetComponent<Fighter>();
		}
		
		if (fighter)
		{
			dragon.ChaseFighter(fighter);
			
			StartCoroutine(LoadWithDelay(5));	
		}
	}
	
	IEnumerator ChaseWithDelay(float delay, Fighter fighter)
	{
		yield return new WaitForSeconds(delay);
		dragon.ChaseFighter(fighter);
	}
	
	IEnumerator LoadWithDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		SceneTransitionManager.StartFadeToNextScreen("TitleScene");
		
	}
}

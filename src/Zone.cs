/*
 * Manages map zones. It keeps a static, name-sorted array of every Zone, and each zone holds a
 * number-sorted array of LevelButton children taken from a container under "ZoneLevels" named by
 * the zone's digits. Init must run first: it fills the array, stops the reveal particles, hides
 * the unlock overlay, and builds and hides each zone. Hiding or revealing toggles the zone's
 * "ZoneObjects" child and recomputes a static bounds covering the first zone plus every revealed
 * zone, after which MapManager updates the camera range. Saved progress is restored through
 * SetCompletedLevel and Select.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;


public class Zone : MonoBehaviour {
		
	static Bounds zoneBounds;
	
	static Zone[] zoneArray = null;
	public static Zone[] ZoneArray {
		get { return zoneArray; }
	}
	
	public static Bounds ZoneBounds {
		get { return zoneBounds; }
	}
	
	
	bool isHidden = true;
	public bool IsHidden {
		get { return isHidden; }
	}
	
	static GameObject zoneRevealParticles = null;
	static GameObject zoneUnlockOverlay = null;
	
	
	/// <summary>
	/// Removes every occurrence of the first digit run, e.g. "Zone3" gives "Zone"; any exception is
	/// logged and an empty string is returned.
	/// </summary>
	public static string ExtractName(string zoneData) {
		try {
			string number = ExtractNumberString(zoneData);
			
			string name = zoneData.Replace(number, string.Empty);
			return name;
		}
		catch (System.Exception e) { 
			Debug.LogError("Unable to get zone name from " + zoneData + "\n" + e.StackTrace);
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Returns the first run of digits, e.g. "Zone12b3" gives "12", or an empty string when there
	/// are none.
	/// </summary>
	public static string ExtractNumberString(string zoneData) {
		string number = Regex.Match(zoneData, @"\d+").Value;
		return number;
	}
	
	/// <summary>
	/// int.Parse throws a FormatException when the name has no digits.
	/// </summary>
	public static int ExtractNumberInt(string zoneData) {
		return int.Parse(ExtractNumberString(zoneData));
	}
	
	
	/// <summary>
	/// Linear search over every zone and its levels; the first match is selected even if it is
	/// inactive, and the search logs an error if nothing matches.
	/// </summary>
	public static void Select(string savedZone, string savedLevel) {
		
		foreach (Zone zone in zoneArray) {
			foreach (LevelButton level in zone.levelArray) {
				
				if (zone.name == savedZone  &&  level.name == savedLevel)
				{
					if (level.isButtonActive == false) {
						Debug.LogError("ZONE: Select() has selected an inactive level.   Was it saved this way? " + savedZone + ";" + savedLevel);
					}
					
					// Selected but don't save since initializing
					level.Select(false);

					return; // Required to exit the foreach array sequence
				}
			}
		}
		Debug.LogError("Zone::Select() zone and level not found: " + savedZone + savedLevel);
	}

	
	Transform levelContainer;
	LevelButton[] levelArray;
	
	// A zone object often contains special objects, like for a lobby or teaser area.
	// These objects may need to be reset when game is restarted
	GameObject zoneObjects;
	
	// Builds the zone's list of levels
	void FindLevels() { 
		GameObject zoneContainer = GameObject.Find("ZoneLevels");
		
		// Zone "Zone2" uses the child "2" of the ZoneLevels object as its level container.
		string number = Zone.ExtractNumberString(name);
		levelContainer = zoneContainer.transform.FindChild(number);
		
		if (levelContainer == null) {
			Debug.LogError("Zone '" + name + "' does not have 'ZoneLevels' container");
			return;
		}
		
		List<LevelButton> levelsList = new List<LevelButton>();
		for (int i = 0; i < levelContainer.childCount; i++) {
			LevelButton level = levelContainer.GetChild(i).GetComponent<LevelButton>();
			// Children without a LevelButton are skipped; each kept level receives a
			// back-reference to this zone.
			if (level) {
				levelsList.Add(level);
				level.SetParentZone(this);
			}
		}
		// Sorting on numeric names puts "10" after "9"; a level name that is not an integer makes
		// Convert.ToInt32 throw.
		levelsList.Sort(CompareListByNameNumber);
		levelArray = levelsList.ToArray();
	}
	
	
	public static void Init() {
		zoneArray = FindObjectsOfType<Zone>();
		
		zoneRevealParticles = GameObject.Find("ZoneRevealParticles");
		zoneRevealParticles.particleSystem.Stop();
		
		zoneUnlockOverlay = GameObject.Find("ZoneUnlockOverlay");
		if (zoneUnlockOverlay) {
			zoneUnlockOverlay.SetActive(false);
		}
		
		// Sort the zones using a list
		List<Zone> zoneList = new List<Zone>(zoneArray);
		// Sorting by name string means "Zone10" comes before "Zone2".
		zoneList.Sort(CompareListByName);
		zoneArray = zoneList.ToArray();
		
		foreach (Zone zone in zoneArray) {
			// Hide recomputes the bounds on each pass, because zoneArray is already assigned at
			// this point.
			zone.FindLevels();
			zone.Hide();
		}
		
		UpdateZoneBounds();
	
	}
	
		
	static int CompareListByNameNumber(MonoBehaviour i1, MonoBehaviour i2) {
		int value1 = System.Convert.ToInt32(i1.name);
		int value2 = System.Convert.ToInt32(i2.name);
		return value1.CompareTo(value2);
	}
	
	static int CompareListByName(MonoBehaviour i1, MonoBehaviour i2) {
		return i1.name.CompareTo(i2.name);
	}
	
	
	public void Hide() {
		// The ZoneObjects child is looked up and cached here, so Reveal depends on Hide having run
		// first, as Init ensures.
		zoneObjects = transform.Find("ZoneObjects").gameObject;
		zoneObjects.SetActive(false);
		isHidden = true;

		UpdateZoneBounds();
	}
	
	
	public void Reveal(bool showEffects) {
		// Activate the zone objects if inactive
		if (isHidden) {
			isHidden = false;
			zoneObjects.SetActive(true);
			UpdateZoneBounds();
			

			if (showEffects) {
				StartCoroutine( ShowRevealParticles() );
			}
		}
	}
	
	
	public void Clear() {
		foreach (LevelButton level in levelArray) {
			if (level.isButtonActive) {
				level.Deactivate();
			}
		}
		// Once every level has been deactivated, RevealNextLevelInZone activates and selects the
		// first inactive level in sorted order.
		Reveal(true);
		RevealNextLevelInZone(true);
	}
	
	public int levelCount {
		get { return (levelArray.Length); }
	}
	
	public int inactiveCount {
		get {
			int result = 0;
			foreach (LevelButton level in levelArray) {
				if (!level.isButtonActive) {
					result++;
				}
			}
			return result;
		}
	}
	
	
	public void RevealAllLevels(bool showEffects) {
		foreach (LevelButton level in levelArray) {
			if (!level.isButtonActive) {
				level.Activate(showEffects);
			}
		}
	}
	
	
	public bool SelectLevel(int index, bool saveSelection) {
		// An out-of-range index selects nothing and returns false.
		if (index >= levelArray.Length  ||  index < 0) {
			return false;
		}
		
		levelArray[index].Select(saveSelection);
		return true;
	}
	
	
	/// <summary>
	/// showEffects is also passed as Select's flag, so a reveal without effects also selects
	/// without saving. Returns false once every level is active.
	/// </summary>
	public bool RevealNextLevelInZone(bool showEffects) {
		foreach (LevelButton level in levelArray) {
			if (!level.isButtonActive) {
				level.Activate(showEffects);
				level.Select(showEffects);
				return true;
			}
		}
		return false;
	}
	
	
	IEnumerator ShowRevealParticles() {
		
		// Timeline: the overlay moves toward the origin and the achievement message goes to this
		// object's components right away; the particles restart at 1 s, and at 3 s the overlay's
		// target y is set to 18.
		if (zoneUnlockOverlay != null) {
			zoneUnlockOverlay.SetActive(true);
			
			zoneUnlockOverlay.GetComponent<MoveTo>().targetPosition = Vector3.zero;
			
			SendMessage("GameCirclePostAchievement", SendMessageOptions.DontRequireReceiver);
		}
		
		yield return new WaitForSeconds(1);
		zoneRevealParticles.particleSystem.time = 0;
		zoneRevealParticles.particleSystem.Play();
		
		yield return new WaitForSeconds(2);
		if (zoneUnlockOverlay) {
			zoneUnlockOverlay.GetComponent<MoveTo>().targetPosition.y = 18;
		}
	}
	
	
	// Requires that the collider has physical components calculated once
	public Bounds GetBounds() {
		// The collider stays disabled outside these reads and is enabled only long enough to read
		// its bounds.
		collider.enabled = true;
		Bounds bounds = collider.bounds;
		collider.enabled = false;
		return bounds;
	}

	static void UpdateZoneBounds() {
		
		if (zoneArray == null) {
			return; // Happens during manager initialization
		}
		
		// The union starts from the first zone in name order even when it is hidden, so that zone
		// is always included; an empty array would fail at index 0.
		zoneArray[0].collider.enabled = true;
		zoneBounds = zoneArray[0].collider.bounds;
		zoneArray[0].collider.enabled = false;
		
		for (int i=0; i < zoneArray.Length; i++) {
			Zone zone = zoneArray[i];
			if ( !zone.IsHidden )
			{ 
				zone.collider.enabled = true;
				zoneBounds.Encapsulate( zone.collider.bounds );
				zone.collider.enabled = false;
			}
		}
		MapManager.instance.UpdateCameraRange();

		Debug.Log("Zone bounds update: " + zoneBounds.size.ToString());
	}

	public static void SetCompletedLevel(string record) { // e.g. "Zone-Lvl-score-award"
	
		if (record == string.Empty) {
			return;
		}
		// "-"[0] is the character '-'. E.g. "Zone2-5-1200-3-45.5" gives zone Zone2, level 5, score
		// 1200, award 3, time 45.5; non-numeric score, award or time fields throw from Parse.
		string[] param = record.Split("-"[0]);
		
		if (param.Length < 4) {
			Debug.LogError("SetCompletedLevel has been sent invalid record [" + record + "]");
			return;
		}
		
		string zoneData = param[0];
		string levelData = param[1];
		int score = int.Parse(param[2]);
		int award = int.Parse(param[3]);
		float completionTime = 0.0f;

		if ( param.Length >= 5 ) {
			completionTime = float.Parse(param[4]);
		}
		
		foreach (Zone zone in Zone.ZoneArray) {
			
			if (zone.name == zoneData) {
				
				// Reveal without effects does nothing if the zone is already shown, but the camera
				// range is refreshed either way.
				zone.Reveal(false);
				MapManager.instance.UpdateCameraRange();
				
				for (int i = 0; i < zone.levelContainer.childCount; i++) {
						
					// Levels are matched by child name in the container rather than by position in
					// levelArray.
					if (levelData == zone.levelContainer.GetChild(i).name) {
						LevelButton level = zone.levelContainer.GetChild(i).GetComponent<LevelButton>();
						level.Activate(false);
						level.SetScore(score);
						level.SetTime(completionTime);
						level.SetAward(award);

						return;
					}
				}
				
				Debug.LogError("SetCompletedLevel - level not found: " + levelData);
				
				return;
			}
		}
		Debug.LogError("SetCompletedLevel - Zone not found: " + zoneData);
		
	}
	
	
	public int GetTotalScore() {
		int score = 0;
		// Every child of the container must carry a LevelButton, or GetComponent returns null and
		// this throws.
		for (int i = 0; i < levelContainer.childCount; i++) {
			score += levelContainer.GetChild(i).GetComponent<LevelButton>().score;
		}
		return score;
	}
}

/*
 * Spawns the background prefab for the zone saved under the Zone preference, loading it from
 * Resources at ZoneData/<number>/ZoneBackgroundPrefab and logging an error if no prefab is there.
 */
using UnityEngine;

public class GameBackgroundLoader : MonoBehaviour
{
	#region Working
	
	void Start()
	{
		string zoneString = PlayerPrefs.GetString("Zone");
		string zoneNumberString = Zone.ExtractNumberString(zoneString); 
		
		LoadZoneBackground(zoneNumberString);
	}
	
	public static void LoadZoneBackground(string zoneNumber)
	{
		string path = "ZoneData/" + zoneNumber + "/ZoneBackgroundPrefab";
		GameObject zoneBackgroundGameObject = Resources.Load(path) as GameObject;
		
		if (zoneBackgroundGameObject)
		{
			Instantiate(zoneBackgroundGameObject);
		}
		else
		{
			Debug.LogError("LoadZoneBackground could not find " + path);
		}
	}
	
	#endregion
}

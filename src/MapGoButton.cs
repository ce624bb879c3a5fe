using UnityEngine;

public class MapGoButton : MonoBehaviour 
{
	public string gameSceneName = "GameScene";

	void Update () 
	{ 
		if( GetComponent<Button>().IsTapped() ||
		   Input.GetKeyDown( KeyCode.JoystickButton0 ) )
		{
			// A missing key reads as 0, which is treated as level 1.
			int level = PlayerPrefs.GetInt( "Level" );

			// Fix level number if there isn't one
			if( level == 0 )
				level = 1;

			string zone = PlayerPrefs.GetString( "Zone" );

			// Strip back zone name ignoring 's on end of two word zones...
			string strippedZoneName = Zone.ExtractNumberString( zone );

			// Form path - no extension needed
			string dialogPath = "ZoneData/" + strippedZoneName + "/LevelDialog" + level;
			
			GameObject dialogPrefab = Resources.Load( dialogPath ) as GameObject;
			
			// If dialog at this path exists open dialog then game
			if( dialogPrefab ) 
			{ 
				PlayerPrefs.SetString( "DialogPath", dialogPath );
				SceneTransitionManager.StartFadeToNextScreen( "DialogScene" );
			}
			else
			{ // Else just go into match game
				Debug.Log( "No dialog found at [" + dialogPath + "].  Loading match game level." );

				// Start game
				SceneTransitionManager.StartFadeToNextScreen( gameSceneName );
			}
		} 
	}
}

using UnityEngine;

//Attach onto the camera
public class MapManager : MonoBehaviour
{
	public static MapManager instance;

	public bool revealAllLevels = false;
	public bool alwaysStartAtFirstLevel = false;

	const string LevelRecordsKey = "LevelRecords";

	private TextMesh zoneNameText;
	private TextMesh totalScoreText;
	public bool debugKeysEnabled = false;
	private bool wasIncrementHeld =false;
	private bool wasDecrementHeld =false;
	public float zOffset = -10;  
	public bool supportsGameWinDialog = true;

	/// <summary>
	/// Set in Awake so other objects can reach the manager from their own Start.
	/// </summary>
	void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
    	Camera.main.transparencySortMode = TransparencySortMode.Perspective;

		// Load zone name text if it exists
		GameObject go = GameObject.Find( "Zone Name Text" );
		if( go != null )
			zoneNameText = go.GetComponent<TextMesh>();

		// Load score text if it exists
		go = GameObject.Find( "Total Score Text" );
		if( go != null )
			totalScoreText = go.GetComponent<TextMesh>();

		// Init all zone data
		Zone.Init();
        Camera.main.transparencySortMode = TransparencySortMode.Perspective;

		Zone.ZoneArray[0].Reveal( false );

		// Zone 0 must be revealed and all zones initialised before records are applied and the
		// next level is revealed.
		UpdateCompletedLevels();

		if( revealAllLevels )
			Zone.ZoneArray[0].RevealAllLevels( false );

		// debug testing
		if( alwaysStartAtFirstLevel )
			Zone.ZoneArray[0].SelectLevel( 0, true );
	}

	void UpdateCompletedLevels()
	{
		// Check if completed a level
		bool levelCompleted = false;
		// A finished level sets LevelClear to 1 before this scene loads; it is cleared once
		// recorded so a reload doesn't count it twice.
		if( PlayerPrefs.GetInt( "LevelClear" ) == 1 )
		{
			levelCompleted = true;// don't select saved level - newly completed level is saved

			// Add completed level record
			string completedZone = PlayerPrefs.GetString( "Zone" );
			string completedLevel = PlayerPrefs.GetInt( "Level" ).ToString();
			int completedScore = PlayerPrefs.GetInt( "LevelScore" );
			int completedAward = PlayerPrefs.GetInt( "LevelAward" );
			float completedTime = PlayerPrefs.GetFloat( "LevelTime" );

			RecordCompletedLevel( completedZone, completedLevel, completedScore, completedAward, completedTime );
			PlayerPrefs.SetInt( "LevelClear", 0 );
		}

		LoadCompletedLevels();
		RevealNextLevel( levelCompleted );
	
		if( revealAllLevels )
		{
			Zone.ZoneArray[0].RevealAllLevels( false );
		}

		// reselect the currently selected level
		if( !levelCompleted )
		{ // Only select saved level if not just finished one...
			SelectSavedLevel();
		}
	}

	void SelectSavedLevel()
	{
		// Load last saved zone and level
		string selectedZone = PlayerPrefs.GetString( "SelectedZone" );
		string selectedLevel = PlayerPrefs.GetString( "SelectedLevel" );

		// We may be loading the map for th first time, only select valid levelss
		if( selectedLevel == string.Empty )
			Zone.ZoneArray[0].SelectLevel( 0, false ); // select first level in first zone
		else
			Zone.Select( selectedZone, selectedLevel ); // select specified zone
	}

	/// <summary>
	/// Records are newline separated "zone-level-score-award[-time]" lines; the time part is left
	/// out when it is 0, and a dash inside a zone name would shift those fields.
	/// </summary>
	static void RecordCompletedLevel( string completedZone, string completedLevel, int completedScore,
	                                 int completedAward, float completedTime = 0 )
	{
		// build record string
		string newRecord = completedZone + "-" + completedLevel + "-" + completedScore + "-" + completedAward;

		if( completedTime != 0 )
			 newRecord += "-" + completedTime;

		// get all records
		string records = PlayerPrefs.GetString( MapManager.LevelRecordsKey );

		// The last element after the trailing newline is empty, hence the empty check below.
		string[] recordArray = records.Split( new char[] { '\n' } );

		for( int i = 0; i < recordArray.Length; i++ )
		{
			if( recordArray[i] != string.Empty )
			{
				string[] recordData = recordArray[i].Split( new char[] { '-' } );
				if( recordData[0] == completedZone && recordData[1] == completedLevel )
				{// found a match, replace this array element data, then save
					Debug.Log( "RecordCompletedLevel: replacing data for existing level : " + completedZone + ":" + completedLevel );

					// overwrite the data
					recordArray[i] = newRecord;
				
					// save array as string
					PlayerPrefs.SetString( MapManager.LevelRecordsKey, string.Join( "\n", recordArray ) );
					return;
				}
			}
		}

		// Add break after latest level
		newRecord += "\n";

		Debug.Log( "RecordCompletedLevel: new level: " + newRecord );

		// Add to saved level records
		records = records + newRecord;
			
		// Save
		PlayerPrefs.SetString( MapManager.LevelRecordsKey, records );
	}


	void LoadCompletedLevels()
	{
        string levels = PlayerPrefs.GetString( LevelRecordsKey );
		if( levels == string.Empty )
			return;

		// Reset completed columns and reveal completed levels
		string[] levelArray = levels.Split( new char[] { '\n' } );
		
		foreach( string str in levelArray )
		{
			// Split already removed newlines, and this result is discarded.
			str.Replace( "\n", string.Empty );
			Debug.Log( "Completed level record found: " + str );
			Zone.SetCompletedLevel( str );
		}

		if( totalScoreText )
			totalScoreText.text = "Score : " + GetTotalScore();
	}

	public static int GetTotalScore()
	{
		int totalScore = 0;
		foreach( Zone zone in Zone.ZoneArray )
			totalScore += zone.GetTotalScore();
		
		return totalScore;
	}

	void MarkSelectedLevelComplete()
	{
		PlayerPrefs.SetInt( "LevelClear", 1 );
		UpdateCompletedLevels();
	}

	void DoGameWin()
	{
		if( PlayerPrefs.GetInt( "HasWon" ) != 1 && supportsGameWinDialog ) // win general first time
		{
			PlayerPrefs.SetInt( "HasWon", 1 );
			
			// Display end win dialog
			PlayerPrefs.SetString( "DialogPath", "WinDialog" );
			SceneTransitionManager.StartFadeToNextScreen( "DialogScene" );
		}
	}

	void RevealNextLevel( bool showEffects  )
	{
		// Find next zone with hidden levels
		int targetZone = 0;
		// Zones are filled in order: the first zone with any unrevealed level is the target, and
		// none left means the game is won.
		while( targetZone < Zone.ZoneArray.Length &&
		      Zone.ZoneArray[targetZone].inactiveCount == 0 )
				targetZone++;

		// If target zone is past range we've won the game!  otherwise keep going
		if( targetZone >= Zone.ZoneArray.Length )
		{
			DoGameWin();
			return;
		}

		// Reveal all levels when first entering a zone
		if( Zone.ZoneArray[targetZone].inactiveCount == Zone.ZoneArray[targetZone].levelCount && Zone.ZoneArray[targetZone].IsHidden )
			RevealNewZone( targetZone, showEffects );
	
		// If there are inactive levels in this zone then reveal next level
		if( ! Zone.ZoneArray[targetZone].RevealNextLevelInZone( showEffects ) )
			Debug.LogError( "RevealNextLevel: zone indicated inactive but unable to reveal next level in zone!" );
	}

	void ResetSelectedZone()
	{
		LevelButton.selectedLevelButton.parentZone.Clear();
	}

	void Update()
	{
		// debug key presses
		if( debugKeysEnabled )
		{	// W to win game
			if( Input.GetKeyDown( KeyCode.W  ) )
			{
				PlayerPrefs.SetInt( "HasWon", 0 );
				DoGameWin();
			}

			// L to decrement lives
			if( Input.GetKeyDown( KeyCode.L ) )
				LifeManager.DecrementLives();

			// Q to mark currently selected level completed 
			if( Input.GetKeyDown( KeyCode.Q ) )
				MarkSelectedLevelComplete();

			// X to reset levels in current zone		
			if( Input.GetKeyDown( KeyCode.X  ) )
				ResetSelectedZone();

			// C to reset all levels across all zones	
			if( Input.GetKeyDown( KeyCode.C ) )
			{
				PlayerPrefs.SetString( MapManager.LevelRecordsKey, string.Empty );
				PlayerPrefs.SetInt( "HasWon", 0 );
				PlayerPrefs.SetString( "SelectedLevel", string.Empty );
				SceneTransitionManager.StartFadeToNextScreen( Application.loadedLevelName );
			}

			if( Input.GetKeyDown( KeyCode.A ) )
			{
				RecordCompletedLevel( LevelButton.selectedLevelButton.parentZone.name,
				                     LevelButton.selectedLevelButton.name,
				                     100,
				                     0 );// no award yet

				RevealNextLevel( true );// effects
			}

			// unlock next zone
			if( Input.GetKeyDown( KeyCode.Z ) )
			{
				int zoneIndex = Zone.ExtractNumberInt( LevelButton.selectedLevelButton.parentZone.name );
				zoneIndex++;
				RevealNewZone( zoneIndex, true /*effects*/ );
			}
		}

		// Move camera to next level button, if pressed
		if( IsAxisInputIncrement() ) 
		{
			SelectNextLevel();
		}

		else if( IsAxisInputDecrement() )
		{
			SelectPriorLevel();
		}

		// if the zone name text exists update it to reflect current zone name
		if( zoneNameText )
			zoneNameText.text = Zone.ExtractName( LevelButton.selectedLevelButton.parentZone.name );
	}

	private void SelectNextLevel()
	{
		// Get Next level
		int levelAsInt = System.Convert.ToInt32( LevelButton.selectedLevelButton.name );
		LevelButton.selectedLevelButton.parentZone.SelectLevel( levelAsInt, true );
	}

	private void SelectPriorLevel()
	{
		// Get prior level
		int levelAsInt = System.Convert.ToInt32( LevelButton.selectedLevelButton.name ) - 2;
        LevelButton.selectedLevelButton.parentZone.SelectLevel( levelAsInt, true );
	}

	private void RevealNewZone( int targetZone, bool showEffects )
	{
		// If target zone is past range we've won the game!  otherwise keep going
		if( targetZone >= Zone.ZoneArray.Length )
		{
			Debug.LogError( "MapManager: attempt to reveal zones when all are revealed!" );
			return;
		}
	
		Zone.ZoneArray[targetZone].Reveal( showEffects );

		// Update camera range
		UpdateCameraRange();
	} 

	public void UpdateCameraRange()
	{
		// The camera slide limits follow the union of revealed zone bounds, with both z limits
		// shifted by zOffset.
		TouchSlide touchSlide = Camera.main.gameObject.GetComponent<TouchSlide>();
		touchSlide.min.x = Zone.ZoneBounds.min.x;
		touchSlide.min.z = Zone.ZoneBounds.min.z + zOffset; 
		touchSlide.max.x = Zone.ZoneBounds.max.x;
		touchSlide.max.z = Zone.ZoneBounds.max.z + zOffset;
	}

	public static string GetVisibleZoneName()
	{
		float cameraOffset = GetCameraOffsetAtHeight( Camera.main.transform.position.y );
		
		// Check off screen point in view
		Vector3 cameraYPos = Camera.main.transform.position;
		// The camera looks down at an angle, so the ground point it centres sits offset along z
		// from its own position.
		cameraYPos.z -= cameraOffset;

		// Use zone boundaries to determine current visible zone
		foreach( Zone zone in Zone.ZoneArray )
		{
			// Only the x and z position matter; y is set to each zone's centre so the bounds test
			// ignores height.
			cameraYPos.y = zone.GetBounds().center.y;
			
			// If the overhead camera position is within a zone boundary then that's the zone being viewed
			if( zone.GetBounds().Contains( cameraYPos ) )
			{
				return ( Zone.ExtractName( zone.name ) + " Zone" );
			}
		}
		
		// No zone found containing this point
		return string.Empty;
	}

	public static void AimCameraAtPosition( Vector3 position, bool useYAsCameraHeight = false )
	{
		float cameraYPos;
		if( useYAsCameraHeight )
			cameraYPos = position.y;
		else
			cameraYPos = Camera.main.transform.position.y;

		// compute where camera should point so we can center the selected object
		float offset = GetCameraOffsetAtHeight( cameraYPos );
		
		// Start focusing on target
		MoveTo moveTo = Camera.main.gameObject.GetComponent<MoveTo>();
		moveTo.targetPosition = position;
		moveTo.targetPosition.y = cameraYPos;
		moveTo.targetPosition.z = position.z + offset;
		moveTo.enabled = true;
	}

	private static float GetCameraOffsetAtHeight( float height )
	{
		// Compute angle between center point of screen and view screen/plane
		// subtract because camera can't go below 90 degrees on x axis
		float focusAngle = 90 - Camera.main.transform.eulerAngles.x;
		
		// trig time!
		float y = height;
		float z = -Mathf.Tan( Mathf.Deg2Rad * focusAngle ) * y; 
		return z;
	}

	public void ExitConfirmationExitScene() 
	{
		SceneTransitionManager.StartFadeToNextScreen( "TitleScene" );
	}
	
	public void ExitConfirmationResume()
	{
	}
	
	private bool IsAxisInputIncrement()
	{
		// max out input
		if( Input.GetAxis( "Vertical" ) > 0.7f )
		{
			if( !wasIncrementHeld )
			{
				wasIncrementHeld = true;
				return true;
			}
			wasIncrementHeld = true;
		}
		else if( Input.GetAxis( "Horizontal" ) > 0.7f )
		{
			if( !wasIncrementHeld )
			{
				wasIncrementHeld = true;
				return true;
			}
			wasIncrementHeld = true;
		}
		else
			wasIncrementHeld = false;
		
		// Input not held, return false
		return false;
	}

	private bool IsAxisInputDecrement()
	{
		// max out input
		if( Input.GetAxis( "Vertical" ) < -0.7f )
		{
			if( !wasDecrementHeld )
			{
				wasDecrementHeld = true;
				return true;
			}	
			wasDecrementHeld = true;
		}
		else if( Input.GetAxis( "Horizontal" ) < -0.7f )
		{
			if( !wasDecrementHeld )
			{
				wasDecrementHeld = true;
				return true;
			}
			wasDecrementHeld = true;
		}
		else
			wasDecrementHeld = false;
		
		// Input not held, return false
		return false;
	}
}

/*
 * Each map button represents one level: it shows the level's score or time and award, and switches
 * between a locked grey-blue look and a clickable green one. Selecting a button resets the
 * previous one, aims the camera, stores the level's zone, number, score, time and award in
 * PlayerPrefs for later scenes, and shows the go button. The selected button, the go button and
 * the reveal particles are static and shared by all buttons.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour
{
	const float zOffset = 7.0f;
	public static LevelButton selectedLevelButton { get; private set; }
	public int score { get; private set; }
	public float time { get; private set; }
	public int award { get; private set; }
	public bool isButtonActive { get; private set; } 
	public Zone parentZone { get; private set; }

	private static GameObject goButton = null;
	private static GameObject levelRevealParticles;

	void Awake ()
	{
		// initialize to empty score
		time = 0;
		score = 0;
        award = 0;
		transform.FindChild( "ScoreText" ).GetComponent<TextMesh>().text = string.Empty;
		transform.FindChild( "Text" ).GetComponent<TextMesh>().text = this.name;
		transform.FindChild( "AwardQuad" ).gameObject.SetActive( false );

		// Load go button if necessary
		if( goButton == null )
		{
			goButton = GameObject.Find( "GoButton" );
			goButton.SetActive( false );
			
			levelRevealParticles = GameObject.Find( "LevelRevealParticles" );
			if( levelRevealParticles )		
				levelRevealParticles.particleSystem.Stop();
		}

		// Buttons start locked until Activate is called.
		Deactivate();
	}
	
	void OnMouseDown()
	{
		if( !isButtonActive )
			return;
		
		Select( true );
	}

	public void SetParentZone( Zone zone )
	{
		this.parentZone = zone;
	}

	public void Select( bool saveSelection )
	{
		// Puts the previously selected button back to normal size and stops it oscillating; if
		// this button is itself the selected one, it is reset here and enlarged again below.
		if( LevelButton.selectedLevelButton )
		{
			// Stop oscillating
			LevelButton.selectedLevelButton.gameObject.GetComponent<Oscillate>().Reset();
			LevelButton.selectedLevelButton.gameObject.GetComponent<Oscillate>().enabled = false;
			
			// Unscale currently selected
			LevelButton.selectedLevelButton.gameObject.transform.localScale = new Vector3( 1, 1, 1 );
		}
		
		// Focus camera 
		MapManager.AimCameraAtPosition( this.transform.position );

		// save values being passed on
		PlayerPrefs.SetString( "Zone", parentZone.name );
		// The GameObject name must parse as an integer, such as "3", or int.Parse throws;
		// parentZone must be set through SetParentZone before selecting.
		PlayerPrefs.SetInt( "Level", int.Parse( this.name ) );
		PlayerPrefs.SetInt( "LevelScore", score );
		PlayerPrefs.SetFloat( "LevelTime", time );
		PlayerPrefs.SetInt( "LevelAward", award );

		// Start oscillating
		GetComponent<Oscillate>().enabled = true;
		
		goButton.SetActive( true );
		
		LevelButton.selectedLevelButton = this;
		transform.localScale = new Vector3( 1.5f, 1.5f, 1.5f );

		// remember level selection if requested
		if( saveSelection )
		{
			PlayerPrefs.SetString( "SelectedLevel", this.name );
			PlayerPrefs.SetString( "SelectedZone", parentZone.name );
		}
	}

	public void Deactivate()
	{
		isButtonActive = false;
		// Without the collider OnMouseDown no longer fires, so locked buttons cannot be selected.
		this.collider.enabled = false;
		transform.FindChild( "Image" ).gameObject.renderer.material.color = new Color( 0.5f, 0.5f, 0.75f );
		transform.FindChild( "Text" ).gameObject.renderer.enabled = false;
	}

	public void Activate( bool showEffects )
	{
		this.collider.enabled = true;
		isButtonActive = true;
		transform.FindChild( "Image" ).gameObject.renderer.material.color = Color.green;
		transform.FindChild( "Text" ).gameObject.renderer.enabled = true;

		// Do effects
		if( showEffects )
		{
			// Moves the one shared particle system to this button and restarts it from time zero.
			levelRevealParticles.transform.position = transform.position;
			levelRevealParticles.particleSystem.time = 0;
			levelRevealParticles.particleSystem.Play();
		}
	}

	private void UpdateDisplayText()
	{
		// Score wins over time; a time of 5.5 with no score shows as "05.50", and when both are
		// zero the text is blank.
		if( score > 0 )
		{	// display score if there is one
			transform.FindChild( "ScoreText" ).GetComponent<TextMesh>().text = score.ToString();
		}
		else if( time > 0 )
		{ // If no score then display time
			transform.FindChild( "ScoreText" ).GetComponent<TextMesh>().text = time.ToString( "00.00" );	
		}
		else
		{
			// Else reset text
			transform.FindChild( "ScoreText" ).GetComponent<TextMesh>().text = string.Empty;
		}
	}
	public void SetScore( int levelScore )
	{
		score = levelScore;
		UpdateDisplayText();
	}

	public void SetTime( float levelTime )
	{
		time = levelTime;
		UpdateDisplayText();
	}

    public void SetAward( int levelAward )
    {
        award = levelAward;

        // Award 0 leaves the quad as Awake set it; awards 1 to 3 pick colour index 0 to 2.
        if( levelAward >= 1 )
        {
            transform.FindChild("AwardQuad").gameObject.SetActive( true );
            transform.FindChild("AwardQuad").gameObject.GetComponent<ColorSwitcher>().SwitchColor( levelAward - 1 );

            // Swith emerald to be larger than other two
            if( levelAward == 3 )
            {
                transform.FindChild("AwardQuad").transform.localScale *= 1.3f;
            }
        }
    }
}

/*
 * Loads the settings overlay prefab once, hidden, and each tap on this object's Button toggles the
 * overlay between shown and hidden.
 */
using UnityEngine;

public class SettingsButton : MonoBehaviour 
{
	private GameObject settingsOverlay;	
	void Start () 
	{
		GameObject go = Resources.Load( "SettingsOverlay" ) as GameObject;
		settingsOverlay = Instantiate( go ) as GameObject;
		settingsOverlay.SetActive( false );
	}
	
	void Update () 
	{
		if( GetComponent<Button>().IsTapped() )
		{
			if( settingsOverlay.activeSelf )
				settingsOverlay.SetActive( false );
			else
				settingsOverlay.SetActive( true );
		}
	}
}

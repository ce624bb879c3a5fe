/*
 * Runs the title screen: a timed intro, then a menu driven by taps and by keyboard and gamepad
 * axes and buttons. Start pauses the music and hides the three intro pieces, then a coroutine
 * reveals them with sounds and finally shows the title graphics and resumes music; menu input is
 * ignored until the title graphics are active. Selection state is the current menu array (top or
 * difficulty) with an index, plus two flags for the side buttons (more games and music), which
 * take precedence over the list item. A choice either stores player count and AI level in
 * PlayerPrefs and fades to level select, or opens a controls overlay that suspends menu handling
 * until it is dismissed.
 */
using UnityEngine;
using System.Collections;

public class TitleController : MonoBehaviour {
	
	public bool showDebug;
	
	public GameObject splitScreen1;
	public AudioClip sound1;
	
	public GameObject splitScreen2;
	public AudioClip sound2;
	
	public GameObject splitScreen3;
	public AudioClip sound3;

	
	public GameObject titleGraphics;
	

	public GameObject controlsOverlay;
	public ButtonIn3D controlsGoButton;
	
	public AudioClip moveSound;
	public AudioClip selectSound;
	
	public Button[] topMenuArray;
	public Button[] difficultyMenuArray;
	Button[] selectedMenuArray;
	
	public Button moreGamesButton;
	Button musicManagerButton;

	int selectedIndex = 0;
	ExitConfirmationManager exitManager;


	void Start () {
		
		// assigned in Start as Button initializes in Awake
		musicManagerButton = FindObjectOfType<MusicManager>().gameObject.GetComponent<Button>();
		
		// The menu starts on the top list without calling SetSelectedMenu, so the exit manager's
		// active state is left as the scene set it.
		selectedMenuArray = topMenuArray;
		selectedIndex = 0;
		
		// SetSelectedMenu keeps this object active only while the top menu is showing.
		exitManager = FindObjectOfType(typeof(ExitConfirmationManager)) as ExitConfirmationManager;
		
		MusicManager.PauseMusic();
		
		splitScreen1.SetActive(false);
		splitScreen2.SetActive(false);
		splitScreen3.SetActive(false);
		
		StartCoroutine( ShowIntroGraphics() );
	}
	
	/// <summary>
	/// Timeline from Start: first piece at 0.75 s, second at 1.25 s, third at 1.75 s, then title
	/// graphics and music at 2.75 s.
	/// </summary>
	IEnumerator ShowIntroGraphics() {
		yield return new WaitForSeconds(0.75f);
	
		splitScreen1.SetActive(true);
		AudioSource.PlayClipAtPoint(sound1, Vector3.zero);
		
		yield return new WaitForSeconds(0.5f);
	
		splitScreen2.SetActive(true);
		AudioSource.PlayClipAtPoint(sound2, Vector3.zero);
		
		yield return new WaitForSeconds(0.5f);
	
		splitScreen3.SetActive(true);
		AudioSource.PlayClipAtPoint(sound3, Vector3.zero);
		
		yield return new WaitForSeconds(1f);
		titleGraphics.SetActive(true);
		
		MusicManager.PlayMusic();
	}
	

	/// <summary>
	/// Hides the button and moves it to y = 2; SetSelectedMenu then re-enables only the buttons of
	/// the target menu.
	/// </summary>
	void ResetButton(Button button) {
		button.gameObject.SetActive(false);
		button.transform.position = new Vector3(button.transform.position.x, 2, button.transform.position.z);
	}
	
	void ResetAllButtons() {
		foreach(Button button in difficultyMenuArray) {
			ResetButton(button);
		}
		
		foreach(Button button in topMenuArray) {
			ResetButton(button);
		}
	}
	
	void SetSelectedMenu(Button[] target) {
		selectedMenuArray = target;
		// The index goes back to 0 because a carried-over index could point past the end of the
		// new array.
		selectedIndex = 0;
		
		ResetAllButtons();
		
		foreach(Button button in selectedMenuArray) {
			button.gameObject.SetActive(true);
		}
		
		if (isTopMenuShowing) {
			exitManager.gameObject.SetActive(true);
		}
		else {
			exitManager.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// A tap always counts; Attack counts only for the highlighted item of the current menu, and
	/// only while neither side button is selected.
	/// </summary>
	bool IsButtonChosen(Button button) {
		return(
			button.IsTapped()
			|| (
				button == selectedMenuArray[selectedIndex]
				&& (Input.GetButtonDown("Attack") || Input.GetButtonDown("Attack2"))
				&& !isMoreGameButtonSelected
				&& !isMusicButtonSelected
				)
			);
	}
	
	bool isTopMenuShowing {
		get { return (selectedMenuArray == topMenuArray); }
	}
	
	void Update () {
	
		// Choices are handled before axis movement, so an Attack press acts on the selection as it
		// stood at the end of the previous frame.
		HandleSelections();
		UpdateSelectionFromAxisMovement();
		
		HighlightSelectedButton();
	}
	
	void HandleSelections() {
		
		// While the overlay is up, any of these inputs closes it, and no menu choice is processed
		// in that frame.
		if (areControlsShowing) {
			if (controlsGoButton.IsTapped()
				|| Input.GetKeyDown(KeyCode.Escape)
				|| Input.GetButtonDown("Jump") || Input.GetButtonDown("Jump2")
				|| Input.GetButtonDown("Attack") || Input.GetButtonDown("Attack2")) {
				HideControlsOverlay();
			}
		}
		else {
			if (!titleGraphics.activeSelf) {
				return;
			}
			
			
			// Escape or Jump act as "back": they always play the move sound, but only switch menus
			// when the difficulty menu is showing.
			if (Input.GetKeyDown(KeyCode .Escape)
				|| Input.GetButtonDown("Jump") || Input.GetButtonDown("Jump2")) 
			{ 
				PlayMoveSound();
				if (!isTopMenuShowing) {
					SetSelectedMenu(topMenuArray);
				}
			}
			
			
			// The else-if chain runs at most one action per frame. Top item 0 opens the difficulty
			// menu, item 1 starts a two-player game with AI level 0, and item 2 opens the controls
			// overlay. Difficulty items 0 to 2 start one-player games at AI levels 1 to 3.
			if (IsButtonChosen(topMenuArray[0])) {
				selectedIndex = 0;
				PlayMoveSound();
				SetSelectedMenu(difficultyMenuArray);
			}
			else if (IsButtonChosen(topMenuArray[1])) {
				selectedIndex = 1;
				PlaySelectSound();
				StartGame(2);
			}
			else if (IsButtonChosen(topMenuArray[2])) {
				selectedIndex = 2;
				PlaySelectSound();
				ShowControlsOverlay();
			}
			else if (IsButtonChosen(difficultyMenuArray[0])) {
				selectedIndex = 0;
				PlaySelectSound();
				StartGame(1,1);
			}
			else if (IsButtonChosen(difficultyMenuArray[1])) {
				selectedIndex = 1;
				PlaySelectSound();
				StartGame(1,2);
			}
			else if (IsButtonChosen(difficultyMenuArray[2])) {
				selectedIndex = 2;
				PlaySelectSound();
				StartGame(1,3);
			} 
			else if (((Input.GetButtonDown("Attack") || Input.GetButtonDown("Attack2")) && isMoreGameButtonSelected)) {
				PlaySelectSound();	
				MoreGamesButton.ShowMoreGames();
			}
			else if (((Input.GetButtonDown("Attack") || Input.GetButtonDown("Attack2")) && isMusicButtonSelected)) {
				PlaySelectSound();	
				MusicManager.ToggleMusic();
			}
		}
	}
	
	/// <summary>
	/// The "clear" flags make moves edge-triggered: a step happens only when an axis passes the
	/// threshold after having been back inside it, so holding a stick moves one step.
	/// </summary>
	bool wasVerticalClear = false;
	bool wasHorizontalClear = false;
	
	bool isMoreGameButtonSelected = false;
	bool isMusicButtonSelected = false;
	
	const float threshold = 0.5f;

	
	bool areControlsShowing = false;
	
	void UpdateSelectionFromAxisMovement() {
		float x = Input.GetAxis("Horizontal");
		float y = Input.GetAxis("Vertical");
		
		// Later sources win when nonzero: arrow axes override the second stick, which overrides
		// the first.
		if ( Input.GetAxis("Horizontal2") != 0) {
			x = Input.GetAxis("Horizontal2");
		}
		
		if ( Input.GetAxis("Vertical2") != 0) {
			y = Input.GetAxis("Vertical2");
		}
	
		if ( Input.GetAxis("HorizontalArrows") != 0) {
			x = Input.GetAxis("HorizontalArrows");
		}
		
		if ( Input.GetAxis("VerticalArrows") != 0) {
			y = Input.GetAxis("VerticalArrows");
		}
	
		
		// Left from music returns to the list; otherwise left selects more games, if that button
		// is assigned. Right from more games returns to the list; otherwise right selects music.
		// So from the list, right goes to music and left then comes back.
		if (x < -threshold) {
			if (wasHorizontalClear) {
				
				if (isMusicButtonSelected) {
					PlayMoveSound();
					isMusicButtonSelected = false;
					isMoreGameButtonSelected = false;			
				}
				else if (moreGamesButton) {
					PlayMoveSound();
					isMoreGameButtonSelected = true;
				}
			}
			wasHorizontalClear = false;
		}		
		else if (x > threshold) {
			if (wasHorizontalClear) {
				if (isMoreGameButtonSelected) {
					PlayMoveSound();
					isMusicButtonSelected = false;
					isMoreGameButtonSelected = false;
				} else {				
					PlayMoveSound();
					isMusicButtonSelected = true;
				}			
			}
			wasHorizontalClear = false;
		}
		else { wasHorizontalClear = true; }
		
		
		
		
		// Up lowers the index and down raises it, clamped to the array; with three items, down at
		// index 2 stays at 2 and plays no sound.
		if (y > threshold) {
			if (wasVerticalClear && selectedIndex > 0) {
				PlayMoveSound();
				selectedIndex--;
			}
			wasVerticalClear = false;
		}		
		else if (y < -threshold) {
			if (wasVerticalClear && selectedIndex < selectedMenuArray.Length - 1) {
				PlayMoveSound();
				selectedIndex++;
			}
			wasVerticalClear = false;
		}
		else { wasVerticalClear = true; }
	}
	
	
	void PlayMoveSound() {
		AudioSource.PlayClipAtPoint(moveSound, Vector3.zero);
	}
	void PlaySelectSound() {
		AudioSource.PlayClipAtPoint(selectSound, Vector3.zero);
	}
	
	
	/// <summary>
	/// Names whichever button currently counts as selected, using the same precedence as the
	/// highlighting: more games, then music, then the list item.
	/// </summary>
	void OnGUI() {
		if (showDebug) {
			Button button = null;
			if (isMoreGameButtonSelected) {
				button = moreGamesButton;
			} 
			else if (isMusicButtonSelected) {
				button = musicManagerButton;
			}
			else {
				button = selectedMenuArray[selectedIndex];
			}
			
			if (button == null) {
				GUI.Label(new Rect(Screen.width/2, 10, 1200, 200), "ERROR: no selected button!");
			}
			else {
				GUI.Label(new Rect(Screen.width/2, 10, 1200, 200), "Selected button: " + button.name);
			}
		}
	}
	
	void HighlightSelectedButton() {
		
		// Every item of the current menu is dimmed to grey at 0.3 alpha first; at most one item is
		// then restored to white below.
		foreach(Button button in selectedMenuArray) {
			button.guiTexture.color = new Color(0.3f,0.3f,0.3f,0.3f);
		}
		
		if (moreGamesButton) {
			if (isMoreGameButtonSelected) {
				moreGamesButton.guiTexture.color = Color.white;
			}
			else {
				moreGamesButton.guiTexture.color = Color.gray;
			}
		}
		
		if (isMusicButtonSelected) {
			musicManagerButton.guiTexture.color = Color.white;
		}
		else {
			musicManagerButton.guiTexture.color = Color.gray;
		}
			
		if (!isMoreGameButtonSelected && !isMusicButtonSelected) { // unselects any button if more game or music button are selected
			selectedMenuArray[selectedIndex].guiTexture.color = Color.white;
		}
	}
	
	/// <summary>
	/// Both values are written to PlayerPrefs before the fade starts; a two-player start stores AI
	/// level 0.
	/// </summary>
	void StartGame(int players, int aiLevel = 0) {
		PlayerPrefs.SetInt("Players", players);
		PlayerPrefs.SetInt("AILevel", aiLevel);
	
		SceneTransitionManager.StartFadeToNextScreen("LevelSelect");
	}
	
	/// <summary>
	/// Hides the title graphics and the music button while the overlay shows; HideControlsOverlay
	/// reverses exactly these four changes.
	/// </summary>
	void ShowControlsOverlay() {
		areControlsShowing = true;
		controlsOverlay.SetActive(true);
		titleGraphics.SetActive(false);
		musicManagerButton.gameObject.SetActive(false);
	}
	void HideControlsOverlay() {
		areControlsShowing = false;
		controlsOverlay.SetActive(false);
		titleGraphics.SetActive(true);
		musicManagerButton.gameObject.SetActive(true);
	}
}

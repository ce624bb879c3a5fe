/*
 * Opens an external store page when this button is tapped, and exposes the same action as a static
 * method so other menus can call it. On Start it destroys itself on one device family and flags
 * another group of models; the flag picks which of two store addresses ShowMoreGames opens. The
 * flag is static so the static method can read it, but only Start sets it. OnGUI draws a shadowed
 * hint label beside the button's texture while isHeld is set.
 */
using UnityEngine;

public class MoreGamesButton : MonoBehaviour {
	const int HoldDuration = 3;
	
	Button moreGamesButton;
	bool isHeld = false;
	static bool isBN = false;
	
	void Start() { // ONLY use Start for assinging GUI items (GUI textures not available)
	
		if (SystemInfo.deviceModel.Contains("Amazon") && SystemInfo.deviceModel.Contains("AFT")) {	
			Destroy(gameObject);
			return;
		}
		else
		if (SystemInfo.deviceModel.ToLower().Contains("bn llc")  ||  SystemInfo.deviceModel.Contains("SM-T230NU") ||  SystemInfo.deviceModel.Contains("SM-T530NU"))
		{
			isBN = true;
		}
		moreGamesButton = transform.GetComponent<Button>();
		
		if (moreGamesButton == null) {
			Debug.LogError("ERROR: MoreGameButton game object does not have button component!");
		} 
		
	}
	
	void OnGUI() {
		if (isHeld) {
			string msg = "Parents Only:\nHold button\nfor " + HoldDuration + " seconds";
		
			float x = moreGamesButton.guiTexture.transform.position.x * Screen.width  + moreGamesButton.guiTexture.pixelInset.x;
			// GUI coordinates grow downward while the texture's viewport y grows upward, hence 1
			// minus y; e.g. y 0.9 on a 600-pixel screen gives 60 before the inset is added.
			float y = (1-moreGamesButton.guiTexture.transform.position.y) * Screen.height + moreGamesButton.guiTexture.pixelInset.y; // *** FLIPPED
			
			GUI.skin.label.fontSize = 24;
				GUI.color = Color.black;
			// The black copy two pixels down-right is drawn first, so the white copy on top reads
			// as a drop shadow.
			GUI.Label(new Rect(x+2,y+2,Screen.width,Screen.height), msg);
				GUI.color = Color.white;
			GUI.Label(new Rect(x,y,Screen.width,Screen.height), msg);
		}
	}

	void Update () {
	
		if (moreGamesButton && moreGamesButton.IsTapped()) {
			ShowMoreGames();
		}
	}
	

	public static void ShowMoreGames()
	{
		if (isBN) {
			Application.OpenURL("http://ebookstore.example/c/studio-games");
		}
		else {
			Application.OpenURL("http://appstore.example/s?brand=Studio%20Games");
		}
	}
}

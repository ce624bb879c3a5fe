/*
 * Each frame, a tap on this object's Button or joystick button 0 fades to nextSceneName.
 */
using UnityEngine;

public class GoButton : MonoBehaviour 
{
    public string nextSceneName = "MapScene";

	void Update () {
        if (GetComponent<Button>().IsTapped() || Input.GetKeyDown(KeyCode.JoystickButton0)) 
        {
            SceneTransitionManager.StartFadeToNextScreen(nextSceneName);
        }
	}
}

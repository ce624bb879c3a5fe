using UnityEngine;

/// <summary>
/// Fades the screen to black, then loads the next scene. A request while a fade runs is ignored.
/// </summary>
public class SceneTransitionManager : MonoBehaviour
{
	const float FadeDuration = 0.5f;

	private static SceneTransitionManager current;

	private string sceneName;
	private Fade fade;

	public static void StartFadeToNextScreen(string sceneName)
	{
		// The fade object goes with the scene it leaves, which ends the fade.
		if (current)
		{
			return;
		}

		GameObject fadeObject = new GameObject("SceneTransition");
		fadeObject.transform.position = new Vector3(0, 0, 100);
		GUITexture screenTexture = fadeObject.AddComponent<GUITexture>();
		screenTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);

		Fade fade = fadeObject.AddComponent<Fade>();
		fade.StartColor = new Color(0, 0, 0, 0);
		fade.EndColor = Color.black;
		fade.StartTime = 0;
		fade.EndTime = FadeDuration;
		fade.Reset();

		current = fadeObject.AddComponent<SceneTransitionManager>();
		current.sceneName = sceneName;
		current.fade = fade;
	}

	void Update()
	{
		// Fade disables itself once it has reached the end colour.
		if (!fade.enabled)
		{
			enabled = false;
			Application.LoadLevel(sceneName);
		}
	}
}

/*
 * Confirmation dialog with Continue and Exit buttons, chosen by tap or by vertical axis plus an
 * Attack button. Start records the single instance and hides it, and ExitConfirmationManager.Show
 * later stores the manager and reactivates it, so Show needs Start to have run. Continue hides the
 * dialog and calls the manager's Resume. Exit or Escape quits the application in topSceneName; in
 * any other scene it calls ExitScene and fades to backSceneName.
 */
using UnityEngine;

public class ExitConfirmationOverlay : MonoBehaviour 
{
    static ExitConfirmationOverlay instance;

    public string topSceneName = "TitleScene";
    public string backSceneName = "TitleScene";
    private Button exitButton;
    private Button continueButton;
    private Button selectedButton;
    private static ExitConfirmationManager manager;

    void Start()
    {
        instance = this;
        Transform child = transform.Find("ExitButton");
        if (child) { exitButton = child.gameObject.GetComponent<Button>(); }

        child = transform.Find("ContinueButton");
        if (child) { continueButton = child.gameObject.GetComponent<Button>(); }

        gameObject.SetActive(false);
        // Continue starts selected, so the first Attack press resumes rather than exits.
        selectedButton = continueButton;
    }

    private bool IsButtonChosen(Button button) 
    {
        return button.IsTapped() ||
               (button == selectedButton &&
                (Input.GetButtonDown("Attack") ||
                 Input.GetButtonDown("Attack2")));
    }

    void Update()
    {
        // Axis values beyond ±0.1 count as a push: up on any of the three axes selects Continue,
        // down selects Exit, and in between the selection stays.
        if (Input.GetAxis("Vertical") > 0.1f ||
            Input.GetAxis("Vertical2") > 0.1f ||
            Input.GetAxis("VerticalArrows") > 0.1f) 
        {
            selectedButton = continueButton;
        } 
        else if (Input.GetAxis("Vertical") < -0.1f ||
                 Input.GetAxis("Vertical2") < -0.1f ||
                 Input.GetAxis("VerticalArrows") < -0.1f)
        {
            selectedButton = exitButton;
        }

        // Both buttons are dimmed to grey, then the selected one is redrawn white.
        exitButton.guiTexture.color = new Color(0.3f, 0.3f, 0.3f, 0.3f);
        continueButton.guiTexture.color = new Color(0.3f, 0.3f, 0.3f, 0.3f);
        selectedButton.guiTexture.color = Color.white;

        if (continueButton && IsButtonChosen(continueButton)) 
        {
            gameObject.SetActive(false);
            manager.Resume();
        }
        else if ((exitButton && IsButtonChosen(exitButton)) || Input.GetKeyDown(KeyCode.Escape))
        {
            if (Application.loadedLevelName == topSceneName) 
            {
                Application.Quit();
            }
			else
			{
				manager.ExitScene();
				SceneTransitionManager.StartFadeToNextScreen(backSceneName);
			}
        }
    }

    public static void Show(ExitConfirmationManager hostManager)
    {
        manager = hostManager;
        instance.gameObject.SetActive(true);
    }
}

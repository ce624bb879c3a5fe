/*
 * Brings up the exit confirmation overlay when Escape is pressed or the scene's exit button is
 * tapped, and passes the overlay's choice as messages to other components on this GameObject.
 * Start loads and instantiates the overlay from Resources and finds the button that Update polls.
 */
using UnityEngine;

public class ExitConfirmationManager : MonoBehaviour 
{
    private Button exitLevelButton;
    private ButtonIn3D exitLevelButton3D;

    void Start()
    {
        GameObject pauseOverlay = Resources.Load("ExitConfirmationOverlay") as GameObject;
        if (pauseOverlay) { 
            Instantiate(pauseOverlay);
        }
        else
        {
            Debug.LogError("ExitConfirmationOVerlay - NOT FOUND IN RESOURCES!");
        }
        
        ExitLevelButton exitButton = FindObjectOfType<ExitLevelButton>();
        if (exitButton) 
        {
            exitLevelButton = exitButton.gameObject.GetComponent<Button>();
            if (!exitLevelButton) 
            {
                // Uses a ButtonIn3D only when the object has no Button, so at most one of the two
                // fields is set.
                exitLevelButton3D = exitButton.gameObject.GetComponent<ButtonIn3D>();
            }
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || 
            (exitLevelButton && exitLevelButton.IsTapped() ||
             exitLevelButton3D && exitLevelButton3D.IsTapped())) 
        {
            SendMessage("ExitConfirmationShow", SendMessageOptions.DontRequireReceiver);
            ExitConfirmationOverlay.Show(this);
        }
    }

    public void ExitScene()
    {
        SendMessage("ExitConfirmationExitScene");
    }

    public void Resume()
    {
        SendMessage("ExitConfirmationResume");
    }
}

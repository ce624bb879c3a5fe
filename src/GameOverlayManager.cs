/*
 * Controls the level intro, win and lose overlays, which Awake finds by name and stores in static
 * properties for the static methods. Overlays slide in when their MoveTo target is set to the
 * origin and out when it is set to y 18, and are deactivated 0.5 s later. isSequenceRunning is
 * true while an overlay is shown or sliding. The static coroutines must be run with StartCoroutine
 * by a MonoBehaviour.
 */
using System.Collections;
using UnityEngine;

public class GameOverlayManager : MonoBehaviour 
{
    const string DialogCharacterName = "DialogCharacter";

    public static GameObject introOverlay { get; private set; }

    public static GameObject winOverlay { get; private set; }

    public static GameObject loseOverlay { get; private set; }

    public static bool isSequenceRunning { get; private set; }

    public static bool isIntroSequenceRunning { 
        get 
        {
            return isSequenceRunning && introOverlay.activeSelf;
        }
    }

    private Button goButton;

    void Awake()
    {
        isSequenceRunning = false;
        // GameObject.Find only sees active objects, so all three overlays must be active when the
        // scene loads; the win and lose overlays are hidden only after being found.
        introOverlay = GameObject.Find("LevelIntroOverlay");
        winOverlay = GameObject.Find("LevelWinOverlay");
        loseOverlay = GameObject.Find("LevelLoseOverlay");
        // The intro overlay must contain a GoButton child with a Button, which Update polls.
        goButton = introOverlay.transform.Find("GoButton").GetComponent<Button>();

        ShowIntroOverlay();
        winOverlay.SetActive(false);
        loseOverlay.SetActive(false);
    }

    public static void SetIntroOverlayAttributes(string title, string objective = "", Texture highlight = null, GameObject character = null)
    {
        if (introOverlay) 
        {
            // title
            introOverlay.transform.Find("IntroTitleText").GetComponent<GUIText>().text = title;

            // An empty objective or a null highlight or character leaves the overlay's existing
            // content in place.
            if (objective != string.Empty) 
            {
                introOverlay.transform.Find("LevelObjectiveText").GetComponent<GUIText>().text = objective;
            }

            if (highlight != null) 
            {
                introOverlay.transform.Find("HighlightQuad").renderer.material.mainTexture = highlight;
            }

            if (character != null) 
            {
                // The character is moved under the overlay and renamed, so a placeholder child
                // already named DialogCharacter supplies its position; the placeholder is then
                // destroyed and the character takes its place.
                character.transform.parent = introOverlay.transform;
                character.transform.localPosition = Vector3.zero;
                character.name = DialogCharacterName;
                Transform DialogCharacterPosition = introOverlay.transform.Find(DialogCharacterName);
                if (DialogCharacterPosition) 
                {
                    character.transform.position = DialogCharacterPosition.position;
                    Destroy(DialogCharacterPosition.gameObject); // Remove this template and let the host take over
                }
            }
        }
    }

    public static void ShowIntroOverlay()
    {
        if (introOverlay) 
        {
            introOverlay.GetComponent<MoveTo>().targetPosition = new Vector3(0, 0, 0);
            introOverlay.SetActive(true);
            isSequenceRunning = true;
        }
    }

    void Update()
    {
        // A tap on Go or joystick button 0 slides the intro out; HideIntroOverlay does nothing
        // once the intro is inactive.
        if ((goButton && goButton.IsTapped()) || Input.GetKeyDown(KeyCode.JoystickButton0)) 
        {
            StartCoroutine(HideIntroOverlay());
        }
    }

    public static IEnumerator HideIntroOverlay()
    {
        if (introOverlay && introOverlay.activeSelf) 
        {
            isSequenceRunning = true;
            introOverlay.GetComponent<MoveTo>().targetPosition = new Vector3(0, 18f, 0);
            // The overlay stays active for 0.5 s after its target moves off-screen, then is
            // switched off.
            yield return new WaitForSeconds(0.5f);
            introOverlay.SetActive(false);
            isSequenceRunning = false;
        }
    }

    public static IEnumerator DoWinSequence(string winText = "", int awardLevel = 0)
    {
        isSequenceRunning = true;
        winOverlay.GetComponent<MoveTo>().targetPosition = new Vector3(0, 0, 0);
        winOverlay.SetActive(true);
        // An empty winText keeps the text already on the overlay.
        if (winText != string.Empty) 
        {
            winOverlay.transform.Find("WinText").guiText.text = winText;
        }

        // Exactly one award is shown for levels 1, 2, and 3 or more, and none for 0 or less;
        // awardLevel 5 shows Award3.
        if (awardLevel >= 3) 
        {
            winOverlay.transform.Find("Award3").gameObject.SetActive(true);
            winOverlay.transform.Find("Award2").gameObject.SetActive(false);
            winOverlay.transform.Find("Award1").gameObject.SetActive(false);
        } 
        else if (awardLevel == 2) 
        {
            winOverlay.transform.Find("Award3").gameObject.SetActive(false);
            winOverlay.transform.Find("Award2").gameObject.SetActive(true);
            winOverlay.transform.Find("Award1").gameObject.SetActive(false);
        }
        else if (awardLevel == 1) 
        {
            winOverlay.transform.Find("Award3").gameObject.SetActive(false);
            winOverlay.transform.Find("Award2").gameObject.SetActive(false);
            winOverlay.transform.Find("Award1").gameObject.SetActive(true);
        }
        else {
            winOverlay.transform.Find("Award3").gameObject.SetActive(false);
            winOverlay.transform.Find("Award2").gameObject.SetActive(false);
            winOverlay.transform.Find("Award1").gameObject.SetActive(false);
        }

        // The overlay holds for 4 s and takes 0.5 s more to leave, so isSequenceRunning stays true
        // for about 4.5 s.
        yield return new WaitForSeconds(4f);
        winOverlay.GetComponent<MoveTo>().targetPosition = new Vector3(0, 18f, 0);
        yield return new WaitForSeconds(0.5f);
        winOverlay.SetActive(false);
        isSequenceRunning = false;
    }

    public static IEnumerator DoLoseSequence(string text = "")
    {
        isSequenceRunning = true;
        loseOverlay.GetComponent<MoveTo>().targetPosition = new Vector3(0, 0, 0);
        loseOverlay.SetActive(true);
        if (text != string.Empty) 
        {
            loseOverlay.transform.Find("LoseText").guiText.text = text;
        }
        yield return new WaitForSeconds(4f);
        loseOverlay.GetComponent<MoveTo>().targetPosition = new Vector3(0, 18f, 0);
        yield return new WaitForSeconds(0.5f);
        loseOverlay.SetActive(false);
        isSequenceRunning = false;
    }
}

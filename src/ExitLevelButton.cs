/*
 * Hides its button at start when onlyShowOnIOS is set, unless running on iPhone or the OSX editor.
 */
using UnityEngine;

public class ExitLevelButton : MonoBehaviour {   
    public bool onlyShowOnIOS = true;

    void Start()
    {
        if (onlyShowOnIOS && Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.OSXEditor) 
        {
            gameObject.SetActive(false);
        }
    }

}

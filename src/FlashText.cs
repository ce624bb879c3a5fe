/*
 * Pulses the alpha of the first colour source found among GUITexture, GUIText and TextMesh
 * material, with period flashInterval; with none of these nothing is changed. Unlike Flash, soft
 * fade always peaks at alpha 1.
 */
using UnityEngine;

public class FlashText : MonoBehaviour 
{
    public bool flashWhilePaused;
    public bool softFade = true;
    public float flashInterval = 2f;
	
	// Update is called once per frame
	void Update () 
    {
        // Phase within the current period, from scaled game time or, with flashWhilePaused, real
        // time that ignores Time.timeScale.
        float timeLeft = Time.time % flashInterval;
        if (flashWhilePaused) 
        {
            timeLeft = Time.realtimeSinceStartup % flashInterval;
        }

        TextMesh text = gameObject.GetComponent<TextMesh>();

        if (timeLeft > flashInterval / 2f ) 
        {
            Color c = Color.white;

            if (guiTexture) 
            {
                c = guiTexture.color;
            }
            else if (guiText) 
            {
                c = guiText.color;
            }
            else if (text) 
            {
                c = text.renderer.material.color;
            }

            if (softFade) 
            {
                // Falling half: with flashInterval 2, timeLeft 1.5 gives alpha (2 - 1.5) / 2 * 2 =
                // 0.5, reaching 0 at the period end.
                c.a = (flashInterval - timeLeft) / flashInterval * 2f;
            } 
            else {
                c.a = 0f;
            }
            if (guiTexture) 
            {
                guiTexture.color = c;
            }
            else if (guiText) 
            {
                guiText.color = c;
            }
            else if (text) 
            {
                text.renderer.material.color = c;
            }        
        }
        else 
        {
            Color c = Color.white;
            if (guiTexture) 
            {
                c = guiTexture.color;
            }
            else if (guiText) 
            {
                c = guiText.color;
            }
            else if (text) 
            {
                c = text.renderer.material.color;
            }

            if (softFade)
            {
                // Rising half: alpha goes from 0 at the period start to 1 at the midpoint; hard
                // mode keeps it fully opaque here.
                c.a = timeLeft / flashInterval * 2f;
            } 
            else {
                c.a = 1f;
            }
            if (guiTexture) 
            {
                guiTexture.color = c;
            }
            else if (guiText) 
            {
                guiText.color = c;
            }
            else if (text) 
            {
                text.renderer.material.color = c;
            }        
        }

	}
}

/*
 * Pulses the alpha of this object's colour with period flashInterval. Colour is read and written
 * through the first of GUITexture, GUIText, TextMesh material, or a renderer material's _TintColor
 * or _Color property. Start records the initial alpha, which becomes the soft-fade peak.
 */
using UnityEngine;

public class Flash : MonoBehaviour 
{
    public bool flashWhilePaused;
    public bool softFade = true;
    public float flashInterval = 2f;
    private float startingAlpha;

	// Use this for initialization
	void Start () 
    {
        startingAlpha = GetColor().a;
	}
	
	// Update is called once per frame
	void Update () 
    {
        // flashWhilePaused switches to unscaled real time, so the pulse continues while
        // Time.timeScale is zero.
        float timeLeft = Time.time % flashInterval;
        if (flashWhilePaused) 
        {
            timeLeft = Time.realtimeSinceStartup % flashInterval;
        }
        Color c = GetColor();
        if (timeLeft > flashInterval / 2f ) 
        {
            if (softFade) 
            {
                // Soft fade is a triangle wave: with flashInterval 2 and startingAlpha 1, alpha
                // rises from 0 at timeLeft 0 to 1 at timeLeft 1, then falls back to 0 at 2.
                c.a = (flashInterval - timeLeft) / flashInterval * 2f * startingAlpha;
            } 
            else {
                // Hard flash: invisible for the second half of each period and fully opaque for
                // the first, using alpha 1 rather than startingAlpha.
                c.a = 0f;
            }
        }
        else 
        {
            if (softFade)
            {
                c.a = timeLeft / flashInterval * 2f * startingAlpha;
            } 
            else {
                c.a = 1f;
            }
        }
        SetColor(c);
	}

    private Color GetColor()
    {
        TextMesh text = gameObject.GetComponent<TextMesh>();

        if (guiTexture) 
        {
            return guiTexture.color;
        }
        if (guiText) 
        {
            return guiText.color;
        }
        if (text) 
        {
            return text.renderer.material.color;
        }
        // TextMesh is checked before the generic renderer, so its material's main colour is used
        // rather than a tint property.
        if (renderer.material.HasProperty("_TintColor")) 
        {
            return renderer.material.GetColor("_TintColor");
        }
        if (renderer.material.HasProperty("_Color"))
        {
            return renderer.material.color;
        }
        Debug.LogError("Flash - no color interface found on GetColor for "+name);
        return Color.white;
    }

    private void SetColor(Color color)
    {
        TextMesh text = gameObject.GetComponent<TextMesh>();
        if (guiTexture) 
        {
            guiTexture.color = color;
        }
        else if (guiText) 
        {
            guiText.color = color;
        }
        else if (text) 
        {
            text.renderer.material.color = color;
        }
        else if (renderer.material.HasProperty("_TintColor")) 
        {
            renderer.material.SetColor("_TintColor",color);
        }
        else if (renderer.material.HasProperty("_Color"))
        {
            renderer.material.color = color;
        }
        else 
        {
            Debug.LogError("Flash - no color interface found on SetColor for " + name);
        }
    }
}

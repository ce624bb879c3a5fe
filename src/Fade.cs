/*
 * Tints this object, and with fadeChildren its whole hierarchy, from StartColor to EndColor. It
 * holds StartColor until StartTime seconds after its clock starts and reaches EndColor at EndTime.
 * Awake, OnEnable and Reset paint StartColor and clear the clock, and the next Update starts it
 * 0.1 s ahead. At the end it paints EndColor, optionally destroys the GameObject, and disables
 * itself until re-enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fade : MonoBehaviour 
{
    public float StartTime;
    public float EndTime;
    public Color StartColor;
    public Color EndColor;
    public bool destroyOnFadeComplete;
    public bool fadeChildren = true;
    public Shader fadeShader;
    private Dictionary<Renderer, Shader> originalShaders = new Dictionary<Renderer, Shader>();
    /// <summary>
    /// -1 marks a clock not yet started.
    /// </summary>
    private float TimeAtStartup = -1;

    void Awake()
    {
        Reset();
    }

    void OnEnable()
    {
        Reset();
    }

    //  Recursive to all children
    void SetColorRecursive(Transform target, Color targetColor)
    {
        if (fadeShader && target.renderer) {
            // Each renderer's own shader is kept the first time it is seen; returning to the start
            // colour restores it, and any other colour uses fadeShader.
            if (!originalShaders.ContainsKey(target.renderer)) {
                originalShaders[target.renderer] = target.renderer.material.shader;
            }
            // Only an exact match with StartColor restores the original shader; intermediate
            // colours keep fadeShader.
            if (targetColor == StartColor) {
                target.renderer.material.shader = originalShaders[target.renderer];
            }
            else {
                target.renderer.material.shader = fadeShader;
            }
        }
        
        TextMesh text = target.GetComponent<TextMesh>();
        // Only the first matching colour interface on each object is set; children are visited
        // only with fadeChildren.
        if (target.guiTexture){
            target.guiTexture.color = targetColor;
        }
        else if (target.guiText) {
            target.guiText.material.color = targetColor;
        }
        else if (text) {
            text.color = targetColor;
        }
        else if (target.renderer && target.renderer.material) {
            if (target.renderer.material.HasProperty("_TintColor")) {
                target.renderer.material.SetColor("_TintColor",targetColor);
            }
            else if (target.renderer.material.HasProperty("_Color")) {
                target.renderer.material.color = targetColor;
            }
        }
        
        for (int i = 0; fadeChildren && i < target.childCount; i++ ) {
            SetColorRecursive(target.GetChild(i),targetColor);
        }
    }
    
    public void Reset() 
    {
        SetColorRecursive(transform,StartColor);
        TimeAtStartup = -1;
    }

	// Update is called once per frame
	void Update () {
        if (TimeAtStartup == 0) {
            Debug.LogError("Fade: '" + gameObject.name + "' has TimeAtStartup == 0 should never happen!");
        }

        if (TimeAtStartup == -1) {
            // The clock starts 0.1 s after this frame, so StartTime and EndTime are measured from
            // then; the negative difference during that gap fails the next test and returns.
            TimeAtStartup = Time.time + 0.1f;
            return;
        }

        if (Time.time - TimeAtStartup < StartTime)
        {
            return;
        }

        //  if we are past the end of the fade time
        if (Time.time - TimeAtStartup > EndTime) {
            SetColorRecursive(transform, EndColor);
            
            if (destroyOnFadeComplete) {
                Destroy(gameObject);
            }
            // Disabling stops Update; re-enabling runs OnEnable, which resets to StartColor and
            // replays the fade.
            enabled = false;
            return;
        }

        float elapsedTime = Time.time - TimeAtStartup - StartTime;
        float fadeTime = EndTime - StartTime;

        if (elapsedTime > fadeTime) {
            SetColorRecursive(transform, EndColor);
        }
        else if (elapsedTime > 0) {
            // Linear blend of each channel: with StartTime 1 and EndTime 3, two seconds after the
            // clock starts elapsedTime is 1, fadeTime 2 and f1 0.5, giving the midpoint of the two
            // colours.
            float f1 = elapsedTime / fadeTime;
            Color c = new Color(1,1,1,1);
            c.r = (StartColor.r*(1f-f1)) + (EndColor.r*(f1));
            c.g = (StartColor.g*(1f-f1)) + (EndColor.g*(f1));
            c.b = (StartColor.b*(1f-f1)) + (EndColor.b*(f1));
            c.a = (StartColor.a*(1f-f1)) + (EndColor.a*(f1));
            SetColorRecursive(transform, c);
        }
	}
}

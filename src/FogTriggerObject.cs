/*
 * Swaps the scene's global fog while the main camera is at or below this object's height and
 * restores it when the camera rises above. Entering records the current RenderSettings fog,
 * applies this object's settings, hides volumeFogObject and sets the gradient background to
 * fogColor. Leaving reverses each step.
 */
using UnityEngine;

public class FogTriggerObject : MonoBehaviour 
{
    public enum FogTriggerType
    {
        InCollider,
        Below,
        Above   
    }
    public FogTriggerType fogTriggerType = FogTriggerType.Below;
     
    public GameObject volumeFogObject;
 
    public Color fogColor = Color.gray;
    public FogMode fogMode = FogMode.Linear;
    public float fogDensity = 0.02f;
    public float linearFogStart = 10f;
    public float linearFogEnd = 100f;
    private bool priorFogEnabled;
    private Color priorFogColor;
    private FogMode priorFogMode;
    private float priorFogDensity;
    private float priorLinearFogStart;
    private float priorLinearFogEnd;
    /// <summary>
    /// Set on entering and cleared on leaving, so settings are applied and restored once per
    /// crossing rather than every frame.
    /// </summary>
    private bool isFogTriggerActive;

    private void AssignFogSettings()
    {
        // Must run before the assignments below; recording afterwards would save this trigger's
        // own settings, and leaving would not bring back the earlier fog.
        RecordPriorFogSettings();
        RenderSettings.fog = true;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fogStartDistance = linearFogStart;
        RenderSettings.fogEndDistance = linearFogEnd;
        if (volumeFogObject) 
        {
            volumeFogObject.SetActive(false);
        }

        GradientBackground.UpdateColors(fogColor, fogColor, fogColor);
    }

    private void RecordPriorFogSettings()
    {
        priorFogEnabled = RenderSettings.fog;
        priorFogColor = RenderSettings.fogColor;
        priorFogMode = RenderSettings.fogMode;
        priorFogDensity = RenderSettings.fogDensity;
        priorLinearFogStart = RenderSettings.fogStartDistance;
        priorLinearFogEnd = RenderSettings.fogEndDistance;
    }

    private void RestorePriorFogSettings()
    {
        RenderSettings.fog = priorFogEnabled;
        RenderSettings.fogColor = priorFogColor;
        RenderSettings.fogMode = priorFogMode;
        RenderSettings.fogDensity = priorFogDensity;
        RenderSettings.fogStartDistance = priorLinearFogStart;
        RenderSettings.fogEndDistance = priorLinearFogEnd;
        if (volumeFogObject)
        {
            volumeFogObject.SetActive(true);
        }
        // Expects a GradientBackground on the main camera; its start colours replace the fog
        // colour set on entry.
        Camera.main.gameObject.GetComponent<GradientBackground>().RevertToStartColors();
    }

    void Update() 
    {
        if (fogTriggerType == FogTriggerType.Below) 
        {
            // The camera exactly at this object's y counts as below.
            if (Camera.main.transform.position.y <= this.transform.position.y)
            {
                if (!isFogTriggerActive) 
                {
                    isFogTriggerActive = true;
                    AssignFogSettings();
                }
            }
            else 
            {
                if (isFogTriggerActive) 
                {
                    isFogTriggerActive = false;
                    RestorePriorFogSettings();
                }
            }
        }   
    }
}

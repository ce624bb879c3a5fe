/*
 * Switches scene detail between three presets: water animation and shader, terrain detail density,
 * and two groups of optional objects. Start records a water shader to restore later. SetLevel
 * calls one private method per level, and each of them sets the water, the terrain and both
 * groups, so levels can be applied in any order.
 */
using UnityEngine;

public class GraphicsLevel : MonoBehaviour
{
	public enum Level
	{
		Low,
		Medium,
		High
	}
	
	/// <summary>
	/// The last level applied; it reads Low, the enum default, until SetLevel runs.
	/// </summary>
	public Level currentLevel { get; private set; }
		
	public GameObject[] waterArray;
	public GameObject[] mediumDetailArray;
	public GameObject[] highDetailArray;
	public Terrain terrain;
	public Shader lowWaterShader;
	
	/// <summary>
	/// Taken from the water objects in Start; if there are several, the last one with a shader
	/// wins. Medium and High restore it after Low replaces it.
	/// </summary>
	private Shader originalWaterShader; 

	void Start()
	{
		foreach (GameObject waterGameObject in waterArray)
		{
			if (waterGameObject != null 
				&& waterGameObject.renderer != null 
				&& waterGameObject.renderer.material != null 
				&& waterGameObject.renderer.material.shader != null)
			{
				originalWaterShader = waterGameObject.renderer.material.shader;
			}
		}	
	}
	
	public void SetLevel(Level target)
	{
		switch (target)
		{
			case Level.Low: 
				SetLevelLow();
				break;
				
			case Level.Medium: 
				SetLevelMedium();
				break;
				
			case Level.High: 
				SetLevelHigh();
				break;

		}
	}
	
	private void SetLevelLow()
	{
		currentLevel = Level.Low;

		foreach(GameObject waterGameObject in waterArray)
		{
			MoveTexture moveTexture = waterGameObject.GetComponent<MoveTexture>();
			
			if (moveTexture)
			{
				// Low stops the water from scrolling by disabling MoveTexture.
				moveTexture.enabled = false;	
			}
		
			waterGameObject.renderer.material.shader = lowWaterShader;
		}
		
		if (terrain)
		{
			// Detail density is 0.1, 0.5 and 1 for Low, Medium and High.
			terrain.detailObjectDensity = 0.1f;
		}
		
		foreach(GameObject mediumDetailGameObject in mediumDetailArray)
		{
			mediumDetailGameObject.SetActive(false);
		}
		
		foreach (GameObject highDetailGameObject in highDetailArray)
		{
			highDetailGameObject.SetActive(false);
		}
	}
	
	private void SetLevelMedium()
	{
		currentLevel = Level.Medium;

		foreach(GameObject waterGameObject in waterArray)
		{
			MoveTexture moveTexture = waterGameObject.GetComponent<MoveTexture>();
			
			if (moveTexture)
			{
				moveTexture.enabled = true;	
				// Medium animates water at half the High rate: 15 versus 30 updates per second.
				moveTexture.framesPerSecond = 15;
			}
			
			waterGameObject.renderer.material.shader = originalWaterShader;
		}

		if (terrain)
		{
			terrain.detailObjectDensity = 0.5f;
		}
		
		foreach(GameObject mediumDetailGameObject in mediumDetailArray)
		{
			mediumDetailGameObject.SetActive(true);
		}
		
		foreach (GameObject highDetailGameObject in highDetailArray)
		{
			highDetailGameObject.SetActive(false);
		}
	}
	
	private void SetLevelHigh()
	{
		currentLevel = Level.High;

		foreach(GameObject waterGameObject in waterArray)
		{
			MoveTexture moveTexture = waterGameObject.GetComponent<MoveTexture>();
			
			if (moveTexture)
			{
				moveTexture.enabled = true;	
				moveTexture.framesPerSecond = 30;
			}
			
			waterGameObject.renderer.material.shader = originalWaterShader;
		}
		
		if (terrain)
		{
			terrain.detailObjectDensity = 1;
		}
		
		foreach(GameObject mediumDetailGameObject in mediumDetailArray)
		{
			mediumDetailGameObject.SetActive(true);
		}
		
		foreach (GameObject highDetailGameObject in highDetailArray)
		{
			highDetailGameObject.SetActive(true);
		}
	}
}

/*
 * Scrolls and wobbles a renderer's main texture at a capped update rate. Once enough time has
 * passed, the steady drift gathered in accruedOffset is added to a sine and cosine wobble. The sum
 * is wrapped into texture space and written to the material.
 */
using UnityEngine;

public class MoveTexture : MonoBehaviour
{
	#region Working

	public Vector2 movementSpeed;
	public Vector2 oscillationRate;
	public Vector2 oscillationSpeed;
	public float timeOffset = 0;
	public int framesPerSecond = 30;
	
	private float lastUpdateTime = 0;
	private Vector2 accruedOffset;
	
	void Start()
	{
		accruedOffset = movementSpeed * timeOffset;
	}
	
	void Update()
	{

		// This is seconds, not milliseconds: 30 fps gives about 0.033. Drift uses the full elapsed
		// time, so a slower update does not slow the scroll.
		float targetMsBetweenFrames = 1.0f / framesPerSecond;
		float deltaTime = Time.time - lastUpdateTime;
		
		if (deltaTime >= targetMsBetweenFrames)
		{
			Vector2 tempOffset = renderer.material.mainTextureOffset;
			
			accruedOffset += movementSpeed * deltaTime;
			accruedOffset = ClampTextureOffset(accruedOffset);
			
			// Oscillation offset
			tempOffset.x = Mathf.Sin((Time.time + timeOffset) * oscillationRate.x) * oscillationSpeed.x;
			tempOffset.y = Mathf.Cos((Time.time + timeOffset) * oscillationRate.y) * oscillationSpeed.y;
			
			tempOffset += accruedOffset;
			
			renderer.material.mainTextureOffset = ClampTextureOffset(tempOffset);
			
			lastUpdateTime = Time.time;
		
		}

	}
	
	private static Vector2 ClampTextureOffset(Vector2 vector)
	{
		// Wraps each axis by whole units into 0 to 1, so 2.3 becomes 1.3 and then 0.3. One shared
		// cap of 20 steps bounds all four loops.
		int safetyCount = 0;
		
		while (vector.x > 1 && safetyCount < 20)
		{
			vector.x--;
			safetyCount++;
		}

		while (vector.x < 0 && safetyCount < 20)
		{
			vector.x++;
			safetyCount++;
		}
		
		while (vector.y > 1 && safetyCount < 20)
		{
			vector.y--;
			safetyCount++;
		}
		
		while (vector.y < 0 && safetyCount < 20)
		{
			vector.y++;
			safetyCount++;
		}
		
		return vector;
	}
	
	#endregion
}

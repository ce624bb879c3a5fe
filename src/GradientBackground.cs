using UnityEngine;

/// <summary>
/// The background gradient behind the main camera: top, middle and bottom colours.
/// </summary>
public class GradientBackground : MonoBehaviour
{
	public Color topColor = new Color(0.2f, 0.4f, 0.8f);
	public Color middleColor = new Color(0.6f, 0.8f, 1f);
	public Color bottomColor = Color.white;

	private Color startTopColor;
	private Color startMiddleColor;
	private Color startBottomColor;

	void Start()
	{
		startTopColor = topColor;
		startMiddleColor = middleColor;
		startBottomColor = bottomColor;
	}

	/// <summary>
	/// Sets the colours on the main camera's background.
	/// </summary>
	public static void UpdateColors(Color top, Color middle, Color bottom)
	{
		GradientBackground background = Camera.main.GetComponent<GradientBackground>();
		background.topColor = top;
		background.middleColor = middle;
		background.bottomColor = bottom;
	}

	public void RevertToStartColors()
	{
		topColor = startTopColor;
		middleColor = startMiddleColor;
		bottomColor = startBottomColor;
	}
}

using UnityEngine;

/// <summary>
/// The player's lives, kept in PlayerPrefs under "Lives".
/// </summary>
public class LifeManager
{
	public const int MaxLives = 5;

	/// <summary>
	/// Lives start full when none are saved yet, and never go below 0.
	/// </summary>
	public static void DecrementLives()
	{
		int lives = PlayerPrefs.HasKey("Lives") ? PlayerPrefs.GetInt("Lives") : MaxLives;
		PlayerPrefs.SetInt("Lives", Mathf.Max(lives - 1, 0));
	}
}

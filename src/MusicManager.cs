using UnityEngine;

/// <summary>
/// Plays the title music from the AudioSource on its object; a tap on its Button turns the music
/// off or back on.
/// </summary>
public class MusicManager : MonoBehaviour
{
	private static MusicManager instance;
	private static bool isMusicOff = false;

	private Button button;

	void Awake()
	{
		instance = this;
		button = GetComponent<Button>();
	}

	void Update()
	{
		if (button && button.IsTapped())
		{
			ToggleMusic();
		}
	}

	public static void PauseMusic()
	{
		if (instance)
		{
			instance.audio.Pause();
		}
	}

	/// <summary>
	/// Plays unless the music was turned off.
	/// </summary>
	public static void PlayMusic()
	{
		if (instance && !isMusicOff)
		{
			instance.audio.Play();
		}
	}

	public static void ToggleMusic()
	{
		isMusicOff = !isMusicOff;

		if (isMusicOff)
		{
			PauseMusic();
		}
		else
		{
			PlayMusic();
		}
	}
}

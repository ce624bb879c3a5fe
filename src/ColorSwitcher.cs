/*
 * Recolors its renderer's material to colors[index] when asked.
 */
using UnityEngine;

public class ColorSwitcher : MonoBehaviour
{
	public Color[] colors;

	public void SwitchColor(int index)
	{
		renderer.material.color = colors[index];
	}
}

using UnityEngine;

/// <summary>
/// A screen button on a GUITexture. Taps and holds are read from the input at call time, so the
/// answer does not depend on the order in which scripts update.
/// </summary>
public class Button : MonoBehaviour
{
	public bool isDragable;

	private GUITexture buttonTexture;

	// Set up in Awake so other scripts can use the button from their own Start.
	void Awake()
	{
		buttonTexture = guiTexture;
	}

	private bool IsInside(Vector3 screenPosition)
	{
		return buttonTexture && buttonTexture.HitTest(screenPosition);
	}

	/// <summary>
	/// True on the frame a touch begins, or the left mouse button goes down, inside the texture.
	/// </summary>
	public bool IsTapped()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began && IsInside(touch.position))
			{
				return true;
			}
		}
		return Input.GetMouseButtonDown(0) && IsInside(Input.mousePosition);
	}

	/// <summary>
	/// True while a touch, or the held left mouse button, is inside the texture.
	/// </summary>
	public bool IsHeld()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled && IsInside(touch.position))
			{
				return true;
			}
		}
		return Input.GetMouseButton(0) && IsInside(Input.mousePosition);
	}

	void Update()
	{
		// A dragable button follows the pointer while it is held.
		if (isDragable && IsHeld())
		{
			Vector3 pointer = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
			transform.position = new Vector3(pointer.x / Screen.width, pointer.y / Screen.height, transform.position.z);
		}
	}
}

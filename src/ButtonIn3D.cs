using UnityEngine;

/// <summary>
/// A button in the 3D scene: tapped when a touch begins, or the left mouse button goes down, with
/// the pointer over its collider as seen from the main camera.
/// </summary>
public class ButtonIn3D : MonoBehaviour
{
	private bool IsUnderPointer(Vector3 screenPosition)
	{
		if (!collider || !collider.enabled || !Camera.main)
		{
			return false;
		}
		RaycastHit hit;
		return collider.Raycast(Camera.main.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity);
	}

	public bool IsTapped()
	{
		if (!gameObject.activeInHierarchy)
		{
			return false;
		}
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began && IsUnderPointer(touch.position))
			{
				return true;
			}
		}
		return Input.GetMouseButtonDown(0) && IsUnderPointer(Input.mousePosition);
	}
}

using UnityEngine;

/// <summary>
/// Pans the map camera in x and z against a one-finger or left mouse drag, within min and max.
/// </summary>
public class TouchSlide : MonoBehaviour
{
	public Vector3 min = new Vector3(-50, 0, -50);
	public Vector3 max = new Vector3(50, 0, 50);
	public float slideRate = 0.05f;

	private bool wasHeld = false;
	private Vector3 lastPointer;

	void Update()
	{
		bool isHeld = Input.touchCount == 1 || Input.GetMouseButton(0);
		Vector3 pointer = Input.touchCount == 1 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;

		if (isHeld && wasHeld && pointer != lastPointer)
		{
			// Dragging stops any camera glide so it doesn't pull against the drag.
			if (GetComponent<MoveTo>())
				GetComponent<MoveTo>().enabled = false;

			Vector3 delta = pointer - lastPointer;
			Vector3 position = transform.position;
			position.x = Mathf.Clamp(position.x - delta.x * slideRate, min.x, max.x);
			position.z = Mathf.Clamp(position.z - delta.y * slideRate, min.z, max.z);
			transform.position = position;
		}

		wasHeld = isHeld;
		lastPointer = pointer;
	}
}

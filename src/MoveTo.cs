using UnityEngine;

/// <summary>
/// Eases its object toward targetPosition each frame. It never disables itself.
/// </summary>
public class MoveTo : MonoBehaviour
{
	// A field, so callers can set one axis of it.
	public Vector3 targetPosition;
	public float speed = 5f;

	void Update()
	{
		transform.position = Vector3.Lerp(transform.position, targetPosition, speed * Time.deltaTime);
	}
}

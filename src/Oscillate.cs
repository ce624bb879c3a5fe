using UnityEngine;

/// <summary>
/// Bobs its object about the local position it had when it woke.
/// </summary>
public class Oscillate : MonoBehaviour
{
	public Vector3 amplitude = new Vector3(0, 0.25f, 0);
	public float rate = 4f;

	private Vector3 startPosition;

	// Awake runs even while disabled, so Reset has a position before the first oscillation.
	void Awake()
	{
		startPosition = transform.localPosition;
	}

	void Update()
	{
		transform.localPosition = startPosition + amplitude * Mathf.Sin(Time.time * rate);
	}

	public void Reset()
	{
		transform.localPosition = startPosition;
	}
}

/*
 * On its first Update only, deactivates every Zone whose name number is not in activeZoneNumbers,
 * then moves the main camera to this object's position and rotation.
 */
using UnityEngine;
using System.Linq;

public class ZoneVisibilityManager : MonoBehaviour {

	public int[] activeZoneNumbers;
	private bool hasRun;

	// Update is called once per frame
	private void Update () {
		if (!hasRun) {
			hasRun = true;
			var allZones = FindObjectsOfType<Zone>();
			foreach (var zone in allZones) {
				int number = Zone.ExtractNumberInt(zone.name);
				if (activeZoneNumbers.Any(number.Equals)) {
					continue;
				}
				zone.gameObject.SetActive(false);
			}
			Camera.main.transform.position = transform.position;
			Camera.main.transform.rotation = transform.rotation;
		}
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the level environments of the level select. They are kept across scene loads, and the one
/// left showing is the ground the fight stands on.
/// </summary>
public class SceneLoader : MonoBehaviour
{
	public GameObject[] levelObjects;

	public static List<GameObject> permanentObjectList = new List<GameObject>();

	void Awake()
	{
		// A later load of the level select brings its own copies; the first set is kept instead.
		if (permanentObjectList.Count > 0 && permanentObjectList[0])
		{
			foreach (GameObject levelObject in levelObjects)
			{
				Destroy(levelObject);
			}
			return;
		}

		permanentObjectList.Clear();
		foreach (GameObject levelObject in levelObjects)
		{
			DontDestroyOnLoad(levelObject);
			permanentObjectList.Add(levelObject);
		}
	}
}

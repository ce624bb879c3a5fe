/*
 * Creates poolSize inactive copies of prefab under this object in Awake and hands them out in
 * turn.
 */
using UnityEngine;

public class GameObjectPool : MonoBehaviour 
{
    public GameObject prefab;
    public int poolSize;

    private int index;
    private Vector3 startingScale;
    private GameObject[] objectArray;

    void Awake() 
    {
	    if (poolSize == 0) { return; }

        objectArray = new GameObject[poolSize];

        for (int i = 0; i < objectArray.Length; i++ ) 
        {
            objectArray[i] = Instantiate(prefab) as GameObject;
            PooledGameObject pooledObj = objectArray[i].AddComponent<PooledGameObject>();
            pooledObj.parentPool = this;
            objectArray[i].transform.parent = transform;
            objectArray[i].SetActive(false);
        }
        startingScale = prefab.transform.localScale;
    }

    public GameObject GetNextObject()
    {
        // Round-robin: with poolSize 3, successive calls return slots 0, 1, 2, 0; a slot is reused
        // whether or not its object is still in use.
        int arrayIndex = index % objectArray.Length;
        index++;
        // Each handed-out object is detached from the pool, reset to the prefab's scale and
        // activated.
        objectArray[arrayIndex].transform.parent = null;
        objectArray[arrayIndex].transform.localScale = startingScale;
        objectArray[arrayIndex].SetActive(true);
        return  objectArray[arrayIndex];
    }
}

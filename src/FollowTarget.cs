/*
 * Each frame copies the target's position plus offset onto the chosen axes and leaves the other
 * axes as they are. With followX only, target x 5 and offset x 2, this object moves to x 7 and
 * keeps its y and z.
 */
using UnityEngine;

public class FollowTarget: MonoBehaviour 
{
    public GameObject target;
    public Vector3 offset = new Vector3(0,0,0);
    public bool followCamera;
    public bool followX = true;
    public bool followY;
    public bool followZ;
    public bool alignToTarget;

	// Use this for initialization
	void Start () 
    {

	}
	
	// Update is called once per frame
	void Update () 
    {
        if (followCamera) 
        {
            if (Camera.main == null) 
            {
                return;
            }
            // followCamera replaces target with the main camera every frame, and the frame is
            // skipped when there is none.
            target = Camera.main.gameObject;
        }
        if (target) 
        {
            Vector3 newPosition = transform.position;

            if (followX) 
            {
               newPosition.x = target.transform.position.x + offset.x;
            }
            if (followY) 
            {
               newPosition.y = target.transform.position.y + offset.y;
            }
            if (followZ) 
            {
               newPosition.z = target.transform.position.z + offset.z;
            }
            transform.position = newPosition;

            if (alignToTarget) 
            {
                transform.eulerAngles = target.transform.eulerAngles;
            }
        }
	}
}

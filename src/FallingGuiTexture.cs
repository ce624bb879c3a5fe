/*
 * Drops its GUITexture under constant gravity until the texture's screen-rect centre lands on any
 * object tagged Attach. It then stops, is no longer draggable and becomes an Attach target itself,
 * so later falling textures can stack on it.
 */
using UnityEngine;

public class FallingGuiTexture : MonoBehaviour 
{
    private const float gravity = -0.98f;
    public float velocity;

    /// <summary>
    /// Strict comparisons mean rects that only share an edge do not intersect: a spanning x 0 to 10
    /// and b starting at x 10 gives 10 &gt; 10, false.
    /// </summary>
    public static bool Intersect(Rect a, Rect b) 
    {
        bool intersectX = a.x < b.xMax && a.xMax > b.x;
        bool intersectY = a.y < b.yMax && a.yMax > b.y;

        return intersectX && intersectY;
    }

    private bool IntersectsAttachArea()
    {
        GameObject[] attachAreas = GameObject.FindGameObjectsWithTag("Attach");

        for (int i = 0; i < attachAreas.Length; i++) 
        {
            if (attachAreas[i].guiTexture.HitTest(guiTexture.GetScreenRect().center))
            {
                return true;
            }
        }
        return false;
    }

	// Update is called once per frame
	void Update () {
        if (IntersectsAttachArea()) 
        {
            Button b = this.gameObject.GetComponent<Button>();
            b.isDragable = false;
            this.gameObject.tag = "Attach";
            FallingGuiTexture f = this.gameObject.GetComponent<FallingGuiTexture>();
            f.enabled = false;
            velocity = 0;
            return;
        }

        velocity += (gravity * Time.deltaTime);
        Vector3 move = transform.position;
        move.y += velocity * Time.deltaTime;
        transform.position = move;
	}
}

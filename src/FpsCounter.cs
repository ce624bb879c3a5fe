/*
 * Shows frames per second at the top left or bottom centre of the screen, toggled with F1.
 */
using UnityEngine;

public class FpsCounter : MonoBehaviour 
{
    private int frame;
    private double frameStartTime;
    private float fps;

    public bool show;
    public bool topLeft = true;

	// Use this for initialization
	void Start () 
    {
        frameStartTime = Time.realtimeSinceStartup;
        show = true;
	}
	
	// Update is called once per frame
	void Update () 
    {
        frame++;
        if ( Time.realtimeSinceStartup - frameStartTime > 1d ) {
            // fps is the number of frames counted in the last window of just over one real-time
            // second, so it is a whole number despite the two-decimal display and changes about
            // once a second.
            fps = frame;
            frame = 0;
            frameStartTime = Time.realtimeSinceStartup;
        }

        if ( Input.GetKeyDown(KeyCode.F1) ) {
            if ( show ) {
                show = false;
            }
            else {
                show = true;
            }
        }
	}

    void OnGUI() 
    {
        if ( show ) {
            if ( topLeft ) {
                GUI.Label(new Rect(0f,0f,200f,20f),"FPS : " + fps.ToString("f2"));
            }
            else {
                GUI.Label(new Rect(Screen.width/2,Screen.height-40,200f,40f),"FPS : " + fps.ToString("f2"));
            }
        }
    }
}

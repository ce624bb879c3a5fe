using UnityEngine;

/// <summary>
/// This class turns touches (or mouse presses) on its GUI texture into a direction relative to the texture's center.
/// Each axis lies between -1 and 1, and a deadzone can be set for it.
/// </summary>
	
public class DirectionPad : MonoBehaviour 
{
	/// <summary>
	/// Rescales each axis outside the deadzone so that it runs from 0 to 1 again.
	/// </summary>
	public bool normalize = false;
	
	/// <summary>
	/// Extra boundaries to the deadzone of the touch pad.
	/// </summary>
	public Vector2 deadZone = Vector2.zero;
	
	/// <summary>
	/// Determines if the direction pad will resize to the ratio of the screen on start.
	/// </summary>
	public bool scaleToScreenSize = true;

	/// <summary>
	/// Holds the position of the drag touch
	/// </summary>
	public Vector2 position { get; private set; }

	private Vector2 fingerDownPos;

    private void Start()
    {
       if ( scaleToScreenSize )
       {
          // Sizes are authored for a 600 pixel tall screen; a 1200 pixel tall screen doubles
          // width, height and offset.
          float scale = 1.0f * Screen.height / 600;
          Rect r = guiTexture.pixelInset;
          r.width *= scale;
          r.height *= scale;
          r.x *= scale;
          r.y *= scale;
          guiTexture.pixelInset = r;
       }
    }

	/// <summary>
	/// Disables the direction pad.
	/// </summary>
	public void Disable()
	{
		gameObject.active = false;
	}
	
	/// <summary>
	/// Resets the direction pad's position and dims its texture.
	/// </summary>
	public void ResetJoystick()
	{
		position = Vector2.zero;
		Color c = guiTexture.color;
		c.a = 0.25f;
		guiTexture.color = c;

	}
	
	/// <summary>
	/// Processes the test touch.
	/// </summary>
	private void ProcessInputPosition(Vector2 inputPosition)
	{
		Rect touchPad = guiTexture.GetScreenRect();
		if(touchPad.Contains(inputPosition))
		{
			Vector2 speedVec = new Vector3(0, 0);
			Color c = guiTexture.color;
			c.a = 1f;
			guiTexture.color = c;

			Vector2 center = new Vector2(touchPad.x + touchPad.width / 2, touchPad.y + touchPad.height / 2);
			// The offset is divided by half the width, so a touch at the right edge gives 1 and
			// one at the center gives 0.
			speedVec.x = Mathf.Clamp((inputPosition.x - center.x) / (touchPad.width / 2), -1, 1);
			speedVec.y = Mathf.Clamp((inputPosition.y - center.y) / (touchPad.height / 2), -1, 1);
			position = speedVec;
		}
	}

	private void Update()
	{
		// Position is cleared and the texture dimmed every frame, so the pad only reports a
		// direction while a press lands inside it this frame.
		ResetJoystick();
		int fingerCount = Input.touchCount;
		if(fingerCount == 0)
		{
			//EDITOR FIX FOR MOBILE Input.touchCount is not 0 on device
			if(Input.GetMouseButton(0))
			{
				ProcessInputPosition(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			}	
		}
		else
		{
			// Each touch inside the pad overwrites position, so with several fingers on the pad
			// the last one in the list wins.
			for(int i = 0; i < fingerCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				ProcessInputPosition(touch.position);
			}
		}
		float absX = Mathf.Abs(position.x);
		float absY = Mathf.Abs(position.y);
		Vector2 tempPosition = position;
		// With normalize on and deadZone.x of 0.2, an input of 0.6 becomes (0.6 - 0.2) / 0.8 =
		// 0.5.
		if(absX < deadZone.x)
		{
			tempPosition.x = 0;
		}
		else
		{
			// A deadZone of 1 makes this divide by zero.
			if(normalize)
				tempPosition.x = Mathf.Sign(position.x) * (absX - deadZone.x) / (1 - deadZone.x);
		}
		if(absY < deadZone.y)
		{
			tempPosition.y = 0;
		}
		else
		{
			if(normalize)
				tempPosition.y = Mathf.Sign(position.y) * (absY - deadZone.y) / (1 - deadZone.y);
		}
		position = tempPosition;
	}
}

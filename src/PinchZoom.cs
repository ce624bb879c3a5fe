using UnityEngine;

/// <summary>
/// Changes camera zoom from two-finger pinch distance or right mouse drag, as a fraction of screen
/// width times zoomRate.
/// </summary>
public class PinchZoom : MonoBehaviour
{
	public enum ZoomMode{ x, y, z, forwardVector, cameraFOV };

	public float min = -20.0f;
	public float max = 0.1f;
	public float zoomRate = 40.0f;
	public ZoomMode zoomAxis = ZoomMode.y;

	private Vector3 lastMousePosition = new Vector3( -1, -1, -1 );
	private Vector2 lastTouchOnePosition = new Vector2( -1, -1 );
	private Vector2 lastTouchTwoPosition = new Vector2( -1, -1 );

	void FixedUpdate()
	{
		// Two finger pinch for mobile only
		if( Input.touchCount == 2 )
		{
			Touch touchOne = Input.GetTouch(0);
			Touch touchTwo = Input.GetTouch(1);

			// move zoom
			if( lastTouchOnePosition.x != -1 )
			{
				// compare distances
				float oldTouchDistance = Vector2.Distance( lastTouchTwoPosition, lastTouchOnePosition );
				float currentTouchDistance = Vector2.Distance( touchTwo.position, touchOne.position );
				
				// invert to get into ratio we need
				float screenDelta = -(currentTouchDistance - oldTouchDistance); 
				// Dividing by screen width keeps the zoom amount the same on any resolution;
				// fingers spreading by half the width gives 0.5 before zoomRate.
				screenDelta /= Screen.width;

				// update
				UpdateZoom( -screenDelta );
			}

			// update for next time
			lastTouchOnePosition = touchOne.position;
			lastTouchTwoPosition = touchTwo.position;
		}
		else
		{
			// reset for next time
			lastTouchOnePosition = lastTouchTwoPosition = new Vector3( -1, -1, -1 );
		}
		
		// PC mouse zooming just to be consistent with TouchSlide panning. It's mostly for
		// my testing purposes.  Used right mouse button drag and pan here.
		// Zero length vectors passed into Distance(), which should be valid.
		if( Input.GetMouseButton( 1 ) )
		{
			if( lastMousePosition.x != -1 )
			{
				// Compute screen offset vs last mouse position, store in screenDelta
				float screenDelta = Input.mousePosition.magnitude - lastMousePosition.magnitude;
			
				// Get between -1 and 1
				screenDelta /= Screen.width;
				
				UpdateZoom( -screenDelta );
			}

			// save for next time
			lastMousePosition = Input.mousePosition;
		}
		else
		{
			lastMousePosition = new Vector3( -1, -1, -1 );
		}
	}
	
	private void UpdateZoom( float screenDelta )
	{
		// Stops any camera glide so it doesn't override the zoom.
		if( GetComponent<MoveTo>() )
			GetComponent<MoveTo>().enabled = false;

		// change height by vector axis
		if( zoomAxis == ZoomMode.x )
		{
			Vector3 temp = transform.position;
			temp.x -= screenDelta*zoomRate;
			
			// clamp it
			temp.x = Mathf.Clamp( temp.x, min, max );
			transform.position = temp;
		}
		else if( zoomAxis == ZoomMode.y )
		{
			Vector3 temp = transform.position;
			temp.y -= screenDelta*zoomRate;
			
			// clamp it
			temp.y = Mathf.Clamp( temp.y, min, max );
			transform.position = temp;
		}
		else if( zoomAxis == ZoomMode.z )
		{
			Vector3 temp = transform.position;
			temp.z -= screenDelta*zoomRate;
			
			// clamp it
			temp.z = Mathf.Clamp( temp.z, min, max );
			transform.position = temp;
		}
		else if( zoomAxis == ZoomMode.forwardVector )
		{
			Vector3 temp = transform.position;
			temp -= screenDelta*zoomRate*transform.forward;
			
			// need to pass by value because clamp accesses temp twice
			if( temp.y < min || temp.y > max )
			{
				float clampedValue = Mathf.Clamp( temp.y, min, max );
				float distanceToMove = clampedValue - transform.position.y;
				temp = transform.position - distanceToMove * transform.forward;
			}
			
			transform.position = temp;
		}
		else // use camera FOV (z axis only here)
		{
			// Check if camera clamped? Or uses wrong pinch zoom mode?
			if( !camera )
			{
				Debug.LogError( "PinchZoom set to CameraFOV but no camera found on '" + name + "'" );
				return;
			}

			// support orthogrpahic pinch zooms through FOV
			if( camera.isOrthoGraphic )
			{
				camera.orthographicSize += screenDelta*zoomRate;
				camera.orthographicSize = Mathf.Clamp( camera.orthographicSize, min, max );
			}
			else
			{
				camera.fieldOfView += screenDelta*zoomRate;
				camera.fieldOfView = Mathf.Clamp( camera.fieldOfView, min, max );
			}
		}
	}
}

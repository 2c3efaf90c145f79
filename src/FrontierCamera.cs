/*
 * Drives a third-person follow camera in LateUpdate that orbits a focus point above the target,
 * turning toward the target's yaw and roll unless a left-button drag is steering it. Zooming and
 * mouse look feed the wanted distance and rotation, and both are skipped while the powerup window
 * is open or the mouse is over the GUI. A linecast against layer 9 then pulls the camera in front
 * of anything between the focus point and the camera.
 */
using UnityEngine;

internal class FrontierCamera : MonoBehaviour
{
	float mouseLookSensitivityX = 15;
	float mouseLookSensitivityY = 15;

	float mouseLookMinimumX = -360;
	float mouseLookMaximumX = 360;
	
	float mouseLookMinimumY = -360;
	float mouseLookMaximumY = 360;
	
	private float mouseLookRotationY;
	private float mouseLookRotationZ;
	private bool wasInMouseLook;
			
	public Transform target;
	public float initialDistance = 3.0f;
	public float initialHeight = 2.0f;
	public float heightDamping = 4;
	public float rotationDamping = 2;

	public bool onlyFollowOnMove = false;
	private bool wasScrollWheelingJustNow = false;

	double wantedRotationY;
	double wantedRotationZ;
	double wantedDistance;
	double curDistance;

	float minDistance = 1;
	float maxDistance = 13;

	float zoomSpeed = .25f;
	
	
	Vector3 lastTargetPosition = new Vector3();
	
	void Start() 
	{
		wantedDistance = curDistance = initialDistance;

		// Detached so that the world position set each LateUpdate is not moved along with a
		// parent.
		transform.parent = null;
        	
		// One distance per layer. Zero keeps the camera's far clip plane, so only layers 4 and 10
		// are culled sooner, at 30 and 80 units.
		float[] cullDistances = new float[32];
		
		
		const int FORWARD_RENDER_DISTANCE = 30;
 		const int NEARBY_RENDER_DISTANCE = 80;

		cullDistances[4] = FORWARD_RENDER_DISTANCE;
		cullDistances[10] = NEARBY_RENDER_DISTANCE;

		camera.layerCullDistances = cullDistances;
	}
	
 
	void LateUpdate() 
	{
		if(target == null) {
			return;
		}
		
		// The left button alone steers. Holding both buttons does not count as mouse look.
		bool inMouseLook = (Input.GetMouseButton(0) && !Input.GetMouseButton(1));
			
		if(!inMouseLook)
		{
			wantedRotationY = target.eulerAngles.y;
			wantedRotationZ = target.eulerAngles.z;
		} 
		
		PowerupGUI pow = Hero.instance.GetComponent<PowerupGUI>();
		if(pow && pow.showWindow) {
			// nothing
		} else {
			if(!MyGUI.IsMouseOverGUI && !MyGUI.WasMouseOverGUI) {
			// we're a little slow, so wait till the mouse quits becoming over the GUI.

			ProcessZooming();
			ProcessMouseLook(inMouseLook);
			}
		}
		
		// With onlyFollowOnMove set, the camera holds still unless the player is dragging or
		// zooming, or the target moved since the last frame.
		if (inMouseLook || wasScrollWheelingJustNow || !onlyFollowOnMove || lastTargetPosition != target.transform.position)
		{
			
			double currentRotationAngle= transform.eulerAngles.y;
			double currentRotationAngleZ= transform.eulerAngles.z;

			// Damp the rotation around the y-axis
			currentRotationAngle= Mathf.LerpAngle( (float)currentRotationAngle,(float) wantedRotationY, rotationDamping * Time.deltaTime );
			currentRotationAngleZ = Mathf.LerpAngle((float)currentRotationAngleZ, (float)wantedRotationZ, rotationDamping * Time.deltaTime);

			// Convert the angle into a rotation
			Quaternion currentRotation = Quaternion.Euler(0, (float)currentRotationAngle, (float)currentRotationAngleZ);
			

			// Set the position of the camera on the x-z plane to:
			Vector3 focusPoint =  new Vector3(0, initialHeight, 0);
			Vector3 camFocus = target.position + focusPoint;
			// camera position = distance from rotation point * the angle "directly behind our target" on the x-z plane.
			Vector3 camLoc = camFocus - (currentRotation * Vector3.forward * (float)curDistance);
			
			// Only layer 9 colliders block the view. On a hit the camera moves to 0.1 short of it,
			// clamped to 1..13, so a hit at 4.0 gives 3.9. curDistance keeps that value, and
			// ProcessZooming eases it back out by zoomSpeed per frame.
			int mask = 1 << 9;
			
			RaycastHit hit;
			if(Physics.Linecast(camFocus, camLoc, out hit, mask)) {
				curDistance = Mathf.Clamp(hit.distance - 0.1f, minDistance, maxDistance);
				camLoc = camFocus - (currentRotation * Vector3.forward * (float)curDistance);
			}
				
			
			
			transform.position = camLoc;

			// Always look at the target	
			transform.LookAt (focusPoint + target.position);
		} 

		lastTargetPosition = target.transform.position;
	}
	
	
	/// <summary>
	/// One wrap, then a clamp. For example, -400 becomes -40 and passes the clamp, while 800 only
	/// reaches 440 and is then clamped to 360.
	/// </summary>
	float ClampAngle (float angle , float min, float max)
	{
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
	
	
	void MSG_SetFollowTarget(Transform newtarget)
	{
		target = newtarget;
	}

	/// <summary>
	/// A wheel move past ±0.01 shifts the goal by zoomSpeed, and curDistance closes on it by at
	/// most zoomSpeed per call. With current 3 and goal 5, it becomes 3.25, then 3.5.
	/// </summary>
	void ProcessZooming()
	{
		wasScrollWheelingJustNow = false;
	
		float mouseWheel = Input.GetAxis("Mouse ScrollWheel");
		
		if(mouseWheel >= .01) 
		{
			wantedDistance -= zoomSpeed;
			wasScrollWheelingJustNow = true;
		}
		else if(mouseWheel < -.01) 
		{
			wantedDistance += zoomSpeed;
			wasScrollWheelingJustNow = true;
		}
		
		if(wantedDistance < minDistance) {
			wantedDistance = minDistance;
		} else if(wantedDistance > maxDistance) {
			wantedDistance = maxDistance;
		}

		if(curDistance > wantedDistance) {
			curDistance = Mathf.Max((float)wantedDistance, (float) curDistance - zoomSpeed);
		} else if (curDistance < wantedDistance) {
			curDistance = Mathf.Min((float)wantedDistance, (float) curDistance + zoomSpeed);
		}
	}
	
	/// <summary>
	/// Vertical mouse motion feeds the Z angle, as LateUpdate expects. On the first drag frame the
	/// accumulators are seeded from the current wanted angles, so the view does not jump.
	/// </summary>
	void ProcessMouseLook( bool inMouseLook ) 
	{
		float mouseX = Input.GetAxis("Mouse X") * mouseLookSensitivityX;
		float mouseY = Input.GetAxis("Mouse Y") * mouseLookSensitivityY;
		
		if(inMouseLook && wasInMouseLook) {
			mouseLookRotationY += mouseX;
			mouseLookRotationZ += mouseY;

			wantedRotationY = ClampAngle (mouseLookRotationY, mouseLookMinimumX, mouseLookMaximumX);
			wantedRotationZ = ClampAngle (mouseLookRotationZ, mouseLookMinimumY, mouseLookMaximumY);

		} 

		
		if(inMouseLook && !wasInMouseLook) {
			mouseLookRotationY = (float)wantedRotationY;
			mouseLookRotationZ = (float)wantedRotationZ;
		}

		wasInMouseLook = inMouseLook;
	}
}

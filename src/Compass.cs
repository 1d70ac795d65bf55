/*
 * Shows a compass that points the local player toward a target: the game mode's compass target if
 * one is set, otherwise the track gate while the builder is on, otherwise nothing. It has two
 * looks. In type 1 it floats in world space above a visible, on-screen target and bobs. In type 2
 * it becomes a HUD arrow parented to the camera. Whenever the target or its visibility changes,
 * the compass shrinks to zero and LerpSmall picks the new type after 0.7 seconds.
 */
using UnityEngine;
using System.Collections;
using jboy;
using System.Collections.Generic;

public class Compass : MonoBehaviour
{
	// ---------- FIELDS
	public Transform target;
	public GameCamera targetCam;
	/// <summary>
	/// 1 is the floating world marker and 2 is the HUD arrow. 0 is set while a switch is pending
	/// and leaves both positions untouched, so only the shrink runs.
	/// </summary>
	int type = 1;
	
	public GameObject model;
	public GameObject pivot;
	public GameObject pivot2;
	
	Vector3 startScale;
	Vector3 targetScale;
	
	Vector3 targetPos;
	Vector3 modelStartPosition;
	
	public Vector3 hudPosition;
	
	Transform oldTarget = null;
	bool oldCheckTargetVisible;
	bool oldCheckFrontOrBack;
	
	float counterSin = 0;

	// ---------- BASE METHODS
	void Start()
	{
		GetComponentInChildren<Renderer>().gameObject.layer = targetCam.gameObject.layer;

		startScale = pivot.transform.localScale;
		targetScale = startScale;
		modelStartPosition = model.transform.localPosition;

		// Picks the first look after the delay, because type starts at 1 without any visibility
		// check.
		StartCoroutine("LerpSmall");
	}
	
	void OnDestroy()
	{
	}
	
	void Update ()
	{
        if ( !targetCam.player || !targetCam.player.vehicle )
            return;

        if (targetCam.player && targetCam.player.gameModeCompassTarget)
		{
			target = targetCam.player.gameModeCompassTarget;
        }
        else if (Track.builder.builderEnabled)
        {
            target = Track.gate.transform;
        }
		else
		{
			// No target applies, so the compass is hidden by scale and the rest of the frame is
			// skipped.
			pivot.transform.localScale = new Vector3(0,0,0);
			return;
		}

        // Moves the HUD arrow right on wider screens. At 16:10 the x value is 3, and at 16:9 it is
        // about 3 + 0.178 * 3 ≈ 3.53.
        hudPosition = new Vector3(3 + (Screen.width / (float)Screen.height - 1.6f) * 3, -1.2f, 3);
        
        // Uses the previous frame's targetPos, because targetPos is only updated on the next line.
        float d = Vector3.Distance(targetCam.player.vehicle.transform.position, targetPos);
		
		// Lifts the marker above the target along the target's own up axis, farther when the
		// player is farther away. At d = 1000 the lift is 35 * 2 = 70.
		targetPos = target.transform.position + target.transform.TransformDirection(0, 35  * (1 + (d / 1000)), 0);

		// A switch starts when the target changes, or when visibility or on-screen state flips
		// while the other check still holds.
		if (target != oldTarget || (CheckTargetVisible() != oldCheckTargetVisible && CheckFrontOrBack()) || (CheckFrontOrBack() != oldCheckFrontOrBack && CheckTargetVisible()))
		{
			// Stopping first means only the most recent delay decides the type.
			StopCoroutine("LerpSmall");
			StartCoroutine("LerpSmall");
			
			type = 0;
			targetScale = Vector3.zero;
		}
		
		oldTarget = target;
		oldCheckTargetVisible = CheckTargetVisible();
		oldCheckFrontOrBack = CheckFrontOrBack();
		
		if (type == 1)
		{
			transform.position = targetPos;
			transform.parent = targetCam.transform.parent;
			
			// Grows with distance but flattens out. At d = 1000 the scale is 1000 / 1.33 * 0.1 ≈
			// 75 times startScale.
			targetScale = startScale 
				* d / (1 + d * 0.00033f) 
				* 0.1f;
			
			pivot.transform.LookAt(targetCam.player.vehicle.transform.position);
			
			// Adds 90 degrees of pitch after facing the vehicle.
			pivot.transform.eulerAngles += new Vector3(90, 0, 0);
			
			Vector3 temp = pivot2.transform.localEulerAngles;
		
			
			pivot2.transform.LookAt(target.transform.position);
			// Keeps pivot2's previous x and z rotation and takes only the new yaw toward the
			// target.
			pivot2.transform.localEulerAngles = new Vector3(temp.x, pivot2.transform.localEulerAngles.y, temp.z);

			counterSin += Time.deltaTime * 8.0f;
			
			float n = Mathf.Sin(counterSin) / 10.0f ;
			
			model.transform.localPosition = new Vector3(modelStartPosition.x, modelStartPosition.y, modelStartPosition.z + n);
		}
		else if (type == 2)
		{
			transform.position = targetCam.player.vehicle.transform.position;
			transform.parent = targetCam.transform;
			
			// Flattens the target to the compass height, so the arrow turns only around the
			// vertical axis.
			Vector3 tempposTarget = new Vector3(target.transform.position.x, transform.position.y, target.transform.position.z);
		
			pivot.transform.LookAt(tempposTarget, Vector3.up);

			pivot2.transform.localEulerAngles = new Vector3(0, 0, 0);
			
			targetScale = startScale;
			
			transform.localPosition = hudPosition;
		}
	
		// Eases toward targetScale at a rate of 8 per second, which gives the shrink and grow
		// during switches.
		pivot.transform.localScale = Vector3.Lerp(pivot.transform.localScale, 
                                                  targetScale, 	
                                                  8 * Time.deltaTime);
		
		
	}
	
	/// <summary>
	/// Casts a line from the marker to the camera on layer mask 1. Any hit counts as blocked.
	/// </summary>
	bool CheckTargetVisible() {
		Vector3 start  = targetPos;    // Source of ray.
		Vector3 direction = targetCam.transform.position; // Where ray goes.
		RaycastHit hit = new RaycastHit();
		int layerMask = 1;
		if (Physics.Linecast(start, direction, out hit, layerMask)) {
			Debug.DrawLine(start, hit.point, Color.red);
			return false;
		}
		else {
			Debug.DrawLine (start, direction, Color.white);
			return true;
		}
	}
	
	bool CheckFrontOrBack() {
		if (!target)
			return false;

		// The target is on screen only if it lies in front of the camera (z > 0) and strictly
		// inside the screen rectangle.
		Vector3 pos = targetCam.GetComponent<GameCamera>()._camera.WorldToScreenPoint(target.transform.position);
		
		if (pos.x > 0 && pos.y > 0 && pos.z > 0 && pos.x < Screen.width && pos.y < Screen.height)
			return true;
		
		return false;
	}
	
	
	/// <summary>
	/// Waits for the shrink, then chooses the floating marker only if the target is both unblocked
	/// and on screen.
	/// </summary>
	IEnumerator LerpSmall() {
		yield return new WaitForSeconds(0.7f);

		if (CheckTargetVisible() && CheckFrontOrBack())
			type = 1;
		else
			type = 2;
	}
}

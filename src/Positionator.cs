/*
 * Moves a transform toward a target from a coroutine. SetTransform must come first, because
 * SetTarget reads the body's current position as the start point; Go then runs the movement. The
 * moving flag guards Go, and Stop clears it along with the timing, which ends the loop at its next
 * check.
 */
using UnityEngine;
using System.Collections;

public class Positionator : MonoBehaviour {
	
	Transform body;
	
	public Vector3 initial = Vector3.zero;
	public Vector3 target = Vector3.zero;
	
	System.Func<float, float, float, float> interpolator;
	
	public bool moving = false;
	float DefaultDuration = 0.3f;
	
	public float moveDuration = 0.0f;
	float elapsed = 0.0f;
	
	public void SetTransform(Transform t) {
		body = t;
	}
	
	// Use this for initialization
	void Start() {
	}
	
	public void Go() {
		if(!moving) {
			moving = true;
			// A finished move's coroutine may still be waiting out its last step; it must not resume.
			StopAllCoroutines();
			StartCoroutine(MoveBody());
		}
		else {
			print("<color=yellow>Warning:</Color> Go() called while Positionator moving on " + name);
		}
	}
	
	public void Stop() {
		//real forced stop
		moving = false;
		moveDuration = 0.0f;
		elapsed = 0.0f;
		interpolator = null;
	}
	
	public void SetTarget(Vector3 t) {
		SetTarget(t,DefaultDuration);
	}
	
	public void SetTarget(Vector3 t, float duration) {
		// Passes Mathf.Lerp, so targets set through these overloads move only along Y.
		SetTarget(t,duration,Mathf.Lerp);
	}
	
	public void SetTarget(Vector3 t, float duration, System.Func<float, float, float, float> interp) {
		target = t;
		moveDuration = duration;
		initial = body.position;
		interpolator = interp;
		
		elapsed = 0.0f;
		
	}
	
	public void SetTargetIncremental(Vector3 t) {
		target = target + t;
	}
	
	/// <summary>
	/// Restarts timing from the current position but keeps the previous interpolator.
	/// </summary>
	public void SetTargetIncremental(Vector3 t, float duration) {
		target = target + t;
		moveDuration = duration;
		initial = body.position;
		elapsed = 0.0f;
	}
	
	
	/// <summary>
	/// Each step waits 0.01 seconds but adds Time.fixedDeltaTime to elapsed. With duration 0.3 and
	/// a step of 0.02, elapsed passes 0.3 after 16 steps and Stop ends the move.
	/// </summary>
	IEnumerator MoveBody() {
		
		elapsed = 0.0f;

		//interpolated movement (only moving in Y direction for x-y plane)
		while(moving) {
			if(interpolator != null) {
				if(moveDuration > 0.0f) {
					body.position = new Vector3(body.position.x,interpolator(initial.y,target.y,(elapsed/moveDuration)),body.position.z);
					elapsed+=Time.fixedDeltaTime;
					
					if(elapsed > moveDuration) Stop();
				}
				else {
					// With no positive duration the body eases a frame-time fraction toward the
					// target every step and never stops on its own.
					body.position = Vector3.Lerp(body.position,target,Time.deltaTime);
				}
			}
			else {
				if(moveDuration > 0.0f) {
					body.position = Vector3.Lerp(initial,target,(elapsed/moveDuration));
					elapsed+=Time.fixedDeltaTime;
					
					if(elapsed > moveDuration) Stop();
				}
				else {
					body.position = Vector3.Lerp(body.position,target,Time.deltaTime);
				}
			}

			yield return new WaitForSeconds(0.01f);
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		
	}
}

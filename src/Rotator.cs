/*
 * Turns the piece 90 degrees about Z on each Up arrow press, animating in FixedUpdate, and undoes
 * the turn on any collision except a single-contact wall hit, which instead asks Translator to
 * snap to the grid.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
	
	float t = 0;
	float rotateTime = .05f;
	
	public bool rotating = false;
	public bool rotatingBack = false;
	
	public Quaternion start;
	public Quaternion target; // Target rotation. 90 degrees about the Z axis
	
	Translator translator;
	
	// Use this for initialization
	void Start () {
		start = transform.rotation;
		target = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z + 90);
		translator = GetComponent<Translator>();
	}
	
	void Update() {
		// Ignored while a turn is running; the new target is 90 degrees past the current rotation.
		if(!rotating && Input.GetKeyDown (KeyCode.UpArrow)) {
			SetRotateTo(Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z + 90));
		}
	}
	
	void FixedUpdate () {
		if(rotating || rotatingBack) {
			t += Time.deltaTime;
			transform.rotation = Quaternion.Slerp(start, target, (t / rotateTime));
			
			// Slerp clamps its fraction, so once t reaches rotateTime the rotation sits on the
			// target; at 0.02 s steps, 0.05 s ends on the third step.
			if(transform.rotation.eulerAngles == target.eulerAngles) {
				rotating = false;
				rotatingBack = false;
				t = 0;
			}
		}
	}
	
	void OnCollisionEnter2D(Collision2D col) {
		if(rotating && !rotatingBack) {
			if(col.transform.tag == "LeftWall" && col.contacts.Length == 1) {
				translator.ShiftToGrid();
			} else if (col.transform.tag == "RightWall" && col.contacts.Length == 1) {
				translator.ShiftToGrid();
			} else {
				// First collision after target rotation - rotate back!
				rotatingBack = true;
				SetRotateTo(start);
			}
		}
	}
	
	void SetRotateTo(Quaternion newTarget) {
		target = newTarget;
		start = this.transform.rotation;
		print ("New rotation from: " + start + ", to: " + target);
		rotating = true;
		t = 0;
	}
}

using UnityEngine;

/// <summary>
/// Moves the parent of a falling piece and releases its child blocks onto the grid when it lands.
/// </summary>
public class Translator : MonoBehaviour {
	private bool shifting = false;
	private bool shiftingBack = false;
	private bool instantDropping = false;
	private bool stopped = false;
	private Vector3 shiftFrom;
	private Vector3 shiftTo;
	
	public AudioClip placeSound;
	public AudioClip splashSound;
	
	public GameObject splashFX;
	
	private float fallSpeed = 0.05f;
	private float fastFallSpeed = 0.35f;
	private float shiftTime = 0.1f;
	private float t;
	
	private GameManager gameManager;
	private Rotator rotator;
	
	private void Start() {
		shiftTo = transform.position;
		gameManager = Singleton<GameManager>.Instance;
		rotator = GetComponent<Rotator>();
		
		// Be a tiny bit more demanding for high-scoring players
		fallSpeed += 0.01f * gameManager.scoreGUI.Lines;
		
		// Soft drop is always 0.3 faster than the current base speed.
		fastFallSpeed = fallSpeed + 0.3f;
	}
	
	private void Update() {
		// Sideways input is ignored mid-shift and during an instant drop.
		if(!shifting && !instantDropping) {
			if(Input.GetKeyDown(KeyCode.LeftArrow)) {
				SetShiftTo(new Vector3(transform.position.x - 1, transform.position.y, transform.position.z));
			} else if(Input.GetKeyDown(KeyCode.RightArrow)) {
				SetShiftTo(new Vector3(transform.position.x + 1, transform.position.y, transform.position.z));
			}
		}
		if(Input.GetKeyDown(KeyCode.Z)) {
			instantDropping = true;
		}
	}
	
	private void FixedUpdate() {
		if(!shifting && !stopped) {
			if(!instantDropping) {
				// Normal fall: 
				if(Input.GetKey(KeyCode.DownArrow)) {
					transform.Translate(Vector3.down * fastFallSpeed);
				} else {
					transform.Translate(Vector3.down * fallSpeed);	// Really simple
				}
				
				// Prevents shifting
				if(transform.position.x != shiftTo.x) {
					// Snaps x back to shiftTo to cancel drift from collisions.
					transform.position = new Vector3(shiftTo.x, transform.position.y, transform.position.z);
				}
			} else {
				// Instant drop:
				transform.Translate(Vector3.down * 0.5f);
			}
			
			// Landing on the water surface stops the piece even with nothing under it.
			if(transform.position.y < gameManager.waterHeight) { // Stop falling into the water
				StopBlock();
			}
		}
		else if(shifting) {
			t += Time.deltaTime;	// Move to the target
			transform.position = Vector3.Lerp(shiftFrom, shiftTo, t / shiftTime);
			
			// Exact equality holds once t / shiftTime reaches 1, because Lerp clamps there.
			if(transform.position == shiftTo) {
				shifting = false;
				shiftingBack = false;
				t = 0;
			}
		}
	}
	
	// At this point: parent has hit the bottom, or a settled block
	private void OnCollisionEnter2D(Collision2D col) {
		print("Hit: " + col.transform.name + " with " + col.contacts.Length + " contacts: ");
		foreach(var c in col.contacts) {
			print("    Contact: (" + c.normal.x + "," + c.normal.y + ")");
			
			// A nearly vertical normal means a floor contact; anything else is a side hit and
			// reverses the shift.
			if(Mathf.Abs(c.normal.y) > 0.99f) {
				if(CheckFalseAlarm(c.point)) {
					continue;
				}
				StopBlock();
				return;
			} else {
				// shiftingBack guards against bouncing back and forth forever.
				if(shifting && !shiftingBack) {
					shiftingBack = true;
					SetShiftTo(shiftFrom);
				}
			}
		}
	}
	
	private void OnTriggerEnter2D(Collider2D col) {
		if(col.tag == "WaterLevel") {
			Destroy(Instantiate(splashFX, new Vector3(transform.position.x, gameManager.waterHeight, transform.position.z), Quaternion.identity), 0.25f);
		}
	}
	
	// Makes sure the coll is actually an overlap and not a false Yahtzee
	private bool CheckFalseAlarm(Vector2 point) {
		print("Checking false alarm... rotating: " + rotator.rotating);
		// Contacts reported during a rotation are ignored.
		if(rotator.rotating || rotator.rotatingBack) {
			return true;
		}
		for(int i = 0; i < transform.childCount; ++i) {
			var trans = transform.GetChild(i);
			
			// This should catch any block positioned below the kinematic parent
			Debug.DrawLine(point, new Vector3(trans.position.x, point.y - 0.5f), Color.green, 0.3f);	
			// Probes half a unit below the contact under each child; a hit counts only when the
			// contact lies below that child.
			if(Physics2D.OverlapPoint(new Vector2(trans.position.x, point.y - 0.5f)) != null) {
				Debug.DrawLine(point, new Vector3(trans.position.x, point.y - 0.5f), Color.red, 1.0f);
				
				if(point.y < trans.position.y) {
					return false;
				}
			}
		}
		return true;
	}
	
	private void SetShiftTo(Vector3 newTarget) {
		shifting = true;
		shiftFrom = transform.position;
		shiftTo = newTarget;
		t = 0;
	}
	
	// Shift so that parent is aligned to the grid (0.5,1.5,2.5,3.5...)
	public void ShiftToGrid() {
		SetShiftTo(new Vector3(Mathf.Floor(transform.position.x) + 0.5f, transform.position.y, transform.position.z));
		// Setting shiftingBack stops a side collision from reverting this alignment.
		shiftingBack = true;	// Make sure this motion isn't reverted
	}
	
	// Undo the unnecessary Gameobject hierarchy we created for this block
	private void StopBlock() {
		Transform[] children = new Transform[transform.childCount];
		
		// Chooses between the place and splash sound based on where the piece stops.
		if(transform.position.y > gameManager.waterHeight) {
			AudioSource.PlayClipAtPoint(placeSound, Camera.main.transform.position);
		} else {
			AudioSource.PlayClipAtPoint(splashSound, Camera.main.transform.position);
		}
		
		for(int i = transform.childCount - 1; i >= 0; --i) {
			children[i] = transform.GetChild(i);
		}
		
		// Sort so that we release the lowest blocks first, avoids shifting children
		System.Array.Sort(children, (Transform x, Transform y) => {
			return x.position.y.CompareTo(y.position.y);
		} );
		
		for(int i = 0; i < children.Length; ++i) {
			children[i].parent = children[i].parent.parent;		// Remove from parent
			children[i].GetComponent<Square>().enabled = true;	// Turn Square controller back on
			// Init adds physics components and registers with the grid, so the block must already
			// be unparented at world position.
			children[i].GetComponent<Square>().Init();			// Add to grid
		}
		
		stopped = true;
		// During a reset, no new piece is requested.
		if(!gameManager.resetting) {
			gameManager.newPieceInPlay = false;	// Controls generation of new Translator parent objects
		}
		Destroy(transform.gameObject);
	}
}

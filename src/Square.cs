using UnityEngine;
using System.Collections;

/// <summary>
/// Base for grid blocks. The grid cell is derived from the transform position, so a block's cell is
/// always wherever it currently sits in world space.
/// </summary>
public abstract class Square : MonoBehaviour {
	[HideInInspector]
	public GameManager gameManager;
	
	[ExposeProperty]
	public int xIndex {
		// Cells are 1x1 with block centres at index + 0.5, so a block at x = 3.5 sits in column 3
		// and one at -0.2 in column -1.
		get { return Mathf.FloorToInt(transform.position.x); }
		// The setter is a no-op, so writes from the inspector or other code never move the block.
		set { }
	}
	[ExposeProperty]
	public int yIndex {
		get { return Mathf.FloorToInt(transform.position.y); }
		set { }
	}
	
	protected float fallSpeed = 0.15f;
	
	protected bool isQuitting = false;
	
	public GameObject smashFX;
	public GameObject splashFX;
	public GameObject bubbleFX;
	public AudioClip placeSound;
	
	private bool canPlaySplash = true;
	private bool canPlayBubbles = true;
	
	// Bookkeeping properties
	public bool independent;			// Used in target for turning OFF automatic grid-snapping
	private float fixedX;
	private float fixedY;
	public int oldYIndex;
	public int newYIndex;
	public SquareState state;			// Used by GameManager for bookkeeping
	public SquareState prestate1;
	public SquareState prestate2;		// Tracks the previous state of the square
	public bool fixMe;
	
	// Positionator
	[HideInInspector]
	public Positionator positionUpdater;
	
	/// <summary>
	/// The value written into the grid cell for this kind of square, such as 2 for water and 3 for
	/// wood.
	/// </summary>
	public abstract int placeValue { get; set; }	// The value of the grid cell when placed
	public abstract int bonus { get; set; }			// The number of bonus points awarded

	public void Awake() {
		gameManager = Singleton<GameManager>.Instance;
		positionUpdater = GetComponent<Positionator>();
		positionUpdater.SetTransform(transform);
	}
	
	// This is the entry point for dynamically-instantiated blocks
	public void Init() {
		// Initialize Unity components
		gameObject.AddComponent<BoxCollider2D>();
		gameObject.AddComponent<Rigidbody2D>();
		
		// Shrinking the collider by 10% keeps touching neighbours from registering contacts with
		// each other.
		GetComponent<BoxCollider2D>().size *= 0.9f;
		GetComponent<Rigidbody2D>().fixedAngle = true;
		GetComponent<Rigidbody2D>().gravityScale = 0f;
		GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;
		// Kinematic with zero gravity, so only the Positionator and the position clamps in
		// FixedUpdate move the block.
		GetComponent<Rigidbody2D>().isKinematic = true;
		transform.rotation = Quaternion.identity;
		
		// Initialize square state
		independent = true;
		// A block released just below row 0 is lifted into row 0 before it registers with the
		// grid.
		if(yIndex == -1) {
			transform.position = new Vector3(transform.position.x, 0, transform.position.z);
		}
		oldYIndex = yIndex;
		newYIndex = yIndex;
		// Registers with the grid only after yIndex is final, so the cell matches fixedX and
		// fixedY.
		Place();
	}
	
	private void Start() {}
	
	public virtual void Update() {
		if(!independent || gameManager.resetting) {
			return;
		}
		
		if(!positionUpdater.enabled) {
			print("<color=red>WTF: </color> Positionator on " + name + " was disabled!");
			positionUpdater.enabled = true;
		}
		
		// Check for nonzero velocity, prevents blocks from floating in mid-air
		// if they overlap with the water level
		if(!positionUpdater.moving && (state != SquareState.Still) && (state != SquareState.Clearing)) {
			Stop();
		}
		
		// Update grid placements if yIndex changed
		if(oldYIndex != yIndex) {
			oldYIndex = yIndex;
			SetXGrid();
			// Re-snaps the clamp targets whenever the block crosses into a new row.
			SetYGrid();
		}
		
		// Ensure sanity: make this cell is occupied
		if(gameManager.CheckCell(xIndex, yIndex) == 0 && state == SquareState.Still) {
			print("<color=yellow>WARNING:</color> Current cell occupied by " + name + " at " + xIndex + "," + yIndex + " (pos=" + transform.position + ") is EMPTY. Refilling...");
			fixMe = true;
		} else {
			fixMe = false; // Clear flag
		}
	}
	
	public virtual void FixedUpdate() {
		if(!independent) {
			return;
		}
		
		// Prevents blocks from moving x-axis during drop
		if(transform.position.x != fixedX) {
			// This runs every physics step, so sideways motion is never kept while independent.
			transform.position = new Vector3(fixedX, transform.position.y, transform.position.z);
		}
		
		// Prevents blocks from moving y-axis too much, unless it is intentional
		if(state == SquareState.Still) {
			if(transform.position.y != fixedY) {
				transform.position = new Vector3(transform.position.x, fixedY, transform.position.z);
			}
		}
		
		// Play place sound effect
		if(state == SquareState.Still && prestate1 == SquareState.Still && prestate2 == SquareState.Dropping) {
			// Allows at most two overlapping tap sounds; when over the limit it skips playing and
			// decrements the counter instead.
			if(gameManager.nTapEffectsPlaying < 2) {
				++gameManager.nTapEffectsPlaying;
				AudioSource.PlayClipAtPoint(placeSound, Camera.main.transform.position);
			} else {
				--gameManager.nTapEffectsPlaying;
			}
			
		}
		
		// Play bubbles effect
		if(transform.position.y < gameManager.waterHeight - 1.95f && canPlayBubbles) {
			canPlayBubbles = false;
			var bubbles = (GameObject) Object.Instantiate(bubbleFX, new Vector3(transform.position.x, transform.position.y + 0.5f, -1), Quaternion.identity);
			bubbles.transform.parent = transform;
			Destroy(bubbles, 2);
		}
		
		// Save previous states
		prestate2 = prestate1;
		// prestate1 and prestate2 hold this block's states from the previous two physics steps,
		// which the place-sound check above reads.
		prestate1 = state;
	}
	
	public virtual void OnTriggerEnter2D(Collider2D col) {
		if(state != SquareState.Still && canPlaySplash && col.tag == "WaterLevel") {
			Destroy(Instantiate(splashFX, new Vector2(transform.position.x, gameManager.waterHeight), Quaternion.identity), 0.45f);
			canPlaySplash = false;
			
			// Blocks further splashes from this block for 0.5 s.
			StartCoroutine(delaySplashSound());
		}
	}
	private IEnumerator delaySplashSound() {
		yield return new WaitForSeconds(0.5f);
		canPlaySplash = true;
	}
	
	
	// Check the status of the grid
	public bool EmptyBelow() {
		// 0 means empty, and -1 is tested separately as a floater in FloaterBelow.
		if(gameManager.CheckCell(xIndex, yIndex - 1) == 0) {
			return true;
		}
		return false;
	}
	public bool FloaterBelow() {
		if(gameManager.CheckCell(xIndex, yIndex - 1) == -1) {
			return true;
		}
		return false;
	}
	
	// Basic tweening functions
	public void FixY() {
		transform.position = new Vector2(transform.position.x, fixedY);
	}
	public void SetYGrid() {
		// A cell's centre is index + 0.5, so row 2 is held at y = 2.5.
		fixedY = yIndex + 0.5f;
	}
	public void SetXGrid() {
		fixedX = xIndex + 0.5f;
	}
	
	// Decides state this square will be in (call this and override in
	// derived classes where needed to add state-management functionality)
	public void Drop() {
		if(state == SquareState.Dropping) {
			print("<color=red>WARNING:</color> Drop() called on already-dropping block!");
			return;
		}
		prestate2 = prestate1;
		prestate1 = state;
		state = SquareState.Dropping;
		// Moves one row down over fallSpeed, which is 0.15 s by default.
		SetDestination(xIndex, yIndex - 1, fallSpeed);
	}
	public virtual void Float() {}
	public virtual void Push(int x, int y) {
		prestate2 = prestate1;
		prestate1 = state;
		state = SquareState.Pushed;
		SetDestination(xIndex + x, yIndex + y, 0.2f, Mathfx.Berp);
	}
	public virtual void PushTo(int x, int y) {
		prestate2 = prestate1;
		prestate1 = state;
		state = SquareState.Pushed;
		SetDestination(x, y, 0.2f);
	}
	public virtual void Burn() {
		prestate2 = prestate1;
		prestate1 = state;
		state = SquareState.Clearing;
		Destroy(gameObject);
	}
	
	// Sets state
	protected void Stop() {
		SetXGrid();
		SetYGrid();
		prestate2 = prestate1;
		prestate1 = state;
		state = SquareState.Still;
		
		// Stop runs only from Update once motion has ended, and it resets the clamp targets to the
		// current cell.
		positionUpdater.Stop();
	}
	
	// Interpolation
	public virtual void SetDestination(int x, int y) {
		// Default to 0.5f increment: grids are 1x1 in size, checkerboard offset by 0.5f
		positionUpdater.SetTarget(new Vector3(x + 0.5f, y + 0.5f, transform.position.z));
		positionUpdater.Go();
	}
	public virtual void SetDestination(int x, int y, float dur) {
		positionUpdater.SetTarget(new Vector3(x + 0.5f, y + 0.5f, transform.position.z), dur);
		positionUpdater.Go();
	}
	public virtual void SetDestination(int x, int y, float dur, System.Func<float, float, float, float> interp) {
		positionUpdater.SetTarget(new Vector3(x + 0.5f, y + 0.5f, transform.position.z), dur, interp);
		positionUpdater.Go();
	}
	
	// Updates grid placement
	public virtual void Place() {
		SetYGrid();
		SetXGrid();
		gameManager.Place(xIndex, yIndex, this);
	}
	
	// Vacates current grid placement
	public virtual void Remove() {
		// Only logs; the grid cell is not cleared here.
		print("<color=red>" + name + " :: Remove()</color>");
	}
	
	private void OnApplicationQuit() {
		isQuitting = true;
	}
	
	// Animation and message-sending on destroy
	protected virtual void OnDestroy() {
		prestate2 = prestate1;
		prestate1 = state;
		state = SquareState.Clearing;
		
		// Reset and application quit destroy blocks too, so effects and points are skipped in
		// those cases.
		if(!gameManager.resetting && !isQuitting) {
			Destroy(Instantiate(smashFX, transform.position, Quaternion.identity), 0.4f);
			
			gameManager.AddPoints(bonus);
		}
	}
}

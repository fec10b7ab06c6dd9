using UnityEngine;

/// <summary>
/// Fire square: placeValue 5, no bonus. It drowns below the water and burns wood or water it
/// touches.
/// </summary>
public class FireSquare : Square {

	public override int placeValue {
		get {
			return 5;
		}
		set {
			
		}
	}
	public override int bonus {
		get {
			return 0;
		}
		set {
			
		}
	}
	
	public GameObject drownFX;
	
	
	public override void Update() {
		
		// Call Square update method
		base.Update();
		
		// If we're below the water level, die!
		if(transform.position.y < gameManager.waterHeight) {
			// Drowning lowers the water by two increments, for example 0.2 with waterIncrement
			// 0.1. The effect is removed after 0.45 s.
			gameManager.UpdateWater(-2);
			Destroy(Instantiate(drownFX, transform.position, Quaternion.identity), 0.45f);
			Destroy(this.gameObject);
		}
	}
	
	// Drops the block and optionally destroys it when it lands
	public void Drop(bool destroyOnLand) {
		print(name + " :: Drop(" + destroyOnLand + ")" + " [" + xIndex + "," + yIndex + "]  (" + transform.position.x + ", " + transform.position.y + ")");
		Drop();
		if(destroyOnLand) {
			// Flag this block as clearing (instead of idle). Disable its collider and schedule it to be destroyed when it lands.
			// Essentially rotates the block naming scheme to the left: state2 is removed, state1 is recorded as state2,
			// and the current state is recorded as state1. Previous state is then always Clearing, as is appropriate.
			this.prestate2 = this.prestate1;
			this.prestate1 = this.state;
			this.state = SquareState.Clearing;
			GetComponent<Collider2D>().enabled = false;
			// fallSpeed serves as the delay in seconds before destruction.
			Destroy(this.gameObject, fallSpeed);
		}
	}
	
}

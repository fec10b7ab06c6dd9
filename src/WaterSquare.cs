/*
 * Water block that places with grid value 2, gives 47 bonus points, and on Burn logs its position
 * and then destroys itself at once.
 */
using UnityEngine;

public class WaterSquare : Square {
	public override int placeValue {
		get { return 2; }
		set { }
	}
	public override int bonus {
		get { return 47; }
		set { }
	}
	
	public override void Burn() {
		print(name + " :: Burn() [" + xIndex + "," + yIndex + "]  (" + transform.position.x + ", " + transform.position.y + ")");
		prestate2 = prestate1;
		prestate1 = state;
		state = SquareState.Clearing;
		Destroy(gameObject);
	}
}

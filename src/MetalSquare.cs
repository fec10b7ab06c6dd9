/*
 * Square with fixed placeValue 4 and bonus 35; setters discard assignments.
 */
using UnityEngine;

public class MetalSquare : Square {

	public override int placeValue {
		get {
			return 4;
		}
		set {
			
		}
	}
	public override int bonus {
		get {
			return 35;
		}
		set {
			
		}
	}
}

/*
 * Empty component; Start and Update have no bodies.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {
	private void Start() {}
	
	private void Update() {}
}

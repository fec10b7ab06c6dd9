using UnityEngine;

public class SetSortingLayer : MonoBehaviour {

	public string sortingLayer; //sorting layer

	// Use this for initialization
	void Start () {
		// Needs a ParticleSystem and Renderer on the same object, or this throws.
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = sortingLayer;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

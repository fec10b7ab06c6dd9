using UnityEngine;

public class LineFX : MonoBehaviour {
	
	public float speed = 1f; // in units per update 
	private float maxX;

	// Use this for initialization
	void Start () {
		maxX = Singleton<GameManager>.Instance.gameWidth + 1;
	}
	
	// Update is called once per frame
	void Update () {
		// Moves speed units per frame and is destroyed once x passes gameWidth + 1, beyond the
		// grid's right edge.
		transform.Translate(Vector3.right * speed);
		if(transform.position.x > maxX) {
			Destroy(this.gameObject);
		}
	}
}

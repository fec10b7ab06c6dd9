/*
 * While gameOver is set, draws a game-over box and a retry button in a 900x800 layout scaled to
 * the screen; clicking the button resets the game through the GameManager singleton.
 */
using UnityEngine;

public class GameOverGUI : MonoBehaviour {
	private Vector3 scale;
	
	public GUISkin gameOverSkin;
	
	public bool gameOver = false;
	
	private Rect gameOverBox;
	private Rect retryButton;
	
	private float originalWidth  = 900;
	private float originalHeight = 800;
	private int xBase  = 225;
	private int yBase  = 100;
	private int width = 350;
	private int height = 200;
	
	private void Start() {
		gameOverBox = new Rect(xBase, yBase, width, height);
		// Centred under the box: x = 225+87 = 312, width 175, y = 330, so its middle is near 400,
		// like the box's.
		retryButton = new Rect(xBase+width/4, yBase+height+30, width/2, 60);
	}
	
	private void OnGUI() {
		if(gameOver) {
			scale.x = Screen.width / originalWidth;
			scale.y = Screen.height / originalHeight;
			scale.z = 1.0f;
        	Matrix4x4 svMat = GUI.matrix;
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
			
			GUI.skin = gameOverSkin;
			
			GUI.Box(gameOverBox, "GAME OVER");
			if(GUI.Button(retryButton, "Try Again?")) {
				Singleton<GameManager>.Instance.Reset();
			}
			
			GUI.matrix = svMat;
		}
	}
}

/*
 * Draws every GameManager cell as a coloured quad, one per grid position, with GL immediate-mode
 * calls from OnGUI. Empty cells are green. Filled cells take a colour from their placeValue. The
 * colour is written into the shared color field and then drawn with the assigned material.
 */
using UnityEngine;

public class DebugGUI : MonoBehaviour {

	public Material material;

	public Rect position = new Rect(16,16, 128, 24);
	public Color color = Color.red;
	
	
	GameManager gameManager;

	void Awake() {
		print ("DebugGUI::Awake");
		gameManager = Singleton<GameManager>.Instance;
	}
	
	
	void OnGUI() {
		
		for(int i=0; i<gameManager.gameHeight; i++) {
			for(int j=0; j<gameManager.gameWidth; j++) {

				// Column j steps right by one cell width, row i steps upward by one cell height.
				// Each quad is shrunk by 8 pixels to leave a gap.
				Rect rect = new Rect(j * position.width + position.x, i * position.height * -1.0f + position.y, position.width - 8, position.height - 8);

				if(gameManager.cells[i,j] == null) {
					color = Color.green;
					DrawRectangle(rect, color);
					continue;
				}
				else {
					switch(gameManager.cells[i,j].placeValue) {
						//Piece
					case -1:
						color = Color.magenta;
						break;
					case 0:
						color = Color.green;
						break;
						//Player Placed square
					case 1:
						color = Color.white;
						break;
						//Square
					case 2:
						color = Color.blue;
						break;
						//Pyramid
					case 3:
						color = Color.yellow;
						break;
						//Oust/Dynamite
					case 4:
						color = Color.black;
						break;
						//Something small went wrong...?  This should never happen
					default:
						color = Color.white;
						break;
					}

					DrawRectangle(rect, color);
				}
			}
		}
	}

	/// <summary>
	/// OnGUI runs for several event types, so quads are only emitted during Repaint. Drawing stops
	/// with an error when no material is set.
	/// </summary>
	void DrawRectangle(Rect position, Color color) {
		if (Event.current.type != EventType.Repaint) return;
		
		if (material == null) {
			Debug.LogError("You have forgot to set a material.");
			return;
		}
		
		material.color = color; 
		material.SetPass(0);
		
		GL.Begin (GL.QUADS);
		
		GL.Vertex3(position.x, position.y, 0);
		GL.Vertex3(position.x + position.width, position.y, 0);
		GL.Vertex3(position.x + position.width, position.y + position.height, 0);
		GL.Vertex3(position.x, position.y + position.height, 0);
		
		GL.End();
	}
}

/*
 * Draws the current and best lines and points with a custom skin. High scores are read from
 * PlayerPrefs, and AddLines and AddPoints change the running totals. Every rect is laid out in a
 * 900 by 800 reference space, and OnGUI scales that space to the real screen through GUI.matrix.
 */
using UnityEngine;

public class ScoreGUI : MonoBehaviour {
	private Vector3 scale;

	public GUISkin scoreSkin;
	public SpriteRenderer BGRenderer;

	public int Lines = 0;
	public int Points = 0;


	public int hs_Lines;
	public int hs_Points;

	Rect NextBox;
	Rect ScoreBox;
	Rect LinesBox, LinesBox2;
	Rect PointsBox, PointsBox2;
	Rect HighScoreBox;
	Rect HighLinesBox, HighLinesBox2; 
	Rect HighPointsBox, HighPointsBox2;

	float originalWidth = 900f;
	float originalHeight = 800f;

	//sizing variables
	int xBase = 675;
	int yBase = 300;

	int ScoreWidth = 200;
	int ScoreHeight = 180;


	//Next piece
	int nextX = 720;
	int nextY = -22;

	//variables for outer box offsets (each box slightly inside the outer box)
	int xLines = 20;
	int yLines = 40;

	int xPoints = 20;
	int yPoints = 100;

	// Use this for initialization
	void Start () {
		// Vertical offset placing the high score block below the score block.
		int y = 200;

		//Assign locations
		ScoreBox = new Rect(xBase,yBase,ScoreWidth,ScoreHeight);
		LinesBox = new Rect(xBase+xLines,yBase+yLines,ScoreWidth-20,70);
		// Value labels sit 30 right of and 20 below their captions.
		LinesBox2 = new Rect(xBase+xLines+30,yBase+yLines+20,ScoreWidth-20,70);
		
		PointsBox = new Rect(xBase+xPoints,yBase+yPoints,ScoreWidth-20,70);
		PointsBox2 = new Rect(xBase+xPoints+30,yBase+yPoints+20,ScoreWidth-20,70);


		HighScoreBox = new Rect(xBase,yBase+y,ScoreWidth,ScoreHeight);
		HighLinesBox = new Rect(xBase+xLines,yBase+yLines+y,ScoreWidth-20,70);
		HighLinesBox2 = new Rect(xBase+xLines+30,yBase+yLines+20+y,ScoreWidth-20,70);
		
		HighPointsBox = new Rect(xBase+xPoints,yBase+yPoints+y,ScoreWidth-20,70);
		HighPointsBox2 = new Rect(xBase+xPoints+30,yBase+yPoints+20+y,ScoreWidth-20,70); 


		NextBox = new Rect(nextX,nextY,200,100);
		GetHighScores();
	}

	public void GetHighScores() {
		// PlayerPrefs.GetInt returns 0 for a missing key, so with no saved points the high score
		// block stays hidden.
		hs_Lines = PlayerPrefs.GetInt("high_lines");
		hs_Points = PlayerPrefs.GetInt("high_points");
	}

	public void AddLines(int lines) {
		int rem = Lines%10;
		Lines += lines;

		//Handle changed level color
		if(Lines%10 < rem) {
			BGRenderer.color = new Color(Random.value,Random.value,Random.value);
		}
	}

	public void AddPoints(int points) {
		Points += points;
	}

	void OnGUI() {
		// For example, an 1800 by 1600 screen gives a scale of 2 on both axes.
		scale.x = Screen.width/originalWidth;
		scale.y = Screen.height/originalHeight;
		scale.z = 1;

		var svMat = GUI.matrix;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero,Quaternion.identity,scale);
		GUI.skin = scoreSkin;
		
		//Next Piece
		GUI.Label(NextBox,"Next Piece:");
				
		//SCORE
		GUI.Box(ScoreBox,"SCORE");
		GUI.Label(LinesBox,"LINES:   ");
		GUI.Label(LinesBox2,Lines.ToString());
		GUI.Label(PointsBox,"POINTS: ");
		GUI.Label(PointsBox2,Points.ToString());

		if(hs_Points > 0) {
			//HIGHSCORE
			GUI.Box(HighScoreBox,"High Score");
			GUI.Label(HighLinesBox,"LINES:   ");
			GUI.Label(HighLinesBox2,hs_Lines.ToString());
			GUI.Label(HighPointsBox,"POINTS: ");
			GUI.Label(HighPointsBox2,hs_Points.ToString());

		}

		// Restores the saved matrix so other GUI drawn afterwards is not scaled.
		GUI.matrix = svMat;


	}
}

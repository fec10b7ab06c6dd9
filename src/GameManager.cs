using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Owns the grid and, each frame, drives piece spawning, row clears, the water level and square
/// movement. Row 0 is the bottom row.
/// </summary>
public class GameManager : Singleton<GameManager> {
	// Calling constructor to enforce singleton pattern
	protected GameManager() {}
	
	public GameObject[] Pieces;
	PieceMaker pieceMaker;
	public int gameWidth = 10;
	public int gameHeight = 15;
	public bool isPaused = true;
	
	GameObject nextPiece;
	public bool canAddPiece;
	public bool newPieceInPlay;
	public bool resetting;
	
	/// <summary>
	/// Indexed [row, column], that is [y, x]; null means empty.
	/// </summary>
	public Square[,] cells;
	
	public bool stable;
	
	public bool combo;
	
	public ScoreGUI scoreGUI;
	public BonusGUI bonusGUI;
	public GameOverGUI gameOverGUI;
	public GameObject titleScreen;
	
	public AudioClip clearLineSound;
	public AudioClip placementSound;
	public GameObject clearLineFX;
	
	public int nSplashEffectsPlaying;
	public int nTapEffectsPlaying;
	
	public LayerMask destructoFilter;
	
	private int waterLevel;
	public float waterIncrement = .1f;
	private Positionator waterMover;
	public GameObject water;
	
	public float waterHeight;
	[ExposeProperty]
	public int waterIndex {
		get {
			return Mathf.FloorToInt(waterHeight);
		}
		set {
		}
	}

	void Awake() {
		InitCells();
		pieceMaker = GetComponent<PieceMaker>();
		waterMover = GetComponent<Positionator>();
		waterMover.SetTransform(water.transform);
		waterMover.SetTarget(water.transform.position);
	}
	
	void InitCells() {
		cells = new Square[gameHeight, gameWidth];
		for(int i = 0; i < gameHeight; i++) {
			for(int j = 0; j < gameWidth; j++) {
				cells[i, j] = null;
			}
		}
	}
	
	/// <summary>
	/// A row clears only when every cell holds an Idle square; a moving square stops the count.
	/// Rows above are not shifted here; they fall on later movement passes.
	/// </summary>
	public void CheckRows() {
		int nRowsDestroyed = 0;
		for(int i = 0; i < gameHeight; i++) {
			int nFilled = 0;
			
			for (int j = 0; j < gameWidth; j++) {
				// Detect whether grid is full at cell "(j, i)
				if(isEmptyCell(j, i)) {
					break; // Try the next row
				} else if(cells[i, j].state != SquareState.Idle) {
					break;
				} else {
					nFilled++;
				}
			}
			
			// If any row is complete ...
			if(nFilled == gameWidth) {
				DestroyRow(i);
				nRowsDestroyed++;
			}
		}
		
		// Calculate and display bonus points
		if(nRowsDestroyed > 1) {
			bonusGUI.ShowMultiple(nRowsDestroyed);
			// Multi-row bonus: 2 rows add 1000 points and 3 rows add 1500.
			AddPoints(500 * nRowsDestroyed);
		}
		
		// If any rows were destroyed ...
		if(nRowsDestroyed > 0) {
			// Calculate and display combo bonuses
			if(combo) {
				bonusGUI.ShowCombo(1);
				AddPoints(1000);
			}
			
			// combo stays set while consecutive checks each clear a row. The first check that
			// clears nothing resets it.
			combo = true;
		} else {
			combo = false;
		}
	}
	
	/// <summary>
	/// Returns 1 below the floor or past either side, 0 for an empty cell, and otherwise the
	/// square's placeValue.
	/// </summary>
	public int CheckCell(int xIndex, int yIndex) {
		if(yIndex < 0 || xIndex < 0 || xIndex >= gameWidth) return 1; // Send 'nothing'
		if(cells[yIndex, xIndex] == null) return 0; // Send 'empty'
		return cells[yIndex, xIndex].placeValue; // Send block
	}
	
	// Places a block into the grid.
	// Block is automatically pushed until an empty space is found
	public void Place(int xIndex, int yIndex, Square block) {
		
		// If square is out of bounds, report error and do nothing
		if(!inBounds(xIndex, yIndex)) {
			print("<color=red>ERROR:</color> Square '" + block.name + "' attempted to place into invalid location: ("+ xIndex + "," + yIndex + ")");
			return;
		}
		
		// If block is placed on top of an occupied space, retry with next higher space
		if(!isEmptyCell(xIndex, yIndex)) {
			print("<color=red>ERROR:</color> Block '" + block.name + "' attempting to add itself to a non-empty space! (" + xIndex + "," + yIndex + ") Retrying with next-higher space...");
			block.fixMe = true;
			Place(xIndex, yIndex + 1, block);
			return;
		}
		
		// If block is at the top of the grid, the game is over
		if(yIndex >= gameHeight - 1) {
			// With gameHeight 15, reaching row 14 ends the game.
			DoGameOver();
		} else {
			// Place the square into the grid
			cells[yIndex, xIndex] = block;
		}
	}
	
	private void DestroyRow(int index) {
		int nWaterBlocksDestroyed = 0;
		
		// Play a sound and show FX
		AudioSource.PlayClipAtPoint(clearLineSound, Camera.main.transform.position);
		// Flash drawn at z -1, in front of the grid, just above the cleared row.
		Instantiate(clearLineFX, new Vector3(0, index + 0.75f, -1f), Quaternion.identity);
		
		// Log some output
		print("Destroying row: " + index);
		string debugMsg = "[";
		
		for(int j = 0; j < gameWidth; j++) {
			if(isEmptyCell(j, index)) continue; // Skip this space
			// Each water square raises the water by waterIncrement. For example, 3 in one row with
			// 0.1 add 0.3.
			if(cells[index, j] is WaterSquare) nWaterBlocksDestroyed++; // If WaterSquare, adjust water level
			debugMsg += cells[index, j].placeValue + ", ";
			Destroy(cells[index, j].gameObject); // Destroy the square
			cells[index, j] = null; // Remove reference from list
		}
		
		// More logging
		print (debugMsg + "]");
		
		UpdateWater(nWaterBlocksDestroyed);
		
		AddLines(1);
	}
	
	// Mainly, just spins one of the available pieces when requested
	// and makes it active
	public void Update() {
		
		// resetting blocks input and simulation until FinishReset clears it.
		if(resetting) return;
		if(isPaused) {
			// Check for unpause
			if(Input.anyKeyDown) {
				isPaused = false;
				StartCoroutine(HideTitle());
			}
			
			return;
		}
	
		// Check if we can make a new piece, and we haven't already
		if(canAddPiece) {
			// This check only happens at game start
			if(nextPiece == null) {
				nextPiece = pieceMaker.RandomPiece();
			}
			
			// Move nextPiece to spawn and activate it
			nextPiece.transform.position = new Vector3(gameWidth / 2 - 0.5f, 21);
			nextPiece.GetComponent<Translator>().enabled = true;
			nextPiece.GetComponent<Rotator>().enabled = true;
			nextPiece.GetComponent<Collider2D>().enabled = true;
			
			// Make a new next piece
			nextPiece = pieceMaker.RandomPiece();
			nextPiece.transform.position = new Vector3(gameWidth + 4, gameHeight + 1, -3f); // Z-3 so it stands out
			
			// Mode flags
			canAddPiece = false;
			newPieceInPlay = true;
		}
		
		// Determine a game over based on scary runaway water
		waterHeight = water.transform.position.y;
		// The board floods once waterIndex passes gameHeight, for example water at y 16 or higher
		// with height 15.
		if(waterIndex > gameHeight) {
			DoGameOver();
			return;
		}
		
		// Build the next set of movements
		// Only do it once per stable step without a new piece in play
		if(stable) {
			CheckRows();
			UpdateMovements();
			stable = false;
		} else {
			UpdateMovements();
			CheckStability();
		}
		
		// If we are ready for the next piece, allow it
		if(!newPieceInPlay && stable) {
			canAddPiece = true;
		}
	}
	
	/// <summary>
	/// Scans rows bottom up, moving each square at most one row per pass.
	/// </summary>
	void UpdateMovements() {
		for(int i = 0; i < gameHeight; i++) {
			for(int j = 0; j < gameWidth; j++) {
				
				// If we hit a block that was placed into an occupied spot,
				// check if we can place it higher
				if(!isEmptyCell(j, i) && cells[i, j].fixMe) {
					cells[i, j].PushTo(j, i);
				}
				
				// If wood is underwater, it floats
				if(isWood(j, i) && waterIndex > i) {
					if(cells[i, j].state != SquareState.Floating) {
						cells[i, j].Float();
						// The column above is shifted up first, so the cell the wood moves into is
						// free.
						PushFrom(j, i + 1);
						cells[i+1, j] = cells[i, j];
						cells[i, j] = null;
					}
					continue;
				}
					
				// If water is on ground, don't rise any higher
				else if(isWood(j, i) && waterIndex == i) {
					// Wood on the surface row with an empty cell below stays put instead of
					// falling.
					if(isEmptyCell(j, i - 1)) {
						continue; // No change, wood stays put on water
					}
				}
				
				// If a block is suspended, let it fall
				if(!isEmptyCell(j, i) && isEmptyCell(j, i - 1) && cells[i, j].state == SquareState.Idle) {
					if(cells[i, j].state != SquareState.Dropping) {
						cells[i, j].Drop();
						cells[i-1, j] = cells[i, j];
						cells[i, j] = null;
					}
				}
				
				// If fire meets water, it gets destroyed but doesn't fill it up
				else if(isFire(j, i) && i < waterIndex) {
					Destroy(cells[i, j].gameObject);
					cells[i, j] = null;
				}
				
				// Ignite wood and push out water where fire touches it
				else if(isFire(j, i)) {
					// Fire on wood or water: the fire falls and is destroyed on landing, the lower
					// square burns, and both leave the grid.
					if(isWood(j, i - 1) || isWater(j, i - 1)) {
						((FireSquare)cells[i, j]).Drop(true);
						cells[i-1, j].Burn();
						cells[i, j] = null;
						cells[i-1, j] = null;
					}
				}
				
				// Water + Wood = Burning Wood + Boiled Water
				else if(isFire(j, i - 1)) {
					if(isWood(j, i) || isWater(j, i)) {
						// Fire under wood or water: the fire is destroyed at once and the upper
						// square burns.
						Destroy(cells[i-1, j].gameObject);
						cells[i, j].Burn();
						cells[i, j] = null;
						cells[i-1, j] = null;
					}
				}
					
			}
		}
		
		// Stability has to be proven again by CheckStability after every pass.
		stable = false;
	}
	
	/// <summary>
	/// Stable only when every square in the grid is Idle; the first non-idle square ends the scan.
	/// </summary>
	private void CheckStability() {
		stable = false;
		
		for(int i = 0; i < gameHeight; i++) {
			for(int j = 0; j < gameWidth; j++) {
				if(!isIdle(j, i)) {
					stable = false;
					return;
				}
			}
		}
		
		stable = true;
	}
	
	/// <summary>
	/// Recursion moves the highest square first, so each square moves into a cell that is already
	/// vacated. It stops at the first empty cell.
	/// </summary>
	private void PushFrom(int x, int y) {
		if(y >= gameHeight || cells[y, x] == null) {
			return;
		}
		
		// A square pushed past the top row ends the game, like one placed into it.
		if(y == gameHeight - 1) {
			DoGameOver();
			return;
		}
			
		PushFrom(x, y + 1);
		cells[y+1, x] = cells[y, x];
		cells[y+1, x].Push(0, 1);
		cells[y, x] = null;
		
		stable = false;
	}
	
	public void UpdateWater(int nBlocksAdded) {
		// Negative counts lower the water. The change is added to the mover's current target.
		waterMover.SetTargetIncremental(new Vector3(0, nBlocksAdded * waterIncrement, 0));
		waterMover.Go();
	}
	
	/// <summary>
	/// Out-of-bounds cells count as occupied, so the floor and walls act as supports.
	/// </summary>
	private bool isEmptyCell(int x, int y) {
		if(!inBounds(x, y)) {
			return false;
		} else if(cells[y, x] == null) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Out-of-bounds and empty cells count as idle, so they never block stability.
	/// </summary>
	private bool isIdle(int x, int y) {
	
		if(!inBounds(x, y)) {
			return true;
		}
		
		if(isEmptyCell(x, y)) {
			return true;
		}
		
		if(cells[y, x].state != SquareState.Idle) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Element checks match only Idle squares, so squares mid-move never react.
	/// </summary>
	private bool isWood(int x, int y) {
		
		if(!inBounds(x, y)) {
			return false;
		}
		
		if(isEmptyCell(x, y)) {
			return false;
		}
		
		if(cells[y, x].state != SquareState.Idle) {
			return false;
		}
		
		if(cells[y, x] as WoodSquare) {
			return true;
		}
		
		return false;
	}
	
	private bool isWater(int x, int y) {
		
		if(!inBounds(x, y)) {
			return false;
		}
		
		if(isEmptyCell(x, y)) {
			return false;
		}
		
		if(cells[y, x].state != SquareState.Idle) {
			return false;
		}
		
		if(cells[y, x] as WaterSquare) {
			return true;
		}
		
		return false;
	}
	
	private bool isFire(int x, int y) {
		
		if(!inBounds(x, y)) {
			return false;
		}
		
		if(isEmptyCell(x, y)) {
			return false;
		}
		
		if(cells[y, x].state != SquareState.Idle) {
			return false;
		}
		
		if(cells[y, x] as FireSquare) {
			return true;
		}
		
		return false;
	}

	private bool isMetal(int x, int y) {
		
		if(!inBounds(x, y)) {
			return false;
		}
		
		if(isEmptyCell(x, y)) {
			return false;
		}
		
		if(cells[y, x].state != SquareState.Idle) {
			return false;
		}
		
		if(cells[y, x] as MetalSquare) {
			return true;
		}
		
		return false;
	}
	
	private bool inBounds(int x, int y) {
		if(x < 0 || x >= gameWidth || y < 0 || y >= gameHeight) {
			return false;
		}
		
		return true;
	}
	
	// Tell score GUI to kick up the score by this much
	public void AddPoints(int points) {
		// Points are ignored while resetting, so clears after game over add nothing.
		if(scoreGUI && !resetting) scoreGUI.AddPoints(points);
	}
	
	// Tell score GUI to tick up lines complete by this much
	public void AddLines(int lines) {
		if(scoreGUI && !resetting) scoreGUI.AddLines(lines);
	}
	
	IEnumerator HideTitle() {
		
		SpriteRenderer r = titleScreen.GetComponent<SpriteRenderer>();
		float timer = 0;
		while(timer < 0.5f) {
			timer += Time.deltaTime;
			r.color = Color.Lerp(Color.white, Color.clear, timer / 0.5f);
			// Fades the title from white to clear over 0.5 s.
			yield return new WaitForFixedUpdate();
		}
	}
	
	public void DoGameOver() {
		print ("GAME OVER");
		canAddPiece = false;
		// resetting halts Update, so no piece spawns after game over.
		resetting = true;
		
		if(gameOverGUI) gameOverGUI.gameOver = true;
		
		// Check if we made a new high score and save if so
		if(scoreGUI.Points > PlayerPrefs.GetInt("high_points")) {
			PlayerPrefs.SetInt("high_lines", scoreGUI.Lines);
			PlayerPrefs.SetInt("high_points", scoreGUI.Points);
			PlayerPrefs.Save();
		}
	}
	
	public void Reset() {
		canAddPiece = false;
		resetting = true;
		
		// Destroy all squares still in play (even ones that aren't indexed)
		Square[] toDestroy = FindObjectsOfType(typeof(Square)) as Square[];
		foreach(Square square in toDestroy) {
			Destroy(square.gameObject);
		}
		
		// Destroy the falling piece and the next piece beside the board
		Translator[] translators = FindObjectsOfType(typeof(Translator)) as Translator[];
		foreach(Translator translator in translators) {
			Destroy(translator.gameObject);
		}
		
		// Download the water back to ground level
		waterMover.SetTarget(new Vector3(0, 0, water.transform.position.z));
		waterMover.Go();
		
		StartCoroutine(FinishReset());
	}
	
	IEnumerator FinishReset() {
		// Grid and score are cleared after 0.5 s; resetting stays true until then.
		yield return new WaitForSeconds(0.5f);
		scoreGUI.Points = 0;
		scoreGUI.Lines = 0;
		scoreGUI.GetHighScores();
		InitCells();
		gameOverGUI.gameOver = false;
		resetting = false;
		
		// Give us a piece
		canAddPiece = true;
	}
	
	public void OnApplicationQuit() {
		// Check if we made a new high score and save if so
		if(scoreGUI.Points > PlayerPrefs.GetInt("high_points")) {
			PlayerPrefs.SetInt("high_lines", scoreGUI.Lines);
			PlayerPrefs.SetInt("high_points", scoreGUI.Points);
			PlayerPrefs.Save();
		}
	}
}

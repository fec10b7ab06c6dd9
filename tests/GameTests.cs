/*
 * Plays the game through xunit facts, one scene per test. The constructor gives each test its own
 * PlayerPrefs file and a fixed random seed, then loads the scene. Tests press keys and step frames
 * through Engine, then check the grid cells, the objects in the scene, the clips in Engine.played
 * and the strings in Engine.drawn. Key holds a key for a number of frames, Deal narrows which
 * pieces and squares can be made, and Put places a square straight into the grid without a falling
 * piece.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the scene as the example builds it, with empty PlayerPrefs, and plays it on the
/// stand-in: keys pressed, frames stepped, the grid and the objects read.
/// </summary>
public class GameTests {
	/// <summary>
	/// Each kind is both an index into maker.squares and the position of that kind's threshold in
	/// maker.probabilities.
	/// </summary>
	const int Water = 0, Fire = 1, Wood = 2, Metal = 3;
	
	/// <summary>
	/// Load reassigns these, so a test that reloads the scene reads the new instances from then on.
	/// </summary>
	GameManager game;
	PieceMaker maker;
	
	public GameTests() {
		// A fresh file name per test means every test starts with no saved high score, and nothing
		// carries over between tests.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
		// A fixed seed makes the pieces drawn repeat from run to run, including in tests that
		// don't call Deal.
		UnityEngine.Random.InitState(3);
		Load();
	}
	
	void Load() {
		game = Scene.Load();
		maker = game.GetComponent<PieceMaker>();
	}
	
	static void Run(int frames) { Engine.Frames(frames); }
	
	/// <summary>
	/// The key stays pressed for all the given frames and is released after them; in the arrow
	/// tests a 10-frame hold moves the piece one column.
	/// </summary>
	static void Key(KeyCode key, int frames = 1) {
		Engine.Press(key);
		Run(frames);
		Engine.Release(key);
	}
	
	// Any key, then the frames until the first piece is in play.
	static void Begin() {
		Key(KeyCode.Space, 3);
	}
	
	// Only pieces of this type, each square of this kind (cumulative thresholds: 0 below the kind).
	void Deal(PieceMaker.PieceType type, int kind) {
		// Keeps only the prefabs whose tag equals the enum name, so a tag that doesn't match the
		// name leaves that type out.
		maker.emptyPiece = maker.emptyPiece.Where(piece => piece.tag == type.ToString()).ToArray();
		// Index k becomes 0 below the kind and 1 from it on: Metal (3) gives {0, 0, 0, 1}, Wood
		// (2) gives {0, 0, 1, 1}, the array the piece-drawing test writes by hand.
		maker.probabilities = new[] { 0f, 1f, 2f, 3f }.Select(i => i < kind ? 0f : 1f).ToArray();
	}
	
	// A square released into the grid at (x, y), as Translator.StopBlock releases a landed piece's.
	Square Put(int kind, int x, int y) {
		// The +0.5 centres the square in cell (x, y); the grid is read as cells[row, column], that
		// is cells[y, x].
		var square = ((GameObject)UnityEngine.Object.Instantiate(maker.squares[kind], new Vector3(x + 0.5f, y + 0.5f), Quaternion.identity)).GetComponent<Square>();
		square.enabled = true;
		// The occupied-cell test reads the grid right after Put with no frame run, so the square
		// takes its cell during this call.
		square.Init();
		return square;
	}
	
	static Translator Falling() {
		// The waiting next piece also has a Translator but it is disabled, so this finds only the
		// piece in play and returns null between pieces.
		return UnityEngine.Object.FindObjectsOfType(typeof(Translator)).Cast<Translator>().FirstOrDefault(t => t.enabled);
	}
	
	static int Count(string name) {
		// Engine.played also holds music tracks; tests clear it when only later sounds should
		// count.
		return Engine.played.Count(clip => clip.name == name);
	}
	
	static int Instances(string name) {
		// Copies made at run time carry the "(Clone)" suffix, so this counts spawned effects and
		// not the prefab.
		return UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Count(t => t.name == name + "(Clone)");
	}
	
	[Fact]
	public void TitleHoldsPlayUntilAnyKeyThenFadesOut() {
		var title = game.titleScreen.GetComponent<SpriteRenderer>();
		Run(30);
		Assert.True(game.isPaused);
		Assert.Null(Falling());
		Assert.Equal(1f, title.color.a);
		
		Key(KeyCode.Space);
		Run(40);
		Assert.False(game.isPaused);
		Assert.Equal(0f, title.color.a);
		Assert.NotNull(Falling());
	}
	
	[Fact]
	public void ARandomPieceOfDrawnSquaresEntersAtTheTopAndTheNextWaitsBeside() {
		// Cumulative thresholds: every draw is under wood's, so no metal.
		maker.probabilities = new[] { 0f, 0f, 1f, 1f };
		Begin();
		Transform piece = Falling().transform;
		var type = (PieceMaker.PieceType)Enum.Parse(typeof(PieceMaker.PieceType), piece.tag);
		Assert.Equal(maker.Alignments[type].Count, piece.childCount);
		Assert.All(Enumerable.Range(0, piece.childCount), i => Assert.IsType<WoodSquare>(piece.GetChild(i).GetComponent<Square>()));
		Assert.Equal(4.5f, piece.position.x);
		Assert.InRange(piece.position.y, 20.5f, 21f);
		
		Translator next = UnityEngine.Object.FindObjectsOfType(typeof(Translator)).Cast<Translator>().Single(t => !t.enabled);
		Assert.Equal(new Vector3(14, 16, -3), next.transform.position);
		Assert.True(next.transform.childCount > 1);
	}
	
	[Fact]
	public void ArrowsShiftAColumnAWallShiftsBackDownFallsFasterAndZDrops() {
		Deal(PieceMaker.PieceType.StraightBlock, Metal);
		Begin();
		Transform piece = Falling().transform;
		Key(KeyCode.RightArrow, 10);
		Assert.Equal(5.5f, piece.position.x, 3);
		// From 5.5, five presses reach 0.5; the sixth runs into the wall and is shifted back, so x
		// stays 0.5.
		for(int i = 0; i < 6; i++) Key(KeyCode.LeftArrow, 10);
		Assert.Equal(0.5f, piece.position.x, 3);
		
		float y = piece.position.y;
		Run(30);
		float normal = y - piece.position.y;
		y = piece.position.y;
		Key(KeyCode.DownArrow, 30);
		// Both spans are 30 frames long, so the ratio shows how many times faster the piece falls
		// with the down arrow held.
		Assert.InRange((y - piece.position.y) / normal, 6f, 8f);
		
		Key(KeyCode.Z, 30);
		// A Z drop lands the upright straight on the floor of column 0, filling rows 0 to 3.
		Assert.All(Enumerable.Range(0, 4), row => Assert.IsType<MetalSquare>(game.cells[row, 0]));
	}
	
	[Fact]
	public void UpTurnsAQuarterAndHittingAWallTurnsItBack() {
		Deal(PieceMaker.PieceType.StraightBlock, Metal);
		Begin();
		Transform piece = Falling().transform;
		for(int i = 0; i < 4; i++) Key(KeyCode.LeftArrow, 10);
		// At the wall the turn would stick out past it and is undone; two columns further right,
		// at 2.5, the same turn fits and reads 90 degrees.
		Key(KeyCode.UpArrow, 10);
		Assert.Equal(0f, piece.rotation.eulerAngles.z, 3);
		Assert.Equal(0.5f, piece.position.x, 3);
		
		Key(KeyCode.RightArrow, 10);
		Key(KeyCode.RightArrow, 10);
		Key(KeyCode.UpArrow, 10);
		Assert.Equal(90f, piece.rotation.eulerAngles.z, 3);
	}
	
	[Fact]
	public void ALandingPieceReleasesItsSquaresWithThePlaceSoundOrOnTheWaterWithASplash() {
		Deal(PieceMaker.PieceType.StraightBlock, Metal);
		Begin();
		// The piece spawns at x 4.5, so it lands in column 4, rows 0 to 3, with a single place
		// sound.
		Key(KeyCode.Z, 60);
		Assert.All(Enumerable.Range(0, 4), row => Assert.IsType<MetalSquare>(game.cells[row, 4]));
		Assert.Equal(1, Count("place"));
		
		game.UpdateWater(60);
		Run(30);
		Engine.played.Clear();
		while(Falling()) Run(1);
		Assert.Equal(0, Count("place"));
		Assert.True(Count("splash") > 0);
		Assert.All(Enumerable.Range(4, 4), row => Assert.IsType<MetalSquare>(game.cells[row, 4]));
	}
	
	[Fact]
	public void SquaresOverEmptyCellsFallUntilStableThenTheNextPieceComes() {
		// Squares at rows 5 and 6 over an empty column drop to rows 0 and 1, and no new piece
		// enters until they settle; y 1.5 is the centre of row 1.
		Square low = Put(Metal, 3, 5), high = Put(Wood, 3, 6);
		Begin();
		Run(10);
		Assert.Null(Falling());
		Run(100);
		Assert.Same(low, game.cells[0, 3]);
		Assert.Same(high, game.cells[1, 3]);
		Assert.Equal(1.5f, high.transform.position.y);
		Assert.NotNull(Falling());
	}
	
	[Fact]
	public void FullRowsClearWithSoundSweepLinesBonusesAndDouble() {
		for(int x = 0; x < 10; x++) {
			Put(Metal, x, 0);
			Put(Metal, x, 1);
		}
		Begin();
		Run(2);
		Assert.Equal(2, game.scoreGUI.Lines);
		// 20 squares at 35 each is 700, plus 500 for each of the two rows, so 1700.
		Assert.Equal(20 * 35 + 2 * 500, game.scoreGUI.Points);
		Assert.Equal(2, Count("clear"));
		Assert.Equal(2, Instances("ClearLine"));
		Assert.Contains("D O U B L E !", Engine.drawn);
		Assert.Null(game.cells[0, 0]);
	}
	
	[Fact]
	public void MultiRowBonusesAndACombo() {
		for(int x = 0; x < 10; x++) {
			for(int y = 0; y < 3; y++) Put(Metal, x, y);
		}
		game.CheckRows();
		Run(1);
		Assert.Contains("T R I P L E !", Engine.drawn);
		Assert.Equal(30 * 35 + 3 * 500, game.scoreGUI.Points);
		
		for(int x = 0; x < 10; x++) Put(Metal, x, 0);
		game.CheckRows();
		Run(1);
		Assert.Contains("C-C-C O M B O !", Engine.drawn);
		// The extra single row adds 10 × 35 = 350 and the combo adds 1000; no row bonus is added
		// for it.
		Assert.Equal(40 * 35 + 3 * 500 + 1000, game.scoreGUI.Points);
		
		// A check that finds no full row turns the combo off.
		game.CheckRows();
		Assert.False(game.combo);
		for(int x = 0; x < 10; x++) Put(Metal, x, 0);
		game.CheckRows();
		Assert.Equal(40 * 35 + 3 * 500 + 1000, game.scoreGUI.Points);
	}
	
	[Fact]
	public void ClearedWaterSquaresRaiseTheWater() {
		for(int x = 0; x < 10; x++) Put(x < 3 ? Water : Metal, x, 0);
		Begin();
		Run(30);
		// Three water squares in the cleared row raise the target by 0.3, 0.1 for each square.
		Assert.Equal(0.3f, game.GetComponent<Positionator>().target.y, 3);
		Assert.Equal(0.3f, game.waterHeight, 1);
		
		// A rise straight after the reset's move has ended eases alone, not twice as fast.
		var mover = game.GetComponent<Positionator>();
		game.Reset();
		while(mover.moving) Run(1);
		game.UpdateWater(10);
		Run(30);
		// After 30 frames the water has risen only part of the way, which this range checks.
		Assert.InRange(game.waterHeight, 0.35f, 0.45f);
	}
	
	[Fact]
	public void FireUnderTheSurfaceDrownsAndLowersItAndAFloodEndsTheGame() {
		Begin();
		game.UpdateWater(10);
		Run(30);
		Put(Fire, 2, 0);
		Run(1);
		// The fire square below the surface drowns, spawning one Drown effect and lowering the
		// target to 0.8.
		Assert.Equal(0.8f, game.GetComponent<Positionator>().target.y, 3);
		Assert.Equal(1, Instances("Drown"));
		Run(1);
		Assert.True(game.cells[0, 2] == null);
		Assert.False(game.resetting);
		
		game.UpdateWater(1000);
		Run(15);
		// Once the water index passes the grid height, the reset starts and the game-over screen
		// shows.
		Assert.True(game.waterIndex > game.gameHeight);
		Assert.True(game.resetting);
		Assert.True(game.gameOverGUI.gameOver);
	}
	
	[Fact]
	public void FireBurnsWoodAndWaterItRestsOnOrUnderAndBothGo() {
		Put(Wood, 1, 0);
		Put(Fire, 1, 1);
		Put(Fire, 5, 0);
		Put(Water, 5, 1);
		Begin();
		// Fire resting on wood (column 1) and fire under water (column 5) both disappear with
		// their partner within 14 frames; only the wood pair leaves a Burn, and the water pair
		// leaves a black Smash.
		Run(14);
		Assert.True(new[] { game.cells[0, 1], game.cells[1, 1], game.cells[0, 5], game.cells[1, 5] }.All(cell => cell == null));
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType(typeof(Square)).Cast<Square>(), s => s.enabled);
		Assert.Equal(1, Instances("Burn"));
		Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(SpriteRenderer)).Cast<SpriteRenderer>(), r => r.name == "Smash(Clone)" && r.color.Equals(Color.black));
	}
	
	[Fact]
	public void WoodFloatsToTheSurfacePushingTheColumnAboveAndMetalSinks() {
		Deal(PieceMaker.PieceType.StraightBlock, Metal);
		Square wood = Put(Wood, 3, 0), load = Put(Metal, 3, 1), metal = Put(Metal, 6, 0);
		game.UpdateWater(35);
		Begin();
		Run(200);
		// With the water raised, wood in row 0 floats up to row 3 and carries the metal above it
		// to row 4, while the metal in column 6 stays in row 0.
		Assert.Same(wood, game.cells[3, 3]);
		Assert.Same(load, game.cells[4, 3]);
		Assert.Same(metal, game.cells[0, 6]);
		Assert.Equal(3.5f, wood.transform.position.y);
		
		// Floating on, it pushes the column to the top row and then past it: the game is over.
		for(int y = 5; y < 14; y++) Put(Metal, 3, y);
		// Rows 5 to 13 now fill the column above the load, so the next rise of the wood pushes a
		// square past the top row.
		game.UpdateWater(20);
		Run(100);
		Assert.True(game.resetting);
		Assert.Contains("GAME OVER", Engine.drawn);
	}
	
	[Fact]
	public void ABlockOnAnOccupiedCellGoesToTheCellAbove() {
		Begin();
		Square first = Put(Metal, 4, 0), second = Put(Metal, 4, 0);
		Assert.Same(first, game.cells[0, 4]);
		// The second square put on the taken cell goes into the cell above at once, and after 30
		// frames it has settled there.
		Assert.Same(second, game.cells[1, 4]);
		Run(30);
		Assert.Same(first, game.cells[0, 4]);
		Assert.Equal(1.5f, second.transform.position.y);
		Assert.False(second.fixMe);
	}
	
	[Fact]
	public void TheHudShowsScoreLinesAndNextPieceAndTheBackgroundChangesEachTenLines() {
		Begin();
		// These are the first six strings drawn, in order; "High Score" is missing because no
		// score has been saved yet.
		Assert.Equal(new[] { "Next Piece:", "SCORE", "LINES:   ", "0", "POINTS: ", "0" }, Engine.drawn.Take(6));
		Assert.DoesNotContain("High Score", Engine.drawn);
		
		Color before = game.scoreGUI.BGRenderer.color;
		// 9 lines keep the background colour; going past 10 lines, to 11, changes it.
		game.AddLines(9);
		Assert.Equal(before, game.scoreGUI.BGRenderer.color);
		game.AddLines(2);
		Assert.NotEqual(before, game.scoreGUI.BGRenderer.color);
	}
	
	[Fact]
	public void PiecesFallALittleFasterWithLines() {
		game.scoreGUI.Lines = 13;
		Begin();
		Transform piece = Falling().transform;
		float y = piece.position.y;
		Run(30);
		// With 13 lines a piece falls between 24 × 0.18 and 26 × 0.18 in 30 frames.
		Assert.InRange(y - piece.position.y, 24 * 0.18f, 26 * 0.18f);
	}
	
	[Fact]
	public void ATopRowSquareEndsTheGameSavesTheHighScoreAndTryAgainStartsOver() {
		// Column 4, where pieces enter, is filled from row 0 to row 13, so the dropped piece comes
		// to rest in the top row.
		for(int y = 0; y < 14; y++) Put(Metal, 4, y);
		game.AddPoints(300);
		Begin();
		Key(KeyCode.Z, 60);
		Assert.True(game.resetting);
		Assert.Contains("GAME OVER", Engine.drawn);
		Assert.Equal(300, PlayerPrefs.GetInt("high_points"));
		Run(60);
		Assert.Null(Falling());
		
		Engine.Click("Try Again?");
		Run(40);
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType(typeof(Square)).Cast<Square>(), s => s.enabled);
		Assert.Null(game.cells[0, 4]);
		Assert.Equal(0, game.scoreGUI.Points);
		Assert.Equal(0f, game.waterHeight);
		Assert.NotNull(Falling());
		Assert.Contains("High Score", Engine.drawn);
		
		// The next start shows it, and quitting saves a better one.
		Load();
		Begin();
		Assert.Contains("300", Engine.drawn);
		game.AddPoints(450);
		Engine.Quit();
		Load();
		Assert.Equal(450, PlayerPrefs.GetInt("high_points"));
	}
	
	[Fact]
	public void MusicCrossFadesSixSecondsBeforeTheEndAndWraps() {
		var music = (BGMChanger)UnityEngine.Object.FindObjectOfType(typeof(BGMChanger));
		// Each fade starts six seconds before the end of its track, so the 8-second track "a"
		// starts "b" two seconds in, between frames 119 and 122.
		AudioClip[] tracks = { new AudioClip("a", 8), new AudioClip("b", 12), new AudioClip("c", 10) };
		music.tracks = tracks;
		Run(119);
		Assert.Equal(new[] { "a" }, Engine.played.Select(c => c.name));
		Run(3);
		Assert.Equal(new[] { "a", "b" }, Engine.played.Select(c => c.name));
		Run(200);
		Assert.Equal(0f, music.source1.volume);
		Assert.Equal(1f, music.source2.volume);
		Assert.Same(tracks[2], music.source1.clip);
		Run(380);
		Assert.Equal(new[] { "a", "b", "c" }, Engine.played.Select(c => c.name));
		Assert.Same(tracks[0], music.source2.clip);
	}
	
	[Fact]
	public void EffectsSplashesBubblesAndTapsWithinTheirLimits() {
		game.UpdateWater(30);
		for(int x = 0; x < 4; x++) Put(Metal, x, 6);
		Begin();
		Run(120);
		// Four squares land on the water but only three splashes and three taps play; each square
		// still gets its own bubbles.
		Assert.Equal(3, Count("splash"));
		Assert.Equal(0, game.nSplashEffectsPlaying);
		Assert.Equal(3, Count("tap"));
		Assert.Equal(4, Instances("Bubbles"));
		Assert.All(UnityEngine.Object.FindObjectsOfType(typeof(Renderer)).Cast<Renderer>().Where(r => r.name == "Bubbles(Clone)"), r => Assert.Equal("Particles", r.sortingLayerName));
	}
	
	[Fact]
	public void TheDebugGridDrawsAQuadACellColouredByPlaceValue() {
		Put(Water, 2, 0);
		Put(Wood, 3, 0);
		Put(Metal, 1, 1);
		Run(1);
		Assert.Equal(150, Engine.quads.Count);
		// Quads go row by row from the bottom, ten to a row: row 0 shows empty, empty, water,
		// wood, and index 11 is row 1, column 1, where the metal sits.
		Assert.Equal(new[] { Color.green, Color.green, Color.blue, Color.yellow }, Engine.quads.Take(4));
		Assert.Equal(Color.black, Engine.quads[11]);
	}
}

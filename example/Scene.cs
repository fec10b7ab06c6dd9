using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds in code the scene the game's scripts expect and loads it on the stand-in. Unity's scene
/// file is not part of the project and the art is blank: sprites are plain SpriteRenderers and clips
/// are names with a length.
/// </summary>
public static class Scene {
	public static GameManager Load() {
		var place = new AudioClip("place", 0.3f);
		var splash = new AudioClip("splash", 0.5f);
		
		var game = new GameObject("GameManager");
		var gameManager = game.AddComponent<GameManager>();
		var pieceMaker = game.AddComponent<PieceMaker>();
		game.AddComponent<Positionator>();
		
		var water = new GameObject("Water") { tag = "WaterLevel" };
		var waterBox = water.AddComponent<BoxCollider2D>();
		waterBox.isTrigger = true;
		waterBox.size = new Vector2(10, 30);
		waterBox.offset = new Vector2(5, -15);
		
		// Prefabs: kept out of the scene, copied in by Instantiate.
		GameObject splashFX = Particles("Splash");
		splashFX.AddComponent<AudioSource>().clip = splash;
		splashFX.AddComponent<SplashSoundMgr>();
		var smashFX = new GameObject("Smash");
		smashFX.AddComponent<SpriteRenderer>();
		var clearLineFX = new GameObject("ClearLine");
		clearLineFX.AddComponent<LineFX>();
		
		GameObject[] squares = {
			Square<WaterSquare>(smashFX, splashFX), Square<FireSquare>(smashFX, splashFX),
			Square<WoodSquare>(smashFX, splashFX), Square<MetalSquare>(smashFX, splashFX)
		};
		squares[1].GetComponent<FireSquare>().drownFX = Particles("Drown");
		squares[2].GetComponent<WoodSquare>().burnFX = Particles("Burn");
		
		var pieces = new List<GameObject>();
		foreach(PieceMaker.PieceType type in Enum.GetValues(typeof(PieceMaker.PieceType))) {
			var piece = new GameObject(type.ToString()) { tag = type.ToString() };
			// Squares are placed at world offsets from the origin, so this root puts the half offsets
			// of the square block on cell centres.
			Vector3 root = type == PieceMaker.PieceType.SquareBlock ? new Vector3(0.5f, 0.5f, 0) : Vector3.zero;
			piece.transform.position = root;
			var translator = piece.AddComponent<Translator>();
			translator.enabled = false;
			translator.placeSound = place;
			translator.splashSound = splash;
			translator.splashFX = splashFX;
			piece.AddComponent<Rotator>().enabled = false;
			piece.AddComponent<Rigidbody2D>().isKinematic = true;
			foreach(Vector3 cell in pieceMaker.Alignments[type]) {
				piece.AddComponent<BoxCollider2D>().offset = cell - root;
			}
			pieces.Add(piece);
		}
		
		var piecesParent = new GameObject("Pieces");
		pieceMaker.emptyPiece = pieces.ToArray();
		pieceMaker.squares = squares;
		pieceMaker.probabilities = new[] { 0.3f, 0.5f, 0.75f, 1f };
		pieceMaker.instanceParent = piecesParent.transform;
		
		var background = new GameObject("Background");
		var title = new GameObject("Title");
		title.AddComponent<SpriteRenderer>();
		var hud = new GameObject("HUD");
		var scoreGUI = hud.AddComponent<ScoreGUI>();
		scoreGUI.BGRenderer = background.AddComponent<SpriteRenderer>();
		scoreGUI.BGRenderer.color = new Color(0.2f, 0.4f, 0.6f);
		
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(7, 11, -10);
		
		gameManager.scoreGUI = scoreGUI;
		gameManager.bonusGUI = hud.AddComponent<BonusGUI>();
		gameManager.gameOverGUI = hud.AddComponent<GameOverGUI>();
		gameManager.titleScreen = title;
		gameManager.clearLineSound = new AudioClip("clear", 1f);
		gameManager.placementSound = place;
		gameManager.clearLineFX = clearLineFX;
		gameManager.water = water;
		
		var music = new GameObject("Music");
		var changer = music.AddComponent<BGMChanger>();
		changer.tracks = new[] { new AudioClip("track1", 95f), new AudioClip("track2", 80f), new AudioClip("track3", 70f) };
		var source1 = new GameObject("Music Source 1");
		var source2 = new GameObject("Music Source 2");
		changer.source1 = source1.AddComponent<AudioSource>();
		changer.source2 = source2.AddComponent<AudioSource>();
		
		var debug = new GameObject("Debug");
		debug.AddComponent<DebugGUI>().material = new Material();
		
		Engine.Load(game, water, Box("Floor", 5, -1, 12, 2), Box("LeftWall", -0.5f, 15, 1, 32), Box("RightWall", 10.5f, 15, 1, 32),
			piecesParent, background, title, hud, camera, music, source1, source2, debug);
		return gameManager;
	}
	
	// The square is off until its piece lands (Translator.StopBlock turns it on).
	static GameObject Square<T>(GameObject smashFX, GameObject splashFX) where T : Square {
		var square = new GameObject(typeof(T).Name);
		var script = square.AddComponent<T>();
		script.enabled = false;
		script.smashFX = smashFX;
		script.splashFX = splashFX;
		script.bubbleFX = Particles("Bubbles");
		script.placeSound = new AudioClip("tap", 0.2f);
		square.AddComponent<Positionator>();
		square.AddComponent<SpriteRenderer>();
		return square;
	}
	
	// Floor and walls; the walls are tagged with their names.
	static GameObject Box(string name, float x, float y, float width, float height) {
		var box = new GameObject(name) { tag = name };
		box.transform.position = new Vector3(x, y);
		box.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
		return box;
	}
	
	static GameObject Particles(string name) {
		var effect = new GameObject(name);
		effect.AddComponent<ParticleSystem>();
		effect.AddComponent<Renderer>();
		effect.AddComponent<SetSortingLayer>().sortingLayer = "Particles";
		return effect;
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does Unity's part for the game: loads the scene built in code, runs the frame loop and feeds the
/// keys read from standard input, one command a line; prints the board after each line.
/// </summary>
public static class Program {
	static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode> {
		{ "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }, { "up", KeyCode.UpArrow },
		{ "down", KeyCode.DownArrow }, { "z", KeyCode.Z }, { "space", KeyCode.Space }
	};
	
	// DebugGUI's colours, by placeValue: empty, water, wood, metal, other.
	static readonly Dictionary<string, char> debugColours = new Dictionary<string, char> {
		{ Color.green.ToString(), '.' }, { Color.blue.ToString(), 'b' }, { Color.yellow.ToString(), 'y' },
		{ Color.black.ToString(), 'k' }, { Color.white.ToString(), 'w' }, { Color.magenta.ToString(), 'm' }
	};
	
	public static void Main(string[] args) {
		if(args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));
		GameManager game = Scene.Load();
		Show(game);
		string line;
		while((line = Console.ReadLine()) != null) {
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0) continue;
			if(int.TryParse(words[0], out int frames)) {
				Engine.Frames(frames);
			} else if(words[0] == "click" && words.Length > 1) {
				Engine.Click(words[1]);
				Engine.Frame();
			} else if(keys.TryGetValue(words[0], out KeyCode key) && (words.Length == 1 || int.TryParse(words[1], out frames))) {
				Engine.Press(key);
				Engine.Frames(words.Length > 1 ? frames : 1);
				Engine.Release(key);
			} else {
				Console.WriteLine("Commands: left, right, up, down, z or space, each with the frames to hold it (1 if none);");
				Console.WriteLine("a number of frames to run; click TEXT to click a GUI button.");
				continue;
			}
			Show(game);
		}
		// Closing the game, as at the end of play.
		Engine.Quit();
	}
	
	// Grid squares in capitals by their cell, other squares (the falling and the next piece) in small
	// letters where they stand, ~ for water; beside each row, DebugGUI's quads for it.
	static void Show(GameManager game) {
		var rows = new char[24][];
		for(int y = 0; y < rows.Length; y++) {
			string water = y + 0.5f < game.waterHeight ? "~~~~~~~~~~" : "          ";
			rows[y] = ("|" + water + "|      ").ToCharArray();
		}
		foreach(Square square in UnityEngine.Object.FindObjectsOfType(typeof(Square))) {
			int x = Mathf.FloorToInt(square.transform.position.x), y = Mathf.FloorToInt(square.transform.position.y);
			if(x >= -1 && x < 17 && y >= 0 && y < rows.Length) rows[y][x + 1] = char.ToLower(Letter(square));
		}
		for(int y = 0; y < game.gameHeight; y++) {
			for(int x = 0; x < game.gameWidth; x++) {
				if(game.cells[y, x] != null) rows[y][x + 1] = Letter(game.cells[y, x]);
			}
		}
		Console.WriteLine("time " + Time.realtimeSinceStartup.ToString("F2") + " s, water " + game.waterHeight.ToString("F2")
			+ ", background " + game.scoreGUI.BGRenderer.color);
		if(game.titleScreen.GetComponent<SpriteRenderer>().color.a > 0) Console.WriteLine("[title screen]");
		for(int y = rows.Length - 1; y >= 0; y--) {
			string debug = "";
			if(Engine.quads.Count == game.gameWidth * game.gameHeight && y < game.gameHeight) {
				debug = "   " + new string(Engine.quads.Skip(y * game.gameWidth).Take(game.gameWidth).Select(c => debugColours.TryGetValue(c.ToString(), out char d) ? d : '?').ToArray());
			}
			Console.WriteLine(y.ToString().PadLeft(2) + " " + new string(rows[y]) + debug);
		}
		Console.WriteLine("GUI: " + string.Join(" | ", Engine.drawn.Select(text => text.Trim())));
		Console.WriteLine("sounds: " + string.Join(", ", Engine.played.Select(clip => clip.name)));
		Engine.played.Clear();
	}
	
	static char Letter(Square square) {
		return square is WaterSquare ? 'W' : square is FireSquare ? 'F' : square is WoodSquare ? 'O' : 'M';
	}
}

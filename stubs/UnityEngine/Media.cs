// Plain stand-in for the Unity engine (not Unity itself): GUI, GL, audio, rendering components,
// PlayerPrefs and the log. Nothing is shown or heard: what is drawn or played is recorded in Engine
// for the host to print and tests to read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class Screen {
		public static int width { get { return 900; } }
		public static int height { get { return 800; } }
	}

	public class GUISkin : Object {}

	public enum EventType { Repaint }

	// OnGUI runs once a frame, as the Repaint pass.
	public class Event {
		public static Event current { get; } = new Event();
		public EventType type = EventType.Repaint;
	}

	public static class GUI {
		internal static string clicked;
		public static Color color = Color.white;
		public static Matrix4x4 matrix;
		public static GUISkin skin;

		public static void Label(Rect position, string text) { Engine.drawn.Add(text); }
		public static void Box(Rect position, string text) { Engine.drawn.Add(text); }
		// True once, in the pass after the host clicked this text.
		public static bool Button(Rect position, string text) {
			Engine.drawn.Add(text);
			if(clicked != text) return false;
			clicked = null;
			return true;
		}
	}

	public class Material : Object {
		public Color color = Color.white;
		public bool SetPass(int pass) {
			GL.passColor = color;
			return true;
		}
	}

	public static class GL {
		public const int QUADS = 7;
		internal static Color passColor;
		static int vertices;
		public static void Begin(int mode) { vertices = 0; }
		public static void Vertex3(float x, float y, float z) {
			if(++vertices % 4 == 0) Engine.quads.Add(passColor);
		}
		public static void End() {}
	}

	public class AudioClip : Object {
		public float length { get; private set; }
		public AudioClip(string name, float length) {
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour {
		float sourceVolume = 1;
		public AudioClip clip;
		public float volume {
			get { return sourceVolume; }
			set { sourceVolume = Math.Max(0, Math.Min(1, value)); }
		}
		public void Play() {
			if(clip) Engine.played.Add(clip);
		}
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
			if(clip) Engine.played.Add(clip);
		}
	}

	public class Camera : Behaviour {
		// The enabled camera tagged MainCamera.
		public static Camera main {
			get {
				foreach(Camera camera in FindObjectsOfType(typeof(Camera))) {
					if(camera.enabled && camera.tag == "MainCamera") return camera;
				}
				return null;
			}
		}
	}

	public class Renderer : Component {
		public string sortingLayerName = "Default";
	}

	public class SpriteRenderer : Renderer {
		public Color color = Color.white;
	}

	public class ParticleSystem : Component {}

	// Ints kept in a file (path, in the working directory) that the next start reads.
	public static class PlayerPrefs {
		public static string path = "PlayerPrefs.txt";
		static Dictionary<string, int> ints;

		static Dictionary<string, int> Ints {
			get {
				if(ints == null) {
					ints = new Dictionary<string, int>();
					if(File.Exists(path)) {
						foreach(string line in File.ReadAllLines(path)) {
							string[] pair = line.Split('=');
							ints[pair[0]] = int.Parse(pair[1]);
						}
					}
				}
				return ints;
			}
		}
		internal static void Reload() { ints = null; }

		public static int GetInt(string key) { return Ints.TryGetValue(key, out int value) ? value : 0; }
		public static void SetInt(string key, int value) { Ints[key] = value; }
		public static void Save() { File.WriteAllLines(path, Ints.Select(p => p.Key + "=" + p.Value)); }
	}

	// Log lines go to standard error; lines drawn in the scene view have nothing to show here.
	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("ERROR: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) {}
	}
}

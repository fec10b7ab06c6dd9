// Plain stand-in for the Unity engine (not Unity itself): objects, components and transforms as the
// game's scripts use them. A destroyed object compares equal to null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string objectName;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b) {
			if(!Alive(a) || !Alive(b)) return Alive(a) == Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static Object Instantiate(Object original) {
			var prefab = (GameObject)original;
			return Engine.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Engine.Instantiate((GameObject)original, position, rotation);
		}
		public static void Destroy(Object obj, float t = 0) {
			// Only a GameObject can be destroyed here: a component throws InvalidCastException,
			// where Unity removes just that component.
			Engine.Destroy((GameObject)obj, t);
		}
		public static Object FindObjectOfType(Type type) {
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		// An array of the asked element type, disabled components included.
		public static Object[] FindObjectsOfType(Type type) {
			var found = new List<Object>();
			foreach(GameObject go in Engine.scene) {
				foreach(Component c in go.components) {
					if(type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			Array result = Array.CreateInstance(type, found.Count);
			for(int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		internal object Clone() { return MemberwiseClone(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
		internal bool started;
	}

	public class MonoBehaviour : Behaviour {
		// Runs the routine to its first yield now; the engine resumes it from then on.
		public void StartCoroutine(IEnumerator routine) {
			Engine.StartCoroutine(this, routine);
		}
		public void StopAllCoroutines() {
			Engine.StopCoroutines(this);
		}
		public static void print(object message) { Debug.Log(message); }
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
		}
		public T GetComponent<T>() {
			foreach(Component c in components) {
				if(c is T found) return found;
			}
			return default(T);
		}
		public T AddComponent<T>() where T : Component {
			var c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			components.Add(c);
			if(inScene && c is MonoBehaviour b) Engine.Send(b, "Awake");
			return c;
		}
	}

	// Local pose under the parent; a parent's moves and turns carry its children.
	public class Transform : Component {
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPosition;
		Quaternion localRotation = Quaternion.identity;
		bool isRoot { get { return ReferenceEquals(parentTransform, null); } }

		public Vector3 position {
			get { return isRoot ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = isRoot ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}
		public Quaternion rotation {
			get { return isRoot ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = isRoot ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		// Setting the parent keeps the world pose.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if(!isRoot) parentTransform.children.Remove(this);
				parentTransform = value;
				if(!isRoot) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public void Translate(Vector3 translation) { position = position + translation; }
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForFixedUpdate {}
	public class WaitForEndOfFrame {}
}

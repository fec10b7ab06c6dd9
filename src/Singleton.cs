using UnityEngine;

/// <summary>
/// Base of a behaviour the scene holds once. Instance is that object, found on first use and kept;
/// it reads null once the object is destroyed.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	private static T instance;
	
	public static T Instance {
		get {
			if(instance == null) {
				instance = (T) FindObjectOfType(typeof(T));
			}
			return instance;
		}
	}
}

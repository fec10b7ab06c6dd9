/*
 * Cross-fades background music between two audio sources, taking clips from the tracks array in
 * order and wrapping around. Start plays track 0 on source1 and loads track 1 on source2, so at
 * least two tracks are needed. Update watches the change-over time, which falls six seconds before
 * the current clip ends. DoChangeOver fades the idle source in and the active one out. It then
 * loads the following track into the source that went silent and swaps which source is active.
 */
using UnityEngine;
using System.Collections;

public class BGMChanger : MonoBehaviour {
	
	public AudioClip[] tracks;
	
	public AudioSource source1;
	public AudioSource source2;
	
	public bool random;
	
	//in seconds
	float changeOverTime;
	int curTrack;
	
	AudioSource activeSource;
	
	// Use this for initialization
	void Start () {
		
		activeSource = source1;
		activeSource.clip = tracks[0];
		activeSource.volume = 1.0f;
		
		source2.clip = tracks[1];
		source2.volume = 0.0f;
		
		activeSource.Play();
		
		// curTrack is still 0 here, so this uses track 0's length.
		changeOverTime = Time.realtimeSinceStartup + tracks[curTrack].length-6;
		print("Playing track of length: " + tracks[curTrack].length + ", changing over in... " + changeOverTime);
		
		// Index of the clip already loaded on source2.
		curTrack = 1;
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.realtimeSinceStartup >= changeOverTime) {
			print("CHANGING OVER from " + activeSource.name + " @ " + Time.realtimeSinceStartup);
			StartCoroutine(DoChangeOver());
		}
	}
	
	IEnumerator DoChangeOver() {
		
		// The change-over time is moved forward before the first yield, so later Update calls
		// start no second coroutine during the fade.
		AudioSource newSource = activeSource == source1 ? source2:source1;
		
		changeOverTime = Time.realtimeSinceStartup + newSource.clip.length-6;
		newSource.Play();
		//begin altering volumes
		float t = 0.0f;
		// New source rises over 2 seconds and old one falls over 3, ending once the old volume is
		// exactly zero.
		while(activeSource.volume != 0.0f) {
			newSource.volume = Mathfx.Lerp(0.0f,1.0f,t/2.0f);
			activeSource.volume = Mathfx.Lerp(1.0f,0.0f,t/3.0f);
			t+= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		// Example with three tracks: curTrack 2 wraps to 0.
		activeSource.clip = nextClip();
		activeSource = newSource;
	}
	
	AudioClip nextClip() {
		curTrack = curTrack + 1 >= tracks.Length ? 0 : curTrack + 1;
		
		return tracks[curTrack];
	}
}

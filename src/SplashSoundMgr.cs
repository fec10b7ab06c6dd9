/*
 * Limits splash sounds to three at once through a counter shared on GameManager. playAudio records
 * whether this instance counted itself, so OnDestroy decrements only then, and skips it when the
 * manager is already gone.
 */
using UnityEngine;

public class SplashSoundMgr : MonoBehaviour {



	bool playAudio = false;
	// Use this for initialization
	void Start () {
		if(Singleton<GameManager>.Instance.nSplashEffectsPlaying < 3) {
			Singleton<GameManager>.Instance.nSplashEffectsPlaying++;
			GetComponent<AudioSource>().Play();

			playAudio = true;
		}

	}

	void OnDestroy() {

		if(playAudio && Singleton<GameManager>.Instance != null) {
			Singleton<GameManager>.Instance.nSplashEffectsPlaying--;
		}

	}
	
}

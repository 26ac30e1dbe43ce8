/*
 * Keeps the last AudioManager to wake in a static field, so any script can play a clip through its
 * first AudioSource.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {

	public static AudioManager instance;

	public AudioClip buttonClip;

	void Awake () {
		instance = this;
	}

	public void ButtonSound () {
		Play(buttonClip, 1f);
	}

	public static void Play (AudioClip clip, float volume) {
		instance.GetComponent<AudioSource>().PlayOneShot(clip, volume);
	}
}

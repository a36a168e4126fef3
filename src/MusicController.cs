/*
 * Picks and plays background music, with a static instance so other code can switch tracks, fade
 * the music or change its volume. Awake sets the instance and the audio source before Start picks
 * a clip by scene build index.
 */
using UnityEngine;
using System.Collections;

public class MusicController : MonoBehaviour {

	public static MusicController instance;
	public AudioClip[] levelMusics;
	public AudioClip menuMusic;
	public AudioClip bossMusic;
	public AudioClip ambientChant, ambientIcy;
	private AudioSource audio;
	// Use this for initialization
	void Awake () {
		instance = this;
		audio = GetComponent<AudioSource>();
	}
	void Start() {
		// Scene 0 plays the menu music, and scenes 16, 41 and 43 play the ambient clips. Any other
		// scene gets a random level track.
		switch(Application.loadedLevel) {
			case 0:
				audio.clip = menuMusic;
				break;
			case 16:
				audio.clip = ambientChant;
				break;
			case 41:
				audio.clip = ambientChant;
				break;
			case 43:
				audio.clip = ambientIcy;
				break;
			default:
				// The integer form of Random.Range excludes its maximum, so any array index can be
				// picked. An empty array would throw here.
				audio.clip = levelMusics[Random.Range(0,levelMusics.Length)];
				break;
		}
		audio.Play();
	}

	public void PlayBossMusic() {
		audio.clip = bossMusic;
		audio.Play();
	}
	public void PlayLevelMusic() {
		audio.clip = levelMusics[Random.Range(0, levelMusics.Length)];
		audio.Play();
	}
	public void PlayAmbientChant() {
		audio.clip = ambientChant;
		audio.Play();
	}

	public void PlayAmbientIcy() {
		audio.clip = ambientIcy;
		audio.Play();
	}
	public void FadeMusic(float time) {
		StartCoroutine("FadeOut", time);
	}
	public void SetVolume(float volume) {
		audio.volume = volume;
	}
	IEnumerator FadeOut(float timeToLerp) {
		float timeStamp = Time.time;
		while(Time.time < timeStamp + timeToLerp) {
			// The fade always runs from full volume to silence, whatever the current volume is.
			// With timeToLerp 2, one second in gives a volume of 0.5. The loop ends before the
			// lerp reaches exactly 0.
			audio.volume = Mathf.Lerp(1.0f,0,(Time.time-timeStamp) / timeToLerp);
			yield return null;
		}
		
	}
}

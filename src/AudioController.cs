/*
 * Waits for initialization, then sorts the child AudioSources into SFX, music and unique lists by
 * name prefix. It then loads the music and sound toggles from PlayerPrefs into AudioManager and
 * passes it the mixer and lists through Init. Destroying this object resets AudioManager.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Collections;

public class AudioController : MonoBehaviour {

	[SerializeField] AudioMixer masterMixer;

	[SerializeField] List<AudioSource> SFXSource = new List<AudioSource>();
	[SerializeField] List<AudioSource> MusicSource = new List<AudioSource>();
	[SerializeField] List<AudioSource> UniqueSFXsource = new List<AudioSource>();

	private IEnumerator Start()
    {
        while(!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }

		// Children matching none of the three prefixes are skipped, and a matching child without
		// an AudioSource adds null.
		foreach(Transform child in transform){
			if(child.name.StartsWith("SFX"))
				SFXSource.Add(child.gameObject.GetComponent<AudioSource>());

			if(child.name.StartsWith("Music"))
				MusicSource.Add(child.gameObject.GetComponent<AudioSource>());

			if(child.name.StartsWith("Unique"))
				UniqueSFXsource.Add(child.gameObject.GetComponent<AudioSource>());
		}

		// Only the exact string "True" turns a toggle on, and a missing key counts as on.
		Singleton<AudioManager>.Instance.isMusicOn = PlayerPrefs.GetString ("musicOn", "True") == "True";
		Singleton<AudioManager>.Instance.isSfxOn = PlayerPrefs.GetString ("sfxOn", "True") == "True";

		Singleton<AudioManager>.Instance.Init (masterMixer, SFXSource, MusicSource, UniqueSFXsource);
	}

	void OnDestroy () {
		if (Singleton<AudioManager>.Instance != null) {
			Singleton<AudioManager>.Instance.Reset ();
		}
	}
}

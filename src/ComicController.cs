/*
 * Plays an intro comic: once initialization reports ready and the scene has a name, it fills three
 * text panels with localized slide strings, activates the animator's object and starts music.
 * AdvanceComic acts only while the animator is in state "Wait1". It plays the next queued
 * out-state, and once the queue is empty it requests the GridScene transition one time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class ComicController : MonoBehaviour {
	[SerializeField]
	private Animator anim;

	[SerializeField]
	private Text text1;
	[SerializeField]
	private Text text2;
	[SerializeField]
	private Text text3;

	private bool transitionCalled = false;

	/// <summary>
	/// Consumed front to back by AdvanceComic, so "FirstOut" always plays before "SecondOut".
	/// </summary>
	private List<string> animStates = new List<string>
	{
		"FirstOut",
		"SecondOut"
	};

	IEnumerator Start() 
	{
		// Wait for loading
		while (!Singleton< InitializationManager >.Instance.IsReady()) {
			yield return null;
		}

		// Wait for starting scene
		while ( SceneManager.GetActiveScene().name == null ) {
			yield return null;
		}

		this.text1.text = Singleton< LocalizationManager >.Instance.GetLocalizationText ("INTRO_COMIC_SLIDE_1");
		this.text2.text = Singleton< LocalizationManager >.Instance.GetLocalizationText ("INTRO_COMIC_SLIDE_2");
		this.text3.text = Singleton< LocalizationManager >.Instance.GetLocalizationText ("INTRO_COMIC_SLIDE_3");

		this.anim.gameObject.SetActive (true);

		Singleton<AudioManager>.Instance.PlayMusic("music_01", 1);
	}

	public void AdvanceComic() 
	{
		// Taps during an animation, or after the transition has been requested, are ignored.
		if (transitionCalled || !this.anim.GetCurrentAnimatorStateInfo(0).IsName ("Wait1")) {
			return;
		}	

		if (animStates.Count == 0) 
		{
			Singleton<TransitionSceneManager>.Instance.DoTransitionToScene("GridScene");
			transitionCalled = true;
			return;
		}

		string anim = animStates [0];
		animStates.RemoveAt (0);

		this.anim.Play (anim); 
	}
}

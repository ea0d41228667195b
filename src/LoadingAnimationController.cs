/*
 * Gives the transition two empty callbacks on every enable, plays its in-animation on Start and
 * its out-animation on request.
 */
using UnityEngine;
using System;

public class LoadingAnimationController : MonoBehaviour {

	[SerializeField] PopupLoadingTransitionController transitionController;

	void OnEnable() {
		Action start = delegate {
		};
	
		Action end = delegate {
		};

		transitionController.Init(start, end);
	}

	void Start () {
		transitionController.DoTransitionInAnimation ();
	}

	public void DoTransitionOutAnimation() {
		transitionController.DoTransitionOutAnimation ();
	}
}

/*
 * Plays a two-phase loading transition. The in-container shows, and after waitingTime the
 * onTransitionIn callback runs. The view then swaps to the out-container, and after another
 * waitingTime onTransitionOut runs. Init should set the callbacks before DoAllAnimations starts
 * the sequence; either callback may be null.
 */
using System;
using System.Collections;
using UnityEngine;

public class PopupLoadingTransitionController : PopupBaseController {
    [SerializeField]
    private GameObject transitionInContainer;
    [SerializeField]
    private GameObject transitionOutContainer;
    private Action onTransitionIn;
    private Action onTransitionOut;

    /// <summary>
    /// With the default 0.25 seconds, the two waits add up to half a second plus the time the
    /// callbacks take.
    /// </summary>
    public float waitingTime = 0.25f;

    /// <summary>
    /// Each call replaces any callbacks set earlier.
    /// </summary>
    public void Init(Action onTransitionIn, Action onTransitionOut) {
        this.onTransitionIn = onTransitionIn;
        this.onTransitionOut = onTransitionOut;
    }

    private IEnumerator PlayAnimations() {
        DoTransitionInAnimation();
        yield return new WaitForSeconds(waitingTime);

        if (onTransitionIn != null) {
            onTransitionIn();
        }

        DoTransitionOutAnimation();
        yield return new WaitForSeconds(waitingTime);
        if (onTransitionOut != null) {
            onTransitionOut();
        }
    }

    public void DoTransitionInAnimation() {
        transitionInContainer.SetActive(true);
        transitionOutContainer.SetActive(false);
    }

    public void DoTransitionOutAnimation() {
        transitionInContainer.SetActive(false);
        transitionOutContainer.SetActive(true);
    }

    public void DoAllAnimations() {
        StartCoroutine(PlayAnimations());
    }
}

/*
 * Base for components driven by an Animator. Awake falls back to the Animator on the same object
 * when none is assigned. WaitForAnimationToEnd polls layer 0 every frame until the named state
 * stops playing, then runs the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvinix.Common;

public abstract class AnimationStatesController : MonoBehaviour
{
    [SerializeField] protected Animator _animator;

    private void Awake()
    {
        if (_animator == null)
            _animator = GetComponent<Animator>();
    }

    protected IEnumerator WaitForAnimationToEnd(string animationStateName, Animator animator, Action onAnimationFinished)
    {
        // Skipping one frame gives a state started this frame time to register before polling
        // begins.
        yield return null; // wait for next frame 
        while (Utils.IsAnimatorPlaying(animationStateName, animator, 0))
        {
            yield return null;
        }
        onAnimationFinished();
    }
}

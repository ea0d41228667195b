/*
 * Switches this building's animator between the locked, inactive and idle states in response to
 * BuildingEventsManager events. The events carry no building argument, so every enabled instance
 * reacts to each one.
 */
using UnityEngine;

public class SpecialBuildingAnimationStatesController : AnimationStatesController
{
    private void OnEnable()
    {
        Singleton<BuildingEventsManager>.Instance.OnLocked += PlayLockedAnimation;
        Singleton<BuildingEventsManager>.Instance.OnUnusable += PlayUnusableAnimation;
        Singleton<BuildingEventsManager>.Instance.OnUsable += PlayUsableAnimation;
    }

    private void OnDisable()
    {
        // Checks that the manager still exists before unsubscribing, as it may not during
        // teardown.
        if (Singleton<BuildingEventsManager>.Instance != null)
        {
            Singleton<BuildingEventsManager>.Instance.OnLocked -= PlayLockedAnimation;
            Singleton<BuildingEventsManager>.Instance.OnUnusable -= PlayUnusableAnimation;
            Singleton<BuildingEventsManager>.Instance.OnUsable -= PlayUsableAnimation;
        }
    }

    private void PlayLockedAnimation()
    {
        _animator.Play("locked");
    }

    private void PlayUnusableAnimation()
    {
        _animator.Play("inactive");
    }

    private void PlayUsableAnimation()
    {
        _animator.Play("idle");
    }
}

/*
 * Drives the main building's shipping-box animations from BuildingEventsManager events, subscribed
 * only while the object is enabled. The intro and delivery clips report their end back to the
 * manager as the next shipping phase, and the idle clip is chosen by the number of completed
 * orders. Cancel disables the animator until the next intro enables it again.
 */
using UnityEngine;

public class MainBuildingAnimationStatesController : AnimationStatesController
{
    /// <summary>
    /// Highest completed-order count whose numbered idle state was found; it is the fallback when a
    /// larger count has no state.
    /// </summary>
    private int maxIdleAnimationNumber;

    private void OnEnable()
    {
        Singleton<BuildingEventsManager>.Instance.OnShippingPrepareBegan += ShowBoxPreparingShipping;
        Singleton<BuildingEventsManager>.Instance.OnShippingPrepareIdle += ShowBoxIdle;
        Singleton<BuildingEventsManager>.Instance.OnShippingConfirmBegan += ShowShippingDelivery;
        Singleton<BuildingEventsManager>.Instance.OnShippingCancel += HideBox;
    }

    private void OnDisable()
    {
        // The manager may already be gone during teardown, so unsubscribing is skipped in that
        // case.
        if (Singleton<BuildingEventsManager>.Instance != null)
        {
            Singleton<BuildingEventsManager>.Instance.OnShippingPrepareBegan -= ShowBoxPreparingShipping;
            Singleton<BuildingEventsManager>.Instance.OnShippingPrepareIdle -= ShowBoxIdle;
            Singleton<BuildingEventsManager>.Instance.OnShippingConfirmBegan -= ShowShippingDelivery;
            Singleton<BuildingEventsManager>.Instance.OnShippingCancel -= HideBox;
        }
    }

    private void ShowShippingDelivery()
    {
        // Each handler stops pending coroutines first, so the end callback of an interrupted clip
        // never fires after a newer clip has started.
        StopAllCoroutines();
        _animator.Play("boxout");
        StartCoroutine(WaitForAnimationToEnd("boxout", _animator, () =>
        {
            
            Singleton<BuildingEventsManager>.Instance.TriggerShippingEvent(MainBuildingPhase.BOXOUTFINISHED);
        }));
    }

    /// <summary>
    /// Example: with states 'boxidle 1' to 'boxidle 3', a count of 2 plays 'boxidle 2'. A count of
    /// 5 has no state and plays 'boxidle 3' if 3 was found before, else plain 'boxidle'. A count of
    /// 0 plays 'boxidle'.
    /// </summary>
    private void ShowBoxIdle(int completedOrders = 0)
    {
        StopAllCoroutines();
        var animPhraseForBoxIdle = "boxidle";

        if (completedOrders > 0)
            animPhraseForBoxIdle = animPhraseForBoxIdle + " " + completedOrders;

        if (_animator.HasState(0, Animator.StringToHash(animPhraseForBoxIdle)))
        {
            if (completedOrders > maxIdleAnimationNumber)
                maxIdleAnimationNumber = completedOrders;
        }
        else
        {
            animPhraseForBoxIdle = "boxidle";
            if (maxIdleAnimationNumber > 0)
                animPhraseForBoxIdle = animPhraseForBoxIdle + " " + maxIdleAnimationNumber;
        }

        _animator.Play(animPhraseForBoxIdle);
    }

    private void ShowBoxPreparingShipping()
    {
        StopAllCoroutines();
        // The animator has to be enabled here because HideBox leaves it disabled.
        _animator.enabled = true;
        _animator.Play("boxintro");
        StartCoroutine(WaitForAnimationToEnd("boxintro", _animator, () =>
        {
            Singleton<BuildingEventsManager>.Instance.TriggerShippingEvent(MainBuildingPhase.BOXIDLE);
        }));
    }

    private void HideBox()
    {
        StopAllCoroutines();
        _animator.Play("boxcancel");
        StartCoroutine(WaitForAnimationToEnd("boxcancel", _animator, () =>
        {
            _animator.enabled = false;
        }));
    }
}

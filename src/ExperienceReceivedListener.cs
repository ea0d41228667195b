using System.Collections;
using Jalvinix.Common;
using DG.Tweening;

/// <summary>
/// Listens to experience received events
/// ExperienceChange event calls this script which should apply the appropriate animation to our UI elements
/// </summary>
public class ExperienceReceivedListener : AbstractReceivedListener {
    private IEnumerator Start()
    {
        while (!Singleton<InitializationManager>.Instance.IsReady()) {
            yield return null;
        }
        Singleton<FlyingCurrenciesEventsManager>.Instance.OnExpReachedDestination += OnExpReceived;
    }

    /// <summary>
    /// The manager outlives this object, so the handler is removed when it goes.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<FlyingCurrenciesEventsManager>.Instance != null) {
            Singleton<FlyingCurrenciesEventsManager>.Instance.OnExpReachedDestination -= OnExpReceived;
        }
    }

    private void OnExpReceived(int oldAmount, int earnedAmount)
    {
        foreach (var obj in objectsToAnimate) {
            if (obj is FillingSliderAnimationApplierController) {
                var newValue = totalAmount == 0 ? currentAmount : (float)currentAmount / (float)totalAmount;
                obj.ApplyAnimation(newValue);
            } else if (obj is TallyNumbersAnimationApplierController) {
                obj.ApplyAnimation(currentAmount);
            } else if (obj is TextChangeAnimationApplierController) {
                obj.ApplyAnimation(customText);
            } else {
                // Appliers of any other type get the experience just earned instead of the running
                // total.
                obj.ApplyAnimation(earnedAmount);
            }
        }
    }
}

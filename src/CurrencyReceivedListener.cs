using System.Collections;
using Jalvinix.Common;
using DG.Tweening;

/// <summary>
/// Listens to currency received events
/// CurrencyChange event calls this script which should apply the appropriate animation to our UI elements
/// </summary>
public class CurrencyReceivedListener : AbstractReceivedListener {
    #region INSPECTOR_FIELDS

    [UnityEngine.SerializeField] private CurrenciesEnum currencyToListen;
    [UnityEngine.SerializeField] private bool anyCurrency;
    #endregion

    private IEnumerator Start()
    {
        while (!Singleton<InitializationManager>.Instance.IsReady()) {
            yield return null;
        }
        Singleton<FlyingCurrenciesEventsManager>.Instance.OnCurrencyReachedDestination += OnReceivedCurrency;
    }

    /// <summary>
    /// The manager outlives this object, so the handler is removed when it goes.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<FlyingCurrenciesEventsManager>.Instance != null) {
            Singleton<FlyingCurrenciesEventsManager>.Instance.OnCurrencyReachedDestination -= OnReceivedCurrency;
        }
    }

    private void OnReceivedCurrency(string currencyId)
    {
        // With anyCurrency set, every currency triggers the animation.
        if (currencyId.ToEnum<CurrenciesEnum>() == currencyToListen || anyCurrency) {
            foreach (var obj in objectsToAnimate) {
                if (obj is FillingSliderAnimationApplierController) {
                    // A total of zero means no cap, so the slider gets the raw amount instead of
                    // dividing by zero.
                    var newValue = totalAmount == 0 ? currentAmount : (float)currentAmount / (float)totalAmount;
                    obj.ApplyAnimation(newValue);
                } else if (obj is TallyNumbersAnimationApplierController) {
                    obj.ApplyAnimation(currentAmount);
                } else if (obj is TextChangeAnimationApplierController) {
                    obj.ApplyAnimation(customText);
                } else {
                    obj.ApplyAnimation(currencyId);
                }
            }
        }
    }
}

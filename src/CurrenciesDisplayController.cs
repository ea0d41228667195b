/*
 * Shows one currency's amount as text and animates changes with a DOTween integer tween. After
 * initialization it reads the starting amount and listens to two events: flying-currency arrivals
 * and PlayerManager currency changes. Both lead to UpdateCurrencyTextDisplay, which kills any
 * running tween and tweens from the shown number to PlayerManager's current amount. oldAmount
 * holds the last settled amount.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class CurrenciesDisplayController : MonoBehaviour
{
    [SerializeField]
    private Image currencyImage;
    [SerializeField]
    private string currencyId;
    [SerializeField]
    private Text currencyAmount;
    [SerializeField]
    private float animationTime;

    private int oldAmount;
    private Tweener currentTweener;

    IEnumerator Start()
    {
        // Wait for loading
        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }

        oldAmount = Singleton<PlayerManager>.Instance.GetInGameCurrencyAmount(currencyId);

        this.currencyAmount.text = oldAmount.ToString();

        // The singletons outlive this object, so OnDestroy removes these subscriptions.
        Singleton<FlyingCurrenciesEventsManager>.Instance.OnCurrencyReachedDestination += UpdateCurrencyTextDisplay;

        Singleton<PlayerManager>.Instance.OnChangeInGameCurrency += OnSpentCurrency;
    }

    private void OnDestroy()
    {
        if (Singleton<FlyingCurrenciesEventsManager>.Instance != null)
            Singleton<FlyingCurrenciesEventsManager>.Instance.OnCurrencyReachedDestination -= UpdateCurrencyTextDisplay;
        if (Singleton<PlayerManager>.Instance != null)
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= OnSpentCurrency;
    }

    private void OnSpentCurrency(string currencyName, int _oldamount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = default(Vector3?))
    {
        // Only a drop below the last settled amount for this currency updates the text here.
        // Increases are ignored here and show up when OnCurrencyReachedDestination fires for this
        // id.
        if(newAmount < this.oldAmount && currencyName == this.currencyId)
        {
            this.oldAmount = _oldamount;
            UpdateCurrencyTextDisplay(currencyId);
        }
    }

    private void UpdateCurrencyTextDisplay(string _currencyId)
    {
        if(this.currencyId == _currencyId)
        {
            // Killing the previous tween stops two tweens writing the same Text.
            if(currentTweener != null)
            {
                currentTweener.Kill();
            }

            int _oldAmount = oldAmount;
            int newAmount = Singleton<PlayerManager>.Instance.GetInGameCurrencyAmount(_currencyId);

            // The getter parses the text on screen, so a tween that replaces a killed one starts
            // from the number shown. That text must be an integer string or int.Parse throws.
            currentTweener = DOTween.To(()=> { return int.Parse(currencyAmount.text); }, x => currencyAmount.text = x.ToString(), newAmount , animationTime).OnComplete(()=> 
            {
                // oldAmount advances only when a tween finishes, so a killed tween leaves the
                // earlier value in place.
                this.oldAmount = newAmount;
            });
        }
    }
}

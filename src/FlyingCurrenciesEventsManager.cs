/*
 * A singleton relay for flying rewards reaching their destination. Each Trigger method raises its
 * event only when a handler is attached. Currency events carry the currency id, and experience
 * events carry the old and earned amounts, which the received listeners turn into UI animations.
 */
using UnityEngine;

public class FlyingCurrenciesEventsManager : Singleton<FlyingCurrenciesEventsManager> {

    public delegate void CurrencyReachedDestination(string currencyId);

    public event CurrencyReachedDestination OnCurrencyReachedDestination;

    public void TriggerCurrencyReceivedEvent(string currencyId)
    {
        if (OnCurrencyReachedDestination != null) {
            OnCurrencyReachedDestination(currencyId);
        }
    }

    public delegate void ExpReachedDestination(int oldAmount, int earnedAmount);

    public event ExpReachedDestination OnExpReachedDestination;

    public void TriggerExpReceivedEvent(int oldAmount, int earnedAmount)
    {
        if (OnExpReachedDestination != null) {
            OnExpReachedDestination(oldAmount, earnedAmount);
        }
    }
}

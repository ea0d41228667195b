/*
 * Lists a row for each in-game currency the player has once initialization is ready, then adds
 * rows for currencies that first appear later through the currency change event. knownCurrencies
 * holds every currency that already has a row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CurrenciesPopupController : PopupBaseController
{
    [SerializeField]
    private GameObject currencyItem;

    [SerializeField]
    private GameObject grid;

    private List<string> knownCurrencies = new List<string>();
    private IEnumerator Start()
    {
        while (!InitializationManager.Instance.IsReady())
        {
            yield return null;
        }

        foreach (var entry in PlayerManager.Instance.GetAllInGameCurrencies())
        {
            CreateCurrency(entry.Key, entry.Value);
        }

        PlayerManager.Instance.OnChangeInGameCurrency += PlayerManager_OnChangeInGameCurrency;
    }

    private void CreateCurrency(string currency, int amount)
    {
        GameObject currencyItemEntry = Instantiate(currencyItem, grid.transform, false);
        currencyItemEntry.GetComponent<CurrencyController>().Init(currency, amount, true);
        knownCurrencies.Add(currency);
    }

    private void PlayerManager_OnChangeInGameCurrency(string currencyName, int oldamount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = null)
    {
        // A change to a listed currency is ignored here; only an unseen name gets a row, created
        // with its new amount.
        if (knownCurrencies.IndexOf(currencyName) == -1)
        {
            //new currency
            CreateCurrency(currencyName, newAmount);
        }
    }

    // Start subscribes once, so the handler stays while the popup is hidden and goes with it.
    private void OnDestroy()
    {
        if (PlayerManager.Instance != null)
        {
            PlayerManager.Instance.OnChangeInGameCurrency -= PlayerManager_OnChangeInGameCurrency;
        }
    }
}

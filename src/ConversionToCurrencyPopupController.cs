/*
 * Prices in gems whatever a payment lacks and, on paying, spends those gems plus what the player
 * holds of each required currency. Every Init variant resets the gem cost and rows, runs
 * CalculateAndFillInfo per currency to add the shortfall's gem price and record what to deduct,
 * then FillModal puts the total on the pay button. PayTheDifference spends, runs the callback and
 * hides the popup; hiding clears the callback and the deduct list.
 */
using Jalvinix.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ConversionToCurrencyPopupController : PopupBaseController
{
    [SerializeField]
    private Text message;

    [SerializeField]
    private GameObject conversionPrefab;

    [SerializeField]
    private RectTransform grid;

    [SerializeField]
    private PayButtonController pbc;

    private int differenceToPay;
    private string currencyToPay;

    private Action action;

    private int currencyThatWeHave;

    private Currency _baseCurrencyToPayData;

    private int amountToPay;

    string baseCurrencyToPay;

    int gemCost = 0;

    /// <summary>
    /// Reset after paying and on hide so one Init's entries don't carry into the next; Add throws
    /// if a currency is computed twice before a reset.
    /// </summary>
    Dictionary<string, int> currenciesToDeduct = new Dictionary<string, int>();
    public void Init(string baseCurrencyToPay, int baseAmountToPay, Action action)
    {
        this.action = action;
        this.baseCurrencyToPay = baseCurrencyToPay;
        gemCost = 0;

        grid.RemoveAllChildren();

        CalculateAndFillInfo(baseCurrencyToPay, baseAmountToPay);
        FillModal();

    }

    public void PayTheDifference()
    {
        // Only a failed GEM spend opens the store and returns, leaving the popup open with nothing
        // deducted.
        if (!PlayerManager.Instance.SpendInGameCurrency(currencyToPay, amountToPay))
        {
            if (currencyToPay == "GEM")
            {
                Jalvinix.Common.Utils.OpenStore();
                return;
            }
        }

        // The rest of each listed currency is then spent from what the player holds.
        PlayerManager.Instance.TransactionSpendInGameCurrency(currenciesToDeduct);
        if (action != null)
        {
            action();
            // Analytics is recorded only when a callback was set.
            AnalyticsManager.CurrencyPurchased(baseCurrencyToPay, currencyToPay, amountToPay);
        }

        action = null;
        currenciesToDeduct = new Dictionary<string, int>();
        HidePopup();
    }


    public void InitWIthoutConversiontable(string baseCurrencyToPay, int baseAmountToPay, Action action)
    {
        this.action = action;
        this.baseCurrencyToPay = baseCurrencyToPay;
        gemCost = 0;

        grid.RemoveAllChildren();

        CalculateAndFillInfo(baseCurrencyToPay, baseAmountToPay);
        FillModal();

    }

    public void InitWIthoutConversiontableWithRecipe(List<Recipe> ingredients, Action action)
    {
        this.action = action;
        gemCost = 0;

        grid.RemoveAllChildren();

        foreach (Recipe ingredient in ingredients)
        {
            CalculateAndFillInfo(ingredient.currency_id, ingredient.amount);
        }

        FillModal();

    }

    private void FillModal()
    {
        // The whole shortfall of every currency is paid in gems, e.g. a gem cost of 12 puts 12 GEM
        // on the button.
        amountToPay = gemCost;
        currencyToPay = "GEM";

        pbc.Init(DAO.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == currencyToPay), amountToPay);
    }

    public void InitWithConversionAndCurrencies(Dictionary<string, int> currencies, Action action)
    {
        this.action = action;
        gemCost = 0;

        grid.RemoveAllChildren();

        foreach (KeyValuePair<string, int> item in currencies)
        {
            CalculateAndFillInfo(item.Key, item.Value);
        }

        FillModal();

    }

    private void CalculateAndFillInfo(string currency_id, int amountRequired)
    {
        int actualCurrency = PlayerManager.Instance.GetInGameCurrencyAmount(currency_id);
        // e.g. needing 50 while holding 30 records 30 to deduct and a shortfall of 20, priced at
        // 20 times the gem value; holding 80 records 50 and spawns no row.
        int difference = amountRequired - actualCurrency;

        Currency c = DAO.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == currency_id);
        // Nothing is recorded when the player holds none or the currency isn't configured.
        if (c != null && actualCurrency > 0)
        {
            currenciesToDeduct.Add(c.id, Math.Min(actualCurrency, amountRequired));
        }
        if (c != null && difference > 0)
        {
            gemCost += c.gem_value * difference;
            if (c.id == CurrenciesEnum.COIN.ToString())
            {
                Conversion co = DAO.Instance.data.Minigame.Conversion.FirstOrDefault(x => difference >= x.min_amount && difference < x.max_amount);
                // Coins also add the tier factor price for the shortfall range, rounded up.
                gemCost += (int)Math.Ceiling((double)(difference * co.factor));
            }

            GameObject go = AssetHelper.InstantiateAsset<GameObject>(conversionPrefab, grid, false);
            LevelUpElementController element = go.GetComponent<LevelUpElementController>();
            element.Init(c, difference);
        }
    }

    private void WriteMessage(string baseCurrencyToPay)
    {
    }

    public override void HidePopup()
    {
        base.HidePopup();
        this.action = null;
        currenciesToDeduct = new Dictionary<string, int>();
    }
}

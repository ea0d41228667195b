/*
 * Shows the cost of upgrading one storage type to its next level, its fill bar, and one of three
 * buttons: buy, not enough currency, or max level. Init reads the player's storage level, finds
 * the next level's row and its required currencies, spawns a row for each, then subscribes to
 * storage and currency changes. Currency changes only re-evaluate the buttons; a storage change
 * re-runs Init and shows an info popup with the previous and new values.
 */
using Jalvinix.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guarantees the ProgressBarController that Init fetches from this same object.
/// </summary>
[RequireComponent(typeof(ProgressBarController))]
public class BuyStoragePopupController : PopupBaseController
{
    [SerializeField]
    private GridLayoutGroup grid;

    [SerializeField]
    private GameObject currencyRequired;

    [SerializeField]
    private Text expandStorageDescription;

    [SerializeField]
    private GameObject disabledButton;
    [SerializeField]
    private GameObject NormalButton;
    [SerializeField]
    private GameObject MaxUpgradeButton;

    [SerializeField]
    private Color BarColorWhenNotCompletedRequirement;

    [SerializeField]
    private Color BarColorWhenCompletedRequirement;

    [SerializeField]
    private Color StorageBarColor;

    private StorageType type;

    private ProgressBarController progressBar;

    /// <summary>
    /// Required currencies for the next level; an empty list is read as the max upgrade being
    /// reached.
    /// </summary>
    private List<Required> requireds;

    /// <summary>
    /// The same requirements keyed by currency id, the form the affordability check takes;
    /// ToDictionary throws on a repeated currency id.
    /// </summary>
    private Dictionary<string, int> currencyAmount;

    private int actualStorage;
    private int previousStorage;

    public BuyStoragePopupController Init(StorageType type)
    {
        this.type = type;

        progressBar = GetComponent<ProgressBarController>();

        NormalButton.SetActive(true);
        disabledButton.SetActive(false);
        MaxUpgradeButton.SetActive(false);

        int currentStorageLevel = PlayerManager.Instance.GetStorageLevel(type.ToString());
        // A level of -1 gives the max-reached text; otherwise the next level's amount is quoted,
        // and the text is left as it was if no next-level row exists.
        if (currentStorageLevel != -1)
        {
            Storage storage = DAO.Instance.data.Minigame.Storage.FirstOrDefault(x => x.storage_id == type.ToString() && x.level == currentStorageLevel+1);

            if (storage != null)
            {
                var amount = storage.amount;
                expandStorageDescription.gameObject.AddUniqueComponent<LocalizeMe>().UpdateLocalizationKey("BuyStoragePopup_description_text", new object[] { amount});
            }
        }
        else
        {
            expandStorageDescription.gameObject.AddUniqueComponent<LocalizeMe>().UpdateLocalizationKey("BuyStoragePopup_description_text_max_reached");
        }

        requireds = GetRequiredObjectsForUpgrade();
        grid.transform.RemoveAllChildren();
        foreach (var required in requireds)
        {
            GameObject go = AssetHelper.InstantiateAsset<GameObject>(currencyRequired, grid.transform, false);
            RequiredUpgradeStorageItemController con = go.GetComponent<RequiredUpgradeStorageItemController>();
            con.Init(required.currency_id, required.amount, BarColorWhenNotCompletedRequirement, BarColorWhenCompletedRequirement);
        }

        currencyAmount = requireds.ToDictionary(x => x.currency_id, x => x.amount);

        CheckButtons();

        // Removing before adding keeps exactly one subscription each, since Init runs again on
        // every storage change.
        PlayerManager.Instance.OnStorageChange -= PlayerManager_OnStorageChange;
        PlayerManager.Instance.OnStorageChange += PlayerManager_OnStorageChange;

        PlayerManager.Instance.OnChangeInGameCurrency -= Instance_OnChangeInGameCurrency;
        PlayerManager.Instance.OnChangeInGameCurrency += Instance_OnChangeInGameCurrency;

        SetStorageBarAmount();

        return this;
    }

    private void Instance_OnChangeInGameCurrency(string currencyName, int oldamount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = null)
    {
        CheckButtons();
    }

    private void CheckButtons()
    {
        // e.g. needing 100 of a currency while holding 60 shows only the disabled button; empty
        // requirements show only the max button.
        var maxUpgradeReached = requireds.Count == 0;
        var hasEnough = PlayerManager.Instance.TransactionCheckIfEnoughCurency(currencyAmount);
        NormalButton.SetActive(hasEnough && !maxUpgradeReached);
        disabledButton.SetActive(!hasEnough && !maxUpgradeReached);
        MaxUpgradeButton.SetActive(maxUpgradeReached);
    }

    private void PlayerManager_OnStorageChange(int actual, int previous, string storageId)
    {
        this.Init(type);
        var genericInfoPopup = PopupManager.Instance.GetPopup("GenericInfoPopup").GetComponent<GenericInfoPopupController>();
        // The localized template receives previous as {0} and actual as {1}.
        var message = string.Format(LocalizationManager.GetLocalizationTextStatic("buy_storage_popup_info_message"), previous, actual);
        genericInfoPopup.Init(LocalizationManager.GetLocalizationTextStatic("buy_storage_popup_info_title"), message);
        genericInfoPopup.ShowPopup();

    }

    private void SetStorageBarAmount()
    {
        var currentAmount = PlayerManager.Instance.GetStorageCount(type.ToString());
        var maxStorage = PlayerManager.Instance.GetStorageCapacity(type.ToString());
        // Both colours are the same, so the storage bar does not change colour when full.
        progressBar.SetAmountCapacityBarType(currentAmount, maxStorage, StorageBarColor, StorageBarColor);
    }

    private List<Required> GetRequiredObjectsForUpgrade()
    {
        int currentLevel = PlayerManager.Instance.GetStorageLevel(type.ToString());
        // Returns empty for level -1, for no next-level row, or for a row with no required id;
        // CheckButtons reads all three as max level.
        if (currentLevel != -1)
        {
            Storage storage = DAO.Instance.data.Minigame.Storage.FirstOrDefault(x => x.storage_id == type.ToString() && x.level == currentLevel + 1);

            if (storage != null && !string.IsNullOrEmpty(storage.required_id))
            {
                return DAO.Instance.data.Minigame.Required.Where(x => x.id == storage.required_id).ToList();
            }
        }

        return new List<Required>();
    }

    public void BuyStorage()
    {
        PlayerManager.Instance.UpgradeStorageLevel(type.ToString());
        HidePopup();
    }

    private void OnDestroy()
    {
        // The singleton may already be gone during teardown.
        if (PlayerManager.Instance != null)
        {
            PlayerManager.Instance.OnStorageChange -= PlayerManager_OnStorageChange;
            PlayerManager.Instance.OnChangeInGameCurrency -= Instance_OnChangeInGameCurrency;
        }
    }
}

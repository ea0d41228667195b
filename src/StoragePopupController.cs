/*
 * Shows the fill level of one storage type as "count/capacity" text and a slider, plus a grid with
 * an entry for each currency kept in that storage. Start waits for game initialization and then
 * subscribes to currency, storage and camera events. Init fills the grid only on its first call.
 * Currency changes add entries for newly seen currencies of this storage, tracked in
 * knownCurrencies, and every currency or storage change recomputes the fill level. Hiding reports
 * the building as untapped, and the upgrade button hands off to the buy-storage popup.
 */
using Jalvinix.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StoragePopupController : PopupBaseController
{
    [SerializeField]
    StorageType storageType;
    [SerializeField]
    Text amountCapacity;
    [SerializeField]
    Slider slider;

    [SerializeField]
    GameObject currencyPrefab;
    [SerializeField]
    GameObject BuildingName;
    [SerializeField]
    Text BuildingNameText;

    [SerializeField]
    GridLayoutGroup grid;

    public BuildingController buildingController { get; private set; }
    public Building building { get; private set; }
    public string _instanceId { get; private set; }

    /// <summary>
    /// Currency ids that already have a grid entry; checked before adding so a currency never
    /// appears twice.
    /// </summary>
    List<string> knownCurrencies = new List<string>();

    /// <summary>
    /// Polls once per frame until initialization is ready; events raised before that point are not
    /// received.
    /// </summary>
    IEnumerator Start()
    {
        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }
        Singleton<PlayerManager>.Instance.OnChangeInGameCurrency += PlayerManager_OnChangeInGameCurrency;
        Singleton<PlayerManager>.Instance.OnStorageChange += PlayerManager_OnStorageChange;
        CameraHelper.OnMoveCameraOver += Jalvinix_Common_CameraHelper_OnMoveCameraOver;
    }

    private void Jalvinix_Common_CameraHelper_OnMoveCameraOver()
    {
        // Each camera move re-shows the building name object.
        BuildingName.SetActive(true);
    }

    private void PlayerManager_OnStorageChange(int actual, int previous, string storageId)
    {
        CalculateSliderValue();
    }

    public void Init(Building building, BuildingController bc, string instanceId)
    {
        // The name is refreshed on every call, even when the guard below returns early.
        BuildingNameText.text = LocalizationManager.GetLocalizationTextStatic(building.building_name);
        // Only the first Init builds the grid; later calls keep the first building, controller and
        // instance id.
        if (buildingController != null)
            return;
        Utils.RemoveAllChildren(grid.transform);
        buildingController = bc;
        this.building = building;
        this._instanceId = instanceId;

        CalculateSliderValue();

        // storage_id is compared with the enum value's name.
        List<string> currencies = Singleton<DAO>.Instance.data.Parameters.Currency.Where(x => x.storage_id == storageType.ToString()).Select(x => x.id).ToList();

        var dict = Singleton<PlayerManager>.Instance.GetAllInGameCurrencies();
        // Keeps only the player's currencies that belong to this storage; currencies absent from
        // the player's dictionary get an entry only when a change event arrives for them.
        dict = dict.Where(x => currencies.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value);

        foreach (KeyValuePair<string, int> currency in dict)
        {
            CreateCurrency(currency.Key, currency.Value);
        }
    }

    private void CreateCurrency(string currency, int amount)
    {
        var currencyGO = Instantiate(currencyPrefab, grid.transform, false);
        currencyGO.GetComponent<CurrencyController>().Init(currency, amount, true);
        knownCurrencies.Add(currency);
    }

    /// <summary>
    /// Adds an entry using newAmount when a currency of this storage is first seen; existing
    /// entries are not updated here. The fill level is recomputed for every currency change,
    /// whatever its storage.
    /// </summary>
    private void PlayerManager_OnChangeInGameCurrency(string currencyName, int oldamount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = null)
    {
        var existingCurrency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.storage_id == storageType.ToString() && x.id == currencyName);

        if (existingCurrency != null)
        {
            if (knownCurrencies.IndexOf(currencyName) == -1)
            {
                CreateCurrency(currencyName, newAmount);
            }
        }
        CalculateSliderValue();

    }

    private void CalculateSliderValue()
    {
        var numberOfItems = Singleton<PlayerManager>.Instance.GetStorageCount(storageType.ToString());
        var capacity = Singleton<PlayerManager>.Instance.GetStorageCapacity(storageType.ToString());

        amountCapacity.text = numberOfItems.ToString() + "/" + capacity.ToString();
        // The float casts avoid integer division: 30 items and capacity 50 show "30/50" and a
        // slider value of 0.6, not 0.
        slider.value = (float)numberOfItems / (float)capacity;
    }

    public override void HidePopup()
    {
        base.HidePopup();

        // The untap event is sent only if Init has set a controller.
        if (buildingController != null)
            Singleton<BuildingEventsManager>.Instance.TriggerProductiveBuildingUntap(buildingController.building.id, _instanceId);
    }

    public void OpenStorageUpgradePopup()
    {
        Singleton<PopupManager>.Instance.GetPopup("BuyStoragePopup").GetComponent<BuyStoragePopupController>().Init(storageType).ShowPopup();
        // This popup closes after the buy-storage popup is shown.
        HidePopup();
    }

}

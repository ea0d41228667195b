/*
 * Keeps a world progress bar on a storage building that shows the stored amount against capacity.
 * Init binds the BuildingController and subscribes to PlayerManager currency and storage changes,
 * and each change redraws the bar through FillData. OnEnable and OnDisable add and remove the same
 * handlers.
 */
using UnityEngine;

public class StorageBuildingController : MonoBehaviour
{
    private BuildingController bc;
    private WorldProgressBarController _wpbc;
    /// <summary>
    /// Found lazily from a WorldProgressBarProxy under the asset container and cached once
    /// non-null. Until Init sets bc it returns null, which makes FillData do nothing.
    /// </summary>
    private WorldProgressBarController worldProgressBar
    {
        get
        {
            if (_wpbc == null && bc != null)
            {
                var wpbp = bc.assetContainer.GetComponentInChildren<WorldProgressBarProxy>();
                if (wpbp != null)
                {
                    _wpbc = wpbp.controller;
                }
            }
            return _wpbc;
        }
    }

    public void Init()
    {
        // bc must be set before FillData, since the bar lookup depends on it.
        bc = GetComponent<BuildingController>();
        FillData();
        // Init subscribes as well as OnEnable, so it removes first: an object enabled with the
        // manager present keeps a single subscription.
        Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= PlayerManager_OnChangeInGameCurrency;
        Singleton<PlayerManager>.Instance.OnStorageChange -= PlayerManager_OnStorageChange;
        Singleton<PlayerManager>.Instance.OnChangeInGameCurrency += PlayerManager_OnChangeInGameCurrency;
        Singleton<PlayerManager>.Instance.OnStorageChange += PlayerManager_OnStorageChange;
    }

    /// <summary>
    /// Both change handlers ignore their arguments and redraw from the current PlayerManager
    /// values.
    /// </summary>
    private void PlayerManager_OnStorageChange(int actual, int previous, string storageId)
    {
        FillData();
    }

    private void FillData()
    {
        if (worldProgressBar == null)
        {
            return;
        }

        // Count and capacity are read for the building's type string; 30 of 120 fills the bar to
        // 0.25 and shows '30/120'.
        var buildingType = bc.building.type;
        int storageCount = Singleton<PlayerManager>.Instance.GetStorageCount(buildingType);
        int storageCapacity = Singleton<PlayerManager>.Instance.GetStorageCapacity(buildingType);
        worldProgressBar.SetFilling((float)storageCount / storageCapacity);
        worldProgressBar.SetBarText(storageCount + "/" + storageCapacity);
    }

    private void PlayerManager_OnChangeInGameCurrency(string currencyName, int oldamount, int newAmount, 
        bool newCurrency = false, Vector3? worldPositionChangeOrigin = null)
    {
        FillData();
    }

    private void OnDisable()
    {
        if (Singleton<PlayerManager>.Instance != null)
        {
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= PlayerManager_OnChangeInGameCurrency;
            Singleton<PlayerManager>.Instance.OnStorageChange -= PlayerManager_OnStorageChange;
        }
    }

    private void OnEnable()
    {
        if (Singleton<PlayerManager>.Instance != null)
        {
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency += PlayerManager_OnChangeInGameCurrency;
            Singleton<PlayerManager>.Instance.OnStorageChange += PlayerManager_OnStorageChange;
        }
    }
}

/*
 * Fills the store popup with one row for each entry of type "IAP" whose level range fits the
 * player. A successful purchase opens a rewards popup and grants the bought currency. Init
 * rebuilds the list: it runs when the popup is shown, when the player changes level, and once IAP
 * is configured if it wasn't usable at start. Buy stores the chosen IAP in a field that
 * OnBuyConsumable reads and then clears.
 */
using System.Collections;
using System.Linq;
using Jalvinix.Common;
using UnityEngine;

public class StoreController : PopupBaseController
{
    [SerializeField] private GameObject storeItemPrefab;
    [SerializeField] private Transform grid;

    //GameObject's that toggles on and off whether there's internet
    [SerializeField] private GameObject noInternetContainer;
    [SerializeField] private GameObject normalContainer;

    /// <summary>
    /// The purchase in progress, set by Buy and cleared in OnBuyConsumable.
    /// </summary>
    private IAP iap;

    private IEnumerator Start()
    {
        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }

        Singleton<PlayerManager>.Instance.OnChangePlayerExperience += PlayerManager_Instance_OnChangePlayerExperience;

        // If IAP is already usable, the list is built at once. Otherwise it waits for the
        // configured event, whose handler builds only when usable is true.
        if (!Singleton<IAPController>.Instance.IsAbleToUse())
        {
            Singleton<IAPController>.Instance.OnIAPConfigured += IAPController_Instance_OnIAPConfigured;
        }
        else
        {
            Init();
        }
    }

    // The singletons outlive the popup, so its handlers go with it.
    private void OnDestroy()
    {
        if (Singleton<PlayerManager>.Instance != null)
            Singleton<PlayerManager>.Instance.OnChangePlayerExperience -= PlayerManager_Instance_OnChangePlayerExperience;
        if (Singleton<IAPController>.Instance != null)
            Singleton<IAPController>.Instance.OnIAPConfigured -= IAPController_Instance_OnIAPConfigured;
    }

    private void PlayerManager_Instance_OnChangePlayerExperience(long newExperience, long deltaExperience, int level, bool didWeChangeOfLevel, Vector3? worldPositionChangeOrigin = null)
    {
        if(didWeChangeOfLevel) Init();
    }

    private void IAPController_Instance_OnIAPConfigured(bool usable)
    {
        if(usable) Init();
    }

    /// <summary>
    /// Inits the StoreController.
    /// </summary>
    public void Init()
    {
        if(Singleton<Bow3InitializationManager>.Instance.CheckInternetConnection())
        {
            ShowStoreOffers();
        }else
        {
            // Without a connection, it asks the initialization manager to set up internet features
            // and then renders with the connectivity the callback reports. A false result shows
            // the no-internet container.
            Singleton<Bow3InitializationManager>.Instance.InitInternetFeatures((bool isConnected) => 
            {
                ShowStoreOffers(isConnected);
            });
        }
    }

    private void ShowStoreOffers(bool isConnected = true)
    {
        noInternetContainer.SetActive(!isConnected);
        normalContainer.SetActive(isConnected);
        
        // The grid is emptied first so repeated Init calls don't stack rows.
        Utils.RemoveAllChildren(grid);
        int playerLevel = Singleton<PlayerManager>.Instance.GetPlayerLevel();
        // A min_level_available of 0 means no level limit. Otherwise the range is inclusive: min 5
        // and max 10 shows the row to levels 5 through 10.
        foreach(IAP iap in Singleton<DAO>.Instance.data.Store.IAP.Where(x => x.type == "IAP").Where(x => x.min_level_available == 0 || (playerLevel >= x.min_level_available && playerLevel <= x.max_level_available)).ToList())
        {
            GameObject go = Instantiate(storeItemPrefab, grid, false);
            go.GetComponent<StoreItemController>().Init(iap, this);
        }
    }

    //To be called by the StoreItemController once the user has pushed the "buy" button
    public void Buy(IAP iap)
    {
        this.iap = iap;
        // OnBuyConsumable reads this.iap, so the field must stay set until that callback runs.
        Singleton<IAPController>.Instance.BuyConsumable(iap.id, OnBuyConsumable);
    }

    //After buying a consumable, this callback will be called by the delegate.
    //You MUST call to any of the callbacks in order to finish the purchase process flow.
    private void OnBuyConsumable(IAPResponse response)
    {
        if(response.response)
        {
            RewardsPopupController rpc = Singleton<PopupManager>.Instance.GetPopup("RewardsPopup").GetComponent<RewardsPopupController>();
            // rpc.Init returns an object built from storeItemResultPrefab. If it has a
            // StoreItemController, that row shows the bought IAP with no store reference, so its
            // Buy does nothing.
            GameObject previousPopup = rpc.Init(storeItemResultPrefab);
            StoreItemController sic = previousPopup.GetComponent<StoreItemController>();
            if (sic != null) 
            {			
                sic.Init(iap, null);
            }
            rpc.ShowPopup();

            // Currency is granted after the rewards popup opens, with displayRightAway set to
            // true.
            Singleton<PlayerManager>.Instance.GiveInGameCurrency(iap.givenType, iap.givenAmount, displayRightAway: true);
        }

        // Cleared on success and failure alike.
        iap = null;
    }

    public override void ShowPopup()
    {
        base.ShowPopup();
        // Every opening of the popup rebuilds the list.
        Init();
    }

    [SerializeField] private GameObject storeItemResultPrefab;
}

/*
 * Offers clearing a terrain object for the currencies in its recipe. Init gathers recipe rows
 * matching the building's id, spawns a requirement row and a price entry per currency, subscribes
 * to currency changes and runs the handler once to pick the button. Buying removes the occupied
 * grid positions and destroys the object only if the whole price is spent; the popup hides either
 * way.
 */
using Jalvinix.Common;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static PlayerManager;

public class BuyTerrainPopup : PopupBaseController
{
    private BuildingController buildingController;
    private GameObject Building;

    [SerializeField]
    private GameObject prefabItem;

    [SerializeField]
    private Transform grid;

    [SerializeField]
    private GameObject buyTerrain;

    [SerializeField]
    private GameObject disabledBuy;

    [SerializeField]
    private Color colorWhenFulfilled;

    [SerializeField]
    private Color colorWhenNotFulfilled;

    /// <summary>
    /// Price per currency id; Add throws if the recipe lists a currency twice.
    /// </summary>
    private Dictionary<string, int> terrainValue = new Dictionary<string, int>();

    private List<Recipe> recipe;
    private void Start()
    {
    }

    public BuyTerrainPopup Init(BuildingController bc)
    {
        buildingController = bc;
        this.Building = bc.gameObject;
        recipe = DAO.Instance.data.Elements.Recipe.Where(x => x.id == bc.building.id).ToList();

        grid.RemoveAllChildren();

        terrainValue = new Dictionary<string, int>();

        foreach (Recipe r in recipe)
        {
            GameObject go = Instantiate(prefabItem, grid, false);
            go.GetComponent<RequiredUpgradeStorageItemController>().Init(r.currency_id, r.amount, colorWhenNotFulfilled, colorWhenFulfilled);
            terrainValue.Add(r.currency_id, r.amount);
        }


        Singleton<PlayerManager>.Instance.OnChangeInGameCurrency += PlayerManager_Instance_OnChangeInGameCurrency;
        // The handler ignores its arguments, so calling it directly sets the buttons before any
        // currency changes.
        PlayerManager_Instance_OnChangeInGameCurrency(null, 0, 0);

        return this;
    }

    private void PlayerManager_Instance_OnChangeInGameCurrency(string currencyName, int oldamount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = null)
    {
        // Init and every currency change switch between the buy and the disabled button.
        buyTerrain.SetActive(Recipe.IsRecipeFulfilled(recipe));
        disabledBuy.SetActive(!buyTerrain.activeSelf);
    }

    public void BuyTerrain()
    {

        if (Singleton <PlayerManager>.Instance.TransactionSpendInGameCurrency(terrainValue))
        {
            // Positions are derived from the object's current transform, so this must run before
            // Destroy.
            Singleton<PlayerManager>.Instance.RemoveBuilding(BuildingHelper.GetPositionsForObject(Building, Building.transform.position));
            Destroy(Building);
        }
        HidePopup();
    }

    public override void HidePopup()
    {
        base.HidePopup();
        Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= PlayerManager_Instance_OnChangeInGameCurrency;
    }

    private void OnDisable()
    {
        // Covers disabling without HidePopup; the null check covers the singleton being gone at
        // teardown.
        if (Singleton<PlayerManager>.Instance != null)
        {
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= PlayerManager_Instance_OnChangeInGameCurrency;
        }
    }
}

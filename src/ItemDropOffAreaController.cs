using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;


//cuando se suelta el objeto arrastrable en el punto candidato, hacı se producira, la logica es que haya una â€¡rea donde el usuario dropea un item
//para crearlo, esa area es este script
public class ItemDropOffAreaController : MonoBehaviour, IDropHandler
{
    #region Events
    public delegate void ItemDropOff(int slot);
    /// <summary>
    /// Static, so listeners hear drops from every building with the filled slot index.
    /// </summary>
    public static event ItemDropOff OnItemDropOff;
    #endregion
    #region Fields
    string buildingInstanceId;
    BuildingController buildingController;
    #endregion
    public void Init(BuildingController buildingController, string buildingInstanceId)
    {
        this.buildingController = buildingController;
        this.buildingInstanceId = buildingInstanceId;
    }

    public void OnDrop(PointerEventData eventData)
    {
        var current = ItemDragController.currency;

        // Production starts when a dragged item is released over the slot.
        if (current != null)
        {
            StartCreatingAnItem();
        }
    }


    public void StartCreatingAnItem()
    {
        var slot = Singleton<PlayerManager>.Instance.GetFirstFreeSlot(buildingInstanceId);
        // -1 means the building has no free slot; nothing is spent.
        if (slot == -1)
            return;
        var spark = ItemDragController.currency;
        Item item = ItemDragController.itemStatic;

        List<string> currencyConsumedList = new List<string>();
        List<int> amountConsumedList = new List<int>();

        //an item with a recipe needs the recipe's currencies, the behavior
        //is to check if you now have everything, if you do have it then consume it
        //if you dont, then go for the currency conversion
        if (item.recipe_id != null)
        {
            // All recipe rows are checked before any is spent, so currency is never partly
            // consumed.
            var checks = true;
            var recipes = Singleton<DAO>.Instance.data.Elements.Recipe.Where(x => x.id == item.recipe_id).ToList();
            foreach (var recipe in recipes)
            {
                checks = checks && Singleton<PlayerManager>.Instance.CheckIfEnoughCurrency(recipe.currency_id, recipe.amount);
            }

            if (checks)//consume those currencies before anyothing
            {
                foreach (var recipe in recipes)
                {
                    Singleton<PlayerManager>.Instance.SpendInGameCurrency(recipe.currency_id, recipe.amount);
                    currencyConsumedList.Add(recipe.currency_id);
                    amountConsumedList.Add(recipe.amount);
                }
            }
            else
            {
                // On conversion, production starts in the callback with empty consumed lists,
                // since nothing was spent here.
                GameUtils.OpenConversionWindowWithoutTableWithRecipe(recipes, () =>
                {
                    StartCreatingItemInSlot(slot, spark);
                    buildingController.NotifyProductionEvents();
                    buildingController.NotifyCurrencyConsumed(currencyConsumedList, amountConsumedList);
                });
                return;
            }
        }

        StartCreatingItemInSlot(slot, spark);
        buildingController.NotifyProductionEvents();
        buildingController.NotifyCurrencyConsumed(currencyConsumedList, amountConsumedList);

    }

    private bool StartCreatingItemInSlot(int slot, string spark)
    {
        var itemResult = Singleton<DAO>.Instance.data.Elements.Item.Where(x => x.building_id == Singleton<PlayerManager>.Instance.GetBuildingIdFromUUID(buildingInstanceId) && x.currency_id == spark).FirstOrDefault();
        if (itemResult != null)
        {
			bool isQueue = buildingController.building.queue_type == BuildingQueueTypes.QUEUE.ToString();
			// Queued buildings take their finish time from PlayerManager instead of now plus the
			// item time.
			var creationTime = System.DateTime.Now.AddSeconds(itemResult.time_it_takes);
			if (isQueue)
			{
				creationTime = Singleton<PlayerManager>.Instance.CalculateTimeForQueue(buildingInstanceId,itemResult.time_it_takes);
			}
			// Returns true only when the slot accepted the item; OnItemDropOff fires only then.
			var available = Singleton<PlayerManager>.Instance.AddThingToSlot(buildingInstanceId, slot, spark, "currency", creationTime, isQueue);
            if (available)
            {
                if (OnItemDropOff != null)
                    OnItemDropOff.Invoke(slot);
                return available;
            }
        }
        return false;
    }
}

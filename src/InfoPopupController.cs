/*
 * Tooltip placed above an item tile. For a locked item it shows the unlock level; for an unlocked
 * one it lists recipe ingredients with owned and required amounts and the production time. Box
 * size and vertical offset come from the inspector fields for four states: locked, no recipe, one
 * row (fewer than three ingredients) or two rows.
 */
using Jalvinix.Common;

using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class InfoPopupController : MonoBehaviour {
    [SerializeField]
    private GameObject grid;
    [SerializeField]
    private GameObject infoItem;
    [SerializeField]
    private GameObject infoRecipe;
    [SerializeField]
    private Text name;
    [SerializeField]
    private Text time;
    [SerializeField]
    private GameObject Info;
    [SerializeField]
    private GameObject UnlockAt;
    [SerializeField]
    private Text unlockText;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private GameObject panel;
    
    [Header("Object offset")]
    public float offsetYNoRecipe = 1.0f;
    public float offsetYOneRow = 2.0f;
    public float offsetYTwoRows = 3.0f;
    public float offsetYLocked = 3.0f;

    [Header("Size box")]
    public Vector2 sizeNoRecipe = new Vector2(240, 120);
    public Vector2 sizeOneRow = new Vector2(240, 240);
    public Vector2 sizeTwoRows = new Vector2(240, 360);
    public Vector2 sizeLocked = new Vector2(240, 360);

    /// <summary>
    /// Set by InitInfo; true only when the player owns enough of every recipe ingredient.
    /// </summary>
    public bool hasEnough = true;

    private Rect originalRect = new Rect();

    public void Init (Item item, GameObject go) {
		if(!Singleton<PlayerManager>.Instance.IsThisUnlocked(item.currency_id))
		{
			// Reads the level needed from the item's currency unlock entry; with no such entry
			// nothing in the popup changes.
			Unlockable u = Singleton<DAO>.Instance.data.Minigame.Unlockable.FirstOrDefault(x => x.unlockable_type == "CURRENCY" && x.unlockable_id == item.currency_id);
            if (u != null)
            {
                InitUnlock(u.level_needed);
                levelText.text = u.level_needed.ToString();
                // Locked items take their name from the localization key "<id>_name".
                name.text = LocalizationManager.GetLocalizationTextStatic(string.Format("{0}_name", u.unlockable_id));

                ((RectTransform)panel.gameObject.transform).sizeDelta = sizeLocked;
                Vector3 position = go.transform.position;

                infoRecipe.SetActive(false);

                position.y += offsetYLocked;

                transform.position = position;
            }
            
        }
        else
        {
            InitInfo(item, go);
        }
    }

	/// <summary>
	/// Each Recipe row with the item's recipe id is one ingredient, so the row count picks the
	/// layout: 0 rows gives the no-recipe size, 1 or 2 give one row, 3 or more give two rows.
	/// </summary>
	public void InitInfo(Item item, GameObject itemGo)
    {
        hasEnough = true;

        Info.SetActive(true);
        UnlockAt.SetActive(false);

        infoRecipe.SetActive(true);
        Vector3 position = itemGo.transform.position;
        // Ingredient entries from the previous item are cleared before new ones are added.
        Utils.RemoveAllChildren(grid.transform);
        if (item.recipe_id != null)
        {
            var recipes = Singleton<DAO>.Instance.data.Elements.Recipe.Where(x => x.id == item.recipe_id).ToList();
            if (recipes.Count == 0)
            {
                ((RectTransform)panel.gameObject.transform).sizeDelta = sizeNoRecipe;
                infoRecipe.SetActive(false);
                position.y += offsetYNoRecipe;
                transform.position = position;
            }
            else
            {
                if (recipes.Count < 3)
                {
                    ((RectTransform)panel.gameObject.transform).sizeDelta = sizeOneRow;
                    position.y += offsetYOneRow;
                }
                else
                {
                    ((RectTransform)panel.gameObject.transform).sizeDelta = sizeTwoRows;
                    position.y += offsetYTwoRows;
                }

                infoRecipe.SetActive(true);
                transform.position = position;

                foreach (Recipe recipe in recipes)
                {
                    var currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == recipe.currency_id);
                    GameObject ingredientInfo = Instantiate(infoItem, grid.transform);
                    int required = recipe.amount;
                    int owned = Singleton<PlayerManager>.Instance.GetInGameCurrencyAmount(recipe.currency_id);
                    // Once any ingredient falls short, hasEnough stays false: owning 3 of a
                    // required 5 sets it false, and later ingredients cannot set it back.
                    hasEnough = hasEnough && owned >= required ? true : false;
                    ingredientInfo.GetComponent<ItemInfoForBuildController>().Init(currency.asset_ui, required, owned);
                }
            }
        }
        else
        {
            // An item with no recipe takes the no-recipe size and offset.
            ((RectTransform)panel.gameObject.transform).sizeDelta = sizeNoRecipe;
            infoRecipe.SetActive(false);
            position.y += offsetYNoRecipe;
            transform.position = position;
        }


        time.text = Jalvinix.Common.Utils.FormatTime(item.time_it_takes);
        Currency current = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == item.currency_id);
        name.text = LocalizationManager.GetLocalizationTextStatic(current.titleKey); 

    }

    /// <summary>
    /// Swaps the info view for the unlock view and puts the level into the localized unlock
    /// message.
    /// </summary>
    public void InitUnlock(int unlockAtLevel)
    {
        Info.SetActive(false);
        UnlockAt.SetActive(true);
        unlockText.text = string.Format(LocalizationManager.GetLocalizationTextStatic("IncubatorPopup_InfoPopup_Unlock_UnlockLevel"), unlockAtLevel.ToString());
    }
}

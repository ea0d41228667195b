/*
 * Positioned popup describing a currency. Init gathers every item that produces the currency. If
 * there is at least one, it shows the currency's UI asset, its localized name, the buildings that
 * make it and the shortest production time, then places itself just below the given world position
 * and shows.
 */
using Jalvinix.Common;

using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

public class InfoCurrencyPopupController : PopupBaseController
{
    [SerializeField]
    private Text currencyName;
    [SerializeField]
    private Text whereIsBuilt;
    [SerializeField]
    private Transform assetContainer;
    [SerializeField]
    private Text timeItTakes;
    private List<Item> items;

    public void Init(Currency c, Vector3 position, bool showAnyway = false)
    {
        items = Singleton<DAO>.Instance.data.Elements.Item.Where(x => x.currency_id == c.id).ToList();

        // A currency no item produces returns without calling ShowPopup, leaving the popup's
        // contents as they were.
        if (items.Count == 0)
        {
            return;
        }
        Utils.RemoveAllChildren(assetContainer);//means you end up reusing the same popup
        AssetHelper.InstantiateAsset(c.asset_ui, assetContainer);


        currencyName.text = Singleton<LocalizationManager>.Instance.GetLocalizationText(c.titleKey);
        whereIsBuilt.text = string.Format(LocalizationManager.GetLocalizationTextStatic("info_currency_popup_whereIsBuilt_text"), GetBuildingsWhereThisCurrencyIsBuilt(c, showAnyway));
        // Minimum over the producing items, so the fastest building sets the shown time.
        timeItTakes.text = Utils.FormatTime(items.Min(x => x.time_it_takes));


        //move position a bit down
        position.y -= 1.3f;
        transform.position = position;
        ShowPopup();
    }

    /// <summary>
    /// Joins the localized names of the producing buildings with commas, as in "A, B". Locked
    /// buildings are left out unless show is true, and the flag puts a separator before every name
    /// but the first.
    /// </summary>
    private string GetBuildingsWhereThisCurrencyIsBuilt(Currency c, bool show)
    {
        StringBuilder sb = new StringBuilder();
        bool flagFirst = false;
        items.ForEach((item, index) =>
        {
            Building building = Singleton<DAO>.Instance.data.Elements.Building.FirstOrDefault(x => x.id == item.building_id);
            if (building != null)
            {
                if (Unlockable.IsThisUnlocked(building.id) || show)
                {
                    if (flagFirst)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(LocalizationManager.GetLocalizationTextStatic(building.building_name));
                    flagFirst = true;
                }
            }
        });
        return sb.ToString();
    }
}

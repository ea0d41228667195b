/*
 * Shows a popup for a building that needs a player level. It fills the message and level text from
 * level_needed and replaces the container's content with the building's UI asset.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingBlockedPopupController : PopupBaseController
{
    [SerializeField] private Text message;
    [SerializeField] private Transform assetContainer;
    [SerializeField] private Text levelText;


    public void Init(Building building)
    {
        // level_needed fills the {0} slot of the localized message.
        message.text = string.Format(LocalizationManager.GetLocalizationTextStatic("popup_blocked_building_message"), building.level_needed);
        levelText.text = building.level_needed.ToString();
        Jalvinix.Common.Utils.RemoveAllChildren(assetContainer);
        building.asset_ui.InstantiateAsset(assetContainer, false);
       
        ShowPopup();
    }
}

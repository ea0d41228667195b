/*
 * Represents one building entry in a buildings popup. It shows the name, description, construction
 * cost, built or stored count and locked or completed state, and lets the player place the
 * building in the world. Selecting the entry, or dragging it far enough vertically, spawns the
 * building through GridController and starts moving it. Dragging also hides the popup and passes
 * later drag events to the spawned building's SnapToGridController. The display is refreshed on
 * Init and again on each OnEnable.
 */
using Jalvinix.Common;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIBuildingController : MonoBehaviour
{
    public delegate void Buildingselected(GameObject go);
    /// <summary>
    /// Raised by SelectBuilding with this entry's GameObject after a building has been spawned.
    /// </summary>
    public static event Buildingselected OnbuildingSeleccted;

    [SerializeField] private Building building;
    [SerializeField] private GameObject asset;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private GameObject lockedIcon;
    [SerializeField] private Text nameText;
    [SerializeField] private Text nameLocked;
    [SerializeField] private Text description;
    [SerializeField] private Text cost;
    [SerializeField] private Text builtAmount;

    [SerializeField] private Image BackgroundImage;
    [SerializeField] private GameObject CommonGroup;
    [SerializeField] private GameObject UnlockedGroup;
    [SerializeField] private GameObject LockedGroup;
    [SerializeField] private GameObject CompletedGroup;

    [SerializeField] private Text completedBuiltAmount;
    [SerializeField] private Text completedNameText;
    [SerializeField] private Text completedDescription;
    [SerializeField] private Text UnlockedAtLevel;

    [SerializeField] private GameObject currencyIcon;
    [SerializeField] private GameObject costContainer;
    [SerializeField] private NotEnoughCoinsTextTinting notEnoughCurrencyController;

    [SerializeField] private GameObject LevelToUnlockNext;

    private Color unlockedColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    [SerializeField] private Color lockedColor = new Color(0.53f, 0.40f, 0.31f, 0.8f);
    [SerializeField] private Color lockedColorAsset = new Color(0.53f, 0.40f, 0.31f, 0.8f);
    [SerializeField] private Color curencyOutlineColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);

    /// <summary>
    /// Cached result of the build check; OnDrag and SelectBuilding do nothing while it is false.
    /// </summary>
    private bool unlocked = false;
    private PopupBaseController popup;
    private UIBuildingAssetController uiBuildingAssetController;
    private Transform originalParent;
    /// <summary>
    /// dragSuccess is set once a building has been spawned during the current drag; draggingFlag
    /// marks that any drag is in progress.
    /// </summary>
    private bool dragSuccess = false;
    private GameObject tempBuildingGO;
    private BuildingController bc;
    private bool draggingFlag;

    public void Init(Building building, PopupBaseController popup)
    {
        this.building = building;
        this.popup = popup;

        // The instantiated asset must carry UIBuildingAssetController, since CheckIfAbleToBuild
        // tints its image.
        GameObject go = AssetHelper.InstantiateAsset(building.asset_ui, asset.transform, false);
        uiBuildingAssetController = go.GetComponent<UIBuildingAssetController>();

        gameObject.name = building.id + "_" + building.type;
        nameText.text = nameLocked.text = completedNameText.text = LocalizationManager.GetLocalizationTextStatic(building.building_name);
        description.text = completedDescription.text = LocalizationManager.GetLocalizationTextStatic(building.building_description);

        if (notEnoughCurrencyController != null && this.building != null && !String.IsNullOrEmpty(this.building.constructionCurrency))
        {
            notEnoughCurrencyController.currency = Utils.ToEnum<CurrenciesEnum>(this.building.constructionCurrency);            
        }

       

        CheckIfAbleToBuild();
        CheckBuildingCost();

    }

    private void CheckBuildingCost()
    {
        var amountStored = Singleton<PlayerManager>.Instance.GetAmountOfThisBuildStored(building.id);

        // The cost row is hidden when at least one copy of this building is stored.
        costContainer.SetActive(amountStored <= 0);

        cost.text = building.constructionCost.ToString();

        var currency = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault((x) => x.id == building.constructionCurrency);
        if (currency != null)
        {
            // Old icons are removed first because this runs on Init and again on every OnEnable.
            // The new icon is stretched to fill its parent and given an outline.
            Utils.RemoveAllChildren(currencyIcon.transform);

            GameObject go = AssetHelper.InstantiateAsset(currency.asset_ui, currencyIcon.transform, false);
            ((RectTransform)go.transform).anchorMin = new Vector2(0.0f, 0.0f);
            ((RectTransform)go.transform).anchorMax = new Vector2(1.0f, 1.0f);
            ((RectTransform)go.transform).pivot = new Vector2(0.5f, 0.5f);
            ((RectTransform)go.transform).sizeDelta = Vector2.zero;
            go.AddComponent<Outline>();
            go.GetComponent<Outline>().effectColor = curencyOutlineColor;
        }
    }

    /// <summary>
    /// Returns the localised stored text when copies are stored, an empty string when none are
    /// unlocked, and otherwise placed/unlocked. For example, 2 placed of 3 unlocked gives '2/3'.
    /// </summary>
    private string GetBuiltAmount(Building building)
    {
        var storedAmount = Singleton<PlayerManager>.Instance.GetAmountOfThisBuildStored(building.id);

        if (storedAmount > 0)
        {
            return string.Format(Singleton<LocalizationManager>.Instance.GetLocalizationText("ui_building_item_stored_amount_text"), storedAmount);
        }
        else
        {
            if (Singleton<PlayerManager>.Instance.GetUnlockedAmountForthis(building.id) == 0)
            {
                return string.Empty;
            }

            return Singleton<PlayerManager>.Instance.GetAmountOfThisBuildPlaced(building.id) + "/" + Singleton<PlayerManager>.Instance.GetUnlockedAmountForthis(building.id);
        }
    }

    private void PlayerManager_OnChangeUnlocked(string unlockedId)
    {
        unlocked = Singleton<PlayerManager>.Instance.IsThisUnlocked(building.id);
    }

    /// <summary>
    /// A locked entry shows its unlock level. When that level prints as '-1', the entry switches to
    /// the completed group and hides the locked, unlocked and level parts.
    /// </summary>
    private void CheckIfAbleToBuild()
    {
        unlocked = IsBuildingUnlocked();

        CommonGroup.SetActive(true);
        CompletedGroup.SetActive(false);

        if (!unlocked)
        {
            BackgroundImage.color = lockedColor;
            uiBuildingAssetController.image.color = lockedColorAsset;
            LockedGroup.SetActive(true);
            UnlockedGroup.SetActive(false);

            LevelToUnlockNext.SetActive(true);
            UnlockedAtLevel.text = Unlockable.GetUnlockableLevel(Singleton<PlayerManager>.Instance.GetPlayerLevel(), building.id).ToString();
            if (UnlockedAtLevel.text == "-1")
            {
                CommonGroup.SetActive(false);
                CompletedGroup.SetActive(true);

                LevelToUnlockNext.SetActive(false);

                LockedGroup.SetActive(false);
                UnlockedGroup.SetActive(false);
            }

        }
        else
        {
            LockedGroup.SetActive(false);
            UnlockedGroup.SetActive(true);
            BackgroundImage.color = unlockedColor;
            uiBuildingAssetController.image.color = unlockedColor;
        }
    }

    private void OnEnable()
    {
        builtAmount.text = completedBuiltAmount.text = GetBuiltAmount(building);
        CheckIfAbleToBuild();
        CheckBuildingCost();
    }

    private bool IsBuildingUnlocked()
    {
        return Singleton<PlayerManager>.Instance.IsBuildingBeAbleToBeBuilt(building.id);
    }

    /// <summary>
    /// Until a building exists, each drag event measures the vertical gap between the rounded
    /// pointer world position and this entry. Once the gap exceeds 1 unit, for example with the
    /// entry at y 2 and the pointer rounding to y 4, the entry is hidden and a building is spawned
    /// at the pointer. Later events go to the spawned building's snapping.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (!unlocked) return;
        draggingFlag = true;

        if (!dragSuccess)
        {
            Vector3 position = GetMousePosition();
            float distance = Mathf.Abs(position.y - transform.position.y);

            if (distance > 1)
            {
                MockUIDragging();
                tempBuildingGO = Singleton<GridController>.Instance.AddBuilding(building, string.Empty, (int)position.x, (int)position.y);
                bc = tempBuildingGO.GetComponent<BuildingController>();
                bc.StartMovingBuilding(true);

                dragSuccess = true;
            }
        }
        else
        {
            SnapToGridController snapToGridController = bc.GetComponent<SnapToGridController>();
            snapToGridController.OnDragging();
        }
    }

    private void MockUIDragging()
    {
        // The original parent is kept so UnMockUIDragging can restore the entry. The entry is then
        // moved under the object named 'Canvas' and faded to alpha 0 before the popup hides.
        originalParent = transform.parent;
        transform.SetParent(GameObject.Find("Canvas").transform);
        canvasGroup.alpha = 0f;
        popup.HidePopup();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // A drag end with no OnDrag since the last end is ignored; if no building was spawned,
        // only the flag is cleared.
        if(draggingFlag == false)
        {
            return;
        }

        draggingFlag = false;
        if (!dragSuccess)
        {
            return;
        }
        dragSuccess = false;
        SnapToGridController snapToGridController = bc.GetComponent<SnapToGridController>();
        snapToGridController.OnStopDragging();
        UnMockUIDragging();
    }

    private void UnMockUIDragging()
    {
        // Inside a BuildingsPopupController, the popup is re-initialised and this entry is
        // destroyed instead of being restored.
        if (popup is BuildingsPopupController)
        {
            (popup as BuildingsPopupController).Init(null);
            Destroy(gameObject);
            return;
        }

        transform.SetParent(originalParent);
        canvasGroup.alpha = 1f;
    }

    private Vector3 GetMousePosition()
    {
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Math.Round here uses banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4; z is taken
        // from this entry.
        mousePosition.x = (int)Math.Round(mousePosition.x, 0);
        mousePosition.y = (int)Math.Round(mousePosition.y, 0);
        mousePosition.z = (int)Math.Round(transform.position.z, 0);


        return mousePosition;
    }

    public void SelectBuilding()
    {
        // Whatever building this entry spawned last is destroyed before a new one is placed.
        if(bc != null)
        {
            Destroy(bc.gameObject);
        }
        if (unlocked)
        {
            PlaceBuildingInField(Camera.main.transform.position);
            if (OnbuildingSeleccted != null)
            {
                OnbuildingSeleccted(gameObject);
            }
        }
    }

    /// <summary>
    /// Hides the popup, spawns the building at the given position rounded to whole units, and puts
    /// it in moving mode.
    /// </summary>
    private void PlaceBuildingInField(Vector3 pos, string buildingId = "")
    {
        popup.HidePopup();
        tempBuildingGO = Singleton<GridController>.Instance.AddBuilding(building, 
            buildingId, 
            (int)Math.Round(pos.x, 0), 
            (int)Math.Round(pos.y, 0),
            false,
            false);
        bc = tempBuildingGO.GetComponent<BuildingController>();
        bc.StartMovingBuilding(true);
    }
}

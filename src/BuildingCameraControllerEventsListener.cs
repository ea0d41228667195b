/*
 * Raises a tapped productive building onto the "UI" sorting layer and centres the camera on it,
 * then returns raised buildings to the "Minigame" layer when the building is untapped or a popup
 * closes. Start waits until initialization reports ready before subscribing to the building and
 * popup events. buildingsGroup holds the sorting groups that were raised, so the next restore can
 * put them back. Popups carrying a SpeedUpPopupController get special handling: closing one does
 * not restore layers, and showing one sets a camera flag after a short delay.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using static BuildingEventsManager;

public class BuildingCameraControllerEventsListener : MonoBehaviour
{
    private List<SortingGroup> buildingsGroup;
    // Start is called before the first frame update
    private IEnumerator Start()
    {
        // Yields once per frame until the initialization manager is ready, so no handler is
        // subscribed before then.
        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }
        Singleton<BuildingEventsManager>.Instance.OnProductiveBuildingTapped += MoveCameraToCenterBuilding;
        Singleton<BuildingEventsManager>.Instance.OnProductiveBuildingUntapped += ChangeBuildingLayerToMinigame;

        PopupBaseController.OnPopupToggling += PopupBaseController_OnPopupToggling;
        PopupBaseController.OnPopupClose += PopupBaseController_OnPopupClose;

        // Created in the same frame as the subscriptions, with no yield in between, so it exists
        // before any handler can run.
        buildingsGroup = new List<SortingGroup>();
    }

    private void PopupBaseController_OnPopupClose(GameObject go)
    {
        // Closing the speed-up popup must not drop the tapped building back to its normal layer.
        if (go.GetComponent<SpeedUpPopupController>() != null)
            return;

        ChangeBuildingLayerToMinigame();
    }

    private void PopupBaseController_OnPopupToggling(bool isShowing, GameObject popupGO)
    {
        // The flag is set 0.1 seconds after the speed-up popup appears rather than at once.
        if (isShowing && popupGO.GetComponent<SpeedUpPopupController>() != null)
            Invoke("WaitABitToBeAbleToCloseSpeedUp", 0.1f);
    }

    private void WaitABitToBeAbleToCloseSpeedUp()
    {
        DragCameraController.closeAnyAnnoyingStuff = true;
    }

    private void MoveCameraToCenterBuilding(string buildingId, string instanceId, Transform triggerTransform)
    {
        // The speed-up popup is closed before the next building is focused.
        PopupHelper.CloseSpeedUpPopup();
        ChangeBuildingLayerToUI(triggerTransform);
        // Searches upward starting at the trigger's parent to find the building that owns the
        // trigger. If no controller is found, the building definition is looked up by id in the
        // game data instead.
        BuildingController bc = triggerTransform.parent.GetComponentInParent<BuildingController>();
        Vector3 _position = triggerTransform.position;
        Building building = null;
        if (bc != null)
            building = bc.building;
        else
            building = Singleton<DAO>.Instance.data.Elements.Building.FirstOrDefault(x => x.id == buildingId);

        // Applies the per-building camera offset from the data. For example, a trigger at (4, 2)
        // with offsets (0, 1.5) centres the camera on (4, 3.5). With no building found, it centres
        // on the trigger itself.
        if(building != null)
        {
            _position.x += building.onClickCameraOffset_x;
            _position.y += building.onClickCameraOffset_y;
        }
        Jalvinix.Common.CameraHelper.CenterCameraToPosition(_position);
    }

    private void ChangeBuildingLayerToUI(Transform triggerTransform)
    {
        // Restores any previously raised building first, so afterwards the list holds only this
        // one group.
        ChangeBuildingLayerToMinigame();
        SortingGroup sg = triggerTransform.GetComponentInParent<SortingGroup>();
        sg.sortingLayerName = "UI";
        sg.sortingOrder = 0;
        buildingsGroup.Add(sg);
    }

    private void ChangeBuildingLayerToMinigame(string buildingId,string intanceId)
    {
        PopupHelper.CloseSpeedUpPopup();
        ChangeBuildingLayerToMinigame();
    }

    /// <summary>
    /// Moves every raised group back to layer "Minigame" with order 3, then empties the list.
    /// Groups destroyed since they were raised compare equal to null in Unity and are skipped.
    /// </summary>
    private void ChangeBuildingLayerToMinigame()
    {
        if (buildingsGroup.Count == 0)
            return;
        for (int i = 0; i < buildingsGroup.Count; i++)
        {
            if(buildingsGroup[i] != null)
            {
                buildingsGroup[i].sortingLayerName = "Minigame";
                buildingsGroup[i].sortingOrder = 3;
            }
        }
        buildingsGroup.Clear();
    }

    private void OnDestroy()
    {
        PopupBaseController.OnPopupToggling -= PopupBaseController_OnPopupToggling;
        PopupBaseController.OnPopupClose -= PopupBaseController_OnPopupClose;
        // The events manager singleton may already be gone during teardown, so it is checked
        // before unsubscribing.
        if (Singleton<BuildingEventsManager>.Instance != null)
        {
            Singleton<BuildingEventsManager>.Instance.OnProductiveBuildingTapped -= MoveCameraToCenterBuilding;
            Singleton<BuildingEventsManager>.Instance.OnProductiveBuildingUntapped -= ChangeBuildingLayerToMinigame;
        }
    }
}

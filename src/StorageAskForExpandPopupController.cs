using System.Collections;

public class StorageAskForExpandPopupController : PopupBaseController {

	#region Class Members

	private StoragePopupController spc;

	#endregion

	#region Lifecycle Methods

	/// <summary>
	/// Waits for initialization before subscribing and looking up the storage popup.
	/// </summary>
	private IEnumerator Start() {

		while (!InitializationManager.Instance.IsReady()) {
			yield return null;
		}

		PlayerManager.Instance.OnStorageComplete += PlayerManager_OnStorageComplete;
		spc = PopupManager.Instance.GetPopup("SparkStoragePopup").GetComponent<StoragePopupController>();

	}

	#endregion

	#region Listener Methods

	public void GoToStorage() {
		spc.OpenStorageUpgradePopup();
		// Reuses the storage popup's building and instance so the tap targets that building; with no
		// storage building set yet (none placed) there is nothing to tap.
		if (spc.buildingController != null)
			BuildingEventsManager.Instance.TriggerProductiveBuildingTap(spc.building.id, spc._instanceId, spc.buildingController.assetContainer.transform);

		HidePopup();
	}

	/// <summary>
	/// Shown every time storage reports full; the amounts and id are not used.
	/// </summary>
	private void PlayerManager_OnStorageComplete(int storageAmount, int actualAmount, string storageId) {

		ShowPopup();
	}

	#endregion

}

/*
 * Drives the tutorial once the grid is placed, unless the tutorial is already done. Init
 * subscribes to many gameplay events, indexes the step definitions by step number and runs step 1.
 * Some steps are carried out directly by this class: a message, a camera glide, spawning a
 * building or products, or closing a popup. The other steps wait for a matching player action
 * reported through one of the events. Either way TutorialManager is told to advance, and the
 * player's step-change event leads back into CheckTutorialStep for the new step. Once the manager
 * reports the tutorial done, every subscription is removed. Each handler finds the current step by
 * the player's saved step number.
 */
using Jalvinix.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopupController : PopupBaseController {
	[SerializeField]
	Transform CharacterTransform;
	[SerializeField]
	Text title;
	[SerializeField]
	Text message;
	[SerializeField]
	GameObject tappyHand;
	[SerializeField]
	float tappyHandWaitTime = 1.1f;

	/// <summary>
	/// Building instance id mapped to its data; searched by building id to find the instance a step
	/// refers to.
	/// </summary>
	Dictionary<string, BuildingData> buildingData = new Dictionary<string, BuildingData>();
	/// <summary>
	/// Set by GlideCamera and consumed on camera arrival, so only the tutorial's own glide advances
	/// a CAMERA_MOVE step.
	/// </summary>
	bool tutorialGlide;
	/// <summary>
	/// Asset id of the character currently shown; ShowTutorialMessage uses it to skip rebuilding
	/// the same character.
	/// </summary>
	string assetUI;

	Dictionary<int, TutorialStep> tutorialStepsMap;

	void Awake () {
		// Setup waits until the grid has been placed.
		Singleton<GridController>.Instance.OnGridPlaced += Init;
	}

	void Init () {
		if (Singleton<TutorialManager>.Instance.IsDone()) {
			return;
		}
		Singleton<PlayerManager>.Instance.OnChangeInStepTutorial += PlayerManager_Instance_OnChangeInStepTutorial;
		CameraHelper.OnMoveCameraOver += Jalvinix_Common_CameraHelper_OnMoveCameraOver;
		ClickBuildingController.OnBuildingOpen += ClickBuildingController_OnBuildingOpen;
		BuildingController.OnBuildingCollectItem += BuildingController_OnBuildingCollectItem;
		SimpleOrdersPopupController.OnOrderCompleted += SimpleOrdersPopupController_OnOrderCompleted;
		PopupBaseController.OnPopupToggling += PopupBaseController_OnPopupToggling;
		UIBuildingController.OnbuildingSeleccted += CheckButtonPress;
		OpenPopupButtonController.OnButtonPress += CheckButtonPress;
		PlaceBuildingController.OnClickOption += CheckButtonPress;
		ItemDropOffAreaController.OnItemDropOff += CheckDropOff;
		buildingData = Singleton<PlayerManager>.Instance.GetAllBuildingData();

		tutorialStepsMap = new Dictionary<int, TutorialStep>();
		for (int i = 0; i < Singleton<DAO>.Instance.data.Tutorial.TutorialStep.Count; i++) {
			// Dictionary.Add throws if two definitions share a step number.
			tutorialStepsMap.Add(Singleton<DAO>.Instance.data.Tutorial.TutorialStep[i].step, Singleton<DAO>.Instance.data.Tutorial.TutorialStep[i]);
		}

		CheckTutorialStep(1);
	}

	void CheckDropOff (int index) {
		TutorialStep step = Singleton<DAO>.Instance.data.Tutorial.TutorialStep.FirstOrDefault(x => x.step == Singleton<PlayerManager>.Instance.GetTutorialStep());
		// Any drop-off advances the tutorial while the current step is CREATE_PRODUCT.
		if (step.action == "CREATE_PRODUCT") {
			Singleton<TutorialManager>.Instance.AdvanceTutorialStep();
		}
	}

	/// <summary>
	/// Shared by three button events; the step advances only when the pressed object's name equals
	/// param_1.
	/// </summary>
	void CheckButtonPress (GameObject go) {
		TutorialStep step = Singleton<DAO>.Instance.data.Tutorial.TutorialStep.FirstOrDefault(x => x.step == Singleton<PlayerManager>.Instance.GetTutorialStep());
		if (step.action == "CLICK_BUTTON") {
			if (go.name == step.param_1) {
				Singleton<TutorialManager>.Instance.AdvanceTutorialStep();
			}
		}
	}

	void PopupBaseController_OnPopupToggling (bool isShowing, GameObject go) {
		TutorialStep step = Singleton<DAO>.Instance.data.Tutorial.TutorialStep.FirstOrDefault(x => x.step == Singleton<PlayerManager>.Instance.GetTutorialStep());
		if (!isShowing) {
			if (tappyHand != null) {
				tappyHand.SetActive(false);
			}
			// Hiding any popup also cancels a pending tapping-hand coroutine.
			StopAllCoroutines();
			if (step.action == "CLOSE_POPUP") {
				if (step.param_1 == go.name) {
					Singleton<TutorialManager>.Instance.AdvanceTutorialStep();
				}
			}
		}
		else {
			// Showing any popup advances an OPEN_POPUP step, with no name check, unlike
			// CLOSE_POPUP.
			if (step.action == "OPEN_POPUP") {
				Singleton<TutorialManager>.Instance.AdvanceTutorialStep();
			}
		}
	}

	void SimpleOrdersPopupController_OnOrderCompleted () {
		TutorialStep step = Singleton<DAO>.Instance.data.Tutorial.TutorialStep.FirstOrDefault(x => x.step == Singleton<PlayerManager>.Instance.GetTutorialStep());
		if (step.action == "SEND_ORDER") {
			Singleton<TutorialManager>.Instance.AdvanceTutorialStep();
		}
	}

	void BuildingController_OnBuildingCollectItem () {
		TutorialStep step = Singleton<DAO>.Instance.data.Tutorial.TutorialStep.FirstOrDefault(x => x.step == Singleton<PlayerManager>.Instance.GetTutorialStep());
		if (step.action == "COLLECT_PRODUCTS") {
			Singleton<TutorialManager>.Instance.AdvanceTutorialStep();
		}
	}

	void ClickBuildingController_OnBuildingOpen () {
		TutorialStep step = Singleton<DAO>.Instance.data.Tutorial.TutorialStep.FirstOrDefault(x => x.step == Singleton<PlayerManager>.Instance.GetTutorialStep());
		if (step.action == "OPEN_BUILDING") {
			Singleton<TutorialManager>.Instance.AdvanceTutorialStep();
		}
	}

	void Jalvinix_Common_CameraHelper_OnMoveCameraOver () {
		TutorialStep step = Singleton<DAO>.Instance.data.Tutorial.TutorialStep.FirstOrDefault(x => x.step == Singleton<PlayerManager>.Instance.GetTutorialStep());
		if (step.action == "CAMERA_MOVE") {
			// Camera moves that GlideCamera did not start leave the step waiting.
			if (tutorialGlide) {
				Singleton<TutorialManager>.Instance.AdvanceTutorialStep();
				tutorialGlide = false;
			}
		}
	}

	void PlayerManager_Instance_OnChangeInStepTutorial (int currentStep) {
		// Once done, every subscription made in Init is removed, so later events no longer touch
		// the tutorial.
		if (Singleton<TutorialManager>.Instance.IsDone()) {
			Singleton<PlayerManager>.Instance.OnChangeInStepTutorial -= PlayerManager_Instance_OnChangeInStepTutorial;
			CameraHelper.OnMoveCameraOver -= Jalvinix_Common_CameraHelper_OnMoveCameraOver;
			ClickBuildingController.OnBuildingOpen -= ClickBuildingController_OnBuildingOpen;
			BuildingController.OnBuildingCollectItem -= BuildingController_OnBuildingCollectItem;
			SimpleOrdersPopupController.OnOrderCompleted -= SimpleOrdersPopupController_OnOrderCompleted;
			PopupBaseController.OnPopupToggling -= PopupBaseController_OnPopupToggling;
			UIBuildingController.OnbuildingSeleccted -= CheckButtonPress;
			OpenPopupButtonController.OnButtonPress -= CheckButtonPress;
			PlaceBuildingController.OnClickOption -= CheckButtonPress;
			ItemDropOffAreaController.OnItemDropOff -= CheckDropOff;
		}
		else {
			CheckTutorialStep(currentStep);
		}
	}

	void CheckTutorialStep (int step) {
		TutorialStep tutorial = Singleton<DAO>.Instance.data.Tutorial.TutorialStep.FirstOrDefault(x => x.step == step);

		// The analytics id is read from the map, while the action comes from a search of the same
		// list; both are keyed by step number.
		if (!string.IsNullOrEmpty(tutorialStepsMap[step].analyticsId)) {
			AnalyticsManager.ReportTutorialStep(tutorialStepsMap[step].analyticsId);
		}
		// Actions not listed here, such as CLICK_BUTTON or SEND_ORDER, do nothing at this point
		// and wait for their event handlers.
		switch (tutorial.action) {
			case "MESSAGE":
				ShowTutorialMessage(tutorial);
				break;
			case "CAMERA_MOVE":
				GlideCamera(tutorial);
				break;
			case "SPAWN_BUILDING":
				SpawnBuilding(tutorial);
				break;
			case "SPAWN_PRODUCTS":
				SpawnProducts(tutorial);
				break;
			case "ACTION_CLOSE_POPUP":
				ActionClosePopup(tutorial);
				break;
		}
		// The tutorial is marked done as soon as the last step is reached, whatever that step's
		// action is.
		if (tutorial.step == Singleton<TutorialManager>.Instance.GetLastTutorialStep().step) {
			Singleton<TutorialManager>.Instance.MarkTutorialDone();
		}
	}

	void SpawnProducts (TutorialStep tutorial) {
		string instance = buildingData.FirstOrDefault(x => x.Value.building_id == tutorial.param_1).Key;
		// The product is added to slot 0 of the first instance of the building with a timestamp
		// ten seconds in the past, then moved to a capacity slot, and the building's timer is
		// started.
		Singleton<PlayerManager>.Instance.AddThingToSlot(instance, 0, tutorial.param_2, ThingType.TOY.ToString(), DateTime.Now.AddSeconds(-10));
		Singleton<PlayerManager>.Instance.MoveToCapacitySlot(instance, 0, true);
		Singleton<BuildingManager>.Instance.GetBuildingController(instance).StartTimer();
		Singleton<TutorialManager>.Instance.AdvanceTutorialStep();
	}

	void SpawnBuilding (TutorialStep tutorial) {
		Grid gridPosition = Singleton<DAO>.Instance.data.Minigame.Grid.FirstOrDefault(x => x.middle == tutorial.param_1);
		Building build = Singleton<DAO>.Instance.data.Elements.Building.FirstOrDefault(x => x.id == tutorial.param_1);
		string instance = buildingData.FirstOrDefault(x => x.Value.building_id == tutorial.param_1).Key;
		// The construction time is set ten seconds in the past before the building is placed at
		// the grid cell whose middle matches param_1.
		Singleton<PlayerManager>.Instance.UpdateBuildingConstructionTimeToShowAsGift(instance, DateTime.Now.AddSeconds(-10));
		Singleton<GridController>.Instance.AddBuilding(build, instance, gridPosition.pos_x, gridPosition.pos_y, true);
		Singleton<TutorialManager>.Instance.AdvanceTutorialStep();
	}

	public void ShowTutorialMessage (TutorialStep tutorial) {
		title.text = Singleton<LocalizationManager>.Instance.GetLocalizationText(tutorial.param_2);
		message.text = Singleton<LocalizationManager>.Instance.GetLocalizationText(tutorial.param_3);
		// The character is rebuilt only when the step asks for a different asset.
		if (assetUI != tutorial.param_1) {
			Utils.RemoveAllChildren(CharacterTransform);
			AssetHelper.InstantiateAsset(tutorial.param_1, CharacterTransform);
			assetUI = tutorial.param_1;
		}
		ShowPopup();
		// Advances right after showing, so the next step runs while this message is still on
		// screen.
		Singleton<TutorialManager>.Instance.AdvanceTutorialStep();
		StartCoroutine(WaitToShowTappyHand());
	}

	private IEnumerator WaitToShowTappyHand () {
		if (tappyHand == null) {
			yield break;
		}
		yield return new WaitForSeconds(tappyHandWaitTime);
		tappyHand.SetActive(true);
	}

	void GlideCamera (TutorialStep tutorial) {
		// param_1 must be a BuildingType name (Enum.Parse throws otherwise), and First throws if
		// no instance of that type exists.
		string building_instance_id = Singleton<BuildingManager>.Instance.GetBuildingInstanceIdsByType((BuildingType) Enum.Parse(typeof(BuildingType), tutorial.param_1)).First();
		Building build = Singleton<DAO>.Instance.data.Elements.Building.FirstOrDefault(x => x.id == tutorial.param_2);
		if (build != null) {
			Vector3 newPosition = Singleton<BuildingManager>.Instance.GetBuildingController(building_instance_id).transform.position;
			// The target is shifted by half the building size, right along x and down along y.
			newPosition.x = newPosition.x + build.size_x / 2;
			newPosition.y = newPosition.y - build.size_y / 2;
			// Set before centering so the arrival handler sees it.
			tutorialGlide = true;
			CameraHelper.CenterCameraToPosition(newPosition);
		}
	}

	void ActionClosePopup (TutorialStep tutorial) {
		// The popup named by param_1 is hidden and the step advances at once, without waiting for
		// a popup event.
		Singleton<PopupManager>.Instance.GetPopup(tutorial.param_1).GetComponent<PopupBaseController>().HidePopup();
		Singleton<TutorialManager>.Instance.AdvanceTutorialStep();
	}
}

/*
 * Lets the player drag a building across a whole-unit grid with the mouse. While dragging, the
 * building is tinted green over free tiles and red over occupied ones. Mouse events call
 * StartInteraction, OnDragging and OnStopDragging. The static moving flag is shared by every
 * instance and gates drag and release, so only a started interaction moves anything. On release, a
 * building not yet placed is only marked pre-placed. A placed building goes through PlaceBuilding,
 * which either returns it to originalPosition or registers it again at its new tiles with
 * PlayerManager. Two static events report when a drag begins and ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SnapToGridController : MonoBehaviour 
{
	public static bool moving=false;
	/// <summary>
	/// Passed as both velocity arguments to CameraHelper.MoveCameraAlongBorders on every drag step.
	/// </summary>
	public float cameraVelocity = 0.25f;

	private Camera mainCamera;
	private GameObject copy;
	private SpriteRenderer[] sps;
	private Color green;
	private Color red;

	private BuildingController buildingController;

	private Vector3 originalPosition;

	private bool initialized = false;
	private bool forcedInteraction = false;
	private bool tinted = false;

	/// <summary>
	/// Only a rounded mouse position of exactly (9999, 9999) would match this start value, so the
	/// first drag step moves the building.
	/// </summary>
	private Vector3 lastPoint = new Vector3(9999,9999,9999);

	public delegate void StartDraggingGrid();
	public delegate void StoptDraggingGrid();

	public static event StartDraggingGrid OnStartDraggingGrid;
	public static event StoptDraggingGrid OnStoptDraggingGrid;

	private void Init() {
		mainCamera = Camera.main;

		green = new Color(0f, 120f, 0f);
		red = new Color(120f, 0f, 0f);

		buildingController = GetComponent<BuildingController> ();
		initialized = true;
	}
	private void Start() {
		Init ();
	}

	void OnMouseDown () {
		// A building that is already placed ignores the press; only one not yet placed starts an
		// interaction from a mouse press.
		if (buildingController.IsBuildingPlaced()) return;
		StartInteraction ();
	}

	void OnMouseDrag () {		
		if (!moving) return;
		OnDragging ();
	}

	void OnMouseUp () {
		if (!moving) return;
		OnStopDragging ();

	}

	public void PrePlacement() {
		buildingController.MarkBuildingAsPrePlaced ();
	}


	private void ChangeColor(SpriteRenderer[] sps, Color color) {
		if (sps.Length > 0) {
			foreach (var sp in sps) {
				if (sp != null) sp.color = color;
			}
		}
	}

	/// <summary>
	/// Restores per-sprite colors keyed by GameObject name. Sprites without an entry keep their
	/// current tint.
	/// </summary>
	private void ChangeColor(SpriteRenderer[] sps, Dictionary<string, Color> colors) {
		if (sps.Length > 0) {
			foreach (var sp in sps) {
				if (sp != null && colors.ContainsKey(sp.gameObject.name)) sp.color = colors[sp.gameObject.name];
			}
		}
	}

	public void StartInteraction(bool forced = false) {
		// Covers StartInteraction being called before Start has run.
		if (!initialized) Init ();

		// The start event fires even when the move is refused just below.
		if (OnStartDraggingGrid != null) OnStartDraggingGrid ();
		forcedInteraction = forced;
		// Without forced, an unmovable building stops here with moving still false, so its drag
		// and release events are ignored.
		if (!buildingController.CanBeMoved() && !forcedInteraction)
			return;

		moving = true;
		gameObject.tag = "movable";

		// The green tint is applied on the first interaction only. On later ones the cached
		// renderers keep the colors StopInteraction restored until the first drag step repaints
		// them.
		if (!tinted) {
			sps = GetComponentsInChildren<SpriteRenderer>();
			if (sps.Length > 0) {
				ChangeColor(sps, green);
			}
			tinted = true;
		}

		// Recorded so PlaceBuilding can send the building back here, and so overlap at the
		// starting spot isn't painted red.
		originalPosition = transform.position;
	}

	public void StopInteraction() {
		moving = false;

		if (OnStoptDraggingGrid != null) OnStoptDraggingGrid ();

		//Reset Tint
		gameObject.tag = "building";

		// Renderers are fetched here if no interaction has cached them yet.
		if (sps == null || sps.Length == 0) sps = GetComponentsInChildren<SpriteRenderer>();
		ChangeColor(sps, buildingController.originalColors);

		// Ending a drag also switches the main game out of edit mode.
		Singleton<MainGameController>.Instance.editMode = false;
		buildingController.StopMovingBuilding ();
		forcedInteraction = false;
	}

	public void OnDragging() {
		// If the building becomes unmovable mid-drag, the interaction ends where the building
		// stands.
		if (!buildingController.CanBeMoved() && !forcedInteraction) {
			StopInteraction();
			return;
		}

		var p = GetMousePosition();
		// Skips the move, camera and tint work while the rounded position is unchanged.
		if(p == lastPoint) return;
		lastPoint = p;
		lastPoint.z = lastPoint.y;
		
		transform.position = p;
		Jalvinix.Common.CameraHelper.MoveCameraAlongBorders (transform.position, cameraVelocity, cameraVelocity);
		CheckAndPaintSpriteInRedIfSomethingIsBeneath ();

		AdjustUIFollowerItemIfAny ();
	}

	private void AdjustUIFollowerItemIfAny() {
		if (buildingController == null) return;
		if (buildingController.timerUIGO == null) return;
		UIObjectFollowWorldObjectBehaviour uiObjectFollow = buildingController.timerUIGO.GetComponent<UIObjectFollowWorldObjectBehaviour>();
		if (uiObjectFollow == null) return;
		
		uiObjectFollow.UpdatePositionToFollow(buildingController.timerPositionReference.position);
	}

	/// <summary>
	/// Returns true when PlayerManager reports something on the building's tiles, given this
	/// building's id. Normally a position equal to originalPosition never counts as overlapping, so
	/// a placed building isn't red at its own spot. With firstPlacement, any reported overlap
	/// counts.
	/// </summary>
	public bool CheckAndPaintSpriteInRedIfSomethingIsBeneath(bool firstPlacement=false) {
		bool overTheLimits = false;
		
		if (sps == null || sps.Length == 0) {
			sps = GetComponentsInChildren<SpriteRenderer>();
		}

		if (sps.Length > 0) {
			overTheLimits = false;
			if (firstPlacement)
			{
				if (
					Singleton<PlayerManager>.Instance.IsSomethingOnTheTile(BuildingHelper.GetPositionsForObject(this.gameObject, transform.position), buildingController.GetBuildingId())
				)
				{
					overTheLimits = true;
				}
			} else {
				if (
					Singleton<PlayerManager>.Instance.IsSomethingOnTheTile(BuildingHelper.GetPositionsForObject(this.gameObject, transform.position), buildingController.GetBuildingId()) 
					&& transform.position != this.originalPosition
				)
				{
					overTheLimits = true;					
				}
			}
			if (overTheLimits) {
				ChangeColor(sps, red);
			} else {
				ChangeColor(sps, green);
			}
		}
		return overTheLimits;
	}

	public void OnStopDragging() {
		if (!buildingController.CanBeMoved() && !forcedInteraction) {
			StopInteraction();
			return;
		}

		// An unplaced building is only marked pre-placed and moving stays true, so it can keep
		// being dragged.
		if (!buildingController.IsBuildingPlaced()) {
			PrePlacement ();
		} else {
			PlaceBuilding ();
		}
	}

	public void PlaceBuilding() {		
		// Tiles for the current position, taken before StopInteraction and the registry changes
		// below.
		var positions = BuildingHelper.GetPositionsForObject (this.gameObject);
		
		if (Singleton<PlayerManager>.Instance.IsSomethingOnTheTile(positions, buildingController.GetBuildingId()))
		{
			// The target is occupied, so the building snaps back to where the interaction began.
			transform.position = this.originalPosition;
			
			StopInteraction();
		}
		else
		{
			StopInteraction();
			// Clears what is registered at the new tiles and, for an already-placed building, at
			// its old tiles. The building is then added again at positions, and the returned
			// instance id goes back to the building controller.
			Singleton<PlayerManager>.Instance.RemoveBuilding(BuildingHelper.GetPositionsForObject(this.gameObject, transform.position));
			
			
			if (buildingController.IsBuildingPlaced())
			{
				Singleton<PlayerManager>.Instance.RemoveBuilding(BuildingHelper.GetPositionsForObject(this.gameObject, originalPosition));
			}
			string instanceId = Singleton<PlayerManager>.Instance.AddNewBuilding (buildingController.GetBuildingId(), positions, buildingController.IsBuildingPlaced());
			buildingController.AddInstanceId(instanceId);
		}
	}
	
	private Vector3 GetMousePosition()
	{
		// Rounds to whole world units and copies y into z. For example, a mouse at (3.6, -1.2)
		// gives (4, -1, -1), and Math.Round's default to-even rule turns 2.5 into 2.
		Vector3 mousePos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		mousePos.x = (int)Math.Round(mousePos.x, 0);
		mousePos.y = (int)Math.Round(mousePos.y, 0);
		mousePos.z = mousePos.y;
		return (mousePos);
	}
	
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static GameWorld;

// GridScene's building parts: the map with the camera's pan and zoom, the building popups, the HUD build button
// and the build menu (the grid, its prefabs and the shared popups come from GameWorld).
public static class BuildingsScene
{
    static GameObject button;

    public static GridController Map()
    {
        GridController grid = Grid();
        Camera cam = Camera.main;
        if (cam.GetComponent<DragCameraController>() == null)
        {
            cam.gameObject.AddComponent<DragCameraController>();
            cam.gameObject.AddComponent<PinchZoom>();
        }
        Popup<BuyTerrainPopup>("BuyTerrainPopup", (p, t) => Set(Wire(p, t, "grid", "buyTerrain", "disabledBuy"), "prefabItem", RequiredRow()));
        Popup<BuildingBlockedPopupController>("BuildBlockedPopup", (p, t) => Wire(p, t, "message", "assetContainer", "levelText"));
        CloseAll();
        return grid;
    }

    // The HUD's build button (it opens the build menu and wears the "can build" bubble) and the build menu.
    public static GameObject BuildButton()
    {
        Map();
        Popup<BuildingsPopupController>("BuildingsPopup", (p, t) =>
        {
            UIBuildingController ui = Prefab<UIBuildingController>("UIBuilding", "nameText", "nameLocked", "description", "cost", "builtAmount",
                "completedBuiltAmount", "completedNameText", "completedDescription", "UnlockedAtLevel", "asset", "lockedIcon", "CommonGroup",
                "UnlockedGroup", "LockedGroup", "CompletedGroup", "currencyIcon", "costContainer", "LevelToUnlockNext");
            Set(ui, "canvasGroup", ui.gameObject.AddComponent<CanvasGroup>(), "BackgroundImage", ui.gameObject.AddComponent<Image>());
            Set(Wire(p, t, "grid"), "uiBuilding", ui.gameObject);
        });
        if (button == null)
        {
            button = Spawn<OpenPopupButtonController>("BuildButton", b => Set(b.gameObject.AddComponent<AmountOfBuildingsToBuildController>(),
                "bubbleNotificationContainer", Go("Bubble", b.transform), "inGameNotificationProxy", b.gameObject.AddComponent<InGameNotificationBubbleProxy>())).gameObject;
            EngineHost.Run(2);
        }
        return button;
    }

    public static BuildingsPopupController Menu
    {
        get { return Popup<BuildingsPopupController>("BuildingsPopup"); }
    }

    // The engine's mouse message (OnMouseDown, OnMouseDrag, ...) to every script on the collider's object.
    public static void Mouse(Component c, string message)
    {
        foreach (MonoBehaviour mb in c.GetComponentsInChildren<MonoBehaviour>(true).Where(x => x.gameObject == c.gameObject))
        {
            MethodInfo m = mb.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic);
            if (m != null)
                m.Invoke(mb, null);
        }
        EngineHost.Run(2);
    }

    // The pointer over the centre of a grid cell.
    public static void Point(int x, int y)
    {
        Vector3 v = Camera.main.WorldToViewportPoint(new Vector3(x, y, 0));
        Input.mousePosition = new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
    }

    public static string Cell(int x, int y)
    {
        PlayerManager pm = PlayerManager.Instance;
        return pm.GetGridForFactory(pm.GetCurrentFactory()).columnPositionAndContent[x][y];
    }

    // A free (or taken) cell near the camera's centre, away from the screen borders (a drag there doesn't pan).
    public static Vector2 FreeCell(bool free = true)
    {
        Vector3 c = Camera.main.transform.position;
        for (int dy = -3; dy <= 3; dy++)
            for (int dx = -1; dx <= 1; dx++)
            {
                int x = (int)Math.Round(c.x) + dx, y = (int)Math.Round(c.y) + dy;
                if (x >= 0 && x <= GridController.gridMaxX && y >= 0 && y < GridController.gridMaxY && (Cell(x, y) == "") == free)
                    return new Vector2(x, y);
            }
        throw new InvalidOperationException("no such cell near the camera");
    }

    // The prefab's long press calls the building's handlers.
    static void Hold(BuildingController bc)
    {
        LongPressSpriteController lp = bc.GetComponent<LongPressSpriteController>();
        if (lp == null || !wired.Add(lp))
            return;
        lp.onLongPressStarted.AddListener(bc.OnLongPressStarted);
        lp.onLongPressTriggered.AddListener(bc.OnLongPress);
        lp.onLongPressCanceled.AddListener(bc.CancelLongPress);
    }

    static readonly HashSet<LongPressSpriteController> wired = new HashSet<LongPressSpriteController>();

    // The player presses a building (unless the finger is already down), drags it to a cell and lets go.
    public static void Drag(BuildingController bc, Vector2 cell, bool press = true)
    {
        Hold(bc);
        if (press)
            Mouse(bc, "OnMouseDown");
        Point((int)cell.x, (int)cell.y);
        Mouse(bc, "OnMouseDrag");
        Mouse(bc, "OnMouseUp");
    }

    // Opens the build menu with the HUD button, shows the building's tab and picks the building.
    public static BuildingController Pick(string id)
    {
        BuildButton().GetComponent<OpenPopupButtonController>().OpenPopup("BuildingsPopup");
        EngineHost.Run(3);
        Menu.FilterList(DAO.Instance.data.Elements.Building.First(x => x.id == id).type);
        Menu.GetComponentsInChildren<UIBuildingController>().First(x => x.name.StartsWith(id + "_")).SelectBuilding();
        EngineHost.RunFor(0.5f);
        return Buildings().Single(x => !x.IsBuildingPlaced());
    }

    public static void Tick(BuildingController bc)
    {
        Mouse(Get<GameObject>(bc, "yesOptionGO").GetComponent<PlaceBuildingController>(), "OnMouseDown");
    }

    public static BuildingController Place(string id)
    {
        BuildingController bc = Pick(id);
        Drag(bc, FreeCell());
        Tick(bc);
        return bc;
    }

    public static BuildingController[] Buildings()
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(BuildingController)).Cast<BuildingController>().ToArray();
    }

    public static BuildingController Find(string id)
    {
        return Buildings().First(x => x.building.id == id);
    }

    // The finger held on a placed building until the long press fires.
    public static void LongPress(BuildingController bc)
    {
        Hold(bc);
        Mouse(bc, "OnMouseDown");
        EngineHost.RunFor(1.2f);
    }

    // Long press, release, and the "return to storage" option.
    public static void Store(BuildingController bc)
    {
        LongPress(bc);
        Mouse(bc, "OnMouseUp");
        Mouse(Get<GameObject>(bc, "yesOptionReturnGO").GetComponent<PlaceBuildingController>(), "OnMouseDown");
    }
}

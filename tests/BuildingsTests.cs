/*
 * Xunit facts that drive GridScene the way a player would, then check the game's state. Each test
 * readies the map through the BuildingsScene helpers, feeds mouse, touch or scroll input or calls
 * controllers directly, advances the engine with EngineHost.Run or RunFor, and asserts on coins,
 * PlayerManager counts, the current factory's grid cells, saved data and popup contents. All tests
 * work on the one PlayerManager and scene reached through GameWorld. So a test that changes shared
 * data puts it back in a finally block, and a test that places a fountain sends it back to storage
 * before it ends.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static BuildingsScene;
using static GameWorld;

// Buildings on the map (J04-J08, J23, J24), run as the player reaches them in GridScene.
public class BuildingsTests
{
    static PlayerManager Pm
    {
        get { return GameWorld.Player; }
    }

    static int Coins
    {
        get { return Pm.GetInGameCurrencyAmount("COIN"); }
    }

    // A player with one fountain more unlocked than placed, none in store, and the coins for one.
    static void AFountainToBuild()
    {
        Map();
        // Adding minus the stored count empties storage: with 2 stored this calls
        // AddBuildingStoredCount(-2) and leaves 0, so the next pick has to be paid for.
        Pm.AddBuildingStoredCount("fountain", -Pm.GetAmountOfThisBuildStored("fountain"));
        // 100 coins cover the fountain's price, which J06 expects to be 30.
        Pm.GiveInGameCurrency("COIN", 100);
    }

    /// <summary>
    /// Truncates the building's position to a column and a row and returns what the grid holds
    /// there; for a placed building that is its instance id.
    /// </summary>
    static string CellOf(BuildingController bc)
    {
        return Cell((int)bc.transform.position.x, (int)bc.transform.position.y);
    }

    [Fact]
    public void J04_TheGridIsBuiltAndTheCameraPansAndZoomsWithinItsBounds()
    {
        GridController grid = Map();
        // FreeCell accepts x up to gridMaxX but y only below gridMaxY, so with these values it
        // searches columns 0 to 11 and rows 0 to 11.
        Assert.Equal(11, GridController.gridMaxX);
        Assert.Equal(12, GridController.gridMaxY);
        Assert.NotNull(grid.transform.Find("Cube_11_11"));
        Assert.Contains(Buildings(), b => b.building.id == "blockedSpace");
        Assert.True(Get<GameObject>(grid, "NonViewableArea").transform.childCount > 0);

        Camera cam = Camera.main;
        cam.transform.position = new Vector3(5, 5, cam.transform.position.z);
        // Pixels per world unit: the orthographic camera shows 2 × orthographicSize units over the
        // screen's height, so a height of 1920 at size 5 would give 192.
        float unit = Screen.height / (2f * cam.orthographicSize);
        Input.mousePosition = new Vector3(540, 960, 0);
        // A frame with the button down before any move, so the drag starts from the centre point.
        Input.SetMouseButton(0, true);
        EngineHost.Run(1);
        Input.mousePosition = new Vector3(540 + unit, 960 + unit, 0); // the world follows the finger
        EngineHost.Run(1);
        // The pointer moved one unit right and up, so the camera goes one unit the other way, from
        // (5, 5) to (4, 4).
        Assert.Equal(new Vector3(4, 4, cam.transform.position.z), cam.transform.position);
        Input.mousePosition = new Vector3(540 + unit, 960 + 4 * unit, 0); // past the grid's bottom: not followed
        EngineHost.Run(1);
        // Following the extra three units would put the camera's y at 1; it must stay at 4.
        Assert.Equal(4f, cam.transform.position.y, 3);
        Input.SetMouseButton(0, false);
        EngineHost.Run(1);
        // Letting go and pressing again starts a new drag from where the pointer is now, so the
        // next move is measured from there.
        Input.SetMouseButton(0, true);
        EngineHost.Run(1);
        Input.mousePosition = new Vector3(540, 960 + 4 * unit, 0); // a pan along x only: no building opens under the finger
        EngineHost.Run(1);
        // The pointer moved one unit left with y unchanged, so only x changes, from 4 back to 5.
        Assert.Equal(new Vector3(5, 4, cam.transform.position.z), cam.transform.position);
        Assert.False(Buildings()[0].CanBeInteracted());
        Input.SetMouseButton(0, false);
        EngineHost.Run(1);

        for (int i = 0; i < 8; i++)
        {
            Input.SetAxis("Mouse ScrollWheel", 1);
            EngineHost.Run(1);
        }
        Assert.Equal(10f, cam.orthographicSize);
        // The touches' earlier positions (position minus delta) were 500 and 580, 80 pixels apart;
        // now they are 400 and 680, 280 apart, so the fingers spread and after two frames the size
        // must be 2.
        Input.SetTouches(new Touch { position = new Vector2(400, 960), deltaPosition = new Vector2(-100, 0) },
            new Touch { position = new Vector2(680, 960), deltaPosition = new Vector2(100, 0) });
        EngineHost.Run(2);
        // With no touches set, later frames see no pinch.
        Input.SetTouches();
        Assert.Equal(2f, cam.orthographicSize);
        // Point and FreeCell depend on the camera, so the later tests get size 5 back.
        cam.orthographicSize = 5;

        // A culling object taken away (as on a scene change) is no longer called when the camera moves.
        GameObject culled = new GameObject("Culled");
        culled.AddComponent<AutoShowHideIfSeen>();
        // One frame lets the new object's script start, and the frame after Destroy lets the
        // removal go through, both before the camera moves.
        EngineHost.Run(1);
        UnityEngine.Object.Destroy(culled);
        EngineHost.Run(1);
        string error = null;
        // Keeps the text of any error that names the object; the handler is removed before the
        // camera goes back, so only the moved frame is watched.
        Action<string, string> log = (kind, text) => { if (kind == "Error" && text.Contains("Culled")) error = text; };
        EngineHost.LogMessage += log;
        cam.transform.position += new Vector3(0, 2, 0);
        EngineHost.Run(1);
        EngineHost.LogMessage -= log;
        cam.transform.position -= new Vector3(0, 2, 0);
        Assert.Null(error);
    }

    [Fact]
    public void J04_AFactorysGridIsFilledFromItsOwnRowsOnly()
    {
        Map();
        PlayerData player = Pm.player;
        string current = player.currentFactory;
        Factory second = new Factory { id = "FACTORY_0002" };
        global::Grid cell = new global::Grid { factory_id = second.id, pos_x = 0, pos_y = 0 };
        DAO.Instance.data.Areas.Factory.Add(second);
        DAO.Instance.data.Minigame.Grid.Add(cell);
        player.factories.Add(second.id, new FactoryData(second.id));
        player.currentFactory = second.id;
        try
        {
            Pm.InitGrid();
            // After InitGrid the new factory's grid must hold exactly one column with one empty
            // cell, so no rows of the original factory ended up in it.
            Assert.Equal(new[] { "" }, player.factories[second.id].columnPositionAndContent.Single().Value);
        }
        finally
        {
            player.currentFactory = current;
            player.factories.Remove(second.id);
            DAO.Instance.data.Areas.Factory.Remove(second);
            DAO.Instance.data.Minigame.Grid.Remove(cell);
            Pm.SavePlayer();
        }
    }

    [Fact]
    public void J05_TheBuildMenuListsBuildingsByTabWithTheirStateAndTheButtonCountsWhatCanBeBuilt()
    {
        GameObject button = BuildButton();
        // Unlocking the sawmill gives the PRODUCTION tab something to list; the finally block
        // removes it again.
        Pm.AddUnlockable("sawmill");
        try
        {
            button.SetActive(false);
            // Turning the button off and on, then running two frames, makes it count again with
            // the sawmill unlocked.
            button.SetActive(true);
            EngineHost.Run(2);
            int buildable = DAO.Instance.data.Elements.Building.Count(b => b.typeEnum == BuildingType.PRODUCTION && Pm.IsBuildingBeAbleToBeBuilt(b.id));
            Assert.Equal(buildable.ToString(), Get<Text>(button.GetComponent<InGameNotificationBubbleProxy>().bubbleController, "notificationText").text);

            button.GetComponent<OpenPopupButtonController>().OpenPopup("BuildingsPopup");
            EngineHost.Run(3);
            Menu.FilterList("PRODUCTION");
            // Passing true includes inactive entries, so the entries of hidden tabs are found too;
            // an entry's name is the building id, an underscore and its type.
            UIBuildingController[] entries = Menu.GetComponentsInChildren<UIBuildingController>(true);
            Assert.DoesNotContain(entries, e => e.name.StartsWith("mainBuilding") || e.name.StartsWith("blockedSpace"));
            UIBuildingController sawmill = entries.Single(e => e.name == "sawmill_PRODUCTION"),
                statue = entries.Single(e => e.name == "statue_DECORATION"), fountain = entries.Single(e => e.name == "fountain_DECORATION");
            Assert.True(sawmill.gameObject.activeSelf && !fountain.gameObject.activeSelf);
            // The text is placed over unlocked, for example "0/1" with none placed and one
            // unlocked.
            Assert.Equal(Pm.GetAmountOfThisBuildPlaced("sawmill") + "/" + Pm.GetUnlockedAmountForthis("sawmill"), Get<Text>(sawmill, "builtAmount").text);
            Assert.True(Get<GameObject>(sawmill, "UnlockedGroup").activeSelf);
            Assert.Equal("50", Get<Text>(sawmill, "cost").text);
            Assert.True(Get<GameObject>(statue, "CompletedGroup").activeSelf && !Get<GameObject>(statue, "UnlockedGroup").activeSelf);

            Menu.FilterList("DECORATION");
            Assert.True(fountain.gameObject.activeSelf && !sawmill.gameObject.activeSelf);

            // A build button taken away (as on a scene change) is no longer called when a building is placed.
            AmountOfBuildingsToBuildController gone = Spawn<AmountOfBuildingsToBuildController>("GoneButton", a => Set(a, "bubbleNotificationContainer",
                Go("Bubble", a.transform), "inGameNotificationProxy", a.gameObject.AddComponent<InGameNotificationBubbleProxy>()));
            EngineHost.Run(2);
            UnityEngine.Object.Destroy(gone.gameObject);
            EngineHost.Run(1);
            // Reads the private static OnBuildingPlaced delegate through reflection to see which
            // handlers it still holds.
            Delegate placed = (Delegate)typeof(BuildingController).GetField("OnBuildingPlaced", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // The cast to object makes this a plain reference comparison against the destroyed
            // component.
            Assert.DoesNotContain(placed.GetInvocationList(), d => d.Target == (object)gone);
        }
        finally
        {
            Pm.player.unlockedIds.Remove("sawmill");
            Menu.HidePopup();
            // Half a second of frames after HidePopup, as the tests allow after their other
            // popups, before the next test opens one.
            EngineHost.RunFor(0.5f);
        }
    }

    [Fact]
    public void J06_ABuildingPickedFromTheMenuIsPaidPlacedSavedAndRegistered_AStoredOneIsFree()
    {
        AFountainToBuild();
        int coins = Coins, placed = Pm.GetAmountOfThisBuildPlaced("fountain");
        BuildingController bc = Pick("fountain");
        // A taken cell: the tick must neither place the fountain nor charge for it.
        Drag(bc, FreeCell(false));
        Tick(bc);
        Assert.False(bc.IsBuildingPlaced());
        Assert.Equal(coins, Coins);

        Drag(bc, FreeCell());
        Tick(bc);
        string id = bc.GetBuildingId();
        Assert.True(bc.IsBuildingPlaced());
        Assert.Equal(coins - 30, Coins);
        Assert.Equal(placed + 1, Pm.GetAmountOfThisBuildPlaced("fountain"));
        Assert.Equal(id, CellOf(bc));
        Assert.Same(bc, BuildingManager.Instance.GetBuildingController(id));
        PlayerData saved = Saved();
        Assert.Equal("fountain", saved.buildingInstances[id].building_id);
        Assert.Equal(id, saved.factories[saved.currentFactory].columnPositionAndContent[(int)bc.transform.position.x][(int)bc.transform.position.y]);

        // Once stored, the fountain is placed again from storage, so no coins are taken and the
        // stored count drops back to 0.
        Store(bc);
        coins = Coins;
        BuildingController again = Place("fountain");
        Assert.True(again.IsBuildingPlaced());
        Assert.Equal(coins, Coins);
        Assert.Equal(0, Pm.GetAmountOfThisBuildStored("fountain"));
        Store(again);
    }

    [Fact]
    public void J07_APlacedBuildingMovesOnlyToFreeCells_ADecorationGoesBackToStorage()
    {
        AFountainToBuild();
        BuildingController bc = Place("fountain");
        string id = bc.GetBuildingId();
        Vector3 from = bc.transform.position;
        // The long press leaves the finger down and the building in move mode, which is why the
        // drags below pass press: false.
        LongPress(bc);
        Assert.True(SnapToGridController.moving);
        Drag(bc, FreeCell(false), false);
        // Dropped on a taken cell, the building returns to where it was and keeps its cell.
        Assert.Equal(from, bc.transform.position);
        Assert.Equal(id, CellOf(bc));

        LongPress(bc);
        Drag(bc, FreeCell(), false);
        Assert.NotEqual(from, bc.transform.position);
        Assert.Equal(id, CellOf(bc));
        // The move frees the old cell and writes the id into the new one.
        Assert.Equal("", Cell((int)from.x, (int)from.y));

        int stored = Pm.GetAmountOfThisBuildStored("fountain"), placed = Pm.GetAmountOfThisBuildPlaced("fountain");
        Vector3 at = bc.transform.position;
        Assert.True(Get<GameObject>(bc, "returnBuildingGO").activeSelf);
        // The return option shows for a decoration. Pressing it destroys the building, adds one to
        // storage, takes one off the placed count and clears its cell.
        Mouse(Get<GameObject>(bc, "yesOptionReturnGO").GetComponent<PlaceBuildingController>(), "OnMouseDown");
        // Compared with == rather than Assert.Null: a destroyed object is still a live reference,
        // and only the engine's equality reports it as null.
        Assert.True(bc == null);
        Assert.Equal(stored + 1, Pm.GetAmountOfThisBuildStored("fountain"));
        Assert.Equal(placed - 1, Pm.GetAmountOfThisBuildPlaced("fountain"));
        Assert.Equal("", Cell((int)at.x, (int)at.y));

        // A building two cells wide keeps its timer anchor in place however often it is moved.
        BuildingController workshop = Placed("workshop");
        EngineHost.Run(1);
        Transform cam = Camera.main.transform;
        Vector3 view = cam.position, anchor = workshop.timerPositionReference.position - workshop.transform.position;
        // Centring the camera on the workshop keeps the drag away from the screen borders, so
        // dragging moves the building and not the camera.
        cam.position = new Vector3(workshop.transform.position.x, workshop.transform.position.y, view.z);
        for (int i = 0; i < 2; i++)
        {
            LongPress(workshop);
            // Drops the workshop on its own position twice; the offset from the building to its
            // timer anchor must not drift.
            Drag(workshop, workshop.transform.position, false);
        }
        cam.position = view;
        Assert.Equal(anchor, workshop.timerPositionReference.position - workshop.transform.position);
    }

    [Fact]
    public void J08_ConstructionCountsDownSpeedsUpWithGemsAndTheBuildingOpensOnATap()
    {
        AFountainToBuild();
        Pm.GiveInGameCurrency("GEM", 5);
        BuildingController bc = Place("fountain");
        string id = bc.GetBuildingId();
        Assert.Equal(BuildingPhase.CONSTRUCTING, BuildingHelper.GetBuildingPhase(id));
        Assert.NotEqual("", bc.constructingTimer.countdownText.text);

        Tap(bc);
        EngineHost.RunFor(0.5f);
        SpeedUpPopupController popup = Popup<SpeedUpPopupController>("SpeedUpPopup");
        Assert.True(popup.IsVisible());
        Assert.Equal("1", Get<Text>(popup, "speedUpCostText").text);
        int gems = Pm.GetInGameCurrencyAmount("GEM"), built = Pm.GetActionCounter(ActionType.BUILD, "fountain");
        // Accepting takes one gem, removes the timer UI and makes the building ready to open.
        popup.OnYesButtonTap();
        EngineHost.RunFor(1f);
        Assert.Equal(gems - 1, Pm.GetInGameCurrencyAmount("GEM"));
        Assert.Null(bc.timerUIGO);
        Assert.Equal(BuildingPhase.READY_TO_OPEN, BuildingHelper.GetBuildingPhase(id));

        Tap(bc);
        // The second tap opens the building: it is marked redeemed and the BUILD action counter
        // for fountains goes up by one.
        Assert.True(Pm.GetBuildingData(id).redeemed);
        Assert.Equal(built + 1, Pm.GetActionCounter(ActionType.BUILD, "fountain"));
        Store(bc);
    }

    [Fact]
    public void J23_ClearingBlockedLandPaysItsRecipeAndFreesTheCell()
    {
        Map(); // a player past the tutorial (blocked land is inert until then)
        // Clearing the blocked land costs 50 coins, so with these the buy button shows and the
        // disabled one stays hidden.
        Pm.GiveInGameCurrency("COIN", 50);
        int coins = Coins;
        BuildingController tile = Find("blockedSpace");
        Vector3 at = tile.transform.position;
        Tap(tile);
        BuyTerrainPopup popup = Popup<BuyTerrainPopup>("BuyTerrainPopup");
        Assert.True(popup.IsVisible());
        Assert.True(Get<GameObject>(popup, "buyTerrain").activeSelf);
        Assert.False(Get<GameObject>(popup, "disabledBuy").activeSelf);

        popup.BuyTerrain();
        EngineHost.RunFor(0.5f);
        Assert.Equal(coins - 50, Coins);
        Assert.Equal("", Cell((int)at.x, (int)at.y));
        // Buying destroys the tile; as in J07, == lets the engine report the destroyed object as
        // null.
        Assert.True(tile == null);
    }

    [Fact]
    public void J24_ALockedBuildingShowsTheLevelItNeedsOnce()
    {
        Map();
        BuildingController statue = Find("statue");
        BuildingBlockedPopupController popup = Popup<BuildingBlockedPopupController>("BuildBlockedPopup");
        int level = Pm.player.level;
        // The statue needs level 5, so the level is capped at 4 here and restored in the finally
        // block.
        Pm.player.level = Math.Min(level, 4); // a player below the statue's level (orders and rewards may have levelled the player up)
        try
        {
            // Two rounds: each tap must show the same level, message and a single asset, so
            // opening the popup a second time does not add another asset next to the first.
            for (int i = 0; i < 2; i++)
            {
                Tap(statue);
                EngineHost.RunFor(0.6f);
                Assert.True(popup.IsVisible());
                Assert.Equal("5", Get<Text>(popup, "levelText").text);
                Assert.Equal("Reach level 5 to use this.", Get<Text>(popup, "message").text);
                Assert.Equal(1, Get<Transform>(popup, "assetContainer").childCount);
                Assert.Equal(statue.transform.position.x, Camera.main.transform.position.x, 3);
                popup.HidePopup();
                EngineHost.RunFor(0.5f);
            }
        }
        finally
        {
            Pm.player.level = level;
        }
    }
}

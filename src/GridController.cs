/*
 * Builds the current factory's minigame grid once initialization finishes: one cell for each slot
 * in the player's saved column layout, then the buildings and decorations stored in those slots,
 * then a border of non-viewable tiles around the grid. Cells are kept in a dictionary keyed "x_y",
 * so FreeSpace and UseSpace can switch a cell's used flag. AddBuilding raises OnGridObjectUsed,
 * and the matching cell marks itself used. The static gridMaxX and gridMaxY are measured while the
 * cells are built and then size the border. OnGridPlaced fires and IsReady turns true only after
 * all of this, and the player is saved last.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GridController : Singleton<GridController>
{
    #region Events
    public delegate void GridObjectUsed(int x, int y);
    /// <summary>
    /// Each GridObjectController subscribes in its Init, so only cells already created in Start
    /// hear buildings that are added later.
    /// </summary>
    public event GridObjectUsed OnGridObjectUsed;
    public delegate void GridPlaced();
    /// <summary>
    /// Raised once near the end of Start, just before ready is set.
    /// </summary>
    public event GridPlaced OnGridPlaced;
    #endregion
    #region Inspector

    [SerializeField]
    GameObject minigameBuilding;
    [SerializeField]
    Transform buildingsParent;
    [SerializeField]
    Transform decosParent;
    [SerializeField]
    GameObject GridObject;
    [SerializeField]
    GameObject NonViewableArea;
    #endregion

    #region Fields
    /// <summary>
    /// Stays false until Start has built the cells, the buildings and the border.
    /// </summary>
    bool ready;
    public bool IsReady()
    {
        return ready;
    }
    Dictionary<string, GameObject> gameObjectsLoaded = new Dictionary<string, GameObject>();
    /// <summary>
    /// Cell objects keyed "column_row", so column 3, row 2 is "3_2". FreeSpace and UseSpace look
    /// cells up here and do nothing for keys that are not present.
    /// </summary>
    Dictionary<string, GameObject> gridObjects = new Dictionary<string, GameObject>();

    /// <summary>
    /// Largest column key seen, which is the index of the last column.
    /// </summary>
    public static int gridMaxX
    {
        get;private set;
    }

    /// <summary>
    /// Length of the longest column, one more than its top row index, because it is taken after
    /// counter is incremented. A column with 5 slots gives 5.
    /// </summary>
    public static int gridMaxY
    {
        get;private set;
    }
    #endregion


    IEnumerator Start()
    {
        // Polls once per frame, so the PlayerManager and DAO calls below run only after
        // InitializationManager reports ready.
        while (!Singleton<InitializationManager>.Instance.IsReady())
            yield return null;

        Singleton<PlayerManager>.Instance.InitGrid();
        var posx = transform.position.x;
        var posy = transform.position.y;
        //fill the first rectangle
        var factory = Singleton<DAO>.Instance.data.Areas.Factory.Where(x => x.id == Singleton<PlayerManager>.Instance.GetCurrentFactory()).FirstOrDefault();
        if (factory == null)
        {
            //should never happend
        }
        var counter = 0;
        var grid = Singleton<DAO>.Instance.data.Minigame.Grid.Where(x => x.factory_id == Singleton<PlayerManager>.Instance.GetCurrentFactory()).ToList();
        // Reset here because the values are static and would otherwise keep a previous grid's
        // size.
        gridMaxX = gridMaxY = 0;
        foreach (var kvp in Singleton<PlayerManager>.Instance.GetGridForFactory(factory.id).columnPositionAndContent)
        {
            counter = 0;
            foreach (var instanceId in kvp.Value)
            {
                // counter is the row within the column. Every slot gets a cell whether or not it
                // holds anything, and its Grid data is matched by pos_x and pos_y.
                var gridElement = grid.Where(x => x.pos_x == kvp.Key && x.pos_y == counter).FirstOrDefault();
                // Cells sit at their column and row offset by this object's position, at z 500.
                // Decorations use z 499, and buildings use their row as z.
                var instance = Instantiate(GridObject, new Vector3(kvp.Key + posx, counter + posy, 500), Quaternion.identity, transform);
                instance.GetComponent<GridObjectController>().Init(kvp.Key, counter, gridElement);
                instance.name = "Cube_" + kvp.Key + "_" + counter;
                gridObjects.Add(kvp.Key + "_" + counter, instance);
                counter++;
                gridMaxX = kvp.Key > gridMaxX ? kvp.Key : gridMaxX;
                gridMaxY = counter > gridMaxY ? counter : gridMaxY;
            }
        }
        // FillBuildings must come after the cell loop, because AddBuilding raises OnGridObjectUsed
        // and only cells that are already subscribed receive it. FillNonViewableArea needs the
        // final gridMaxX and gridMaxY.
        FillBuildings();
        FillNonViewableArea();
        if (OnGridPlaced != null)
            OnGridPlaced.Invoke();
        ready = true;
        Singleton<PlayerManager>.Instance.SavePlayer(false);
    }

  


    public void FreeSpace(int x, int y)
    {
        if (gridObjects.ContainsKey(x + "_" + y))
            gridObjects[x + "_" + y].GetComponent<GridObjectController>().FreeSpace();
    }

    public void UseSpace(int x, int y)
    {
        if (gridObjects.ContainsKey(x + "_" + y))
            gridObjects[x + "_" + y].GetComponent<GridObjectController>().UseSpace();
    }


    private void FillBuildings()
    {
        var gridForFactory = Singleton<PlayerManager>.Instance.GetGridForFactory(Singleton<PlayerManager>.Instance.GetCurrentFactory());
        foreach (var kvp in gridForFactory.columnPositionAndContent)
        {
            // y advances for every slot, empty ones included, so it matches the row that Start
            // gave each cell.
            var y = 0;
            foreach (var uuid in kvp.Value)
            {
                if (!String.IsNullOrEmpty(uuid))
                {
                    // A slot holds a uuid. Its decoded building id is looked up first, and if no
                    // building matches, the uuid itself is tried as a decoration id.
                    var buildingDecoded = Singleton<PlayerManager>.Instance.GetBuildingIdFromUUID(uuid);
                    var instanceId = uuid;

                    var building = Singleton<DAO>.Instance.data.Elements.Building.Where(x => x.id == buildingDecoded).FirstOrDefault();
                    if (building != null)
                    {
                        if (!Singleton<TutorialManager>.Instance.IsDone())
                        {//during the tutorial only decorations and blocked spaces are placed
                            if (building.type != BuildingType.DECORATION.ToString() && BuildingType.BLOCKED_SPACE.ToString() != building.type)
                            {
                                // Incremented here because continue skips the y++ at the end of
                                // the loop. Without it, later entries in the column would land one
                                // row too low.
                                y++;
                                continue;
                            }
                        }

                        AddBuilding(building, instanceId, kvp.Key, y);
                    }
                    else
                    {
                        var decoObject = Singleton<DAO>.Instance.data.Elements.Deco.Where(x => x.id == uuid).FirstOrDefault();
                        if (decoObject != null)
                        {
                            var coordinates = new List<Vector2>();
                            coordinates.Add(new Vector2(kvp.Key, y));
                            AddDeco(decoObject, kvp.Key, y);
                        }
                    }
                }
                y++;
            }
        }
    }

    public GameObject AddBuilding(Building building, string instanceId, int x, int y, bool placed = true, bool asGift = false)
    {
        // z equals the row, so buildings in higher rows get a larger z. Because SetParent passes
        // false, the x,y position is treated as local to buildingsParent.
        var instance = Instantiate(minigameBuilding, new Vector3(x, y, y), Quaternion.identity);
        instance.transform.SetParent(buildingsParent, false);
        var buildingController = instance.GetComponent<BuildingController>();
        buildingController.Init(building, instanceId, placed,asGift);
        instance.name = instance.name + "_" + building.id;
        // Only placed buildings are registered with BuildingManager. OnGridObjectUsed is raised
        // either way, so the cell at x,y is marked used even for a building that is not placed.
        if (placed)
            Singleton<BuildingManager>.Instance.RegisterNewBuilding(instanceId, buildingController);
        if (OnGridObjectUsed != null)
            OnGridObjectUsed.Invoke(x,y);
        return instance;
    }

    public void AddDeco(Deco deco, int x, int y)
    {
        // Decorations are parented keeping their world position, unlike buildings, and they raise
        // no OnGridObjectUsed.
        var instance = AssetHelper.InstantiateAsset(deco.asset_path, new Vector3(x, y, 499), Quaternion.identity);
        instance.transform.SetParent(decosParent);
    }

    /// <summary>
    /// Width in tiles of the non-viewable border on each side of the grid.
    /// </summary>
    const int gridPadding = 6;
    /// <summary>
    /// With gridMaxX 9 and gridMaxY 5: left covers x -6..-1, right x 10..15, bottom x -6..15 with y
    /// -6..-1, top x 0..9 with y 5..10; y runs 0..10 on the sides.
    /// </summary>
    private void FillNonViewableArea()
    {
        for (int i = -gridPadding; i < 0; i++)//left
        {
            for (int j = 0; j < gridMaxY + gridPadding; j++)
            {
                var instance = AssetHelper.InstantiateAsset("Prefabs/Minigame/NonViewableArea", new Vector3(i, j, j), Quaternion.identity);
                instance.transform.SetParent(NonViewableArea.transform);
            }
        }
        for (int i = gridMaxX + 1; i <= gridMaxX + gridPadding; i++)//right
        {
            for (int j = 0; j < gridMaxY + gridPadding; j++)
            {
                var instance = AssetHelper.InstantiateAsset("Prefabs/Minigame/NonViewableArea", new Vector3(i, j, j), Quaternion.identity);
                instance.transform.SetParent(NonViewableArea.transform);
            }
        }
        // Only the bottom strip spans the corners. The side strips start at row 0 and the top
        // strip stays within the grid's columns, so no position gets two tiles.
        for (int i = -gridPadding; i <= gridMaxX + gridPadding; i++)//bottom
        {
            for (int j = -gridPadding; j < 0; j++)
            {
                var instance = AssetHelper.InstantiateAsset("Prefabs/Minigame/NonViewableArea", new Vector3(i, j, j), Quaternion.identity);
                instance.transform.SetParent(NonViewableArea.transform);
            }
        }
        for (int i = 0; i < gridMaxX + 1; i++)//top
        {
            // Starts at gridMaxY, the first row above the cells, since cell rows run from 0 to
            // gridMaxY - 1.
            for (int j = gridMaxY; j < gridMaxY + gridPadding; j++)
            {
                var instance = AssetHelper.InstantiateAsset("Prefabs/Minigame/NonViewableArea", new Vector3(i, j, j), Quaternion.identity);
                instance.transform.SetParent(NonViewableArea.transform);
            }
        }
    }

    private GameObject GetAssetForGrid(string needle)
    {
        return AssetHelper.Load("Minigame/GridElements/GridObjectFree");
    }
}

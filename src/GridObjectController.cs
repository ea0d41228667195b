using DG.Tweening;
using UnityEngine;

/// <summary>
/// One floor cell; shows its border while a grid drag is in progress unless it is occupied.
/// </summary>
public class GridObjectController : MonoBehaviour
{
    #region Inspectora
    [SerializeField]
    GameObject cellBorder;
    [SerializeField]
    Transform floor;
    [SerializeField]
    Transform middle;
    [SerializeField]
    Transform ceiling;
    #endregion

    #region Fields

    private int column;
    private int row;
    private bool used;
    #endregion

    /// <summary>
    /// column holds x and row holds y, as passed by GridController; the label prints them as
    /// "y - x".
    /// </summary>
    public void Init(int column, int row, Grid gridElement)
    {
        this.column = column;
        this.row = row;
        AssetHelper.InstantiateAsset(gridElement.floor, floor, false);
        var text = GetComponentInChildren<TextMesh>();
        if (text != null)
            text.text = this.row + " - " + this.column;

        // Subscribes to static and singleton events; nothing here unsubscribes.
        SnapToGridController.OnStartDraggingGrid += SnapToGridController_OnStartDraggingGrid;
        SnapToGridController.OnStoptDraggingGrid += SnapToGridController_OnStoptDraggingGrid;
        GridController.Instance.OnGridObjectUsed += Instance_OnGridObjectUsed;

    }

    private void Instance_OnGridObjectUsed(int x, int y)
    {
        // Matches the x,y passed to AddBuilding against this cell's column and row.
        if (column == x && row == y)
        {
            used = true;
        }
    }

    /// <summary>
    /// Turn off the transparent grid line when no longer need to build 
    /// </summary>
    void SnapToGridController_OnStoptDraggingGrid()
    {
        EnableCellBorder(false);
    }
    /// <summary>
    /// Turn on the transparent grid line to help user to place the buildings conveniently
    /// if the grid is occupied we don't want it to be shown, the point of these grids are to help the users to plase build
    /// </summary>
    void SnapToGridController_OnStartDraggingGrid()
    {
        if (!used)
            EnableCellBorder(true);
    }

    public void EnableCellBorder(bool shouldEnable)
    {
        if (cellBorder != null)
            cellBorder.SetActive(shouldEnable);
    }

    public void FreeSpace()
    {
        used = false;
    }

    public void UseSpace()
    {
        used = true;
    }
}

/*
 * A building row with its size, slots, start position, level needed, construction cost and time,
 * and the camera offset used when it is clicked.
 */
using System;

[Serializable]
public class Building : BaseDAO {

    public string id;
    public string type;
    public string building_name;
    public string building_description;
    public string queue_type;
    public string asset_ui;
    public string asset_minigame;
    public bool movable;
    public int level_needed;
    public int slots;
    public int capacity_slots;
    public int free_slots;
    public int size_x;
    public int size_y;
    public int available;
    public int start_position_x;
    public int start_position_y;
    public int constructionTime;
    public string constructionCurrency;
    public int constructionCost;
    public float onClickCameraOffset_x;
    public float onClickCameraOffset_y;
    public string accelerates_with_currency;

    /// <summary>
    /// Converts the type string to BuildingType through the shared ToEnum helper each time it is
    /// read.
    /// </summary>
    public BuildingType typeEnum {
        get {
            return Jalvinix.Common.Utils.ToEnum<BuildingType>(type);
        }
    }
}

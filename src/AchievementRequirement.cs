/*
 * A requirement row: an action type, an item and the amount to reach.
 */
using System;

[Serializable]
public class AchievementRequirement : BaseDAO {
    public string id;
    public string type;
    public string itemId;
    public int requiredAmount;
    public int minutesConstraint;

    /// <summary>
    /// Converts the type string through ToEnum on every read.
    /// </summary>
    public ActionType typeEnum {
        get {
            return Jalvinix.Common.Utils.ToEnum<ActionType>(type);
        }
    }
}

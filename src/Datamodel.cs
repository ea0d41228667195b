/*
 * Groups the data tables into sections, each holding lists of rows of one type. The other classes
 * read these lists through DAO.Instance.data, for example data.Orders.OrderRequirement.
 */
using System.Collections.Generic;

/// <summary>
/// The root of the data: one field per section, each named after its section class.
/// </summary>
[System.Serializable]
public class Datamodel {

    public Tutorial Tutorial;
    public Internationalization Internationalization;
    public Minigame Minigame;
    public Elements Elements;
    public Rewards Rewards;
    public Achievements Achievements;
    public Parameters Parameters;
    public Orders Orders;
    public Store Store;
    public Areas Areas;
}

public class Tutorial {
    public List<TutorialStep> TutorialStep;
}


public class Internationalization {
    public List<Localization> Localization;
}

/// <summary>
/// Gameplay tables: speedups, grid cells, NPC setup and messages, unlockables, player levels,
/// conversions, storage, boosts and required currencies.
/// </summary>
public class Minigame {
    public List<Speedup> Speedup;
    public List<Grid> Grid;
    public List<NPCConfig> NPCConfig;
    public List<NPCMessage> NPCMessage;
    public List<NPCRequiredCurrency> NPCRequiredCurrency;
    public List<Unlockable> Unlockable;
    public List<PlayerLevel> PlayerLevel;
    public List<Conversion> Conversion;
    public List<Storage> Storage;
    public List<Boost> Boost;
    public List<ElementBoosted> ElementBoosted;
    public List<Required> Required;
}

/// <summary>
/// Buildings, decorations, slot unlock costs, items and recipes.
/// </summary>
public class Elements {
    public List<Building> Building;
    public List<Deco> Deco;
    public List<SlotUnlockCost> SlotUnlockCost;
    public List<Item> Item;
    public List<Recipe> Recipe;
}

/// <summary>
/// Reward rows, which Reward groups by rewardId, and daily spin rows by player level.
/// </summary>
public class Rewards {
    public List<Reward> Reward;
    public List<DailySpin> DailySpin;
}

/// <summary>
/// Achievement rows and their requirement rows, linked through requirementId.
/// </summary>
public class Achievements {
    public List<Achievement> Achievement;
    public List<AchievementRequirement> AchievementRequirement;
}

/// <summary>
/// Routes, notifications, currencies, languages and Config key and value settings.
/// </summary>
public class Parameters {
    public List<Route> Route;
    public List<Notification> Notification;
    public List<Currency> Currency;
    public List<Languages> Languages;
    public List<Config> Config;
}

/// <summary>
/// Order rows, per-level order counts and waits, order requirement rows linked through
/// requirementsId, and NPCs.
/// </summary>
public class Orders {
    public List<Order> Order;
    public List<OrdersPerLevel> OrdersPerLevel;
    public List<OrderRequirement> OrderRequirement;
    public List<Npc> Npc;
}

public class Store {
    public List<IAP> IAP;
}

/// <summary>
/// Factories and the weighted content entries they point to through contentDataId.
/// </summary>
public class Areas {
    public List<Factory> Factory;
    public List<ContentData> ContentData;
}

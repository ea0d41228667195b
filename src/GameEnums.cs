// The game's enums. Member names equal the data strings; the order of saved or Inspector-set ones stays fixed.

public enum ActionType { BUILD, PRODUCE, COLLECT, COMPLETE_ORDER }

public enum AchievementStatus { IN_PROGRESS, FULFILLED, CLAIMED }

public enum BuildingType { PRODUCTION, MAIN, SPARK_STORAGE, DECORATION, DAILY_SPIN, ACHIEVEMENT, BLOCKED_SPACE, HOUSE }

public enum BuildingPhase { NONE, CONSTRUCTING, READY_TO_OPEN, OPERATIVE }

public enum SpecialBuildingState { LOCKED, UNUSABLE, USABLE }

public enum MainBuildingPhase { BOXIDLE, BOXINTRO, BOXOUT, BOXOUTFINISHED, BOXCANCEL }

public enum StorageType { SPARK_STORAGE }

public enum CurrenciesEnum { COIN, GEM, WOOD, PAINT, TOY_CAR }

/// <summary>
/// IDLE is an alias of NEW, so both names are 0 and COMPLETED and REJECTED follow as 1 and 2. A
/// value of 0 does not tell which of the two names was meant.
/// </summary>
public enum OrderStatus { NEW = 0, IDLE = NEW, COMPLETED, REJECTED }

public enum PaletteBehaviourType { ONE_RANDOM_COLOR_TO_ALL, ONE_RANDOM_COLOR_TO_EACH }

public enum PasscodeStatus { INVALID, ALREADY_USED, DUPLICATED, VALID, UNKNOWN, NOTCONNECTED }

/// <summary>
/// The lower-case currency is an alias of CURRENCY, so both are 0 and XP is 1. A case-sensitive
/// Enum.Parse maps either spelling to the same value.
/// </summary>
public enum RewardTypes { CURRENCY, XP, currency = CURRENCY }

public enum BoostTypes { AD_ORDER_BOOST }

public enum FillingDirection { Horizontal, Vertical }

public enum BuildingQueueTypes { QUEUE, PARALLEL }

public enum UnlockableTypes { BUILDING, CURRENCY, FEATURE }

public enum SpeedupEnum { CURRENCY, BUILDING }

public enum ThingType { TOY }

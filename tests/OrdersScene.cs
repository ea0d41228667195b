using UnityEngine;
using UnityEngine.UI;
using static GameWorld;

// GridScene's popups for the orders, the ad boost and the NPC house (the grid and the shared popups come from GameWorld).
public static class OrdersScene
{
    static TimerBehaviour Timer(Transform parent)
    {
        // The timer lives on a child named "Timer", with its countdownText wired.
        return Wire(Child<TimerBehaviour>(parent, "Timer"), "countdownText");
    }

    static BlinkingColorBehaviour Blink(Transform parent)
    {
        // The blinking behaviour is placed next to an Image on the same object.
        return Go("Blink", parent, typeof(Image), typeof(BlinkingColorBehaviour)).GetComponent<BlinkingColorBehaviour>();
    }

    static GameObject Requirement()
    {
        OrderRequirementItemController r = Prefab<OrderRequirementItemController>("OrderRequirement", "assetContainer", "progressBar");
        Get<GameObject>(r, "progressBar").AddComponent<ProgressBarController>();
        return r.gameObject;
    }

    public static SimpleOrdersPopupController OrdersPopup()
    {
        // Each popup builder makes sure the grid scene exists first.
        Grid();
        return Popup<SimpleOrdersPopupController>("SimpleOrdersPopup", (p, t) =>
        {
            // The row prefab is built inside the popup's builder, so every popup gets its own.
            SimpleOrderItemController row = Prefab<SimpleOrderItemController>("SimpleOrderRow", "emptySlotImageGO", "slotImageGO", "requirementsContainer",
                "completedGO", "selectedImagesContainer", "rejectButtonGO", "tapToSelectContainer", "notAvailableYetContainer");
            Set(row, "timerElement", Timer(row.transform), "requirementPrefab", Requirement(), "blinkingObject", Blink(row.transform));
            Wire(p, t, "background", "boostedBackground", "ordersContainer", "paperCanvas", "orderNameText", "orderDescriptionText",
                "rewardsContainer", "AdButton", "inGameNotificationProxy");
            // The ad button gets a Button component so it can be clicked.
            Get<GameObject>(p, "AdButton").AddComponent<Button>();
            TimerBehaviour timer = Timer(t);
            // AdButtonGO is the same object that was wired as AdButton.
            Set(p, "TimerGO", timer.gameObject, "timer", timer, "AdButtonGO", Get<GameObject>(p, "AdButton"), "orderItemPrefab", row.gameObject,
                "rewardPrefab", RewardRow("OrderReward"));
        });
    }

    public static OrdersGridPopupController OrdersBoard()
    {
        Grid();
        return Popup<OrdersGridPopupController>("OrdersGridPopup", (p, t) =>
        {
            OrderItemController card = Prefab<OrderItemController>("OrderCard", "requirementsContainer", "rewardsContainer", "completedToggle",
                "notAvailableYetContainer", "timerElement", "unlockOrderPrice");
            // The completed toggle gets a "Tick" child.
            Go("Tick", card.transform.Find("completedToggle"));
            Set(card, "requirementPrefab", Requirement(), "blinkingObject", Blink(card.transform), "rewardPrefab", RewardRow("OrderReward"));
            Set(Wire(p, t, "ordersContainer"), "orderItemPrefab", card.gameObject);
        });
    }

    public static NPCOrderPopupController HousePopup()
    {
        Grid();
        return Popup<NPCOrderPopupController>("NPCOrderPopup", (p, t) =>
        {
            Wire(p, t, "idle", "onGoing", "done", "common", "toyTransform", "toyName", "RequestGrid", "titleIdle", "descriptionIdle",
                "pathSlider", "imageForPathSlider", "progressBar", "pathProgressBar", "toyContainer", "toyNameOnGoing", "ToyName",
                "messageOnGoing", "onGoingMessageTimer", "timeMessage", "LootReceivedGrid", "doneMessage", "toyNameDone", "LootGrid", "buildingName");
            // There are two pay buttons: one under "idle" for the fee, and "pbc" under "onGoing",
            // whose value label the tests read as the speed-up price.
            Set(p, "npcRequestItem", Prefab<NPCRequestItemController>("NPCRequest", "progressBar", "currencyContainer").gameObject,
                "npcLootItem", Prefab<NPCLootItemController>("NPCLoot", "slotLoot").gameObject,
                "doneGameObject", Prefab<LevelUpElementController>("NPCLootReceived", "newUnlockable", "Asset", "Amount").gameObject,
                "PayButtonController", PayButton(t.Find("idle")), "pbc", PayButton(t.Find("onGoing")));
        });
    }
}

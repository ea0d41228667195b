/*
 * Drives the popup for an NPC order building through three states, read from the player's saved
 * data for that building. The idle state shows a request and a pay button, the ongoing state shows
 * countdowns and a speed-up price, and the done state shows the loot received. Init refills the
 * shared loot preview, then picks the state from whenToOpen. Every button and the ongoing
 * countdown end by calling Init again, so the panel is rebuilt from saved data after each change.
 */
using Jalvinix.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class NPCOrderPopupController : PopupBaseController
{
    [Header("Idle")]
    [SerializeField]
    private Transform toyTransform;
    [SerializeField]
    private Text toyName;
    [SerializeField]
    private GameObject idle;
    [SerializeField]
    private GameObject npcRequestItem;
    [SerializeField]
    private Transform RequestGrid;
    [SerializeField]
    private PayButtonController PayButtonController;
    [SerializeField]
    private Text titleIdle;
    [SerializeField]
    private Text descriptionIdle;

    [Header("OnGoing")]
    [SerializeField]
    private GameObject onGoing;
    [SerializeField]
    private Slider pathSlider;
    [SerializeField]
    private Transform imageForPathSlider;
    [SerializeField]
    private TimerBehaviour progressBar;
    [SerializeField]
    private TimerBehaviour pathProgressBar;
    [SerializeField]
    private Transform toyContainer;
    [SerializeField]
    private Text toyNameOnGoing;
    [SerializeField]
    private PayButtonController pbc;
    [SerializeField]
    private Text ToyName;
    [SerializeField]
    private Text messageOnGoing;
    [SerializeField]
    private TimerBehaviour onGoingMessageTimer;
    [SerializeField]
    private Text timeMessage;

    [Header("Done")]
    [SerializeField]
    private GameObject done;
    [SerializeField]
    private Transform LootReceivedGrid;
    [SerializeField]
    private Text doneMessage;
    [SerializeField]
    private Text toyNameDone;
    [SerializeField]
    private GameObject doneGameObject;

    [Header("Common")]
    [SerializeField]
    private GameObject common;
    [SerializeField]
    private GameObject npcLootItem;
    [SerializeField]
    private Transform LootGrid;
    [SerializeField]
    private Text buildingName;

    BuildingController bc;
    Building building;
    NPCConfig config;

    NPCData data;
    /// <summary>
    /// Set in InitOnGoing from the time left at that moment and charged by SpeedUpButton, so the
    /// price stays fixed while the panel remains open.
    /// </summary>
    int gemPrice;

    Currency toy;

    /// <summary>
    /// Returns the controller so callers can chain calls. With no config row for the building it
    /// returns before touching any panel, so whatever was shown before stays.
    /// </summary>
    public NPCOrderPopupController Init(BuildingController bc, Building building)
    {
        this.bc = bc;
        this.building = building;
        data = Singleton<PlayerManager>.Instance.GetNPCBuilding(building);

        config = Singleton<DAO>.Instance.data.Minigame.NPCConfig.FirstOrDefault(x => x.building_id == building.id);

        if (config == null)
        {
            return this;
        }

        toy = Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == config.toy_id);

        InitCommon();

        // All state panels are switched off first; the chosen Init method turns its own panel back
        // on.
        idle.SetActive(false);
        onGoing.SetActive(false);
        common.SetActive(true);
        done.SetActive(false);

        // For example, no data or a MinValue open time means idle, an open time ten minutes ahead
        // means ongoing, and an open time at or before now means done.
        if (data == null || data.whenToOpen == DateTime.MinValue)
        {
            InitIdle();
        }
        else if (data.whenToOpen > DateTime.Now)
        {
            InitOnGoing();
        }
        else
        {
            InitDone();
        }

        return this;
    }

    /// <summary>
    /// Gathers reward rows for both reward_id and reward_op_id but keeps only currency rewards. The
    /// cells are built from the currency table, so they follow that table's order, and a currency
    /// listed in both rows appears once.
    /// </summary>
    private void InitCommon()
    {
        var rewards = Singleton<DAO>.Instance.data.Rewards.Reward
            .Where(x => x.rewardId == config.reward_id || x.rewardId == config.reward_op_id).ToList();

        var currencyIds = rewards.Where(x => x.type == RewardTypes.CURRENCY.ToString())
            .Select(x => x.itemId).ToList();

        var currencies = Singleton<DAO>.Instance.data.Parameters.Currency
            .Where(x => currencyIds.Contains(x.id)).ToList();

        LootGrid.RemoveAllChildren();
        foreach (var currency in currencies)
        {
            var newLootItem = Instantiate(npcLootItem, LootGrid, false);
            newLootItem.GetComponent<NPCLootItemController>().Init(currency);
        }
    }

    private void InitIdle()
    {
        titleIdle.text = Singleton<LocalizationManager>.Instance.GetLocalizationText(config.title_key);
        descriptionIdle.text = Singleton<LocalizationManager>.Instance.GetLocalizationText(config.message_key);
        buildingName.text = Singleton<LocalizationManager>.Instance.GetLocalizationText(building.building_name);

        toyTransform.RemoveAllChildren();
        AssetHelper.InstantiateAsset(toy.asset_ui, toyTransform, false);

        RequestGrid.RemoveAllChildren();
        // Adds one request cell per required-currency row that shares the config's required id;
        // GoButton charges these same rows.
        foreach (var requiredCurrency in Singleton<DAO>.Instance.data.Minigame.NPCRequiredCurrency
            .Where(x => x.id == config.npc_currency_required_id))
        {
            var newItem = Instantiate(npcRequestItem, RequestGrid, false);
            newItem.GetComponent<NPCRequestItemController>().Init(requiredCurrency);
        }

        var coin = Singleton<DAO>.Instance.data.Parameters.Currency
            .FirstOrDefault(x => x.id == config.currency_to_pay);

        PayButtonController.Init(coin, config.currency_amount_to_pay);

        idle.SetActive(true);
    }

    private void InitOnGoing()
    {
        timeMessage.text = string.Empty;

        onGoing.SetActive(true);
        // Both bars count down to the same open time over the same total, so they stay in step.
        progressBar.StartCountdown(data.whenToOpen, data.totalTime);
        pathProgressBar.StartCountdown(data.whenToOpen, data.totalTime);

        // Before the middle message's time arrives, placeholder text shows and the timer handler
        // swaps in the real message later. Once that time has passed, the message and its time,
        // formatted as hours and minutes, show at once.
        if (data.messageMiddle.Key > DateTime.Now)
        {
            onGoingMessageTimer.StartCountdown(data.messageMiddle.Key);
            // Removing before adding keeps a single handler however often the popup reinitialises.
            onGoingMessageTimer.OnTimerReachedZero -= OnGoingMessageTimer_OnTimerReachedZero;
            onGoingMessageTimer.OnTimerReachedZero += OnGoingMessageTimer_OnTimerReachedZero;

            messageOnGoing.text = Singleton<LocalizationManager>.Instance.GetLocalizationText("npc_order_no_new_message_on_going");
        }
        else
        {
            messageOnGoing.text = Singleton<LocalizationManager>.Instance.GetLocalizationText(data.messageMiddle.Value);
            timeMessage.text = string.Format(
                    Singleton<LocalizationManager>.Instance.GetLocalizationText("npc_order_on_going_time"),
                    data.messageMiddle.Key.ToString("HH:mm"));
        }

        toyContainer.RemoveAllChildren();
        AssetHelper.InstantiateAsset(toy.asset_ui, toyContainer, false);

        toyNameOnGoing.text = LocalizationManager.GetLocalizationTextStatic($"{toy.id}_name");
        progressBar.OnTimerReachedZero -= ProgressBar_OnTimerReachedZero;
        // When the countdown ends, the handler reruns Init, so the state is chosen again from
        // saved data.
        progressBar.OnTimerReachedZero += ProgressBar_OnTimerReachedZero;

        // The gem cost is computed from the seconds left now; for example, with 90 seconds
        // remaining, 90 is passed to the speed-up manager.
        gemPrice = Singleton<SpeedUpManager>.Instance
            .GetCost((data.whenToOpen - DateTime.Now).TotalSeconds, SpeedupEnum.CURRENCY.ToString());

        pbc.Init(Singleton<DAO>.Instance.data.Parameters.Currency.FirstOrDefault(x => x.id == "GEM"), gemPrice);
    }

    private void InitDone()
    {
        done.SetActive(true);

        // Each prize for the building gets a LevelUpElementController cell, the same cell type the
        // level-up popup uses.
        var loots = Singleton<PlayerManager>.Instance.GetNPCPrizes(building.id);

        LootReceivedGrid.RemoveAllChildren();
        doneMessage.text = Singleton<LocalizationManager>.Instance.GetLocalizationText(data.messageOnArrival);
        toyNameDone.text = LocalizationManager.GetLocalizationTextStatic($"{toy.id}_name");
        foreach (var l in loots)
        {
            var newLootItem = Instantiate(doneGameObject, LootReceivedGrid, false);
            newLootItem.GetComponent<LevelUpElementController>().Init(l);
        }
    }

    private void OnGoingMessageTimer_OnTimerReachedZero()
    {
        messageOnGoing.text = Singleton<LocalizationManager>.Instance.GetLocalizationText(data.messageMiddle.Value);
        timeMessage.text = string.Format(
            Singleton<LocalizationManager>.Instance.GetLocalizationText("npc_order_on_going_time"), 
            data.messageMiddle.Key.ToString("HH:mm"));
    }

    private void ProgressBar_OnTimerReachedZero()
    {
        Init(bc, building);
    }

    /// <summary>
    /// Collects every required currency plus the pay currency into one dictionary. Add throws on a
    /// repeated key, so the pay currency and the required currency ids must all be distinct.
    /// </summary>
    public void GoButton()
    {
        var currenciesToPay = new Dictionary<string, int>();

        foreach (var requiredCurrency in Singleton<DAO>.Instance.data.Minigame.NPCRequiredCurrency
            .Where(x => x.id == config.npc_currency_required_id))
        {
            currenciesToPay.Add(requiredCurrency.currency_id, requiredCurrency.amount);
        }

        currenciesToPay.Add(config.currency_to_pay, config.currency_amount_to_pay);

        // Paying directly and paying through the conversion window both lead to the same three
        // steps: record the adventure, rebuild the panel and start the building's timer.
        if (Singleton<PlayerManager>.Instance.TransactionSpendInGameCurrency(currenciesToPay))
        {
            Singleton<PlayerManager>.Instance.SetNewAdventureForNPCBuilding(building.id, config);
            Init(bc, building);
            bc.StartTimer();
        }
        else
        {
            // The callback repeats the success steps, so the adventure starts only when the window
            // invokes it.
            GameUtils.OpenConversionWindowWithConversionAndCurrencies(currenciesToPay, () =>
            {
                Singleton<PlayerManager>.Instance.SetNewAdventureForNPCBuilding(building.id, config);
                Init(bc, building);
                bc.StartTimer();
            });
        }
    }

    public void CollectButton()
    {
        // Collection runs first so that Init reads the building's data after the change.
        Singleton<PlayerManager>.Instance.CollectNPCLoot(building.id);
        Init(bc, building);
    }

    public void SpeedUpButton()
    {
        // Spends the price computed at the last InitOnGoing. If that fails, the store opens and
        // nothing else changes.
        if (Singleton<PlayerManager>.Instance.SpendInGameCurrency(CurrenciesEnum.GEM.ToString(), gemPrice))
        {
            Singleton<PlayerManager>.Instance.FinishNPCQuest(building.id);
            Init(bc, building);
            bc.StartTimer();
        }
        else
        {
            Utils.OpenStore();
        }
    }
}

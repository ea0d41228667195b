/*
 * Tests of the store, the starter pack, local notifications, screenshot sharing, passcodes and
 * level analytics against the shared game world from GameWorld. Purchases go through StandInStore,
 * which pays only after PayNextPurchase is set; passcodes go to GameWorld.Server, and one case
 * points the game at a closed local port instead. Each test builds the popups it needs, drives
 * them by calling their button methods, moves game time with EngineHost, then checks currencies,
 * the save read by Saved, notifications or analytics. State changed for a test, such as settings,
 * extra building data or the server address, is restored in finally blocks or by hand.
 */
using System;
using System.Linq;
using System.Net;
using Jalvinix.Common;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using static GameWorld;

// The store and the services: in-app purchases, the starter pack, local notifications, sharing, passcodes, analytics.
public class ServicesTests
{
    /// <summary>
    /// Builds the shared popups, then returns the rewards popup that purchases open.
    /// </summary>
    static RewardsPopupController Rewards()
    {
        Popups();
        return Popup<RewardsPopupController>("RewardsPopup");
    }

    /// <summary>
    /// The same row prefab serves both as store item and as result item.
    /// </summary>
    static GameObject StoreItem()
    {
        return Prefab<StoreItemController>("StoreItem", "title", "amount", "price", "currencyContainer").gameObject;
    }

    [Fact]
    public void StoreListsTheLevelsOffersAndGrantsGemsOnlyForAPaidPurchase()
    {
        EnterGrid();
        PlayerManager pm = Player;
        RewardsPopupController rewards = Rewards();
        StoreController store = Popup<StoreController>("PopupStore", (p, t) => Set(Wire(p, t, "grid", "noInternetContainer", "normalContainer"),
            "storeItemPrefab", StoreItem(), "storeItemResultPrefab", StoreItem()));
        // The store is opened the way the game opens it, then given three frames to fill.
        Utils.OpenStore();
        EngineHost.Run(3);

        Transform grid = Get<Transform>(store, "grid");
        Assert.True(Get<GameObject>(store, "normalContainer").activeSelf);
        // One offer for the player's level.
        Assert.Equal(1, grid.childCount);
        StoreItemController offer = grid.GetChild(0).GetComponent<StoreItemController>();
        Assert.Equal("$0.99", Get<Text>(offer, "price").text);
        int gems = pm.GetInGameCurrencyAmount("GEM");

        // An unpaid purchase grants no gems and opens no rewards popup.
        offer.Buy();
        Assert.Equal(gems, pm.GetInGameCurrencyAmount("GEM"));
        Assert.False(rewards.IsVisible());

        // Set so the next purchase is paid.
        StandInStore.PayNextPurchase = true;
        offer.Buy();
        Assert.Equal(gems + 50, pm.GetInGameCurrencyAmount("GEM"));
        // The gems are also in the save on disk.
        Assert.Equal(gems + 50, Saved().inGameCurrency["GEM"]);
        Assert.True(rewards.IsVisible());
        rewards.HidePopup();
        store.HidePopup();
        EngineHost.RunFor(0.5f);

        // The store goes with its scene: the player's level no longer calls it.
        UnityEngine.Object.Destroy(store.gameObject);
        EngineHost.Run(1);
        // The popup list is rebuilt so the destroyed store is no longer in it.
        PopupManager.Instance.InitializePopupList(PopupManager.Instance.gameObject);
        // A player with no experience handler makes Get return null, which counts as an empty
        // list.
        Assert.DoesNotContain(store, (Get<Delegate>(pm, "OnChangePlayerExperience")?.GetInvocationList() ?? new Delegate[0]).Select(d => d.Target));
    }

    [Fact]
    public void StarterPackOpensItsWindowOnUnlockComesBackAfterTheCooldownAndIsBoughtOnlyWhenPaid()
    {
        Grid(); // GridScene's listeners of experience run (the level moves only while one listens)
        PlayerManager pm = Player;
        PlayerData data = pm.GetPlayer();
        RewardsPopupController rewards = Rewards();
        PopupBlockingOverlay blocker = Popup<PopupBlockingOverlay>("PopupBlockingOverlay");
        GameObject hud = new GameObject("StarterPackButton");
        hud.SetActive(false);
        TimerBehaviour hudTimer = hud.AddComponent<TimerBehaviour>();
        hudTimer.countdownText = Txt(hud.transform, "Countdown");
        StarterPackButtonController spb = hud.AddComponent<StarterPackButtonController>();
        GameObject button = Get<GameObject>(Wire(spb, "button"), "button");
        if (pm.IsThisUnlocked("STARTER_PACK"))
            pm.SetStarterPackTime(false); // unlocked while no HUD listened: the next start opens the window
        hud.SetActive(true);
        EngineHost.Run(2);
        if (!pm.IsThisUnlocked("STARTER_PACK"))
            pm.AddPlayerExperience(50 - pm.GetPlayerExperience()); // level 2 unlocks it
        EngineHost.RunFor(1f);
        Assert.True(button.activeSelf);
        // The window lasts a day: 86400 seconds, with 100 seconds of slack for the time taken so
        // far.
        Assert.InRange((pm.GetStarterPackEndTime() - DateTime.Now).TotalSeconds, 86300, 86400);
        Assert.StartsWith("23h", hudTimer.countdownText.text);

        // The window ran out (a save from a day later): the next one opens after the cooldown of 2 days.
        DateTime start = data.starterPackStartTime, end = data.starterPackEndTime, ended = DateTime.Now.AddSeconds(-1);
        // With the window ended a second ago, the availability check moves the next window to 2
        // days after that end, lasting one day.
        data.starterPackEndTime = ended;
        Assert.False(pm.IsStarterPackAvailable());
        Assert.Equal(ended.AddDays(2), data.starterPackStartTime);
        Assert.Equal(ended.AddDays(3), data.starterPackEndTime);
        data.starterPackEndTime = DateTime.Now.AddHours(-49); // ended over the cooldown ago: the new window already runs
        // 49 hours past the end is past the 48-hour cooldown, so the next window is already open.
        Assert.True(pm.IsStarterPackAvailable());
        // Puts back the real window so the rest of the test runs inside it.
        data.starterPackStartTime = start;
        data.starterPackEndTime = end;

        PopupBuyLimitedOffer offer = Popup<PopupBuyLimitedOffer>("PopupBuyLimitedOffer", (p, t) =>
        {
            // The offer gets its own countdown, and the clock rotates its own object.
            Set(Wire(p, t, "price", "limitedOfferButton", "livingClock"), "timerBehaviour", p.gameObject.AddComponent<TimerBehaviour>());
            Set(Get<RotateAnimationBehaviour>(p, "livingClock"), "objectToRotate", Get<RotateAnimationBehaviour>(p, "livingClock").gameObject);
        });
        Text price = Get<Text>(offer, "price");
        GameObject buy = Get<GameObject>(offer, "limitedOfferButton");
        Transform clock = Get<RotateAnimationBehaviour>(offer, "livingClock").transform;
        Func<float, float> turns = seconds =>
        {
            float from = clock.localRotation.eulerAngles.z;
            EngineHost.RunFor(seconds);
            // The turn in degrees, wrapped into 0 to 180: from 350 to 10 gives (10 - 350 + 540) %
            // 360 - 180 = 20.
            return Math.Abs((clock.localRotation.eulerAngles.z - from + 540) % 360 - 180);
        };
        offer.ToggleVisibility();
        EngineHost.Run(3);
        Assert.Equal("$0.99", price.text);
        Assert.True(buy.activeSelf);
        Assert.True(turns(0.25f) > 10f); // the clock turns

        // Closed and opened again, then the countdown reaches zero, once: the offer closes and its clock stops; the
        // next opening turns it again.
        offer.ToggleVisibility();
        EngineHost.RunFor(0.5f);
        offer.ToggleVisibility();
        EngineHost.Run(1);
        int rang = 0;
        TimerBehaviour countdown = Get<TimerBehaviour>(offer, "timerBehaviour");
        countdown.OnTimerReachedZero += () => rang++;
        // Ends the countdown at once; the zero event must fire exactly once, close the offer and
        // stop the clock.
        countdown.ForceFinish();
        Assert.True(EngineHost.RunUntil(() => !offer.IsVisible(), 1f));
        Assert.Equal(0f, turns(0.6f));
        Assert.Equal(1, rang);
        offer.ToggleVisibility();
        EngineHost.Run(1);
        Assert.True(buy.activeSelf);
        Assert.True(turns(0.25f) > 10f);
        EngineHost.RunFor(1f);
        Assert.True(turns(0.25f) > 10f);

        bool otherRang = false;
        // An unrelated one-hour countdown, to check that buying the pack leaves other timers
        // running.
        TimerBehaviour other = new GameObject("OtherCountdown").AddComponent<TimerBehaviour>();
        other.OnTimerReachedZero += () => otherRang = true;
        other.StartCountdown(DateTime.Now.AddHours(1));
        int coins = pm.GetInGameCurrencyAmount("COIN"), gems = pm.GetInGameCurrencyAmount("GEM");
        // Unpaid: not bought, no coins, and the HUD button stays.
        offer.BuyOffer();
        Assert.False(data.starterPackBought);
        Assert.Equal(coins, pm.GetInGameCurrencyAmount("COIN"));
        Assert.True(button.activeSelf);

        int coinAnnouncements = 0;
        PlayerManager.ChangeInGameCurrency count = (c, o, n, isNew, at) => { if (c == "COIN") coinAnnouncements++; };
        pm.OnChangeInGameCurrency += count;
        StandInStore.PayNextPurchase = true;
        offer.BuyOffer();
        pm.OnChangeInGameCurrency -= count;
        Assert.Equal(1, coinAnnouncements); // the rewards popup announces the coins, once
        Assert.True(Saved().starterPackBought);
        // The pack's contents: 500 coins and 20 gems.
        Assert.Equal(coins + 500, pm.GetInGameCurrencyAmount("COIN"));
        Assert.Equal(gems + 20, pm.GetInGameCurrencyAmount("GEM"));
        Assert.False(button.activeSelf);
        // Both the offer and the blocking overlay close after the purchase.
        Assert.False(offer.IsVisible() || blocker.IsVisible());
        Assert.True(rewards.IsVisible());
        rewards.HidePopup();
        other.ForceFinish();
        Assert.True(EngineHost.RunUntil(() => otherRang, 3f)); // the other countdowns keep running
    }

    [Fact]
    public void PausingSchedulesTheRemindersResumingCancelsThemAndTheSettingTurnsThemOff()
    {
        EnterGrid();
        PlayerManager pm = Player;
        NotificationService service = NPBinding.NotificationService;
        // The service is registered for alerts, badges and sounds.
        Assert.Equal(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound, service.RegisteredTypes);
        // A sawmill making wood, ready after every other slot (as a save from an earlier session holds it).
        BuildingData sawmill = new BuildingData { building_id = "sawmill" };
        // Thirty days ahead, a fire date no other building in the save is likely to share.
        DateTime ready = DateTime.Now.AddDays(30);
        sawmill.slots.Add(new Slot { item_id = "WOOD", item_type = "currency", isAvailable = true, openTime = ready });
        pm.GetAllBuildingData().Add("services-sawmill", sawmill);
        try
        {
            // The reminders setting is on.
            PlayerPrefs.SetString("localNotification", "True");
            EngineHost.SendApplicationPause(true);
            var scheduled = service.ScheduledNotifications.Select(n => n.Value).ToList();
            // The product reminder fires within 2 seconds of the slot's open time.
            Assert.Contains(scheduled, n => n.AndroidProperties.Tag == "PRODUCT_READY" && Math.Abs((n.FireDate - ready).TotalSeconds) < 2);
            Assert.Equal(LocalizationManager.Instance.GetLocalizationText("local_notification_daily_login_title"),
                scheduled.Single(n => n.AndroidProperties.Tag == "DAILY_LOGIN").AndroidProperties.ContentTitle);
            // The daily login reminder fires when the daily spins reset.
            Assert.Equal(pm.GetTimeToResetDailySpins(), scheduled.Single(n => n.AndroidProperties.Tag == "DAILY_LOGIN").FireDate, TimeSpan.FromSeconds(2));
            Assert.Contains(scheduled, n => n.AndroidProperties.Tag == "COMEBACK");

            EngineHost.SendApplicationPause(false);
            // Resuming clears every scheduled notification.
            Assert.Empty(service.ScheduledNotifications);

            PlayerPrefs.SetString("localNotification", "False");
            EngineHost.SendApplicationPause(true);
            // With the setting off, pausing schedules nothing.
            Assert.Empty(service.ScheduledNotifications);
        }
        finally
        {
            // Restores the setting and takes out the extra building so other tests do not see
            // them.
            PlayerPrefs.SetString("localNotification", "True");
            pm.GetAllBuildingData().Remove("services-sawmill");
        }
    }

    [Fact]
    public void ShareCapturesTheScreenAndHandsItToTheShareSheetWithTheMessage()
    {
        EnterGrid();
        // The overlay starts hidden.
        ShareScreenshotController share = Spawn<ShareScreenshotController>("Share", c =>
            Get<GameObject>(Wire(c, "screenShotButton", "photobombOverlay"), "photobombOverlay").SetActive(false));
        GameObject shareButton = Get<GameObject>(share, "screenShotButton"), overlay = Get<GameObject>(share, "photobombOverlay");
        int shared = NPBinding.Sharing.SharedViews.Count;

        // The share button hides while the screen is captured and returns once the share sheet is
        // handed over.
        share.ShareNewToy();
        Assert.False(shareButton.activeSelf);
        Assert.True(EngineHost.RunUntil(() => NPBinding.Sharing.SharedViews.Count > shared, 2f));
        ShareSheet sheet = NPBinding.Sharing.SharedViews.Last();
        Assert.Equal(LocalizationManager.Instance.GetLocalizationText("share_message_new_toy"), sheet.Text);
        // The image has the screen's full size.
        Assert.Equal(Screen.width, sheet.Image.width);
        Assert.Equal(Screen.height, sheet.Image.height);
        Assert.True(shareButton.activeSelf);
        Assert.False(overlay.activeSelf);
        UnityEngine.Object.Destroy(share.gameObject);
    }

    /// <summary>
    /// Asks the passcode manager and runs real time until the callback arrives or 30 seconds pass;
    /// with no status by then, status.Value throws and the test fails.
    /// </summary>
    static PasscodeStatus Redeem(string code)
    {
        PasscodeStatus? status = null;
        PasscodeManager.Instance.CheckPasscode(code, s => status = s);
        DateTime giveUp = DateTime.Now.AddSeconds(30);
        EngineHost.RunRealTime(() => status.HasValue || DateTime.Now > giveUp);
        return status.Value;
    }

    [Fact]
    public void APasscodeIsValidOnceThenAlreadyUsedUnknownOrEmptyIsInvalidAndWithoutTheServerNotConnected()
    {
        PlayerManager pm = Player;
        // A code unique to each run, so codes used in earlier runs do not count.
        string code = "SVC" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        Server.ValidCodes.Add(code);

        Assert.Equal(PasscodeStatus.VALID, Redeem(code));
        // The server marks the code as used and the save keeps it.
        Assert.True(Server.UsedCodes.ContainsKey(code));
        Assert.Contains(code, Saved().passcodesEarned);
        Assert.Equal(PasscodeStatus.ALREADY_USED, Redeem(code));
        Server.ValidCodes.Add("USED" + code);
        // A valid code another player has used is refused as already used.
        Server.UsedCodes["USED" + code] = "another player";
        Assert.Equal(PasscodeStatus.ALREADY_USED, Redeem("USED" + code));
        Assert.Equal(PasscodeStatus.INVALID, Redeem("NOSUCH" + code));
        // An unknown code and an empty one are both invalid.
        Assert.Equal(PasscodeStatus.INVALID, Redeem(""));

        // No server and no network: the game's probe and its server both point at a closed local port.
        System.Net.Sockets.TcpListener closed = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        string serverUri = AppConfig.ServerUri;
        IWebProxy proxy = WebRequest.DefaultWebProxy;
        try
        {
            // Both the server address and the proxy point at the closed port.
            AppConfig.ServerUri = "http://127.0.0.1:" + port;
            WebRequest.DefaultWebProxy = new WebProxy(AppConfig.ServerUri);
            Assert.Equal(PasscodeStatus.NOTCONNECTED, Redeem("OTHER" + code));
        }
        finally
        {
            // Restored even when the assertion fails, for the tests that follow.
            AppConfig.ServerUri = serverUri;
            WebRequest.DefaultWebProxy = proxy;
        }
        // A failed redeem does not record the code as used.
        Assert.DoesNotContain("OTHER" + code, pm.GetUsedPasscodes());
    }

    [Fact]
    public void ALevelUpReachesAnalyticsWithTheInventory()
    {
        Grid(); // GridScene's listeners of experience run (the level moves only while one listens)
        PlayerManager pm = Player;
        if (pm.GetPlayerLevel() < 2) // level 2 unlocks no building, so the other areas' counts stay as they are
        {
            // Adds exactly the experience level 2 requires, read from the game data.
            pm.AddPlayerExperience(DAO.Instance.data.Minigame.PlayerLevel.First(l => l.id == 2).exp_required - pm.GetPlayerExperience());
            CloseAll();
            // The level 2 event reports the current gem count.
            Assert.Equal(pm.GetInGameCurrencyAmount("GEM"), Analytics.SentEvents.Last(e => e.Key == "LEVEL_2_REACHED").Value["gems"]);
        }
        var sent = Analytics.SentEvents.Last(e => e.Key == "LEVEL_" + pm.GetPlayerLevel() + "_REACHED");
        // The event for the current level carries exactly two keys: coins and gems.
        Assert.Equal(new[] { "coins", "gems" }, sent.Value.Keys.OrderBy(k => k));
    }
}

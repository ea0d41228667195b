/*
 * Tests of player progression run against the GridScene that ProgressScene and GameWorld build.
 * The intro comic and the tutorial run in a separate first-play world through InFirstPlayWorld;
 * the HUD, level-up, daily spin and achievement tests run in the shared world, and one test
 * launches the host as its own process on a save it writes. Each test moves game time forward with
 * EngineHost.Run, RunFor or RunUntil before it checks what popups and texts show. The
 * PlayerManager and Analytics.SentEvents carry over from test to test, so tests read current
 * amounts and counts first, compare against those, and put back what they change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static GameWorld;
using static ProgressScene;

public class ProgressTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so Leave runs after
    /// every test in this class, failed ones too; Leave does nothing when the active scene is not
    /// GridScene.
    /// </summary>
    public void Dispose()
    {
        Leave();
    }

    /// <summary>
    /// Expected texts come from the localization table, so assertions hold whatever the current
    /// strings are.
    /// </summary>
    static string Text(string key)
    {
        return LocalizationManager.Instance.GetLocalizationText(key);
    }

    [Fact]
    public void TheIntroComicShowsItsThreeSlidesWithMusicThenTheGrid()
    {
        // Any assertion failure inside the first-play world is rethrown here with its own stack by
        // InFirstPlayWorld.
        InFirstPlayWorld(nameof(FirstPlayComic));
    }

    /// <summary>
    /// Must stay public, static and parameterless: InFirstPlayWorld finds it by name with GetMethod
    /// and invokes it with no target and no arguments.
    /// </summary>
    public static void FirstPlayComic()
    {
        Comic();
        Assert.Equal("GridScene", SceneManager.GetActiveScene().name);
        // GridScene must be the only loaded scene, not one of several.
        Assert.Equal(new[] { "GridScene" }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
        // Slides are numbered 1 to 3: field textN must show the localized INTRO_COMIC_SLIDE_N.
        for (int i = 1; i <= 3; i++)
            Assert.Equal(Text("INTRO_COMIC_SLIDE_" + i), Get<Text>(GameWorld.Comic, "text" + i).text);
        // ComicMusic is set in Comic only when GameWorld.Comic was still null, from the first
        // child of the audio object it builds.
        Assert.Equal("music_01", ComicMusic.clip.name);
        Assert.True(ComicMusic.isPlaying);
    }

    [Fact]
    public void ANewPlayerWalksTheTutorialFromTheGridToDoneAndItIsSaved()
    {
        // The data folder comes back as a string, a type shared by both worlds, and the save is
        // read here in the shared world.
        string dir = (string)InFirstPlayWorld(nameof(FirstPlayTutorial));
        Assert.True(BinarySerializer.ReadFromBinaryFile<PlayerData>(Path.Combine(dir, "heolcr.srm")).tutorialDone);
    }

    public static string FirstPlayTutorial()
    {
        Comic();
        PlayerManager pm = PlayerManager.Instance;
        Assert.False(pm.IsTutorialDone());
        // Grid receives the tutorial popup's setup, wiring the character, title, message and hand
        // fields.
        Grid(() => Popup<TutorialPopupController>("TutorialPopup", (p, t) => Wire(p, t, "CharacterTransform", "title", "message", "tappyHand")));
        // Step 1 (MESSAGE) shows the welcome and moves on, step 2 (SPAWN_BUILDING) gives the sawmill, ready to
        // open; step 3 (OPEN_BUILDING) waits for the player to open it.
        TutorialPopupController tutorial = Popup<TutorialPopupController>("TutorialPopup");
        Assert.True(Shown(tutorial));
        Assert.Equal(Text("tutorial_welcome_title"), Get<Text>(tutorial, "title").text);
        // Steps 1 and 2 complete without player input, so the tutorial waits at step 3.
        Assert.Equal(3, pm.GetTutorialStep());
        // SentEvents records every event sent, so Contains also passes if an earlier run sent
        // tutorial_start.
        Assert.Contains(Analytics.SentEvents, e => e.Key == "tutorial_start");
        BuildingController sawmill = Placed("sawmill");
        Assert.Equal(BuildingPhase.READY_TO_OPEN, BuildingHelper.GetBuildingPhase(sawmill.GetBuildingId()));
        // The popup is hidden and given half a second of game time before the sawmill is tapped.
        tutorial.HidePopup();
        EngineHost.RunFor(0.5f);
        Tap(sawmill);
        // Opening it runs step 4 (MESSAGE), steps 5-10 (SPAWN_BUILDING) that put the rest of the starting grid on the
        // map, and the last step (END): the tutorial is done and every building of the player's grid is on the map.
        Assert.Equal(BuildingPhase.OPERATIVE, BuildingHelper.GetBuildingPhase(sawmill.GetBuildingId()));
        Assert.Equal(Text("tutorial_done_title"), Get<Text>(tutorial, "title").text);
        // Steps 1 to 3, step 4, steps 5 to 10 and the END step make eleven.
        Assert.Equal(11, pm.GetTutorialStep());
        // The building_id is the failure message, naming the building that has no controller on
        // the map.
        Assert.All(pm.GetAllBuildingData().Keys, id => Assert.True(BuildingManager.Instance.GetBuildingController(id) != null, pm.GetBuildingData(id).building_id));
        Assert.True(pm.IsTutorialDone());
        Assert.Contains(Analytics.SentEvents, e => e.Key == "tutorial_complete");
        tutorial.HidePopup();
        EngineHost.RunFor(0.5f);
        // A pause followed by a resume is sent so that the save on disk, checked by the caller,
        // holds the finished tutorial.
        EngineHost.SendApplicationPause(true);
        EngineHost.SendApplicationPause(false);
        return GameWorld.DataDir;
    }

    /// <summary>
    /// Reads the text of a Text field of a component, found by field name.
    /// </summary>
    static string TextOf(Component c, string field)
    {
        return Get<Text>(c, field).text;
    }

    [Fact]
    public void GainsFlyToTheHudCounterPricesTurnRedWhenShortAndANewCurrencyIsPresented()
    {
        Hud();
        PlayerManager pm = Player;
        EngineHost.RunFor(1f);
        // Read after a second of game time, once the HUD counter has settled.
        int coins = pm.GetInGameCurrencyAmount("COIN");
        Assert.Equal(coins.ToString(), TextOf(Coins, "currencyAmount"));
        // A HUD gone with its scene: neither its coin counter nor a tally its listener animates moves any more.
        CurrencyReceivedListener heard = Coins.GetComponent<CurrencyReceivedListener>();
        // The tally text sits under the listener's transform and is registered as one of the
        // objects the listener animates.
        Text shown = Get<Text>(Coins, "currencyAmount"), tally = Txt(heard.transform, "Tally");
        tally.text = "5";
        Get<List<AnimationApplierController>>(heard, "objectsToAnimate").Add(tally.gameObject.AddComponent<TallyNumbersAnimationApplierController>());
        // The listener sits on the HUD object itself, so this destroys the whole HUD, coin counter
        // included.
        UnityEngine.Object.Destroy(heard.gameObject);
        EngineHost.Run(1);
        pm.GiveInGameCurrency("COIN", 1);
        FlyingCurrenciesEventsManager.Instance.TriggerCurrencyReceivedEvent("COIN");
        EngineHost.RunFor(1f);
        Assert.Equal(coins.ToString(), shown.text);
        // Neither text may move after the currency event, since their owner is gone.
        Assert.Equal("5", tally.text);
        // Takes back the coin given above straight from the dictionary, with no event, so later
        // checks compare against coins again.
        pm.GetAllInGameCurrencies()["COIN"] -= 1;
        // Builds a new HUD and a new Coins, since the old HUD object was destroyed.
        Hud();
        EngineHost.RunFor(1f);
        Text price = new GameObject("Price").AddComponent<Text>();
        // A price five coins above the balance must show the short-of-coins colour at once.
        price.text = (coins + 5).ToString();
        NotEnoughCoinsTextTinting tint = price.gameObject.AddComponent<NotEnoughCoinsTextTinting>();
        Assert.Equal(tint.notEnoughColor, price.color);

        // Ten coins lift the balance past the price (coins + 10 ≥ coins + 5), so the tint reverts
        // immediately while the counter still shows the old amount.
        pm.GiveInGameCurrency("COIN", 10);
        Assert.Equal(tint.originalColor, price.color);
        Assert.Equal(coins.ToString(), TextOf(Coins, "currencyAmount")); // until the icons land
        EngineHost.RunFor(1.5f);
        Assert.Equal((coins + 10).ToString(), TextOf(Coins, "currencyAmount"));
        // Spending the ten again brings both counter and tint back to the short state.
        pm.SpendInGameCurrency("COIN", 10);
        EngineHost.RunFor(1f);
        Assert.Equal(coins.ToString(), TextOf(Coins, "currencyAmount"));
        Assert.Equal(tint.notEnoughColor, price.color);
        price.gameObject.SetActive(false);

        // A player who never had a toy car gets one: the "new" popup presents it and the currency list gains it.
        int had = pm.GetInGameCurrencyAmount("TOY_CAR");
        // Without its key the player counts as never having had a toy car; the earlier amount is
        // added back after the check.
        pm.GetAllInGameCurrencies().Remove("TOY_CAR");
        NewCurrencyAcquiredPopup fresh = Popup<NewCurrencyAcquiredPopup>("NewCurrencyPopup");
        GameObject currencies = Popup<CurrenciesPopupController>("CurrenciesPopup").gameObject;
        currencies.SetActive(false); // the list was hidden once and is shown again
        currencies.SetActive(true);
        pm.GiveInGameCurrency("TOY_CAR", 1);
        EngineHost.RunFor(1f);
        Assert.True(Shown(fresh));
        Assert.Equal(Text("TOY_CAR_name"), TextOf(fresh, "title"));
        GameObject list = Get<GameObject>(Popup<CurrenciesPopupController>("CurrenciesPopup"), "grid");
        // The list must hold one row per currency, the new toy car included; inactive rows are
        // counted too.
        Assert.Equal(pm.GetAllInGameCurrencies().Count, list.GetComponentsInChildren<CurrencyController>(true).Length);
        fresh.HidePopup();
        // Adds the earlier amount back on top of the one toy car given above.
        pm.GetAllInGameCurrencies()["TOY_CAR"] += had;
        EngineHost.RunFor(0.5f);

        // An XP counter whose screen has gone is no longer called when experience lands.
        ExperienceReceivedListener gone = Spawn<ExperienceReceivedListener>("GoneXP", l => Get<List<AnimationApplierController>>(l, "objectsToAnimate")
            .Add(Txt(l.transform, "Tally").gameObject.AddComponent<TallyNumbersAnimationApplierController>()));
        Text xpTally = gone.GetComponentInChildren<Text>();
        EngineHost.Run(2);
        UnityEngine.Object.Destroy(gone.gameObject);
        EngineHost.Run(1);
        xpTally.text = "5";
        // Sends an XP event with the current experience; the destroyed listener's tally must stay
        // at 5.
        FlyingCurrenciesEventsManager.Instance.TriggerExpReceivedEvent((int)pm.GetPlayerExperience(), 0);
        EngineHost.RunFor(0.5f);
        Assert.Equal("5", xpTally.text);
    }

    [Fact]
    public void ReachingALevelGrantsItsRewardAndUnlocksOnceShowsTheLevelUpThenAsksForARating()
    {
        Hud();
        PlayerManager pm = Player;
        // A player a little into level 3, as an earlier session left it; 145 XP fly as 10 icons of 14, the last with the rest.
        pm.player.level = 3;
        pm.player.experience = 155;
        pm.player.unlockedLevel = 3;
        int coins = pm.GetInGameCurrencyAmount("COIN"), gems = pm.GetInGameCurrencyAmount("GEM");
        string url = null;
        // Captures the URL logged after the 21-character prefix "Application.OpenURL: ".
        Action<string, string> log = (kind, text) => { if (text.StartsWith("Application.OpenURL: ")) url = text.Substring(21); };
        EngineHost.LogMessage += log;

        pm.AddPlayerExperience(145);
        Assert.Equal(4, pm.GetPlayerLevel());
        Assert.Equal(4, pm.player.unlockedLevel);
        // Level 4's reward as the game data holds it: 150 coins and 4 gems.
        Assert.Equal(coins + 150, pm.GetInGameCurrencyAmount("COIN"));
        Assert.Equal(gems + 4, pm.GetInGameCurrencyAmount("GEM"));
        Assert.Contains(Analytics.SentEvents, e => e.Key == "LEVEL_4_REACHED");
        LevelUpPopupController levelUp = Popup<LevelUpPopupController>("LevelUpPopup");
        // RunUntil reports whether the level-up popup showed within 3 seconds of game time.
        Assert.True(EngineHost.RunUntil(() => Shown(levelUp), 3f));
        Assert.Equal("4", TextOf(Level, "playerLevel"));
        Assert.Equal(0f, Get<Slider>(Level, "expSlider").value); // 300 XP: the very start of level 4
        Assert.Equal("4", TextOf(levelUp, "levelText"));
        // The level's two rewards and its unlock (the workshop).
        Assert.Equal(3, Get<GridLayoutGroup>(levelUp, "grid").GetComponentsInChildren<LevelUpElementController>(true).Length);

        levelUp.HidePopup();
        RateUsPopupController rateUs = Popup<RateUsPopupController>("RateUsPopup");
        Assert.True(EngineHost.RunUntil(() => Shown(rateUs), 2f));
        rateUs.OpenRateUs();
        rateUs.OpenAppStore();
        // Unhooked before the check so later log lines cannot overwrite url.
        EngineHost.LogMessage -= log;
        // The store button must open the Android share URL from the config.
        Assert.Equal(Config.GetConfig("share_url_android").value, url);
        rateUs.HidePopup();
        EngineHost.RunFor(0.5f);
        // A player who rated is not asked again after a level-up.
        pm.player.level = 3;
        pm.player.experience = 155;
        pm.AddPlayerExperience(145);
        Assert.True(EngineHost.RunUntil(() => Shown(levelUp), 3f));
        levelUp.HidePopup();
        EngineHost.RunFor(0.5f);
        Assert.False(Shown(rateUs));

        // The HUD's level icon previews the next level's rewards.
        Level.ShowNextLevelRewards();
        // The preview shows the level after the current one, level 4, so its text reads 5.
        Assert.True(Shown(levelUp) && TextOf(levelUp, "levelText") == "5");
        levelUp.HidePopup();
        EngineHost.RunFor(0.5f);
        Assert.False(Shown(rateUs));
    }

    // A launch of the host (its own process) on a save from yesterday's session: level 2 reached and its reward
    // had, the free spin used.
    [Fact]
    public void ALaunchDoesNotRegrantTheLevelRewardAndStartsTheNewDaysSpins()
    {
        // A fresh temporary data folder, unique per run through a GUID.
        string data = Path.Combine(Path.GetTempPath(), "game-progress-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        string save = Path.Combine(data, "heolcr.srm");
        // A reset time of today's midnight has already passed when the host starts, so the launch
        // meets a new day.
        PlayerData player = new PlayerData { tutorialDone = true, level = 2, experience = 60, unlockedLevel = 2, dailySpinsDoneToday = 1, timeToResetDailySpin = DateTime.Today };
        player.inGameCurrency["COIN"] = 100;
        player.inGameCurrency["GEM"] = 5;
        BinarySerializer.WriteToBinaryFile(save, player);

        // The host runs for 4 seconds on the given data folder; HTTP_PROXY points its HTTP
        // requests at a local port.
        ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" --seconds 4 --data \"" + data + "\"");
        psi.RedirectStandardOutput = true;
        psi.Environment["HTTP_PROXY"] = "http://127.0.0.1:9";
        using (Process p = Process.Start(psi))
        {
            // Output is read to the end before waiting, so a full output pipe cannot block the
            // host from exiting.
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
        }

        player = BinarySerializer.ReadFromBinaryFile<PlayerData>(save);
        // Coins and gems as written show the level 2 reward was not granted a second time.
        Assert.Equal(100, player.inGameCurrency["COIN"]);
        Assert.Equal(5, player.inGameCurrency["GEM"]);
        Assert.Equal(2, player.unlockedLevel);
        // The used free spin is cleared and the next reset lies in the future.
        Assert.Equal(0, player.dailySpinsDoneToday);
        Assert.True(player.timeToResetDailySpin > DateTime.Now);
    }

    [Fact]
    public void TheDailySpinGivesAFreeThenAdSpinsUpToTheLimitEachRewardOnceAndANewDayStartsAgain()
    {
        Hud();
        PlayerManager pm = Player;
        DailySpinPopupController wheel = Popup<DailySpinPopupController>("DailySpinPopup", (p, t) =>
        {
            Wire(p, t, "canvasTimerGO", "freeButtonGO", "adButtonGO", "timer", "rewardsSpinner");
            // Eight reward slots, each with one Highlight child and a toggle behaviour for it.
            foreach (GameObject slot in Children(Get<GameObject>(p, "rewardsSpinner"), "Slot", 8))
            {
                Children(slot, "Highlight", 1);
                slot.AddComponent<ToggleChildGameObjectBehaviour>();
            }
        });
        RewardsPopupController rewards = Popup<RewardsPopupController>("RewardsPopup");
        Transform shown = Get<Transform>(rewards, "rewardsContainer");
        GameObject free = Get<GameObject>(wheel, "freeButtonGO"), ad = Get<GameObject>(wheel, "adButtonGO");
        // Yesterday the player used the free spin; the day has turned since, with the game in the background.
        pm.player.dailySpinsDoneToday = 1;
        // A reset time a minute in the past: the spin counter is due to clear on the next open.
        pm.player.timeToResetDailySpin = DateTime.Now.AddMinutes(-1);

        // Opening the wheel resets the count to 0 and offers the free spin only.
        Tap(Placed("dailySpin"));
        Assert.True(Shown(wheel));
        Assert.Equal(0, pm.GetDailySpinsDoneToday());
        Assert.True(pm.GetTimeToResetDailySpins() > DateTime.Now);
        Assert.True(free.activeSelf);
        Assert.False(ad.activeSelf);

        // A baseline count, since SentEvents keeps events from earlier tests.
        int byAd = Analytics.SentEvents.Count(e => e.Key == "DAILY_REWARD_AD");
        List<string> told = new List<string>();
        // Each announcement is recorded as currency id plus new amount, such as COIN120.
        PlayerManager.ChangeInGameCurrency listen = (c, o, n, isNew, at) => told.Add(c + n);
        pm.OnChangeInGameCurrency += listen;
        // Spin 1 uses the free button and spins 2 and 3 the ad button; after the third the ad
        // button hides.
        for (int spin = 1; spin <= 3; spin++)
        {
            told.Clear();
            // A copy of all amounts before the spin, to find which ones the reward changed.
            Dictionary<string, int> before = new Dictionary<string, int>(pm.GetAllInGameCurrencies());
            if (spin == 1)
                wheel.OnSpinButtonTap();
            else
                wheel.OnSpinWithAdButtonTap();
            Assert.Equal(spin, pm.GetDailySpinsDoneToday());
            // Up to 12 seconds of game time for the wheel to stop and the rewards popup to open.
            Assert.True(EngineHost.RunUntil(() => Shown(rewards), 12f));
            // One reward, shown with its icon; a currency reward is granted and announced once, with the new amount.
            Assert.Equal(1, shown.childCount);
            Assert.Equal(1, Get<Transform>(shown.GetChild(0).GetComponent<RewardItemGenericController>(), "asset").childCount);
            // Currencies that are new or changed, as id plus amount, must match the announcements
            // exactly, sorted; a reward that is not a currency leaves both sides empty.
            Assert.Equal(pm.GetAllInGameCurrencies().Where(c => !before.ContainsKey(c.Key) || before[c.Key] != c.Value).Select(c => c.Key + c.Value).OrderBy(c => c), told.OrderBy(c => c));
            rewards.HidePopup();
            EngineHost.RunFor(0.5f);
            Assert.Equal(spin < 3, ad.activeSelf);
        }
        pm.OnChangeInGameCurrency -= listen;
        Assert.False(free.activeSelf);
        Assert.True(Get<GameObject>(wheel, "canvasTimerGO").activeSelf);
        // Only spins 2 and 3 go through an ad, so two new events.
        Assert.Equal(byAd + 2, Analytics.SentEvents.Count(e => e.Key == "DAILY_REWARD_AD"));
        // Closes the wheel.
        wheel.ToggleVisibility();
        EngineHost.RunFor(0.5f);
    }

    [Fact]
    public void ActionsAreCountedEachAchievementIsToastedInTurnThenListedAndClaimedOnce()
    {
        Achievements();
        BuildingController house = Placed("achievements");
        PlayerManager pm = Player;
        ToastPopupController toast = Popup<ToastPopupController>("ToastPopup");
        Text note = Get<Text>(Get<GameObject>(toast, "notifyAchievementsContainer").GetComponent<ToastNotifyAchievementController>(), "achievementName");
        AchievementsPopupController list = Popup<AchievementsPopupController>("AchievementsPopup");
        List<string> achieved = new List<string>();
        PlayerManager.AchievementAchieved heard = a => achieved.Add(a.id);
        pm.OnAchievementAchieved += heard;
        // Buildings opened and wood collected, up to (or past) what the two achievements require.
        int built = pm.GetActionCounter(ActionType.BUILD), wood = pm.GetActionCounter(ActionType.COLLECT, "WOOD");
        // At least one build is added; with 0 built this adds 2, with 5 built it adds 1.
        pm.AddActionCounter(ActionType.BUILD, null, Math.Max(1, 2 - built));
        // Wood works the same way towards 10: with 4 collected it adds 6, with 12 it adds 1.
        pm.CollectInGameCurrency("WOOD", Math.Max(1, 10 - wood));
        pm.OnAchievementAchieved -= heard;
        // The build achievement must be announced before the collect achievement.
        Assert.Equal(new[] { "ACH_BUILD", "ACH_COLLECT" }, achieved);

        // The first toast is up after three frames and shows the build achievement.
        EngineHost.Run(3);
        Assert.True(Shown(toast));
        Assert.Equal(Text("ACH_BUILD_name"), note.text);
        EngineHost.RunFor(3.5f);
        Assert.True(Shown(toast));
        // The collect achievement's name is a format string filled with the wood's localized name.
        Assert.Equal(string.Format(Text("ACH_COLLECT_name"), Text("WOOD_name")), note.text);
        // Four more seconds and the second toast is gone as well.
        EngineHost.RunFor(4f);
        Assert.False(Shown(toast));
        InGameNotificationBubbleProxy bubble = Get<InGameNotificationBubbleProxy>(list, "inGameNotificationProxy");
        // The bubble over the building shows how many achievements are achieved.
        Assert.Equal(pm.GetAchievementsAchieved().Count.ToString(), bubble.inGameNotificationBubbleGO.GetComponent<Text>().text);

        // Closes every popup so the tap on the building opens the list.
        CloseAll();
        Tap(house);
        Assert.True(Shown(list));
        GameObject rows = Get<GameObject>(list, "achievementsContainer");
        // Rows are counted with inactive ones included.
        Func<AchievementItemController[]> shown = () => rows.GetComponentsInChildren<AchievementItemController>(true);
        Func<AchievementItemController> collector = () => shown().First(r => Get<Achievement>(r, "selectedAchievement").id == "ACH_COLLECT");
        Assert.Equal(pm.GetAchievementsToFullfill().Count, shown().Length);
        Assert.True(Get<Button>(collector(), "claimButton").gameObject.activeSelf);
        int coins = pm.GetInGameCurrencyAmount("COIN"), level = pm.GetPlayerLevel();
        collector().OnClaimTap();
        EngineHost.Run(2);
        // Expected coins: 30 from the claim plus what LevelUps gives for coins, taken from the
        // level read before the claim.
        coins += 30 + LevelUps("COIN", level);
        Assert.Equal(coins, pm.GetInGameCurrencyAmount("COIN"));
        Assert.Contains("ACH_COLLECT", pm.GetClaimedAchievementIds());
        Assert.True(Get<GameObject>(collector(), "completedContainer").activeSelf);
        Assert.False(Get<Button>(collector(), "claimButton").gameObject.activeSelf);
        // A second claim on the same achievement must leave the coins unchanged.
        collector().OnClaimTap();
        Assert.Equal(coins, pm.GetInGameCurrencyAmount("COIN"));
        list.HidePopup();
        EngineHost.RunFor(0.5f);
    }
}

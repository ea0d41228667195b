using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using UnityEngine.SceneManagement;
using static GameWorld;

// The GridScene objects the progress jobs run through, as the scene file holds them: HUD, audio, popups (the grid
// and the shared popups come from GameWorld).
public static class ProgressScene
{
    public static List<GameObject> Children(GameObject parent, string name, int count)
    {
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < count; i++)
            list.Add(Go(name + i, parent.transform));
        return list;
    }

    // The HUD (coins, level and XP bar, flying icons) and the level-up and currency popups. After each test (Leave) the
    // popups close and the HUD and the popups that show by themselves go, so they pop up in no other area's test.
    public static CurrenciesDisplayController Coins;
    public static PlayerController Level;
    static GameObject hud;

    public static void Hud()
    {
        Grid();
        CloseAll(); // what an earlier (failed) test left open
        Popup<CurrenciesPopupController>("CurrenciesPopup", (p, t) => Set(Wire(p, t, "grid"), "currencyItem",
            Prefab<CurrencyController>("CurrencyRow", "currencyPosition", "currencyAmount").gameObject));
        Popup<NewCurrencyAcquiredPopup>("NewCurrencyPopup", (p, t) => Wire(p, t, "Image", "title", "description"));
        Popup<LevelUpPopupController>("LevelUpPopup", (p, t) => Set(Wire(p, t, "grid", "levelText", "descriptionText", "NextLevelGO"),
            "levelUpElement", Prefab<LevelUpElementController>("LevelUpElement", "newUnlockable", "Asset", "Amount").gameObject));
        Popup<RateUsPopupController>("RateUsPopup", (p, t) => Wire(p, t, "fun", "rateUs"));
        if (hud != null)
            return;
        hud = new GameObject("HUD");
        hud.SetActive(false);
        Set(Wire(hud.AddComponent<FlyingCurrenciesController>(), "GemWaypoint", "CoinWaypoint", "EXPWaypoint", "OtherWaypoint", "Pool"),
            "flyingCurrency", Prefab("FlyingCurrency"), "maxAmountOfCurrencies", 10, "flyCurrencyTime", 0.5f);
        Coins = Set(Wire(hud.AddComponent<CurrenciesDisplayController>(), "currencyImage", "currencyAmount"), "currencyId", "COIN", "animationTime", 0.3f);
        Level = Wire(hud.AddComponent<PlayerController>(), "playerLevel", "playerExperience", "expSlider", "expListener");
        Set(hud.AddComponent<CurrencyReceivedListener>(), "anyCurrency", true);
        hud.SetActive(true);
        EngineHost.Run(2);
    }

    public static void Leave()
    {
        if (SceneManager.GetActiveScene().name != "GridScene")
            return;
        CloseAll();
        foreach (string name in new[] { "NewCurrencyPopup", "ToastPopup" })
            UnityEngine.Object.Destroy(PopupManager.Instance.GetPopup(name));
        UnityEngine.Object.Destroy(hud);
        EngineHost.Run(1);
        PopupManager.Instance.InitializePopupList(PopupManager.Instance.gameObject);
    }

    // The achievements list (with the bubble over its building) and the toast popup that announces them.
    public static void Achievements()
    {
        Hud();
        Popup<AchievementsPopupController>("AchievementsPopup", (p, t) => Set(Wire(p, t, "achievementsContainer", "completedAchievementsBar",
            "inGameNotificationProxy"), "achievementItemPrefab", Set(Prefab<AchievementItemController>("AchievementItem", "achievementTitle",
            "achievementDescription", "achievementIconContainer", "claimButton", "progressBar", "completedContainer", "rewardsContainer"),
            "rewardPrefab", RewardRow("AchievementReward")).gameObject));
        Popup<ToastPopupController>("ToastPopup", (p, t) =>
        {
            GameObject note = Get<GameObject>(Wire(p, t, "notifyAchievementsContainer", "notifyStorageContainer"), "notifyAchievementsContainer");
            Wire(note.AddComponent<ToastNotifyAchievementController>(), "achievementName");
            note.AddComponent<UI.DismissAnimationBehaviour>();
            note.SetActive(false);
            Set(p, "toastsContainer", new List<GameObject> { note });
        });
        EngineHost.Run(2);
    }

    // A new player's first launch in a world of its own: the game's assemblies loaded afresh (statics, singletons
    // and scenes apart from the shared world's) run a method of ProgressTests. The shared server stays the proxy.
    static Assembly firstPlay;

    public static object InFirstPlayWorld(string method)
    {
        GameWorld.Boot();
        if (firstPlay == null)
            firstPlay = new OwnWorld().LoadFromAssemblyPath(typeof(ProgressScene).Assembly.Location);
        try
        {
            return firstPlay.GetType(nameof(ProgressTests)).GetMethod(method).Invoke(null, null);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
        finally
        {
            GameWorld.Server.UseAsProxy();
        }
    }

    sealed class OwnWorld : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return Array.IndexOf(new[] { "Assembly-CSharp", "UnityStandIns", "Host", "Tests" }, name.Name) >= 0 ? LoadFromAssemblyPath(path) : null;
        }
    }

    // In the first-play world: the comic scene holds its audio channels; the player taps through the comic.
    public static AudioSource ComicMusic;

    public static void Comic()
    {
        GameWorld.Boot();
        if ((object)GameWorld.Comic == null)
            ComicMusic = Audio("Music1", "Music2", "SFX1", "Unique1").transform.GetChild(0).GetComponent<AudioSource>();
        GameWorld.EnterGrid();
    }
}

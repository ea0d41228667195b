/*
 * Drives the settings popup, the language list, the back key, the confirmation popup, the blocking
 * overlay, music and effects, the debug buttons and the edit-mode button inside one shared running
 * game world, then checks visible texts, mixer values and saved preferences. Scene builds the
 * audio object once into static fields that every later test reuses, while Settings layers the two
 * settings popups on top of Scene. Because the world outlives each test, tests put toggles,
 * language, popups and host flags back in finally blocks, so whichever test runs next starts from
 * sound on, English and no leftover popup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Jalvinix.Common;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;
using static GameWorld;

// Settings, language, sound, the back key and the small screens, on GridScene with the scene's audio object
// (AudioController with its mixer and child sources, SoundManager beside it) and the popups under PopupManager.
public class SettingsTests
{
    /// <summary>
    /// Built by the first Scene call and kept for the rest of the run; its non-null value is what
    /// stops Scene from building a second audio object.
    /// </summary>
    static AudioController audio;
    /// <summary>
    /// Taken from the controller so tests can read the exposed volume parameters directly instead
    /// of trusting the toggles' marks.
    /// </summary>
    static AudioMixer mixer;

    static void Scene()
    {
        // Popups are set up on every call, before the early return, so tests that reach Scene
        // after the audio exists still get them.
        Popups();
        if (audio != null)
            return;
        // Three effect channels, four music channels and one unique source; Playing tells them
        // apart by these name prefixes, and the music loop at the end relies on there being four
        // music channels.
        audio = Audio("SFX1", "SFX2", "SFX3", "Music1", "Music2", "Music3", "Music4", "Unique1");
        audio.gameObject.AddComponent<SoundManager>();
        mixer = Get<AudioMixer>(audio, "masterMixer");
        // Fails the test if AudioManager is not ready within 5 seconds of engine time, so no audio
        // assertion runs against a half-started manager.
        Assert.True(EngineHost.RunUntil(() => AudioManager.Instance.IsReady(), 5f));
    }

    // SettingsPopup and PopupLanguages as the scene wires them: toggles calling the handlers, texts, the flag
    // holder, on/off marks, and the language entry prefab (flag holder, name, selected mark).
    static SettingsPopupController Settings()
    {
        Scene();
        // The language list is registered before the settings popup, so opening languages from
        // settings has a popup to show and entries built from the wired prefab.
        Popup<PopupLanguagesController>("PopupLanguages", (l, t) => Set(Wire(l, t, "languageContainer"), "languagePopup",
            Prefab<LanguageComponent>("Language", "flagContainer", "langName", "SelectedLang").gameObject));
        return Popup<SettingsPopupController>("SettingsPopup", (s, t) =>
        {
            Wire(s, t, "musicToggle", "sfxToggle", "localNotificationToggle", "userId", "gameVersion", "langName", "flag", "musicOn", "musicOff",
                "sfxOn", "sfxOff", "notificationOn", "notificationOff");
            // Hooking the handlers to onValueChanged means setting isOn in a test runs the same
            // path as a tap.
            Get<Toggle>(s, "musicToggle").onValueChanged.AddListener(s.ChangeMusic);
            Get<Toggle>(s, "sfxToggle").onValueChanged.AddListener(s.ChangeSfx);
            Get<Toggle>(s, "localNotificationToggle").onValueChanged.AddListener(s.ChangeLocalNotification);
        });
    }

    static void Escape()
    {
        Input.SetKeyDown(KeyCode.Escape);
        // One frame delivers the key press, then 0.3 seconds let the popup's show or hide finish
        // before visibility is checked.
        EngineHost.Run(1);
        EngineHost.RunFor(0.3f);
    }

    static List<AudioSource> Playing(string prefix)
    {
        // Only sources currently playing are returned; "Music" matches the four music channels and
        // "SFX" the three effect channels, never the unique source.
        return audio.GetComponentsInChildren<AudioSource>().Where(a => a.name.StartsWith(prefix) && a.isPlaying).ToList();
    }

    static float Mixer(string name)
    {
        float v;
        // The assertion fails if the mixer exposes no parameter by that name, so a typo cannot
        // pass as a zero volume.
        Assert.True(mixer.GetFloat(name, out v));
        return v;
    }

    [Fact]
    public void SettingsShowTheIdAndVersionAndKeepTheTogglesInPlayerPrefs()
    {
        SettingsPopupController s = Settings();
        s.ShowPopup();
        EngineHost.RunFor(0.3f);
        List<string> log = new List<string>();
        // Collects each logged text; the host logs opened links as "Application.OpenURL: " plus
        // the address, which the link checks look for.
        Action<string, string> logged = (k, t) => log.Add(t);
        EngineHost.LogMessage += logged;
        try
        {
            Assert.Equal("Player: " + SystemInfo.deviceUniqueIdentifier, Get<Text>(s, "userId").text);
            Assert.Equal("Version " + Application.version, Get<Text>(s, "gameVersion").text);
            Get<Toggle>(s, "musicToggle").isOn = false;
            Get<Toggle>(s, "sfxToggle").isOn = false;
            Get<Toggle>(s, "localNotificationToggle").isOn = false;
            // Two frames let the toggle handlers reach the mixer and the on/off marks.
            EngineHost.Run(2);
            // -80 is the muted level both volume parameters drop to; restoring the toggles brings
            // the music back to 0, as checked after the finally block.
            Assert.Equal(-80f, Mixer("MusicVolume"));
            Assert.Equal(-80f, Mixer("SFXVolume4"));
            Assert.True(Get<GameObject>(s, "musicOff").activeSelf && !Get<GameObject>(s, "musicOn").activeSelf);
            // Reading the prefs file on disk shows the toggles were written out, not only held in
            // memory; values are kept as the strings "True" and "False".
            Dictionary<string, string> kept = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(
                File.ReadAllText(Path.Combine(GameWorld.DataDir, "playerprefs.json")));
            Assert.Equal(new[] { "False", "False", "False" }, new[] { kept["musicOn"], kept["sfxOn"], kept["localNotification"] });
            s.GoToFacebook();
            s.GoToStore();
            Assert.Contains("Application.OpenURL: " + Config.GetConfig("facebook_url").value, log);
            Assert.Contains("Application.OpenURL: " + Config.GetConfig("share_url_android").value, log);
        }
        finally
        {
            EngineHost.LogMessage -= logged;
            // Turned back on so later tests hear music and effects; the assertions after the block
            // confirm the mixer and the notification pref came back.
            foreach (string t in new[] { "musicToggle", "sfxToggle", "localNotificationToggle" })
                Get<Toggle>(s, t).isOn = true;
            s.HidePopup();
            EngineHost.RunFor(0.5f);
        }
        Assert.Equal(0f, Mixer("MusicVolume"));
        Assert.Equal("True", PlayerPrefs.GetString("localNotification"));
    }

    [Fact]
    public void PickingALanguageChangesTheTextsAtOnceAndAfterARestart()
    {
        SettingsPopupController s = Settings();
        s.ShowPopup();
        EngineHost.RunFor(0.3f);
        s.OpenLanguagePopup();
        EngineHost.RunFor(0.3f);
        PopupLanguagesController list = PopupManager.Instance.GetPopup("PopupLanguages").GetComponent<PopupLanguagesController>();
        LanguageComponent[] entries = list.GetComponentsInChildren<LanguageComponent>();
        Func<LanguageComponent, string> name = e => e.GetComponentInChildren<Text>(true).text;
        // Names appear in list order and in the current language, English; after switching they
        // read in Spanish.
        Assert.Equal(new[] { "English", "Spanish" }, entries.Select(name));
        // The first entry carries the selected mark because English is current, and the flag
        // holder of the second holds exactly one child.
        Assert.True(Get<GameObject>(entries[0], "SelectedLang").activeSelf);
        Assert.Equal(1, Get<Transform>(entries[1], "flagContainer").childCount);
        try
        {
            // Choosing Spanish closes the list and rewrites the settings texts at once, without
            // reopening the popup.
            entries[1].SetLang();
            EngineHost.RunFor(0.5f);
            Assert.False(list.IsVisible());
            Assert.Equal("Spanish", LocalizationManager.Instance.GetCurrentLanguage());
            // The localized text keeps its {0} placeholder, which the settings popup fills with
            // the device id.
            Assert.Equal("Jugador: {0}", LocalizationManager.Instance.GetLocalizationText("popup_settings_uuid"));
            Assert.Equal("Español", Get<Text>(s, "langName").text);
            Assert.Equal("Jugador: " + SystemInfo.deviceUniqueIdentifier, Get<Text>(s, "userId").text);
            Assert.Equal("Versión " + Application.version, Get<Text>(s, "gameVersion").text);
            Assert.Equal(new[] { "Inglés", "Español" }, entries.Select(name));

            // A new start of the game on a phone holding the same PlayerPrefs.
            string dir = Path.Combine(Path.GetTempPath(), "game-lang-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Only the prefs file is copied, so a fresh start in the new folder can learn the
            // language from nothing else; its output must report Spanish.
            File.Copy(Path.Combine(GameWorld.DataDir, "playerprefs.json"), Path.Combine(dir, "playerprefs.json"));
            Assert.Contains("[host] language: Spanish", ResumeTests.Start(dir));
        }
        finally
        {
            // English is restored even when an assertion fails, and the final check proves the
            // English texts came back.
            s.OnLanguageSelected("English", false);
            s.HidePopup();
            EngineHost.RunFor(0.5f);
        }
        Assert.Equal("Player: {0}", LocalizationManager.Instance.GetLocalizationText("popup_settings_uuid"));
    }

    [Fact]
    public void TheBackKeyHidesTheTopPopupOrAsksToQuitAndQuittingSaves()
    {
        Scene();
        // Closing every popup first makes the back key's outcome depend only on the popups this
        // test opens.
        CloseAll();
        QuitPopupController quit = Popup<QuitPopupController>("QuitPopup");
        GenericInfoPopupController info = Popup<GenericInfoPopupController>("GenericInfoPopup");
        info.Init("Title", "Message");
        info.ShowPopup();
        EngineHost.RunFor(0.3f);

        // First press hides the info popup without asking to quit; the second, with nothing open,
        // shows the quit popup; the third hides it; the fourth asks again.
        Escape();
        Assert.False(info.IsVisible() || Window(info).activeSelf);
        Assert.False(quit.IsVisible());
        Escape();
        Assert.True(quit.IsVisible());
        Escape();
        Assert.False(quit.IsVisible() || Window(quit).activeSelf);
        Escape();
        Assert.True(quit.IsVisible());

        string save = PlayerManager.Instance.pathToPlayerJSON;
        // Deleting the save first means its presence after QuitGame proves QuitGame wrote it.
        File.Delete(save);
        quit.QuitGame();
        Assert.True(EngineHost.QuitRequested);
        Assert.True(File.Exists(save));
        // The engine would end here; the shared test world goes on.
        typeof(EngineHost).GetField("s_Quitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        quit.HidePopup();
        EngineHost.RunFor(0.3f);
    }

    [Fact]
    public void AConfirmationRunsTheChosenAnswerAndTheOverlayStaysUntilToggledOff()
    {
        Scene();
        ConfirmationPopupController c = Popup<ConfirmationPopupController>("ConfirmationPopup", (p, t) => Wire(p, t, "title", "message"));
        string answer = null;
        // Both keys go through localization: the title becomes "Version {0}" left unformatted and
        // the message "Spanish"; the first action answers no, the second yes.
        PopupHelper.OpenConfirmationPopupAndLocalize("popup_settings_game_version", "language_spanish", () => answer = "no", () => answer = "yes");
        EngineHost.RunFor(0.3f);
        Assert.Equal("Version {0}", Get<Text>(c, "title").text);
        Assert.Equal("Spanish", Get<Text>(c, "message").text);
        c.OnYesButtonTap();
        EngineHost.RunFor(0.3f);
        Assert.Equal("yes", answer);
        Assert.False(c.IsVisible() || Window(c).activeSelf);
        // Unlocalized texts and no yes action; tapping No still runs the no action.
        PopupHelper.OpenConfirmationPopup("t", "m", () => answer = "no", null);
        c.OnNoButtonTap();
        EngineHost.RunFor(0.3f);
        Assert.Equal("no", answer);

        PopupBlockingOverlay overlay = Popup<PopupBlockingOverlay>("PopupBlockingOverlay");
        // The overlay counts as an open popup: the first toggle adds one to the count, the second
        // returns it to where it was.
        int open = PopupManager.Instance.GetOpenPopupsAmount();
        Utils.ToggleBlockUI();
        EngineHost.RunFor(0.3f);
        Assert.True(Window(overlay).activeSelf);
        Assert.Equal(open + 1, PopupManager.Instance.GetOpenPopupsAmount());
        Utils.ToggleBlockUI();
        EngineHost.RunFor(0.3f);
        Assert.False(Window(overlay).activeSelf);
        Assert.Equal(open, PopupManager.Instance.GetOpenPopupsAmount());
    }

    [Fact]
    public void TheMapPlaysMusic03AndEffectsOnTheGamesEventsUnlessMutedInTheSettings()
    {
        SettingsPopupController s = Settings();
        Assert.NotNull(MainGameController.Instance);
        // One second lets the map's music start, which must be exactly one source playing
        // music_03.
        EngineHost.RunFor(1f);
        List<AudioSource> music = Playing("Music");
        Assert.Equal("music_03", Assert.Single(music).clip.name);

        QuitPopupController popup = Popup<QuitPopupController>("QuitPopup");
        popup.ShowPopup();
        EngineHost.Run(1);
        // One frame after showing is enough for the open sound to be playing.
        Assert.Contains(Playing("SFX"), a => a.clip.name == "OpenPopup");
        popup.HidePopup();
        EngineHost.RunFor(0.3f);
        Assert.Contains(Playing("SFX"), a => a.clip.name == "ClosePopup");
        FlyingCurrenciesEventsManager.Instance.TriggerCurrencyReceivedEvent("COIN");
        Assert.Contains(Playing("SFX"), a => a.clip.name == "CurrencyEarned");
        // The SoundManager of a scene that was left plays nothing more: one event, one sound.
        SoundManager left = new GameObject("LeftSceneSounds").AddComponent<SoundManager>();
        EngineHost.Run(2);
        UnityEngine.Object.Destroy(left.gameObject);
        EngineHost.Run(1);
        // Every effect is stopped first, so the only source left playing must be the event's own
        // sound, not a second one from the destroyed manager.
        Playing("SFX").ForEach(a => a.Stop());
        FlyingCurrenciesEventsManager.Instance.TriggerCurrencyReceivedEvent("COIN");
        Assert.Equal("CurrencyEarned", Assert.Single(Playing("SFX")).clip.name);

        // Muted from the settings: no effect plays, a music request waits and plays once music is back on,
        // cross-fading from the track that was playing.
        Get<Toggle>(s, "sfxToggle").isOn = false;
        Get<Toggle>(s, "musicToggle").isOn = false;
        EngineHost.Run(2);
        // Snapshot of every source's clip and playing state; an equal snapshot after the requests
        // means nothing started or stopped while muted.
        Func<string> sounds = () => string.Join(",", audio.GetComponentsInChildren<AudioSource>().Select(a => a.clip + ":" + a.isPlaying));
        string heard = sounds();
        try
        {
            AudioManager.Instance.PlayMusic("music_03");
            popup.ShowPopup();
            EngineHost.Run(2);
            Assert.Equal(heard, sounds());
        }
        finally
        {
            Get<Toggle>(s, "sfxToggle").isOn = true;
            Get<Toggle>(s, "musicToggle").isOn = true;
            popup.HidePopup();
        }
        EngineHost.RunFor(1f);
        // After unmuting, the waiting request plays on a different channel from the first track,
        // and only one music source remains playing.
        Assert.NotSame(music[0], Assert.Single(Playing("Music")));
        Assert.Equal("music_03", Playing("Music")[0].clip.name);
        // Each new track, on whichever of the four music channels, leaves only itself playing.
        for (int i = 0; i < 4; i++)
        {
            AudioManager.Instance.PlayMusic("music_03");
            EngineHost.RunFor(1f);
            Assert.Single(Playing("Music"));
        }
    }

    [Fact]
    public void TheDebugButtonsGiveExperienceAndCurrenciesAndResetTodaysSpins()
    {
        PlayerManager p = Player;
        DebuController debug = new GameObject("Debug").AddComponent<DebuController>();
        // The cap leaves room for the single point that AddExperience adds.
        p.player.experience = Math.Min(p.player.experience, PlayerLevel.GetMaxLevel().exp_required - 1); // short of the top (where none is added)
        long xp = p.GetPlayerExperience();
        debug.AddExperience();
        Assert.Equal(xp + 1, p.GetPlayerExperience());
        Dictionary<string, int> before = new Dictionary<string, int>(p.GetAllInGameCurrencies());
        debug.AddAllCurrencies();
        // Each configured currency must rise by exactly one; a currency absent before counts as
        // zero.
        foreach (Currency c in DAO.Instance.data.Parameters.Currency)
            Assert.Equal((before.ContainsKey(c.id) ? before[c.id] : 0) + 1, p.GetInGameCurrencyAmount(c.id));

        GameObject shop = new GameObject("Item");
        // Kept inactive so the components added to it do not run Awake or Start.
        shop.SetActive(false);
        ItemController item = shop.AddComponent<ItemController>();
        Set(item, "item", DAO.Instance.data.Elements.Item.First());
        string wood = DAO.Instance.data.Elements.Item.First().currency_id;
        int amount = p.GetInGameCurrencyAmount(wood);
        // Without AppConfig.debug the item's debug button gives nothing; with it on, one unit of
        // the item's currency.
        item.DebugGiveCurrency();
        Assert.Equal(amount, p.GetInGameCurrencyAmount(wood));
        AppConfig.debug = true;
        try
        {
            item.DebugGiveCurrency();
        }
        finally
        {
            // Switched off again even on failure so other tests see the normal mode.
            AppConfig.debug = false;
        }
        Assert.Equal(amount + 1, p.GetInGameCurrencyAmount(wood));

        // A recorded spin ensures the reset really lowers the count to zero.
        p.AddDailySpinDoneToday();
        shop.AddComponent<DailySpinPopupController>().DEBUG_ResetSpins();
        Assert.Equal(0, p.GetDailySpinsDoneToday());
        UnityEngine.Object.Destroy(debug.gameObject);
        UnityEngine.Object.Destroy(shop);
        EngineHost.Run(1);
    }

    [Fact]
    public void TheEditModeButtonTogglesTheFlagAndNamesTheNextAction()
    {
        Scene();
        // The controller gets a Button and a wired label before it starts.
        EditModeController edit = Spawn<EditModeController>("EditMode", e => Wire(Set(e, "button", e.gameObject.AddComponent<Button>()), "text"));
        Text label = Get<Text>(edit, "text");
        // Two frames let the controller write its starting label.
        EngineHost.Run(2);
        Assert.Equal("Start edit", label.text);
        edit.ToggleEditMode();
        // The toggle flips the game's edit-mode flag and relabels the button with the next action.
        Assert.True(MainGameController.Instance.IsInEditMode());
        Assert.Equal("Stop edit", label.text);
        edit.ToggleEditMode();
        Assert.False(MainGameController.Instance.IsInEditMode());
        Assert.Equal("Start edit", label.text);
        UnityEngine.Object.Destroy(edit.gameObject);
        EngineHost.Run(1);
    }
}

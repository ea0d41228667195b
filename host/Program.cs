// The start: does the engine's part and no more. It sets the persistent data folder and the build list of scenes,
// puts the splash scene's loader (with its images) in scene 0 and SplashController in scene 1, calls LoadGame()
// as the splash animation's event would, and runs the frame loop in real time. The game's own classes then create
// and start each other. Stops after --seconds N or at the end of input, sending OnApplicationQuit (the game saves).
using System;
using System.IO;
using System.Linq;
using System.Threading;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        string dataDir = Path.GetFullPath("savedata");
        double seconds = -1;
        StandInServer server = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data") dataDir = Path.GetFullPath(args[++i]);
            else if (args[i] == "--seconds") seconds = double.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
            else if (args[i] == "--server") server = new StandInServer();
        }
        Directory.CreateDirectory(dataDir);
        EngineHost.PersistentDataPath = dataDir;
        Console.WriteLine("[host] save file in " + dataDir + ": " + (File.Exists(Path.Combine(dataDir, "heolcr.srm")) ? "found" : "none yet"));
        if (server != null)
        {
            server.Start();
            server.UseAsProxy();
            AppConfig.ServerUri = server.Url;
            Console.WriteLine("[host] stand-in server on " + server.Url);
        }
        else if (Environment.GetEnvironmentVariable("HTTP_PROXY") == null)
        {
            // No server: the web requests go to a closed local port, so the game runs offline.
            Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:9");
        }

        Start().LoadGame();

        bool reported = false, inputClosed = false;
        string scene = null;
        if (seconds < 0)
            new Thread(() => { while (Console.In.ReadLine() != null) { } inputClosed = true; }) { IsBackground = true }.Start();
        DateTime end = DateTime.Now.AddSeconds(seconds);
        EngineHost.RunRealTime(() =>
        {
            if (SceneManager.GetActiveScene().name != scene)
            {
                scene = SceneManager.GetActiveScene().name;
                Console.WriteLine("[host] active scene: " + scene);
            }
            if (!reported && Singleton<InitializationManager>.Instance.IsReady())
            {
                reported = true;
                Report();
            }
            return seconds >= 0 ? DateTime.Now >= end : inputClosed;
        });
        Report();
        EngineHost.SendApplicationQuit();
        Console.WriteLine("[host] saved to " + PlayerManager.Instance.pathToPlayerJSON);
        if (server != null) server.Stop();
        return 0;
    }

    // The engine's part of the start: the build list of scenes, what scenes 0 and 1 hold, and scene 0 loaded.
    public static SplashSceneLoader Start()
    {
        SplashSceneLoader loader = null;
        EngineHost.SetBuildScenes("SplashScene", "MainScene", "LoadingAnimationScene", "ComicScene", "GridScene", "LoadingScene");
        EngineHost.RegisterScene("SplashScene", () => loader = CreateSplash());
        EngineHost.RegisterScene("MainScene", () => new GameObject("SplashController").AddComponent<SplashController>());
        SceneManager.LoadScene(0);
        EngineHost.Step(0f);
        return loader;
    }

    static SplashSceneLoader CreateSplash()
    {
        GameObject go = new GameObject("SplashSceneLoader");
        go.SetActive(false);
        go.AddComponent<Image>();
        SplashSceneLoader loader = go.AddComponent<SplashSceneLoader>();
        loader.colorScreen = new GameObject("ColorScreen").AddComponent<Image>();
        loader.GameSplashImage = new GameObject("GameSplash").AddComponent<Image>();
        loader.progressBar = new GameObject("ProgressBar").AddComponent<Image>();
        loader.betaScreen = new GameObject("BetaScreen");
        go.SetActive(true);
        return loader;
    }

    static void Report()
    {
        PlayerManager pm = PlayerManager.Instance;
        Datamodel data = Singleton<DAO>.Instance.GetDatamodel();
        Console.WriteLine("[host] data model loaded: " + data.Elements.Building.Count + " buildings, " + data.Minigame.PlayerLevel.Count + " levels");
        Console.WriteLine("[host] language: " + LocalizationManager.Instance.GetCurrentLanguage());
        Console.WriteLine("[host] active scene: " + SceneManager.GetActiveScene().name + ", tutorial done: " + pm.IsTutorialDone());
        Console.WriteLine("[host] player " + pm.GetPlayerId() + " level " + pm.GetPlayerLevel() + ", currencies: "
            + string.Join(", ", pm.GetAllInGameCurrencies().Select(c => c.Key + "=" + c.Value)));
    }
}

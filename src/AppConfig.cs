using System;

public static class AppConfig
{
    // Resources path of the data model JSON (Resources/Data/datamodel.json).
    public static string dataModelFolder = "Data";
    public static string dataModelName = "datamodel";

    public static string GameName = "game";

    // The game's server; on this machine unless GAME_SERVER_URI says otherwise.
    public static string ServerUri = Environment.GetEnvironmentVariable("GAME_SERVER_URI") ?? "http://127.0.0.1:8080";

    public static bool debug = false;
}

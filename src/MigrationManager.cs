/*
 * Returns saved player data unchanged; migrationVersion holds the migration version number.
 */
using UnityEngine;
using Newtonsoft.Json;
using Jalvinix.Common;

public class MigrationManager
{
    public static int migrationVersion = 1;

    public static PlayerData RunMigrations(PlayerData player)
    {
        return player;
    }
}

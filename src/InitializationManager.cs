/*
 * Gates game start-up. It waits for Bow3InitializationManager, prepares player data in a fixed
 * order, then sets ready, which other components poll through IsReady. Saving on pause or quit
 * runs only after ready, so no save happens before the player data has been prepared.
 */
using System.Collections;
using UnityEngine;

public class InitializationManager : Singleton<InitializationManager>
{
    private bool ready;

    private IEnumerator Start()
    {
        // Polls once per frame until the earlier initializer reports ready.
        while (!Singleton<Bow3InitializationManager>.Instance.IsReady()) {
            yield return null;
        }
        Singleton<PlayerManager>.Instance.UnlockAllThingsForLevel(Singleton<PlayerManager>.Instance.GetPlayerLevel(), false, true);
        Singleton<PlayerManager>.Instance.AddMissingStorages();
        Singleton<PlayerManager>.Instance.SetStarterPackTime(false);
        Singleton<PlayerManager>.Instance.EnsureDailySpins(false);

        ready = true;
    }

    public bool IsReady()
    {
        return ready;
    }

    private void OnApplicationPause()
    {
        if (ready) {
            Singleton<PlayerManager>.Instance.SavePlayer(true);
        }
    }

    private void OnApplicationQuit()
    {
        if (ready) {
            Singleton<PlayerManager>.Instance.SavePlayer(true);
        }
    }
}

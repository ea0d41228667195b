// Stand-in for Unity Ads (UnityEngine.Advertisements): initialises, is ready once initialised, shows nothing and
// reports every ad shown as finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool initialized;

        public static string gameId { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Advertisement.gameId = gameId;
            initialized = true;
            Debug.Log("[Ads stand-in] initialised (test mode " + testMode + ")");
        }

        /// <summary>
        /// placementId is ignored here, so every placement counts as ready once Initialize has run,
        /// whereas Unity Ads reports readiness per placement.
        /// </summary>
        public static bool IsReady(string placementId)
        {
            return initialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = initialized ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("[Ads stand-in] ad " + placementId + ": " + result);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(result);
            }
        }
    }
}

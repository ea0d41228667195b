/*
 * Wraps Unity Ads to show a rewarded video and report back whether it was watched to the end.
 * Start initializes the ads service and sets the ready flag. RewardWithAd stores the caller's
 * callback and shows the video. The result handler then clears isShowingAd and calls that callback
 * with true only for a finished view.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;

public class AdManager : Singleton<AdManager> {
    private bool testMode;

    Action<bool> callback;
    public bool isShowingAd;
    bool ready;

    private void Start() {
        Init();

        ready = true;
    }

    public void Init() {
        Advertisement.Initialize(Advertisement.gameId, testMode);
    }

    public static bool IsReadyToBeShown() {
        return Advertisement.IsReady("rewardedVideo");
    }

    public bool IsReady() {
        return ready;
    }

    public void RewardWithAd(Action<bool> callback) {
        this.callback = callback;

        ShowRewardedAd();
    }


    void ShowRewardedAd() {
        // If no rewarded video is loaded yet, nothing is shown, isShowingAd stays false and the
        // stored callback is not called.
        if (Advertisement.IsReady("rewardedVideo")) {
            var options = new ShowOptions {resultCallback = HandleShowResult};
            isShowingAd = true;
            Advertisement.Show("rewardedVideo", options);
        }
    }


    private void HandleShowResult(ShowResult result) {
        isShowingAd = false;
        switch (result) {
            case ShowResult.Finished:
                callback(true);
                break;
            default:
                callback(false);
                break;
        }
    }

    void OnApplicationPause(bool pause) {
        if (!pause) {
            isShowingAd = false;
        }
    }
}

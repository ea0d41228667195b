/*
 * Boot sequence. It caps the frame rate at 60 and checks connectivity, then initializes the data
 * layer. Next it waits frame by frame, in order, for the player, localization, local notification
 * and tutorial managers to report ready, reading the notification manager's instance along the
 * way. When online it starts ad and in-app purchase setup, then raises its own ready flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvinix.Common;

public class Bow3InitializationManager : Singleton<Bow3InitializationManager> {
    private bool internetConnected;
    private bool ready;

    private IEnumerator Start() {
        Application.targetFrameRate = 60;

        CheckInternetConnection();

        Singleton<DAO>.Instance.Init();
        while (!Singleton<DAO>.Instance.IsReady()) {
            yield return null;
        }

        while (!PlayerManager.Instance.IsReady()) {
            yield return null;
        }

        while (!LocalizationManager.Instance.IsReady()) {
            yield return null;
        }

        while (!LocalNotificationManager.Instance.IsReady()) {
            yield return null;
        }
        _ = Singleton<NotificationManager>.Instance;

        while (!TutorialManager.Instance.IsReady()) {
            yield return null;
        }

        // No callback is passed and the setup runs as a separate coroutine, so ready is set
        // without waiting for ads or purchases.
        if (internetConnected) {
            InitInternetFeatures();
        }
        ready = true;
    }

    public bool CheckInternetConnection() {
        internetConnected = Utils.CheckForInternetConnection("http://www.google.com");
        return internetConnected;
    }

    /// <summary>
    /// Connectivity is checked again on each call. When offline, onFinish gets false at once; when
    /// online, it gets true after ads and purchases report ready.
    /// </summary>
    public void InitInternetFeatures(Action<bool> onFinish = null) {
        if (this.CheckInternetConnection()) {
            StartCoroutine(_InitInternetFeatures(onFinish));
        } else if (onFinish != null) {
            onFinish(internetConnected);
        }
    }

    private IEnumerator _InitInternetFeatures(Action<bool> onFinish = null) {
        if (!AdManager.Instance.IsReady()) {
            AdManager.Instance.Init();
            while (!AdManager.Instance.IsReady()) {
                yield return null;
            }
        }

        if (!IAPController.Instance.IsAbleToUse()) {
            IAPController.Instance.Init();
            while (!IAPController.Instance.IsReady()) {
                yield return null;
            }
        }

        if (onFinish != null) {
            onFinish(internetConnected);
        }
    }

    public bool IsReady() {
        return ready;
    }
}

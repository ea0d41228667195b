/*
 * Shows achievement toasts one at a time through a queue of actions. Each achievement enqueues an
 * action that marks a toast as running, fills the achievement container and shows the popup. A
 * waiting coroutine runs the action once no toast is running and then moves on to the next queued
 * action. isExecutingQueueItem is the shared gate: actions set it, and a DismissAnimationBehaviour
 * on a toast object clears it when its dismissal finishes. With the queue empty, a coroutine waits
 * for the running toast to end and hides the popup, unless more toasts were queued meanwhile.
 */
using Jalvinix.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class ToastPopupController : PopupBaseController
{
    [SerializeField]
    List<GameObject> toastsContainer;

    [SerializeField]
    GameObject notifyStorageContainer;
    [SerializeField]
    GameObject notifyAchievementsContainer;

    Queue<Action> toastsActionsQueue = new Queue<Action>();

    StorageType storageType;

    /// <summary>
    /// True while a toast is on screen; both the action waiter and the hide waiter spin until it
    /// clears.
    /// </summary>
    bool isExecutingQueueItem;

    IEnumerator Start()
    {
        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }
        Singleton<PlayerManager>.Instance.OnChangeInGameCurrency += PlayerManager_OnChangeInGameCurrency;
        Singleton<PlayerManager>.Instance.OnAchievementAchieved += PlayerManager_Instance_OnAchievementAchieved;
        // Only toast objects that have a DismissAnimationBehaviour are hooked up; only their
        // dismissal clears the gate.
        foreach(GameObject toastObject in toastsContainer)
        {            
            if(toastObject.GetComponent<DismissAnimationBehaviour>() != null)
            {
                toastObject.GetComponent<DismissAnimationBehaviour>().OnDismissFinished += OnAutoDismiss;
            }            
        }
    }

    private void OnAutoDismiss()
    {        
        isExecutingQueueItem = false;
    }

    void PlayerManager_OnChangeInGameCurrency(string currencyName, int oldamount, int newAmount, bool newCurrency = false, Vector3? worldPositionChangeOrigin = null)
    {
    }

    private void PlayerManager_Instance_OnAchievementAchieved(Achievement achievement)
    {
        toastsActionsQueue.Enqueue(() => {
            // Set first so any other waiting action stays blocked until this toast is dismissed.
            isExecutingQueueItem = true;
            notifyAchievementsContainer.SetActive(true);

            var notifyAchievementController = notifyAchievementsContainer.GetComponent<ToastNotifyAchievementController>();
            if (notifyAchievementController != null)
            {
                notifyAchievementController.Init(achievement);                
            }

            // The dismiss timer is refreshed only when the popup was hidden before this toast.
            if (!IsVisible())
            {
                ShowPopup();
                if (notifyAchievementsContainer != null && notifyAchievementsContainer.GetComponent<DismissAnimationBehaviour>() != null)
                {
                    notifyAchievementsContainer.GetComponent<DismissAnimationBehaviour>().RefreshDismissingTime();
                }
            }
            
        });
        // Each achievement starts its own processing chain.
        TryToExecuteToastsQueuedAction();
    }


    private void TryToExecuteToastsQueuedAction()
    {        
        if (toastsActionsQueue == null || toastsActionsQueue.Count == 0)
        {
            StartCoroutine(WaitToHidePopup());            
            return;
        }

        // Actions leave the queue here, before their turn; the coroutine then holds each one until
        // the gate clears.
        var action = toastsActionsQueue.Dequeue();
        StartCoroutine(WaitToExecuteToastAction(action));        
    }

    IEnumerator WaitToExecuteToastAction(Action toastAction)
    {
        while (isExecutingQueueItem)
        {
            yield return null;
        }
        toastAction();

        // Waits one frame before checking the queue again.
        yield return null;
        TryToExecuteToastsQueuedAction();
    }

    IEnumerator WaitToHidePopup()
    {
        while (isExecutingQueueItem)
        {
            if(toastsActionsQueue != null && toastsActionsQueue.Count > 0)
            {
                // Returns without hiding when more toasts were queued during the wait, so the
                // popup stays open for them.
                yield break;
            }
            yield return null;
        }
        HidePopup();
        isExecutingQueueItem = false;        
    }

    void OnDestroy()
    {
        // Stops pending waiters so no queued action or hide runs after destruction.
        StopAllCoroutines();

        if(Singleton<PlayerManager>.Instance != null)
        {
            Singleton<PlayerManager>.Instance.OnChangeInGameCurrency -= PlayerManager_OnChangeInGameCurrency;
            Singleton<PlayerManager>.Instance.OnAchievementAchieved -= PlayerManager_Instance_OnAchievementAchieved;
        }        

        foreach (GameObject toastObject in toastsContainer)
        {
            if (toastObject.GetComponent<DismissAnimationBehaviour>() != null)
            {
                toastObject.GetComponent<DismissAnimationBehaviour>().OnDismissFinished -= OnAutoDismiss;
            }
        }        
    }
}

/*
 * Shows the starter-pack button with a countdown while the offer is available, and hides it once
 * the pack is bought. After initialization is ready, it subscribes to PlayerManager, reads the
 * offer length from config and starts the timer if the pack is already available. If STARTER_PACK
 * is unlocked later, the offer time is set and the countdown starts then. When the countdown
 * reaches zero, the whole GameObject is deactivated, not just the button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(TimerBehaviour))]
public class StarterPackButtonController : MonoBehaviour {

    [SerializeField] private GameObject button;

    private TimerBehaviour timer;
    private float starterPackTotalDuration;

    private IEnumerator Start() {

        while (!Singleton<InitializationManager>.Instance.IsReady()) {
            yield return null;
        }

        Singleton<PlayerManager>.Instance.OnChangeUnlocked += PlayerManager_OnChangeUnlocked;
        Singleton<PlayerManager>.Instance.OnStarterPackBought += PlayerManager_Instance_OnStarterPackBought;

        timer = GetComponent<TimerBehaviour>();

        button.SetActive(false);

        // The config value must parse as a float; it is the total length handed to every
        // countdown.
        starterPackTotalDuration = float.Parse(Config.GetConfig("starter_pack_limited_offer_time").value);

        if (Singleton<PlayerManager>.Instance.IsStarterPackAvailable()) {
            button.SetActive(true);
            timer.StartCountdown(Singleton<PlayerManager>.Instance.GetStarterPackEndTime(), starterPackTotalDuration);
        }

        // The zero handler is attached after the first StartCountdown call.
        timer.OnTimerReachedZero += Timer_OnTimerReachedZero;
    }

    private void PlayerManager_Instance_OnStarterPackBought() {
		HideButton ();
    }

	public void HideButton()
	{
        timer.StopTimer();
        button.SetActive(false);
    }

    private void Timer_OnTimerReachedZero() {
        gameObject.SetActive(false);
    }

    private void PlayerManager_OnChangeUnlocked(string unlockedId) {
        if (unlockedId == "STARTER_PACK") {
            // The offer time is set before the end time is read for the countdown.
            Singleton<PlayerManager>.Instance.SetStarterPackTime(false);

            button.SetActive(true);
            timer.StartCountdown(Singleton<PlayerManager>.Instance.GetStarterPackEndTime(), starterPackTotalDuration);
        }
    }
}

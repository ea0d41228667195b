/*
 * A countdown to a wall-clock end time that updates a text and, optionally, a slider or an image
 * fill. The loop runs as a coroutine on a holder MonoBehaviour, by default the MainGameController,
 * every half second until no time remains, then raises OnTimerReachedZero once. Remaining time is
 * recomputed from DateTime.Now on every read, so ForceFinish only moves the end time to now and
 * the loop ends at its next check.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TimerBehaviour : MonoBehaviour
{
    public Text countdownText;
    public Slider timerFillingSlider;
    public Image imageFiller;

    private float totalTimeInSeconds;
    private MonoBehaviour coroutineHolder;
    private Coroutine countdown;
    private DateTime whenShouldItFinish = DateTime.MinValue;

    #region GETTERS

    public TimeSpan remainingTimeSpan
    {
        get {
            // An end time already passed reads as zero, never as a negative span.
            if (DateTime.Now >= whenShouldItFinish) {
                return TimeSpan.Zero;
            }
           
            return whenShouldItFinish - DateTime.Now;
        }
    }
    #endregion


    #region EVENTS

    public delegate void TimerReachedZeroHandler();

    public event TimerReachedZeroHandler OnTimerReachedZero;
    #endregion


    public void StartCountdownWithoutFillingBar(DateTime whenShouldItFinish)
    {
        // A total of 0 turns off the fill updates in the loop, leaving only the text.
        totalTimeInSeconds = 0;
        StartCountdown(whenShouldItFinish, totalTimeInSeconds);
    }

    public void StartCountdown(DateTime whenShouldItFinish, float totalTimeInSeconds = 0, GameObject coroutineHolder = null)
    {
        this.whenShouldItFinish = whenShouldItFinish;
        this.totalTimeInSeconds = totalTimeInSeconds;
        // Starting again stops the previous loop first, so only one loop per timer drives the UI.
        if (countdown != null) {
            StopTimer();
        }

        if (coroutineHolder == null) {
            // The coroutine runs on another object, so the countdown does not depend on this
            // object staying active.
            this.coroutineHolder = Singleton<MainGameController>.Instance.GetComponent<MonoBehaviour>();
        } else {
            this.coroutineHolder = coroutineHolder.GetComponent<MonoBehaviour>();
        }

        countdown = this.coroutineHolder.StartCoroutine(ManageCountdown());
    }

    public void StopTimer()
    {
        // Stops only this timer's countdown; the holder may be shared by other countdowns.
        coroutineHolder.StopCoroutine(countdown);
    }

    public void SetTimerText(string initialText)
    {
        if (countdownText != null) {
            countdownText.text = initialText;
        }
    }

    public void SetTimerFilling(float fillingPercentage)
    {
        if (timerFillingSlider != null) {
            timerFillingSlider.DOValue(Mathf.Clamp01(fillingPercentage), 0.15f).SetEase(Ease.OutElastic);
        }
        if (imageFiller != null) {
            imageFiller.DOFillAmount(Mathf.Clamp01(fillingPercentage), 0.15f).SetEase(Ease.OutElastic);
        }
    }

    public bool IsFinished()
    {
        return remainingTimeSpan <= TimeSpan.Zero;
    }

    public void ForceFinish()
    {
        whenShouldItFinish = DateTime.Now;
    }

    IEnumerator ManageCountdown()
    {
        while (!IsFinished()) {
            if (totalTimeInSeconds > 0) {
                // Fill ratio is the rounded remaining seconds divided by the total. For example,
                // 29.6 s left of 60 rounds to 30 and gives 0.5, so the bar empties toward zero.
                float remaining = Mathf.Round((float)remainingTimeSpan.TotalSeconds) / totalTimeInSeconds;
                SetTimerFilling(remaining);
            }

            SetTimerText(Jalvinix.Common.Utils.FormatTime(remainingTimeSpan).ToString());

            // Updates every half second, so the zero event can fire up to half a second after the
            // end time.
            yield return new WaitForSeconds(0.5f);
        }

        if (OnTimerReachedZero != null) {
            OnTimerReachedZero();
        }

        yield break;
    }
}

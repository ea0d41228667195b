/*
 * Runs the daily reward wheel popup. Once initialization is ready, it fills the eight wheel slots
 * with reward icons for the player's progress. A free or ad-rewarded tap picks a random reward,
 * grants and records it, then spins the wheel with DOTween so it stops on that reward's slot.
 * While the tween runs, a coroutine reads the wheel angle each frame and moves the highlight with
 * a rising-pitch tick. Afterwards the result slot blinks, the reward popup shows, and the buttons
 * and reset countdown are refreshed; isSpinning blocks a second spin and blocks closing mid-spin.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class DailySpinPopupController : PopupBaseController
{
    /// <summary>
    /// Number of slots on the wheel, kept as a float so the angle division below stays in floating
    /// point.
    /// </summary>
    private const float amountOfRewards = 8f;
    /// <summary>
    /// 360 / 8 gives 45 degrees per slot; GetSelectedIndex and the spin target both convert between
    /// slot index and wheel angle with it.
    /// </summary>
    private const float degreesPerReward = 360 / amountOfRewards;


    /// <summary>
    /// Every button that can start a spin; all are made non-interactable for the whole spin and
    /// re-enabled after the result is shown.
    /// </summary>
    [SerializeField]
    private List<Button> buttonsForSpinning = new List<Button>();
    [SerializeField]
    private GameObject canvasTimerGO = null;
    [SerializeField]
    private GameObject freeButtonGO = null;
    [SerializeField]
    private GameObject adButtonGO = null;
    [SerializeField]
    private TimerBehaviour timer = null;

    [SerializeField]
    private float spinAnimationDuration = 7f;
    [SerializeField]
    private string spinnerSfxName = "SpinnerHighlight";
    [SerializeField]
    private float displayRewardDelay = 0.15f;
    [SerializeField]
    private GameObject rewardsSpinner = null;
    /// <summary>
    /// The wheel's child slot objects in child order, so index i here matches rewardsToDisplay[i];
    /// highlight toggling looks slots up by that index.
    /// </summary>
    private List<GameObject> rewardsGOList = new List<GameObject>();
    /// <summary>
    /// Icons spawned inside the slots; they are destroyed whenever the reward set changes, while
    /// the slot objects in rewardsGOList stay.
    /// </summary>
    private List<GameObject> rewardsGODisplayed = new List<GameObject>();
    private List<Reward> rewardsToDisplay = new List<Reward>();
    private Coroutine checkHighlightCoroutine = null;
    /// <summary>
    /// Slot the spin tracker last highlighted; it starts at -1, which matches no slot.
    /// </summary>
    private int previousHighlightedIndex = -1;
    /// <summary>
    /// Raised by 0.1 on each highlight so the tick climbs during a spin; reset to 1 at each spin
    /// start and before each result blink.
    /// </summary>
    private float spinnerSfxPitch = 1f;

    private bool isSpinning = false;
    private Building building;
    private string instanceId;




    /// <summary>
    /// Waits for InitializationManager because the reward lists and currency assets come from the
    /// loaded data, then builds the slots and highlights the slot the wheel currently points at.
    /// </summary>
    IEnumerator Start()
    {
        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }

        UpdateRewardsToDisplay();
        ToggleHighlightOfReward(GetSelectedIndex());
    }

    public void SetBuildingData(BuildingController bc, Building building, string instanceId)
    {
        this.building = building;
        this.instanceId = instanceId;
    }

    /// <summary>
    /// Rebuilds the wheel icons only when the reward list for the player's progress differs from
    /// the one shown, comparing type and item id slot by slot; an empty current list means first
    /// build. On rebuild, old icons are destroyed and each wheel child gets the matching reward's
    /// icon.
    /// </summary>
    private void UpdateRewardsToDisplay()
    {
        if (rewardsToDisplay.Count > 0)
        {
            List<Reward> newRewards = DailySpinHelper.GetListOfRewardsByPlayerProgress();
            bool rewardsChanged = false;
            for (int i = 0; i < newRewards.Count; i++)
            {
                var newReward = newRewards[i];
                var currentReward = rewardsToDisplay[i];//it is assumed by design that these two lists have the same length
                if (newReward.type != currentReward.type || newReward.itemId != currentReward.itemId)
                {
                    rewardsChanged = true;
                    break;//no need to keep checking
                }
            }
            if (!rewardsChanged) { return; }
        }
        if (rewardsGODisplayed.Count > 0)
        {
            foreach (var go in rewardsGODisplayed)
            {
                Destroy(go);
            }
        }
        rewardsGODisplayed.Clear();
        rewardsGOList.Clear();
        rewardsToDisplay = DailySpinHelper.GetListOfRewardsByPlayerProgress();


        int iLocal = 0;//had to add this local counter, because in one iteration it can skip its increment and we need to keep on track of where each reward is being added
        foreach (Transform child in rewardsSpinner.transform)
        {
            // Stops at eight slots or at the end of the reward list, whichever comes first; extra
            // children get no reward.
            if (iLocal >= amountOfRewards || iLocal >= rewardsToDisplay.Count) { break; }
            rewardsGOList.Add(child.gameObject);
            // The counter advances before the currency check, so a currency with no UI asset
            // leaves its slot empty while the next reward still lands in the next child.
            var reward = rewardsToDisplay[iLocal++];
            if (reward.typeEnum == RewardTypes.CURRENCY)
            {
                var assetUri = Singleton<DAO>.Instance.data.Parameters.Currency.Where(x => x.id == reward.itemId)
                                                                               .Select(y => y.asset_ui)
                                                                               .FirstOrDefault();
                if (string.IsNullOrEmpty(assetUri)) { continue; }
                rewardsGODisplayed.Add(AssetHelper.InstantiateAsset(assetUri, child, false));
            }
            // XP rewards use the shared XP icon instead of a currency asset; other reward types
            // get no icon.
            if (reward.typeEnum == RewardTypes.XP)
            {
                rewardsGODisplayed.Add(AssetHelper.InstantiateXPIcon(child, false));
            }
        }
    }

    /// <summary>
    /// Converts the wheel's z rotation to a slot by rounding to the nearest 45 degrees: z = 100
    /// gives 2.22, rounded to 2; z = 350 gives 7.78, rounded to 8, which the modulo wraps to 0.
    /// </summary>
    private int GetSelectedIndex()
    {
        Vector3 localRotation = rewardsSpinner.transform.localRotation.eulerAngles;
        int selectedIndex = (Mathf.RoundToInt(localRotation.z / degreesPerReward)) % ((int)amountOfRewards);
        return selectedIndex;
    }

    /// <summary>
    /// Clamps the index to 0..7, flips the slot's highlight child and plays the tick only when the
    /// flip turned it on. Returns the reward that belongs to that slot.
    /// </summary>
    private Reward ToggleHighlightOfReward(int indexOfSelectedOne)
    {
        indexOfSelectedOne = (int)Mathf.Clamp(indexOfSelectedOne, 0, amountOfRewards - 1);
        bool highlighted = rewardsGOList[indexOfSelectedOne].GetComponent<ToggleChildGameObjectBehaviour>().Toggle();
        if (highlighted)
        {
            spinnerSfxPitch += 0.1f;//make it slightly higher this high pitch for the animation sound
            Singleton<AudioManager>.Instance.PlaySfx(spinnerSfxName, spinnerSfxPitch);
        }
        return rewardsToDisplay[indexOfSelectedOne];
    }

    /// <summary>
    /// Runs each frame while the tween turns the wheel. Whenever the pointed-at slot changes, it
    /// toggles the old slot off and the new one on, so a single highlight follows the wheel. The
    /// tween's completion callback stops it.
    /// </summary>
    private IEnumerator CheckWhichRewardToHighlight()
    {
        while (true)
        {
            yield return null;
            int selectedIndex = GetSelectedIndex();
            if (selectedIndex != previousHighlightedIndex)
            {
                ToggleHighlightOfReward(previousHighlightedIndex);
                ToggleHighlightOfReward(selectedIndex);
                previousHighlightedIndex = selectedIndex;
            }
        }
    }

    public void OnSpinWithAdButtonTap()
    {
        // Checked before the ad is requested so no ad plays while a spin is running.
        if (isSpinning) { return; }

        // The spin runs only from the ad callback and only on success; SpinTheWheel checks
        // isSpinning again because the callback arrives later.
        Singleton<AdManager>.Instance.RewardWithAd((bool success) =>
        {
            if (success)
            {
                SpinTheWheel(DailySpinHelper.GetRewardIdByPlayerProgress(), true);
            }
        });
    }

    /// <summary>
    /// Locks the wheel, picks one random reward, logs it, grants it and records today's spin before
    /// any animation starts. It then tweens the wheel to that reward's slot; unlocking and the UI
    /// refresh happen only after the result blink ends.
    /// </summary>
    private void SpinTheWheel(string rewardsIdToGet, bool byAd = false)
    {
        if (isSpinning) { return; }
        isSpinning = true;
        EnableButtons(false);

        spinnerSfxPitch = 1f;
        // Started before the tween so the highlight tracks the wheel from the first frame.
        checkHighlightCoroutine = StartCoroutine(CheckWhichRewardToHighlight());

        //let's get the reward
        List<Reward> selectableRewards = DailySpinHelper.GetListOfRewardsByPlayerProgress();
        List<Reward> rewardObtained = new List<Reward>(selectableRewards);

        rewardObtained = Reward.GetRandomRewardById(rewardObtained, 1);//it returns a list but we just need its first content so far
        if (byAd)
        {
            AnalyticsManager.DailySpinUsedWithAd(rewardObtained.First().rewardId);
        }
        else
        {
            AnalyticsManager.DailySpinUsed(rewardObtained.First().rewardId);
        }


        //gives the player the reward first and also does the data persistency storing; the rewards popup
        //announces it
        Singleton<RewardManager>.Instance.RewardPlayer(rewardObtained, null, false);
        Singleton<PlayerManager>.Instance.AddDailySpinDoneToday();


        //now let's prepare the whole animation
        var obtainedReward = rewardObtained.First();
        // Finds the displayed slot whose type and item id match the picked reward; if none
        // matches, the wheel stops on slot 0.
        int rewardIndex = 0;
        for (int i = 0; i < rewardsToDisplay.Count; i++)
        {
            Reward reward = rewardsToDisplay[i];
            if (reward.type == obtainedReward.type && reward.itemId == obtainedReward.itemId)
            {
                rewardIndex = i;
                break;
            }
        }

        // Integer Random.Range excludes the upper bound, so the wheel turns 5, 6 or 7 full times.
        int nTurns = Random.Range(5, 8);
        // The target angle is absolute: with 6 turns and slot 3, 6 * 360 + 3 * 45 = 2295 degrees,
        // which leaves z at 135 and GetSelectedIndex at 3.
        float degreesToRotate = (nTurns * 360) + rewardIndex * degreesPerReward;
        rewardsSpinner.transform.DOLocalRotate(new Vector3(0f, 0f, degreesToRotate), spinAnimationDuration, RotateMode.FastBeyond360)//FastBeyond360 calculate the rotation difference properly
                                                   .SetEase(Ease.OutCirc)
                                                   .OnComplete(() => {

                                                       // The tracker must stop before the result blink, or
                                                       // it would toggle slots against the blink sequence.
                                                       StopCoroutine(checkHighlightCoroutine);
                                                       checkHighlightCoroutine = null;

                                                       StartCoroutine(DisplayRewardWithDelay(
                                                                                              rewardObtained,
                                                                                              () => {
                                                                                                  isSpinning = false;
                                                                                                  EnableButtons(true);
                                                                                                  CheckWhatToDisplay();
                                                                                                  // After the refresh, the building's daily spin state
                                                                                                  // is computed from the stored instance id and sent
                                                                                                  // to the building events manager.
                                                                                                  var specialBuildingState = DailySpinHelper.GetDailySpinBuildingState(instanceId);
                                                                                                  Singleton<BuildingEventsManager>.Instance.TriggerSpecialBuildingState(specialBuildingState);
                                                                                              }
                                                                                            ));
                                                   });
    }

    public void OnSpinButtonTap()
    {
        //calculate based on daily spin amount, which reward spawn
        string rewardsIdToGet = DailySpinHelper.GetRewardIdByPlayerProgress();
        SpinTheWheel(rewardsIdToGet);
    }


    //selectedIndex is for embelishing things
    private IEnumerator DisplayRewardWithDelay(List<Reward> rewards, System.Action onFinish = null)
    {
        float togglingDuration = 0.3f;
        int selectedIndex = GetSelectedIndex();//used only for toggling

        spinnerSfxPitch = 1f;
        ToggleHighlightOfReward(selectedIndex);//mimic toggle
        yield return new WaitForSeconds(togglingDuration);

        spinnerSfxPitch = 1f;
        ToggleHighlightOfReward(selectedIndex);//mimic toggle
        yield return new WaitForSeconds(togglingDuration);

        spinnerSfxPitch = 1f;
        ToggleHighlightOfReward(selectedIndex);//mimic toggle
        yield return new WaitForSeconds(togglingDuration);

        spinnerSfxPitch = 1f;
        ToggleHighlightOfReward(selectedIndex);//mimic toggle
        yield return new WaitForSeconds(togglingDuration);

        spinnerSfxPitch = 1f;
        ToggleHighlightOfReward(selectedIndex);//mimic toggle
        yield return new WaitForSeconds(togglingDuration);

        spinnerSfxPitch = 1f;
        ToggleHighlightOfReward(selectedIndex);//mimic toggle
        yield return new WaitForSeconds(displayRewardDelay);

        Singleton<AudioManager>.Instance.PlayUniqueSfx("RewardFanfare", 1f);
        Singleton<RewardManager>.Instance.DisplayRewards(rewards);
        if (onFinish != null)
        {
            onFinish.Invoke();
        }

    }

    private void EnableButtons(bool shouldEnable)
    {
        foreach (var button in buttonsForSpinning)
        {
            button.interactable = shouldEnable;
        }
    }

    /// <summary>
    /// Makes sure today's spins exist and rebuilds the icons if the reward set changed. It shows
    /// the free or ad button as the helper decides, and shows the countdown only when all spins are
    /// used.
    /// </summary>
    private void CheckWhatToDisplay()
    {
        Singleton<PlayerManager>.Instance.EnsureDailySpins();
        UpdateRewardsToDisplay();
        freeButtonGO.SetActive(DailySpinHelper.IsNormalDailySpin());
        adButtonGO.SetActive(DailySpinHelper.IsAdDailySpin());

        bool allSpinsDone = DailySpinHelper.AreAllSpinsDoneForToday();
        canvasTimerGO.SetActive(allSpinsDone);

        if (allSpinsDone && timer != null)
        {
            // Removing the handler before adding it stops repeated calls from stacking duplicate
            // reset handlers. It goes first, as a reset time already past ends the countdown at once.
            timer.OnTimerReachedZero -= this.ResetDailySpinsTimer;
            timer.OnTimerReachedZero += this.ResetDailySpinsTimer;
            // The second argument is 86400, one day in seconds.
            timer.StartCountdown(Singleton<PlayerManager>.Instance.GetTimeToResetDailySpins(), 1 * 24 * 60 * 60);
        }
    }

    /// <summary>
    /// Called by the timer at zero; passes true to EnsureDailySpins, then refreshes the buttons and
    /// countdown.
    /// </summary>
    public void ResetDailySpinsTimer()
    {
        Singleton<PlayerManager>.Instance.EnsureDailySpins(true);
        CheckWhatToDisplay();
    }

    /// <summary>
    /// Refreshes before the base toggle so the popup opens with current buttons and timer. Only
    /// closing is blocked during a spin, which is why the guard also requires the popup to be
    /// visible.
    /// </summary>
    public override void ToggleVisibility()
    {
        if (IsVisible() && isSpinning)
        {
            return; //when we're spinning the wheel, we don't want them to close the popup
        }
        CheckWhatToDisplay();
        base.ToggleVisibility();
    }

    public void DEBUG_ResetSpins()
    {
        Singleton<PlayerManager>.Instance.ResetDailySpins();
    }

    /// <summary>
    /// Unsubscribes from the timer so it does not call back into a destroyed popup.
    /// </summary>
    void OnDestroy()
    {
        if (timer != null)
        {
            timer.OnTimerReachedZero -= this.ResetDailySpinsTimer;
        }
    }
}

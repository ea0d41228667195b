/*
 * Shows the player's level, experience within the current level as amount over span, and a slider
 * of that fraction. Start waits for initialization, computes the level bounds and current
 * progress, then listens for experience reaching its destination in the flying-currency animation.
 * Each arrival recomputes the bounds if the batch crossed a level, then advances the running
 * progress by the earned amount. An experience-for-next-level of -1 means max level, shown as a
 * full bar with the max label.
 */
using Jalvinix.Common;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    [SerializeField]
    private Text playerLevel;

    [SerializeField]
    private Text playerExperience;

    [SerializeField]
    private Slider expSlider;

    [SerializeField]
    private ExperienceReceivedListener expListener;

    /// <summary>
    /// Absolute thresholds: the next level's and the current level's start; progress is measured
    /// between them.
    /// </summary>
    private long experienceForNextLevel = 0;
    private long baseExperienceForCurrentLevel = 0;

    /// <summary>
    /// Experience within the current level as last shown; each arrival adds its batch to this
    /// rather than re-reading the player's total.
    /// </summary>
    private int previousExp = 0;

    private IEnumerator Start()
    {
        while (!InitializationManager.Instance.IsReady())
        {
            yield return null;
        }

        playerLevel.text = PlayerManager.Instance.GetPlayerLevel().ToString();


        experienceForNextLevel = PlayerLevel.GetExperienceForNextLevel(PlayerManager.Instance.GetPlayerLevel());
        baseExperienceForCurrentLevel = PlayerLevel.GetBaseExperienceForLevel(PlayerManager.Instance.GetPlayerLevel());

        // e.g. 1250 total with the level starting at 1000 gives 250.
        previousExp = (int)(PlayerManager.Instance.GetPlayerExperience() - baseExperienceForCurrentLevel);

        UpdateExperienceLabels(previousExp);
        FlyingCurrenciesEventsManager.Instance.OnExpReachedDestination += Instance_OnExpReachedDestination;
    }

    private void Instance_OnExpReachedDestination(int oldAmount, int earnedAmount)
    {
        int oldLevel = PlayerLevel.GetPlayerLevelBasedOnExperience(oldAmount);
        // The long addition keeps a large old total plus the batch from overflowing int before the
        // level lookup.
        int currentLevel = PlayerLevel.GetPlayerLevelBasedOnExperience((long)oldAmount + earnedAmount);
        if (currentLevel != oldLevel)
        {
            playerLevel.text = PlayerManager.Instance.GetPlayerLevel().ToString();
            experienceForNextLevel = PlayerLevel.GetExperienceForNextLevel(PlayerManager.Instance.GetPlayerLevel());
            baseExperienceForCurrentLevel = PlayerLevel.GetBaseExperienceForLevel(PlayerManager.Instance.GetPlayerLevel());

            // After a level change the bounds are recomputed and previousExp restarts from where
            // this batch began, relative to the new level, so adding the batch gives the progress
            // within the new level rather than the old level's.
            previousExp = (int)(oldAmount - baseExperienceForCurrentLevel);
        }

        UpdateExperienceAnimatorAppliers(earnedAmount);
    }

    private void UpdateExperienceAnimatorAppliers(int earnedAmount = -1)
    {
        if (expListener != null)
        {
            // At max level the bar is pinned full as 1 of 1.
            if (experienceForNextLevel == -1)
            {
                expListener.SetCustomText(LocalizationManager.Instance.GetLocalizationText("exp_label_max"));
                expListener.SetCurrentAmount(1);
                expListener.SetTotalAmount(1);
            }
            else
            {
                var experienceInLevel = PlayerManager.Instance.GetPlayerExperience() - baseExperienceForCurrentLevel;
                var xpForNextLevelDeducted = experienceForNextLevel - baseExperienceForCurrentLevel;
                var xpFinal = (int)experienceInLevel;
                // The default -1 means no batch and uses the stored experience; a batch builds on
                // previousExp.
                if (earnedAmount != -1)
                {
                    xpFinal = previousExp + earnedAmount;
                }
                expListener.SetCurrentAmount(xpFinal);
                expListener.SetTotalAmount((int)xpForNextLevelDeducted);

                var toEval = LocalizationManager.Instance.GetLocalizationText("generic_amount_slash_total");
                expListener.SetCustomText(string.Format(toEval, xpFinal, xpForNextLevelDeducted));

                // Stored so the next batch continues from this value.
                previousExp = xpFinal;

                UpdateExperienceLabels(xpFinal);
            }
        }
    }

    private void UpdateExperienceLabels(int xpValue)
    {
        if (experienceForNextLevel == -1)
        {

            playerExperience.gameObject.AddUniqueComponent<LocalizeMe>().UpdateLocalizationKey("exp_label_max");
            expSlider.value = 1;

        }
        else
        {
            var xpForNextLevelDeducted = experienceForNextLevel - baseExperienceForCurrentLevel;
            playerExperience.gameObject.AddUniqueComponent<LocalizeMe>().UpdateLocalizationKey("generic_amount_slash_total", new object[] { xpValue, xpForNextLevelDeducted });
            // e.g. 250 of a 500 span gives 0.5; the float cast avoids integer division.
            expSlider.value = xpValue / (float)xpForNextLevelDeducted;
        }
    }

    public void ShowNextLevelRewards()
    {
        var levelUpPopup = PopupManager.Instance.GetPopup("LevelUpPopup").GetComponent<LevelUpPopupController>();
        levelUpPopup.ShowRewardsForNextLevel(PlayerManager.Instance.GetPlayerLevel());
    }

    /// <summary>
    /// Unsubscribes on destroy because the manager outlives this object, and Start, which
    /// subscribes, does not run again after a disable; the null check covers teardown order.
    /// </summary>
    private void OnDestroy()
    {
        if (FlyingCurrenciesEventsManager.Instance != null)
        {
            FlyingCurrenciesEventsManager.Instance.OnExpReachedDestination -= Instance_OnExpReachedDestination;
        }
    }

    public void AddPlayerExp()
    {
        PlayerManager.Instance.AddPlayerExperience(1);
    }
}

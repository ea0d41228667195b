/*
 * Fills one achievement row in a list and handles its claim. Init looks up the Achievement whose
 * id matches the given AchievementData, then fills the localized title and description, icon,
 * progress bar, reward items and the claim and completed markers from it. It keeps both objects so
 * that OnClaimTap can claim later. Init must run before OnClaimTap, because the claim path reads
 * only the fields that Init stores. A claim goes to PlayerManager first, and then to the onClaimed
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using Jalvinix.Common;

public class AchievementItemController : MonoBehaviour
{
    [Header("Basic Info")]
    [SerializeField] private Text achievementTitle;
    [SerializeField] private Text achievementDescription;
    [SerializeField] private GameObject achievementIconContainer;
    [SerializeField] private Button claimButton;
    [SerializeField] private ProgressBarController progressBar;
    [SerializeField] private GameObject completedContainer;
    [Header("Rewards")]
    [SerializeField] private GameObject rewardsContainer;
    [Header("Prefabs References")]
    [SerializeField] private GameObject requirementPrefab;
    [SerializeField] private GameObject rewardPrefab;

    /// <summary>
    /// Rewards at index 2 or above are skipped, so five matching rewards produce items only for
    /// indexes 0 and 1.
    /// </summary>
    private const int maxDisplayableRewards = 2;

    /// <summary>
    /// Receives the same AchievementData that was passed to Init, after
    /// PlayerManager.ClaimAchievement has run.
    /// </summary>
    private Action<AchievementData> onClaimed;

    /// <summary>
    /// selectedAchievement is the entry found by id; selectedAchievementData is the per-row data
    /// that goes back to the callback.
    /// </summary>
    private Achievement selectedAchievement;
    private AchievementData selectedAchievementData;

    public void Init(AchievementData achievementData, Color progressBarColor, Color progressBarFulfilledColor, Action<AchievementData> _onClaimed)
    {
        Achievement achievement = Singleton<DAO>.Instance.data.Achievements.Achievement.Where(x => x.id == achievementData.achievementId).FirstOrDefault();
        selectedAchievement = achievement;
        selectedAchievementData = achievementData;
        onClaimed = _onClaimed;

        // When the main requirement is a currency, its localized title is passed as an argument to
        // both the title and the description keys; otherwise an empty string is passed.
        string progressBarText = achievement.mainRequirementAsCurrency != null ? Singleton<LocalizationManager>.Instance.GetLocalizationText(achievement.mainRequirementAsCurrency.titleKey) : string.Empty;

        achievementTitle.gameObject.AddUniqueComponent<LocalizeMe>().UpdateLocalizationKey(achievement.achievementName, progressBarText);

        // Avoid exception if there is no mainRequirement for the achievement
        var mainRequirementAmount = achievement.mainRequirement != null ? achievement.mainRequirement.requiredAmount : 0;
        achievementDescription.gameObject.AddUniqueComponent<LocalizeMe>().UpdateLocalizationKey(achievement.achievementDescription, progressBarText, mainRequirementAmount);
        // Clearing first keeps a reused row from stacking icons from an earlier Init.
        achievementIconContainer.transform.RemoveAllChildren();
        achievement.icon.InstantiateAsset(achievementIconContainer.transform, false);

        // The bar shows completedRequirementAmount out of totalRequiredAmount.
        progressBar.SetRequiredAmountBarType(achievement.completedRequirementAmount, achievement.totalRequiredAmount, progressBarColor, progressBarFulfilledColor);

        rewardsContainer.transform.RemoveAllChildren();

        // Several reward rows can share one rewardId, and all of them belong to this achievement.
        var rewards = Singleton<DAO>.Instance.data.Rewards.Reward.Where(x => x.rewardId == achievement.rewardsId);


        rewards.ForEach((reward , index) =>
        {
            if(index >= maxDisplayableRewards)
                return;

            // Each shown reward gets its own prefab instance under rewardsContainer.
            var rewardItem = rewardPrefab.InstantiateAsset<GameObject>(rewardsContainer.transform, false);
            var controller = rewardItem.GetComponent<OrderRewardItemController>();
            controller.Init(reward, false);
        });

        
        var isFullFilled = selectedAchievement.isFullfilled;

        // Claiming is possible once the achievement is fulfilled and until it is claimed; the
        // completed marker follows isClaimed.
        claimButton.gameObject.SetActive(isFullFilled && !achievement.isClaimed);
        completedContainer.SetActive(achievement.isClaimed);
    }

    public void OnClaimTap()
    {
        // Taps on an unfulfilled achievement do nothing; Init already hides the button once the
        // achievement is claimed.
        if(!selectedAchievement.isFullfilled)
            return;

        ClaimAchievement();   
    }

    private void ClaimAchievement()
    {
        Singleton<PlayerManager>.Instance.ClaimAchievement(selectedAchievement);
        onClaimed?.Invoke(selectedAchievementData);
    }
}

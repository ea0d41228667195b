/*
 * Builds and shows the level-up popup in two cases: when collected experience finishes flying and
 * crosses a level, and when the player asks for a preview of the next level's rewards. Both paths
 * call Init, which fills the grid from the level's unlockables and reward rows and reports whether
 * there was anything to show. The popup opens only when Init returns true. The two paths switch
 * the same object list with opposite flags and set different description keys.
 */
using Jalvinix.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPopupController : PopupBaseController
{
    [HideInInspector]
    public static bool waitExternalSignalToShow = false;
    [SerializeField]
    private GameObject levelUpElement;
    [SerializeField]
    private GridLayoutGroup grid;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text descriptionText;

    [Header("Next Level stuff")]
    [SerializeField]
    private List<GameObject> HideStuffThatIsLevelUp = new List<GameObject>();

    [SerializeField]
    private GameObject NextLevelGO;

    /// <summary>
    /// The experience event is hooked only after the initialization manager reports ready.
    /// </summary>
    private IEnumerator Start()
    {
        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }

        Singleton<FlyingCurrenciesEventsManager>.Instance.OnExpReachedDestination += FlyingCurrenciesEventsManager_Instance_OnExpReachedDestination;
    }

    private void FlyingCurrenciesEventsManager_Instance_OnExpReachedDestination(int oldAmount, int earnedAmount)
    {
        var oldPlayerLevel = PlayerLevel.GetPlayerLevelBasedOnExperience(oldAmount);
        // The sum is done in 64 bits, so two large int amounts cannot wrap to a negative total
        // before the level lookup.
        var newPlayerLevel = PlayerLevel.GetPlayerLevelBasedOnExperience(oldAmount + (long)earnedAmount);

        // Did we level up?
        var didWeLevelUp = newPlayerLevel != oldPlayerLevel;
        if (!didWeLevelUp)
        {
            return;
        }

        // The level shown is the one the player manager reports now, not newPlayerLevel. If Init
        // finds nothing for that level, no popup or sound follows.
        if (Init(Singleton<PlayerManager>.Instance.GetPlayerLevel()))
        {
            Utils.HideShowAListOfTransforms(
                HideStuffThatIsLevelUp.Select(x => x.transform).ToList(), true);

            descriptionText.text = LocalizationManager.GetLocalizationTextStatic("level_up_popup_level_rewards");
            NextLevelGO.SetActive(false);

            ShowPopup();
            Singleton<AudioManager>.Instance.PlaySfx("LevelUp");
        }
    }

    /// <summary>
    /// Returns false without touching the grid when the level has neither unlockables nor reward
    /// rows, so the earlier contents stay. A missing level row or an empty reward_id only means
    /// there are no rewards.
    /// </summary>
    private bool Init(int level)
    {
        var unlockables = Unlockable.GetThingsUnlockedAtLevel(level);
        var levelInfo = Singleton<DAO>.Instance.data.Minigame.PlayerLevel
            .FirstOrDefault(x => x.id == level);

        var rewards = new List<Reward>();
        if (levelInfo != null && !string.IsNullOrEmpty(levelInfo.reward_id))
        {
            rewards = Singleton<DAO>.Instance.data.Rewards.Reward
                .Where(x => x.rewardId == levelInfo.reward_id).ToList();
        }

        if (unlockables.Count == 0 && rewards.Count == 0)
        {
            return false;
        }

        grid.transform.RemoveAllChildren();

        levelText.text = level.ToString();

        // Rewards are placed first, and each one removes unlockables with the same item id. For
        // example, a reward and an unlockable both for id A give one cell, built from the reward
        // with its quantity.
        rewards.ForEach((reward, index) =>
        {
            var newElement = Instantiate(levelUpElement, grid.transform, false);
            newElement.GetComponent<LevelUpElementController>().Init(reward);
            unlockables.RemoveAll(x => x.unlockable_id == reward.itemId);
        });

        unlockables.ForEach((unlockable, index) =>
        {
            var newElement = Instantiate(levelUpElement, grid.transform, false);
            newElement.GetComponent<LevelUpElementController>().Init(unlockable);
        });

        return true;
    }

    public void ShowRewardsForNextLevel(int level)
    {
        // Example: passing 4 previews level 5; nothing shows when level 5 has no row or grants nothing.
        level++; // We want to show the next level's rewards

        var nextLevel = Singleton<DAO>.Instance.data.Minigame.PlayerLevel.FirstOrDefault(x => x.id == level);
        if (nextLevel == null)
        {
            return;
        }

        Utils.HideShowAListOfTransforms(
                HideStuffThatIsLevelUp.Select(x => x.transform).ToList(), false);

        descriptionText.text = LocalizationManager.GetLocalizationTextStatic("level_up_popup_next_level_rewards");


        // Like a level-up, an empty next level opens nothing, so no earlier grid is shown as its.
        if (!Init(level))
        {
            return;
        }

        ShowPopup();

        // Only this path turns the next-level object on, after the popup opens; the level-up path
        // turns it off.
        NextLevelGO.SetActive(true);
    }
}

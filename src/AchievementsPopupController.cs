/*
 * Builds the achievements list and keeps a notification bubble over the achievements building
 * showing how many achievements are achieved. Start waits for the grid, subscribes the bubble
 * check to the achieved and claimed events, then runs it once. Init rebuilds the item list and a
 * bar of claimed versus all configured achievements. Each item's claim callback calls Init again,
 * so the popup redraws after every claim.
 */
using Jalvinix.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsPopupController : PopupBaseController
{
    [Header("Achievements list")]
    [SerializeField]
    private GameObject achievementsContainer;

    [SerializeField]
    private ProgressBarController completedAchievementsBar;

    [SerializeField]
    private Color achievementItemProgressBarColor;

    [SerializeField]
    private Color achievementItemProgressBarFulfilledColor;

    [SerializeField]
    private InGameNotificationBubbleProxy inGameNotificationProxy;

    [Header("Prefabs References")]
    [SerializeField]
    private GameObject achievementItemPrefab;

    [SerializeField]
    private GameObject onClaimPrefab;

    private List<AchievementData> achievementsList = new List<AchievementData>();

    private IEnumerator Start()
    {
        // Polls once per frame, since the bubble is anchored to a building that must already be on
        // the grid.
        while (!GridController.Instance.IsReady())
        {
            yield return null;
        }

        PlayerManager.Instance.OnAchievementAchieved += CheckAchievedAchievements;
        PlayerManager.Instance.OnAchievementClaimed += CheckAchievedAchievements;

        // The check ignores its argument, so null just runs it once for the state at startup.
        CheckAchievedAchievements(null);
    }

    private void CheckAchievedAchievements(Achievement achievement)
    {
        // With no achievements building there is nothing to anchor the bubble to, so the counter
        // is left unchanged.
        if (BuildingManager.Instance.theAchievementsBuilding == null)
        {
            return;
        }
        var newAchievements = PlayerManager.Instance.GetAchievementsAchieved().Count;
        inGameNotificationProxy.SetBubbleCounter(newAchievements, WorldToCanvasHelper.GetUIFollowersContainer().transform, false);

        if (inGameNotificationProxy.inGameNotificationBubbleGO != null)
        {
            Vector3 finalPos = BuildingManager.Instance.theAchievementsBuilding.assetContainer.transform.position;
            var worldToCanvas = BuildingManager.Instance.theAchievementsBuilding.buildingArt.GetComponent<WorldToUISpawnerController>();
            if (worldToCanvas != null)
            {
                finalPos = worldToCanvas.spawnPoint.position;
            }
            // AddUniqueComponent keeps one follower on the bubble, so repeated checks re-init it
            // with the new position.
            inGameNotificationProxy.inGameNotificationBubbleGO.AddUniqueComponent<UIObjectFollowWorldObjectBehaviour>().Init(finalPos);
        }
    }

    public void Init()
    {
        achievementsList = PlayerManager.Instance.GetAchievementsDataToFulfill();

        var claimedAchievementsCount = PlayerManager.Instance.GetClaimedAchievementIds().Count;

        // The capacity is every configured achievement, e.g. 3 claimed of 20 shows 3/20, however
        // many items are listed.
        var totalAchievementsToClaim = DAO.Instance.data.Achievements.Achievement.Count;
        completedAchievementsBar.SetAmountCapacityBarType(claimedAchievementsCount, totalAchievementsToClaim, achievementItemProgressBarColor, achievementItemProgressBarFulfilledColor);

        achievementsContainer.transform.RemoveAllChildren();

        for (int i = 0; i < achievementsList.Count; i++)
        {
            GameObject go = AssetHelper.InstantiateAsset<GameObject>(achievementItemPrefab, achievementsContainer.transform, false);
            AchievementItemController item = go.GetComponent<AchievementItemController>();
            item.Init(achievementsList[i], achievementItemProgressBarColor, achievementItemProgressBarFulfilledColor, (itemData) =>
            {
                // The claim effect is spawned after this rebuild, so the rebuild's
                // RemoveAllChildren does not remove it.
                Init();
                if (onClaimPrefab != null)
                {
                    AssetHelper.InstantiateAsset<GameObject>(onClaimPrefab, achievementsContainer.transform, false);
                }
            });
        }
    }

    public override void ToggleVisibility()
    {
        base.ToggleVisibility();
        if (IsVisible())
        {
            Init();
        }
    }

    public override void ShowPopup()
    {
        base.ShowPopup();
        Init();
    }
}

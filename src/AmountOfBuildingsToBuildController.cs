/*
 * Counts the production buildings that PlayerManager reports as buildable and shows that number on
 * a notification bubble through the proxy. The count is recalculated on enable, when a building is
 * placed, when the grid is placed and when the player changes level. Nothing subscribes until
 * InitializationManager reports ready, and the subscriptions are removed on disable.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class AmountOfBuildingsToBuildController : MonoBehaviour
{
    [SerializeField] private GameObject bubbleNotificationContainer;
    [SerializeField] private InGameNotificationBubbleProxy inGameNotificationProxy;

    private void Init()
    {
        CheckBuildings();
    }

    private void BuildingController_OnBuildingPlaced()
    {
        CheckBuildings();
    }

    private void PlayerManager_OnChangePlayerExperience(long newExperience, long deltaExperience, int level, bool didWeChangeOfLevel, Vector3? worldPositionChangeOrigin = null)
    {
        if (didWeChangeOfLevel) {
            CheckBuildings();
        }
    }

    private void OnEnable()
    {
        StartCoroutine(CheckBuildingsAfterInit());
    }

    private IEnumerator CheckBuildingsAfterInit()
    {
        // Polls once per frame, so the singletons below are used only after initialization has
        // finished.
        while (!Singleton<InitializationManager>.Instance.IsReady()) {
            yield return null;
        }

        // Removing each handler before adding it keeps exactly one subscription, even if OnEnable
        // runs again before a matching unsubscribe.
        Singleton<PlayerManager>.Instance.OnChangePlayerExperience -= PlayerManager_OnChangePlayerExperience;
        Singleton<PlayerManager>.Instance.OnChangePlayerExperience += PlayerManager_OnChangePlayerExperience;

        BuildingController.OnBuildingPlaced -= BuildingController_OnBuildingPlaced;
        BuildingController.OnBuildingPlaced += BuildingController_OnBuildingPlaced;

        Singleton<GridController>.Instance.OnGridPlaced -= Init;
        Singleton<GridController>.Instance.OnGridPlaced += Init;

        CheckBuildings();
    }

    private void OnDisable()
    {
        // The next enable subscribes again.
        BuildingController.OnBuildingPlaced -= BuildingController_OnBuildingPlaced;
        // The singleton instances are checked for null before unsubscribing, while the static
        // building event needs no instance.
        if (Singleton<PlayerManager>.Instance != null)
            Singleton<PlayerManager>.Instance.OnChangePlayerExperience -= PlayerManager_OnChangePlayerExperience;
        if (Singleton<GridController>.Instance != null)
            Singleton<GridController>.Instance.OnGridPlaced -= Init;
    }

    private void CheckBuildings()
    {
        // QUE BUILDINGS SE PUEDEN CONSTRUIR:
        var buildings = Singleton<DAO>.Instance.data.Elements.Building.Where(x => x.typeEnum == BuildingType.PRODUCTION).ToList();

        int count = 0;
        foreach (var building in buildings) {
            if (Singleton<PlayerManager>.Instance.IsBuildingBeAbleToBeBuilt(building.id)) {
                count++;
            }
        }
        // A count of 0 hides an existing bubble, and a positive count such as 2 shows "2" on it.
        inGameNotificationProxy.SetBubbleCounter(count, bubbleNotificationContainer.transform);
    }
}

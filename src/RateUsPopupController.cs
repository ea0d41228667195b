/*
 * Offers a rating prompt after the level-up popup closes, as long as the player has not rated yet
 * and the latest experience change crossed a level.
 */
using Jalvinix.Common;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RateUsPopupController : PopupBaseController
{
	[SerializeField]
	private GameObject fun;
    [SerializeField]
    private GameObject rateUs;

    bool changedLevel;
    private IEnumerator Start()
    {
        while (!Singleton<InitializationManager>.Instance.IsReady())
        {
            yield return null;
        }

        OnPopupToggling += PopupBaseController_OnPopupToggling;

        Singleton<PlayerManager>.Instance.OnChangePlayerExperience += PlayerManager_Instance_OnChangePlayerExperience;
    }

    private void PlayerManager_Instance_OnChangePlayerExperience(long newExperience, long deltaExperience, int level, bool didWeChangeOfLevel, Vector3? worldPositionChangeOrigin = null)
    {
        // Holds only the last change's flag. A level-up followed by more experience within the
        // same level resets it to false, and then no prompt follows.
        changedLevel = didWeChangeOfLevel;
    }

    private void PopupBaseController_OnPopupToggling(bool isShowing, GameObject gameObject)
    {
        if (!isShowing
            && gameObject.name == $"LevelUpPopup"
            && !Singleton<PlayerManager>.Instance.userRatedUs()
            && changedLevel)
        {
            ShowPopup();

            // Cleared so the next close of the level-up popup does not prompt again without a new
            // level.
            changedLevel = false;
        }
    }

    public void OpenAppStore() 
	{
		Utils.RateUs();
		Singleton<PlayerManager>.Instance.MarkUserRatedUs();
	}

	public void OpenRateUs()
	{
		fun.SetActive(false);
		rateUs.SetActive(true);
	}

}

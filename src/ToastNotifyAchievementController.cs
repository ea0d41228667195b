/*
 * Sets a toast's text to the localized achievement name, filled with the main requirement's
 * currency title and required amount.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvinix.Common;

public class ToastNotifyAchievementController : MonoBehaviour {

	[SerializeField] Text achievementName;

	public void Init(Achievement achievement) {
		

		// A missing currency or requirement falls back to an empty name and an amount of 0.
		string currencyName = achievement.mainRequirementAsCurrency != null ? Singleton<LocalizationManager>.Instance.GetLocalizationText(achievement.mainRequirementAsCurrency.titleKey) : string.Empty;
		int currencyAmount  = achievement.mainRequirement != null ? achievement.mainRequirement.requiredAmount : 0;

		Utils.AddUniqueComponent<LocalizeMe> (achievementName.gameObject).UpdateLocalizationKey(achievement.achievementName, currencyName, currencyAmount);
	}
}

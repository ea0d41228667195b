/*
 * Popup for a limited-time starter offer. Once initialization is ready, it finds the offer item
 * through a config key, shows its price, and runs a countdown to the player's offer end time. When
 * time is up, the popup closes and its timed elements are hidden. A successful purchase grants
 * either the reward or the currency and records the pack as bought.
 */
using System;
using System.Linq;
using System.Collections;


using UnityEngine;
using UnityEngine.UI;

public class PopupBuyLimitedOffer : PopupBaseController {

  [SerializeField] private Text price;

  [SerializeField] TimerBehaviour timerBehaviour;
  [SerializeField] GameObject limitedOfferButton;
  [SerializeField] GameObject timerText;
  [SerializeField] GameObject timerEnded;

  [SerializeField] RotateAnimationBehaviour livingClock;
  IAP item;

  IEnumerator Start() {


    while (!Singleton<InitializationManager>.Instance.IsReady()) {
      yield return null;
    }

    Init();

  }

  public void Init() {
    if (item == null) {
      // The item is looked up once and cached; if the config key or the matching store item is
      // missing, Init returns before touching any UI.
      Config packKey = DAO.Instance.data.Parameters.Config.FirstOrDefault(x => x.key == "starter_pack_iap");
      if (packKey != null) {
        item = DAO.Instance.data.Store.IAP.FirstOrDefault(x => x.id == packKey.value);

        if (item == null) {
          return;
        }
      } else {
        return;
      }
    }

    price.text = Singleton<IAPController>.Instance.GetPrice(item.id);
    if (PlayerManager.Instance.GetStarterPackEndTime() > DateTime.Now) {
      EnableTimedElements(true);
      timerBehaviour.StartCountdown(PlayerManager.Instance.GetStarterPackEndTime());
      // Removing before adding keeps a single subscription, even though Init runs again every time
      // the popup is opened.
      timerBehaviour.OnTimerReachedZero -= TimesUp;
      timerBehaviour.OnTimerReachedZero += TimesUp;
    } else {
      timerBehaviour.OnTimerReachedZero -= TimesUp;
      TimesUp();
    }

  }

  void TimesUp() {
    if (IsVisible()) {
      ToggleVisibility();
    }
    EnableTimedElements(false);

  }

  void EnableTimedElements(bool show) {

    if (timerText != null) {
      timerText.SetActive(show);
    }
    if (timerEnded != null) {
      // timerEnded is always in the opposite state to timerText.
      timerEnded.SetActive(!show);
    }
    if (livingClock != null) {
      if (!show) {
        livingClock.StopRotation();
      } else {
        livingClock.StartRotation();
      }
    }
    limitedOfferButton.SetActive(show);
  }

  public void BuyOffer() {
    // The UI is blocked for the purchase and unblocked in the callback, whether or not the
    // purchase succeeded.
    Jalvinix.Common.Utils.ToggleBlockUI();
    Singleton<IAPController>.Instance.BuyConsumable(item.id, (IAPResponse resp) => {
      if (resp.response) {
        if (!string.IsNullOrEmpty(item.reward_id)) {
          Singleton<RewardManager>.Instance.RewardPlayer(item.reward_id, null, false);
          Singleton<RewardManager>.Instance.DisplayRewards(Reward.GetRewardsById(item.reward_id));
        } else {
          Singleton<PlayerManager>.Instance.GiveInGameCurrency(item.givenType, item.givenAmount);
        }
        ToggleVisibility();
        limitedOfferButton.SetActive(false);
        PlayerManager.Instance.StarterPackBought();
      }
      Jalvinix.Common.Utils.ToggleBlockUI();
    });
  }


  /// <summary>
  /// Init re-runs before the popup is shown, so the price and timer reflect the current end time.
  /// </summary>
  public override void ToggleVisibility() {
    if (!IsVisible()) {
      Init();
    }
    base.ToggleVisibility();
  }


}

/*
 * Plays sound effects in response to game events. Once initialization reports ready, it subscribes
 * handlers to static events and to singleton instances, and each handler names a sound for the
 * audio manager. Experience changes only record whether a level was gained; the popup handler uses
 * this to add a level-up sound when the level-up popup opens. All handlers are removed on destroy,
 * and the singleton ones only if those instances still exist.
 */
using System.Collections;

using UnityEngine;


public class SoundManager : MonoBehaviour {

    /// <summary>
    /// Overwritten by every experience change, so a later change without a level gain clears it
    /// before the popup opens.
    /// </summary>
    bool weLevelUp = false;

    //we  do everything on start because all the singleton need to be loaded
    IEnumerator Start() {

        //wait for the thing we need to load
        while (!Singleton<InitializationManager>.Instance.IsReady()) {
            yield return null;
        }
        // Runs once after the ready loop; calling SubscribeAllSoundEvents again would add
        // duplicate handlers and double every sound.
        SubscribeAllSoundEvents();

    }

     public void SubscribeAllSoundEvents() {
        // Popups events
        PopupBaseController.OnPopupToggling += PopupBaseController_OnPopupToggling;

        // Currencies flying events
        Singleton<FlyingCurrenciesEventsManager>.Instance.OnCurrencyReachedDestination += FlyingCurrenciesEventsManager_Instance_OnCurrencyReachedDestination;
        Singleton<FlyingCurrenciesEventsManager>.Instance.OnExpReachedDestination += FlyingCurrenciesEventsManager_Instance_OnExpReachedDestination;

        // Event order completed
        SimpleOrdersPopupController.OnOrderCompleted += SimpleOrdersPopupController_OnOrderCompleted;

        // Clic building
        ClickBuildingController.OnBuildingOpen += ClickBuildingController_OnBuildingOpen;

        // Building production done
        BuildingController.OnBuildingProducedProduct += BuildingController_OnBuildingProducedProduct;
        Singleton<PlayerManager>.Instance.OnChangePlayerExperience += PlayerManager_Instance_OnChangePlayerExperience;
    }

    // The events are static or on singletons that outlive this object, so a destroyed SoundManager
    // removes its handlers.
    void OnDestroy() {
        PopupBaseController.OnPopupToggling -= PopupBaseController_OnPopupToggling;
        SimpleOrdersPopupController.OnOrderCompleted -= SimpleOrdersPopupController_OnOrderCompleted;
        ClickBuildingController.OnBuildingOpen -= ClickBuildingController_OnBuildingOpen;
        BuildingController.OnBuildingProducedProduct -= BuildingController_OnBuildingProducedProduct;
        // Singleton instances may already be gone during teardown, so they are checked before
        // unsubscribing; static events need no check.
        if (Singleton<FlyingCurrenciesEventsManager>.Instance != null) {
            Singleton<FlyingCurrenciesEventsManager>.Instance.OnCurrencyReachedDestination -= FlyingCurrenciesEventsManager_Instance_OnCurrencyReachedDestination;
            Singleton<FlyingCurrenciesEventsManager>.Instance.OnExpReachedDestination -= FlyingCurrenciesEventsManager_Instance_OnExpReachedDestination;
        }
        if (Singleton<PlayerManager>.Instance != null) {
            Singleton<PlayerManager>.Instance.OnChangePlayerExperience -= PlayerManager_Instance_OnChangePlayerExperience;
        }
    }


    private void PlayerManager_Instance_OnChangePlayerExperience(long newExperience, long deltaExperience, int level, bool didWeChangeOfLevel, Vector3? worldPositionChangeOrigin = null) {
      weLevelUp = didWeChangeOfLevel;
    }

    /// <summary>
    /// The produced currency is ignored; every product plays the same sound.
    /// </summary>
    private void BuildingController_OnBuildingProducedProduct(Currency curr) {
      PlaySound("ProductDone");
    }

    private void ClickBuildingController_OnBuildingOpen() {
      PlaySound("OpenBuilding");
    }

    private void SimpleOrdersPopupController_OnOrderCompleted() {
      // Only completed orders pass unique, which routes to PlayUniqueSfx; every other sound goes
      // through PlaySfx.
      PlaySound("OrderSent", true);
    }

    private void FlyingCurrenciesEventsManager_Instance_OnExpReachedDestination(int oldAmount, int earnedAmount) {
      PlaySound("ExpEarned");
    }

    private void FlyingCurrenciesEventsManager_Instance_OnCurrencyReachedDestination(string currencyId) {
      PlaySound("CurrencyEarned");
    }

    // Sounds
    void PlaySound(string soundName, bool unique = false) {
        if (!unique) {
            Singleton<AudioManager>.Instance.PlaySfx(soundName);
        } else {
            Singleton<AudioManager>.Instance.PlayUniqueSfx(soundName);
        }
        
    }

    // Evento de visualización de Popups.
    void PopupBaseController_OnPopupToggling(bool isShowing, GameObject gameObject) {
        if (isShowing) {
            // Every popup gets the open sound; the level-up sound also needs the object name to
            // match and a recorded level gain.
            if (Singleton<AudioManager >.Instance != null) {
                PlaySound("OpenPopup");
            }
            if (gameObject.name == "LevelUpPopup" && weLevelUp) {
              PlaySound("LevelUp");
              // Cleared so that reopening the popup without another level gain plays no level-up
              // sound.
              weLevelUp = false;
            } 

        }
        else {
            if (Singleton<AudioManager >.Instance != null) {
                PlaySound("ClosePopup");
            }
        }
    }
}

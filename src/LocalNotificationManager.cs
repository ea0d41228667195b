/*
 * Schedules local device notifications when the app goes to the background and removes them when
 * it comes back. On pause, once initialization is done and the player setting allows it, all
 * pending notifications are cancelled. It then schedules the queued extra messages and refills the
 * list of builder delegates. Next it schedules the data-driven notifications from the DAO
 * parameters and runs each builder, which reads player state and schedules events that are still
 * in the future, with the delay given in seconds from now. On resume it clears delivered
 * notifications and cancels pending ones, and all scheduling goes through NotificationManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvinix.Common;
using UnityEngine;
using VoxelBusters.NativePlugins;

//use DAO to get a list of notification objects
public class LocalNotificationManager : Singleton<LocalNotificationManager>
{
    /// <summary>
    /// Builder delegates, run on every pause. AddAllNotifications refills this list.
    /// </summary>
    private List<Action> localNotifications = new List<Action>();
    private bool ready = true;
    /// <summary>
    /// Title and message pairs queued by ExtraNotifications. The next pause uses them and empties
    /// the list.
    /// </summary>
    private List<KeyValuePair<string, string>> extraNotifications = new List<KeyValuePair<string,string>>();

    public struct NotificationObject
    {
        public string title;
        public string message;
        /// <summary>
        /// Delay in seconds, counted from the moment the object was built, until the notification
        /// fires.
        /// </summary>
        public double time;
    }

    public bool IsReady()
    {
        return ready;
    }

    private System.Collections.IEnumerator Start()
    {
        while (!InitializationManager.Instance.IsReady())
        {
            yield return null;
        }
        ready = true;
    }

    public void ExtraNotifications(string title, string notification)
    {
        var kvp = new KeyValuePair<string, string>(title, notification);
        extraNotifications.Add(kvp);
    }

    private void SetupExtraNotifications()
    {   
        foreach(var kvp in extraNotifications)
        {
            // Each extra message fires 10 seconds after the pause and shares one type tag.
            CreateLocalNotification("EXTRA_NOTIFICATIONS", kvp.Key, kvp.Value, 10, -1);
        }
        extraNotifications.Clear();
    }

    private void SetupDMNotifications()
    {
        // Titles and messages in the data are localization keys. A key with no entry is passed
        // through unchanged by GetLocalizationText.
        foreach (var notification in DAO.Instance.data.Parameters.Notification)
        {
            CreateLocalNotification(notification.type, LocalizationManager.Instance.GetLocalizationText(notification.title), LocalizationManager.Instance.GetLocalizationText(notification.message), notification.time, -1);
        }
    }

    public void CreateLocalNotification(string type, string title, string message, double seconds, int badgeCount = -1)
    {
        NotificationManager.CreateLocalNotification(type, title, message, seconds, badgeCount);
    }

    private void OnApplicationPause(bool pause)
    {
        // Pause events that arrive before initialization are ignored, so nothing is scheduled or
        // cancelled then.
        if (!InitializationManager.Instance.IsReady())
        {
            return;
        }

        // The preference defaults to "True". Any other stored value stops both the cancelling and
        // the scheduling below.
        if (PlayerPrefs.GetString("localNotification", "True") != "True")
            return;

        // Cancelling first, before either branch, stops a pause from adding to notifications
        // scheduled by an earlier pause.
        NotificationManager.CancelAll();

        if (pause)
        {
            OnPause();
        }
        else
        {
            OnResume();
        }

    }

    private void OnPause()
    {
        // Order matters here. AddAllNotifications must run before the loop so the delegate list is
        // current, while the data-driven notifications are scheduled directly rather than through
        // the list.
        SetupExtraNotifications();
        AddAllNotifications();
        SetupDMNotifications();

        foreach(var delegateAction in localNotifications)
        {
            delegateAction();
        }
    }

    private void OnResume()
    {
        NotificationManager.ClearAll();
        NotificationManager.CancelAll();
    }
    /////////////////All notifications here after
    public void ProductReadyNotification()
    {
        // Keeps at most one notification per currency item across all buildings. For each slot
        // still running that produces currency, the latest finish time wins. For example, two
        // slots for the same item finishing in 60 s and 300 s leave a single notification at 300
        // s.
        var now = System.DateTime.Now;
        Dictionary<string, NotificationObject> productReadyNotificationsIdentified = new Dictionary<string, NotificationObject>();
        foreach (var kvp in PlayerManager.Instance.GetAllBuildingData())
        {
            if (kvp.Value.slots.Count > 0)
            {
                // Looked up once per building and passed to the helper for the building's name and
                // queue type.
                var building = DAO.Instance.data.Elements.Building.Where(x => x.id == kvp.Value.building_id).FirstOrDefault();
                foreach (var s in kvp.Value.slots)
                {
                    if (s.openTime > now && s.item_type == "currency")
                    {

                        if (!productReadyNotificationsIdentified.ContainsKey(s.item_id))
                        {
                            productReadyNotificationsIdentified.Add(s.item_id, HelperProductReadyNotificaiton(s, building, now));
                        }
                        else
                        {
                            // Replaces the stored entry only when this slot finishes later than
                            // it.
                            if (productReadyNotificationsIdentified[s.item_id].time < (s.openTime - now).TotalSeconds)
                            {
                                productReadyNotificationsIdentified[s.item_id] = HelperProductReadyNotificaiton(s, building, now);
                            }
                        }

                    }
                }
            }
        }
        foreach (var kvp in productReadyNotificationsIdentified)
        {
                CreateLocalNotification("PRODUCT_READY", kvp.Value.title, kvp.Value.message, kvp.Value.time, -1);
        }
    }

    /// <summary>
    /// Builds the title and message from localized format strings. Buildings with a PARALLEL queue
    /// use a second pair of strings that puts the currency in the title; other buildings use the
    /// building name as the title.
    /// </summary>
    private NotificationObject HelperProductReadyNotificaiton(Slot s, Building b, System.DateTime now)
    {
        var currency = DAO.Instance.data.Parameters.Currency.Where(x => x.id == s.item_id).FirstOrDefault();
        string message = string.Format (LocalizationManager.Instance.GetLocalizationText("local_notification_product_ready_message"), LocalizationManager.Instance.GetLocalizationText(b.building_name), LocalizationManager.Instance.GetLocalizationText(currency.titleKey));
        string title = LocalizationManager.Instance.GetLocalizationText(b.building_name);
        if (b.queue_type == "PARALLEL")
        {
            title = string.Format (LocalizationManager.Instance.GetLocalizationText("sparks_done_local_notification_title"), LocalizationManager.Instance.GetLocalizationText(currency.titleKey));
            message = string.Format (LocalizationManager.Instance.GetLocalizationText("sparks_done_local_notification_message"), LocalizationManager.Instance.GetLocalizationText(b.building_name));
        }

        return new NotificationObject()
        {
            title = title,
            message = message,
            time = (s.openTime - now).TotalSeconds
        };
    }

    public void LoginBonusNotification()
    {
        // A reset time equal to DateTime.MinValue is skipped. Otherwise the delay runs from now
        // until the daily spin reset.
        if (PlayerManager.Instance.GetTimeToResetDailySpins() == DateTime.MinValue)
            return;

        if (Unlockable.IsThisUnlocked("DAILY_SPIN") == false)
            return;

        CreateLocalNotification("DAILY_LOGIN", LocalizationManager.Instance.GetLocalizationText("local_notification_daily_login_title"), LocalizationManager.Instance.GetLocalizationText("local_notification_daily_login_message"), (PlayerManager.Instance.GetTimeToResetDailySpins() - DateTime.Now).TotalSeconds, -1);
    }

    /// <summary>
    /// For each NPC house with a reopen time in the future, looks up its building, its NPC config
    /// and that NPC's toy currency. It then schedules a notification at the reopen time, with the
    /// building named in the message and the currency in the title.
    /// </summary>
    public void NPCComebackNotification()
    {
        foreach (var kvp in PlayerManager.Instance.GetAllNPCHouses())
        {
            if (kvp.Value.whenToOpen != DateTime.MinValue && kvp.Value.whenToOpen > DateTime.Now)
            {
                var building = DAO.Instance.data.Elements.Building.Where(x => x.id == kvp.Key).FirstOrDefault();
                var npc = DAO.Instance.data.Minigame.NPCConfig.Where(x => x.building_id == kvp.Key).FirstOrDefault();
                var currency = DAO.Instance.data.Parameters.Currency.Where(x => x.id == npc.toy_id).FirstOrDefault();
                string message = null;
                Utils.TryFormat(LocalizationManager.Instance.GetLocalizationText("local_notification_npc_message"), out message, LocalizationManager.Instance.GetLocalizationText(building.building_name));
                string title = null;
                Utils.TryFormat(LocalizationManager.Instance.GetLocalizationText("local_notification_npc_title"), out title, LocalizationManager.Instance.GetLocalizationText(currency.titleKey));
                CreateLocalNotification("NPCComeback", title, message, (kvp.Value.whenToOpen - DateTime.Now).TotalSeconds);
            }
        }
    }

    /// <summary>
    /// This method needs to be called EVERY time the game is pushed to background and any time something that needs a notification comes into play
    /// Please use this method so the notifications are only set once
    /// </summary>
    public void AddAllNotifications()
    {
        // Clearing first stops repeated calls from registering the same builders twice, so each
        // builder runs once per pause.
        localNotifications.Clear();
        //add all notification methods here please
        localNotifications.Add(ProductReadyNotification);
        localNotifications.Add(LoginBonusNotification);
        localNotifications.Add(NPCComebackNotification);
    }
}

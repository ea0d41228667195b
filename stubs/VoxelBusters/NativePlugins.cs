// Stand-in for the VoxelBusters Cross Platform Native Plugins (VoxelBusters.NativePlugins, NPBinding): local
// notifications are kept in a list and logged (cancel/clear empty it); sharing logs what would be shared and
// reports it as done (eShareResult.CLOSED); the UI popover call does nothing.
using System;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Internal;

namespace VoxelBusters.NativePlugins.Internal
{
    public abstract class ShareImageUtility
    {
        public Texture2D Image { get; private set; }

        public void AttachImage(Texture2D _texture)
        {
            Image = _texture;
        }
    }
}

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4
    }

    public enum eNotificationRepeatInterval
    {
        NONE,
        MINUTE,
        HOUR,
        DAY,
        WEEK,
        MONTH,
        YEAR
    }

    public enum eShareResult
    {
        CLOSED
    }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public class iOSSpecificProperties
        {
            public string AlertAction { get; set; }
            public bool HasAction { get; set; }
            public int BadgeCount { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string Tag { get; set; }
            public string LargeIcon { get; set; }
            public int BadgeCount { get; set; }
        }
    }

    public class NotificationService
    {
        public delegate void RegisterForRemoteNotificationCompletion(string _deviceToken, string _error);
        public delegate void ReceivedNotificationResponse(CrossPlatformNotification _notification);

        /// <summary>
        /// None of these events is ever raised here; the plug-in raises them on registering, on
        /// launch and when a notification arrives.
        /// </summary>
        public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidLaunchWithRemoteNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveLocalNotificationEvent;
        public static event ReceivedNotificationResponse DidReceiveRemoteNotificationEvent;

        // Not part of the plug-in: the scheduled local notifications (id, notification), for tests to read.
        public readonly List<KeyValuePair<string, CrossPlatformNotification>> ScheduledNotifications = new List<KeyValuePair<string, CrossPlatformNotification>>();
        private int lastId;
        // Not part of the plug-in: the types the game registered (asked the user for).
        public NotificationType RegisteredTypes { get; private set; }

        public void RegisterNotificationTypes(NotificationType _notificationTypes)
        {
            RegisteredTypes = _notificationTypes;
            Debug.Log("[Notifications stand-in] registered types " + _notificationTypes);
        }

        public string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            string id = (++lastId).ToString();
            ScheduledNotifications.Add(new KeyValuePair<string, CrossPlatformNotification>(id, _notification));
            CrossPlatformNotification.AndroidSpecificProperties android = _notification.AndroidProperties;
            Debug.Log("[Notifications stand-in] scheduled #" + id + " at " + _notification.FireDate.ToString("u")
                + (android == null ? "" : " [" + android.Tag + "] " + android.ContentTitle) + ": " + _notification.AlertBody);
            return id;
        }

        public void CancelAllLocalNotification()
        {
            ScheduledNotifications.Clear();
            Debug.Log("[Notifications stand-in] cancelled all local notifications");
        }

        /// <summary>
        /// Empties the scheduled list here, while the plug-in's call clears only notifications
        /// already shown in the notification bar.
        /// </summary>
        public void ClearNotifications()
        {
            ScheduledNotifications.Clear();
            Debug.Log("[Notifications stand-in] cleared notifications");
        }
    }

    public interface IShareView
    {
    }

    public class ShareSheet : ShareImageUtility, IShareView
    {
        public string Text { get; set; }
        public string URL { get; set; }
    }

    public class Sharing
    {
        public delegate void SharingCompletion(eShareResult _result);

        // Not part of the plug-in: every share view shown, for tests to read.
        public readonly List<ShareSheet> SharedViews = new List<ShareSheet>();

        public void ShowView(IShareView _shareView, SharingCompletion _onCompletion)
        {
            ShareSheet sheet = _shareView as ShareSheet;
            if (sheet != null)
            {
                SharedViews.Add(sheet);
                Debug.Log("[Sharing stand-in] would share text \"" + sheet.Text + "\", url \"" + sheet.URL + "\", image " + (sheet.Image != null ? "attached" : "none"));
            }
            // Runs before ShowView returns and always with CLOSED; the plug-in calls it later,
            // once the user closes the sheet.
            if (_onCompletion != null)
            {
                _onCompletion(eShareResult.CLOSED);
            }
        }
    }

    public class UI
    {
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }
}

public static class NPBinding
{
    public static NotificationService NotificationService { get; } = new NotificationService();
    public static Sharing Sharing { get; } = new Sharing();
    public static UI UI { get; } = new UI();
}

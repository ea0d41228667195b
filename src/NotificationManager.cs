/*
 * Wraps the native plugin's notification service. On start it registers the alert, badge and sound
 * notification types. While enabled it subscribes empty handlers to the service's launch, receive
 * and remote-registration events, and it removes them on disable. Static methods schedule a single
 * non-repeating local notification a given number of seconds ahead, cancel all pending local
 * notifications, and clear delivered ones. They call the plugin binding directly rather than going
 * through this component's instance.
 */
using UnityEngine;

using VoxelBusters.NativePlugins;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization.Formatters;
using Jalvinix.Common;
using System.Linq;

public class NotificationManager : Singleton<NotificationManager>
{
    // Use this for initialization
    void Start()
    {
        NPBinding.NotificationService.RegisterNotificationTypes((NotificationType.Alert | NotificationType.Badge | NotificationType.Sound));
    }

    #region Event methods
    /// <summary>
    /// Paired with OnDisable, so each enable adds the handlers once and each disable removes them.
    /// </summary>
    protected void OnEnable()
    {
        NotificationService.DidFinishRegisterForRemoteNotificationEvent += DidFinishRegisterForRemoteNotificationEvent;
        NotificationService.DidLaunchWithLocalNotificationEvent += DidLaunchWithLocalNotificationEvent;
        NotificationService.DidLaunchWithRemoteNotificationEvent += DidLaunchWithRemoteNotificationEvent;
        NotificationService.DidReceiveLocalNotificationEvent += DidReceiveLocalNotificationEvent;
        NotificationService.DidReceiveRemoteNotificationEvent += DidReceiveRemoteNotificationEvent;
    }

    protected void OnDisable()
    {
        NotificationService.DidFinishRegisterForRemoteNotificationEvent -= DidFinishRegisterForRemoteNotificationEvent;
        NotificationService.DidLaunchWithLocalNotificationEvent -= DidLaunchWithLocalNotificationEvent;
        NotificationService.DidLaunchWithRemoteNotificationEvent -= DidLaunchWithRemoteNotificationEvent;
        NotificationService.DidReceiveLocalNotificationEvent -= DidReceiveLocalNotificationEvent;
        NotificationService.DidReceiveRemoteNotificationEvent -= DidReceiveRemoteNotificationEvent;
    }

    private void DidLaunchWithLocalNotificationEvent(CrossPlatformNotification _notification)
    {
    }

    private void DidLaunchWithRemoteNotificationEvent(CrossPlatformNotification _notification)
    {
    }

    private void DidReceiveLocalNotificationEvent(CrossPlatformNotification _notification)
    {
    }

    private void DidReceiveRemoteNotificationEvent(CrossPlatformNotification _notification)
    {
    }

    private void DidFinishRegisterForRemoteNotificationEvent(string _deviceToken, string _error)
    {
    }
    #endregion

    public static void ClearAll()
    {
        NPBinding.NotificationService.ClearNotifications();
    }

    public static void CancelAll()
    {
        NPBinding.NotificationService.CancelAllLocalNotification();
    }

    /// <summary>
    /// The type string becomes the Android tag. The title is set only on the Android properties,
    /// while the content goes to both the shared alert body and the Android ticker text.
    /// </summary>
    public static void CreateLocalNotification(string notificationType,string title, string content, double seconds, int badgeCount)
    {
        var notificationData = new Dictionary<string, string>();
        notificationData.Add("from", notificationType);

        // Set iOS specific properties
        CrossPlatformNotification.iOSSpecificProperties _iOSProperties = new CrossPlatformNotification.iOSSpecificProperties();
        _iOSProperties.HasAction = true;
        _iOSProperties.AlertAction = "alert action";
        // Both platforms get the same badge count.
        _iOSProperties.BadgeCount = badgeCount;

        // Set Android specific properties
        CrossPlatformNotification.AndroidSpecificProperties _androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
        _androidProperties.ContentTitle = title;
        _androidProperties.Tag = notificationType.ToString();
        _androidProperties.TickerText = content;
        _androidProperties.LargeIcon = "LargeIcon.png";
        _androidProperties.BadgeCount = badgeCount; // only works on some devices
        

        // Schedule notification on device
        var _notification = new CrossPlatformNotification();
        _notification.AlertBody = content;
        // The fire time is the local clock now plus the delay. For example, a delay of 300
        // schedules the notification five minutes ahead.
        _notification.FireDate = DateTime.Now.AddSeconds(seconds);
        _notification.RepeatInterval = eNotificationRepeatInterval.NONE;
        _notification.iOSProperties = _iOSProperties;
        _notification.AndroidProperties = _androidProperties;

        NPBinding.NotificationService.ScheduleLocalNotification(_notification);
    }
}

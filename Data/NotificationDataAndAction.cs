/*
 * Groups an Android StatusBarNotification with its NotificationData form and a NotificationAction
 * value.
 */
using Android.Service.Notification;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Data;
public class NotificationDataAndAction
{
    public StatusBarNotification Sbn { get; set; }
    public NotificationData NotificationData { get; set; }
    public NotificationAction NotificationAction { get; set; }
}

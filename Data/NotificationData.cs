/*
 * Lets one object act as both a notification and a group of them. Its Notifications list keeps up
 * to 21 entries, newest first, and Initialize copies the head entry into the object's own fields
 * so the group shows its latest member. AddNotificationData and RemoveDuplicateNotification edit
 * the list and then refresh those fields. Serializable fields map to JSON keys, and the Android
 * objects are kept only in memory.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Widget;
using Newtonsoft.Json;

namespace Com.TalmeRex.Launcher.WinX.Data;
public class NotificationData
{
    [JsonProperty("packageName")]
    public string PackageName { get; set; }

    [JsonProperty("content")]
	public string Content { get; set; }

    /// <summary>
    /// The JSON postTime key maps to When, and AddNotificationData treats two entries with equal
    /// When values as the same notification.
    /// </summary>
    [JsonProperty("postTime")]
    public long When {  get; set; }

    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("category")]
    public string Category { get; set; }

    [JsonProperty("notifications")]
    public List<NotificationData> Notifications { get; set; }

    [JsonProperty("key")]
    public string Key { get; set; }

    [JsonProperty("progress")]
    public int Progress { get; set; }

    [JsonProperty("progressMax")]
    public int ProgressMax { get; set; }

    /// <summary>
    /// This property has no JsonProperty attribute, so Newtonsoft.Json uses the property name
    /// itself as its key.
    /// </summary>
    public bool ProgressIsIndeterminate { get; set; }
    /// <summary>
    /// Derived from ProgressMax: a maximum of 0 means not a progress event, and 100 means it is
    /// one.
    /// </summary>
    [JsonIgnore]
    public bool IsProgressEvent => ProgressMax > 0;

    [JsonProperty("isOngoing")]
    public bool IsOngoing { get; set; }

    /// <summary>
    /// These Android objects are excluded from JSON and exist only on the in-memory instance.
    /// </summary>
    [JsonIgnore]
    public IList<Notification.Action> ContextualActions { get; set; }

    [JsonIgnore]
    public PendingIntent ContentIntent { get; set; }

    [JsonIgnore]
    public Bitmap SmallIcon { get; set; }

    [JsonIgnore]
    public Bitmap LargeIcon { get; set; }

    [JsonIgnore]
    public RemoteViews ContentRemoteView { get; set; }

    public string GetBadgeCountText()
    {
        return GetBadgeCountText(Notifications.Count);
    }
    /// <summary>
    /// Counts below 21 show as the number itself, and anything higher is capped. For example, 7
    /// gives "7", 20 gives "20", and 21 gives "20+".
    /// </summary>
    public static string GetBadgeCountText(int count)
    {
        return count < 21 ? count.ToString() : 20.ToString() + "+";
    }

    /// <summary>
    /// A list that was never created counts as zero.
    /// </summary>
    public int GetBadgeCount()
    {
        if (Notifications == null)
        {
            return 0;
        }
        else
        {
            return Notifications.Count;
        }
    }

    /// <summary>
    /// Creates the list on first use and skips an entry whose When is already present. Otherwise it
    /// puts the new entry at the front, trims the list to 21, and copies the new entry into this
    /// object's fields.
    /// </summary>
    public void AddNotificationData(NotificationData notificationData)
    {
        if (Notifications == null)
        {
            Notifications = new List<NotificationData>();
        }

        // When a duplicate is found, both the list and the object's fields stay unchanged.
        if (Notifications.Any(t => t.When == notificationData.When))
        {
            return;
        }

        Notifications.Insert(0, notificationData);
        int count = Notifications.Count;
        // Example: after inserting into 21 entries the count is 22, so RemoveRange(21, 1) drops
        // the oldest entry at the end.
        if (count > 21)
        {
            Notifications.RemoveRange(21, count - 21);
        }

        Initialize(notificationData);
    }

    /// <summary>
    /// Removes every entry with the given Key, along with any null slots. This happens only when
    /// forced, or when the given entry is ongoing or a progress event; in any other case nothing
    /// changes.
    /// </summary>
    public void RemoveDuplicateNotification(NotificationData notificationData, bool forceRemove = false)
    {
        if (Notifications == null || Notifications.Count == 0 || notificationData == null)
        {
            return;
        }

        int count = 0;

        if (forceRemove)
        {
            count = Notifications.RemoveAll(t => t == null || t.Key == notificationData.Key);
        }
        else
        { 
            if (notificationData.IsOngoing)
            {
                count = Notifications.RemoveAll(t => t == null || t.Key == notificationData.Key);
            }
            else if (notificationData.IsProgressEvent)
            {
                count = Notifications.RemoveAll(t => t == null || t.Key == notificationData.Key);
            }
        }

        if (count > 0)
        {
            if (Notifications.Count > 0)
            {
                // Index 0 holds the newest remaining entry because inserts go to the front, so the
                // object's fields now mirror that entry.
                Initialize(Notifications[0]);
            }
        }
    }

    /// <summary>
    /// Makes a shallow copy. Bitmaps, intents, actions and remote views are shared by reference,
    /// and the Notifications list of this object is not touched.
    /// </summary>
    public void Initialize(NotificationData notificationData)
    {
        if (notificationData == null)
        {
            return;
        }

        When = notificationData.When;
        PackageName = notificationData.PackageName;
        Content = notificationData.Content;
        Category = notificationData.Category;
        Title = notificationData.Title;
        Text = notificationData.Text;
        Key = notificationData.Key;
        Progress = notificationData.Progress;
        ProgressMax = notificationData.ProgressMax;
        ProgressIsIndeterminate = notificationData.ProgressIsIndeterminate;
        ContextualActions = notificationData.ContextualActions;
        ContentIntent = notificationData.ContentIntent;
        LargeIcon = notificationData.LargeIcon;
        SmallIcon = notificationData.SmallIcon;
        ContentRemoteView = notificationData.ContentRemoteView;
        IsOngoing = notificationData.IsOngoing;
    }
}

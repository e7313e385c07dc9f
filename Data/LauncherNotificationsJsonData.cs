/*
 * Gives the shape of a JSON document that has a notifications array and a sendSuccessEmail flag.
 * Each array item deserializes into a LauncherNotification with an integer id, a title and a
 * message.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Com.TalmeRex.Launcher.WinX.Data;
public class LauncherNotificationsJsonData
{
    [JsonProperty(PropertyName = "notifications")]
    public List<LauncherNotification> LauncherNotifications { get; set; }
    [JsonProperty(PropertyName = "sendSuccessEmail")]
    public bool SendSuccessEmail { get; set; }
}

public class LauncherNotification
{
    [JsonProperty(PropertyName = "id")]
    public int Id { get; set; }
    [JsonProperty(PropertyName = "title")]
    public string Title { get; set; }
    [JsonProperty(PropertyName = "message")]
    public string Message { get; set; }
}

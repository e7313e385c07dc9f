/*
 * A JSON-mapped record for one recycle bin entry: when it was recycled, where it came from, and
 * its label.
 */
using System;

namespace Com.TalmeRex.Launcher.WinX.Data;
public class RecycleBinEntryData
{
    [Newtonsoft.Json.JsonProperty("recycledDateTimeUtc")]
    public DateTime RecycledDateTimeUtc { get; set; }
    [Newtonsoft.Json.JsonProperty("originalLocation")]
    public string OriginalLocation { get; set; }
    [Newtonsoft.Json.JsonProperty("recycleBinLabel")]
    public string RecycleBinLabel { get; set; }
}

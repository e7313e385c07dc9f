using Newtonsoft.Json;

namespace Com.TalmeRex.Launcher.WinX.Data;
/// <summary>
/// Maps one wallpaper archive entry; the JSON names differ from the property names, so rename
/// properties freely but keep the attributes.
/// </summary>
public class BingArchiveUrlData
{
    [JsonProperty(PropertyName = "title")]
    public string Title { get; set; }
    [JsonProperty(PropertyName = "urlBase")]
    public string UrlBase { get; set; }
    [JsonProperty(PropertyName = "fullstartdate")]
    public string FullstartDateUtc { get; set; }
    [JsonProperty(PropertyName = "copyright")]
    public string Copyright { get; set; }
}

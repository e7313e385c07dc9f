/*
 * A target for Json.NET that holds the image entries read from a JSON "Images" array.
 */
using Newtonsoft.Json;

namespace Com.TalmeRex.Launcher.WinX.Data
{
    public class BingArchiveUrlDataList
    {
        [JsonProperty("Images")]
        public List<BingArchiveUrlData> Images { get; set; }
    }
}

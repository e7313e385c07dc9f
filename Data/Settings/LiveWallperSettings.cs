/*
 * Live wallpaper settings stored by Json.NET under camel-case keys: where the wallpaper's media
 * file lives, its name, its storage media type, and whether its aspect ratio is kept.
 */
#nullable enable

using Newtonsoft.Json;

namespace Com.TalmeRex.Launcher.WinX.Data.Settings
{
    /// <summary>
    /// Live wallpaper settings
    /// </summary>
    public class LiveWallperSettings
    {
        [JsonProperty("filePath")]
        public string? FilePath { get; set; }
        [JsonProperty("fileName")]
        public string? FileName { get; set; }
        [JsonProperty("mediaType")]
        public Com.TalmeRex.Launcher.WinX.Utility.StorageMediaType MediaType { get; set; }
        [JsonProperty("keepAspect")]
        public bool KeepAspect { get; set; }
    }
}

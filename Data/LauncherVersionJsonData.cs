/*
 * Deserialized version data: a single integer under the version key, plus the integer list found
 * under the immediateUpdate key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Com.TalmeRex.Launcher.WinX.Data;
public class LauncherVersionJsonData
{
    [JsonProperty(PropertyName = "version")]
    public int Version { get; set; }
    [JsonProperty(PropertyName = "immediateUpdate")]
    public List<int> ImmediateUpdateVersionList { get; set; }
}

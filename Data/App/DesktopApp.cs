/*
 * A saved desktop item, written to JSON as x, y, spanX and spanY for its cell origin and size in
 * cells, plus its desktop number and parent id.
 */
using Com.TalmeRex.Launcher.WinX.Utility;
using Newtonsoft.Json;

namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class DesktopApp : App
	{
		[JsonProperty( PropertyName = "x" )] public int GridX { get; set; }

		[JsonProperty( PropertyName = "y" )] public int GridY { get; set; }

		[JsonProperty( PropertyName = "spanX" )] public int SpanX { get; set; }

		[JsonProperty( PropertyName = "spanY" )] public int SpanY { get; set; }

		[JsonProperty( PropertyName = "desktopId" )] public int DesktopId { get; set; }

		[JsonProperty( PropertyName = "parentId" )] public string ParentId { get; set; }
	}
}

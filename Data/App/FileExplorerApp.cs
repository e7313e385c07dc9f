/*
 * A file or folder item whose size, modified time and id are never serialised, and whose storage
 * media type is worked out from Name on every read.
 */
using Com.TalmeRex.Launcher.WinX.Utility;
using Newtonsoft.Json;

namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public class FileExplorerApp : DesktopApp
	{
		[JsonIgnore] public long SizeInBytes { get; set; }

		[JsonIgnore] public long ModifiedDate { get; set; }

		[JsonIgnore] public long FileId { get; set; }

		[JsonIgnore] public StorageMediaType StorageMediaType => BaseUtilities.GetStorageMediaType( Name );
	}
}

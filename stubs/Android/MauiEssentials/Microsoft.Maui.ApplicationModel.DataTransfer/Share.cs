// Stand-in of MAUI Essentials (Android part): Microsoft.Maui.ApplicationModel.DataTransfer.Share and
// its requests. Sharing starts the SEND intent of another app, which is recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Stub;

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public partial class ShareTextRequest
    {
        public string Title { get; set; }

        public string Text { get; set; }
    }

    public partial class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath));
        }

        public string FullPath { get; }
    }

    public partial class ShareMultipleFilesRequest
    {
        public string Title { get; set; }

        public List<ShareFile> Files { get; set; } = new List<ShareFile>();
    }

    public static partial class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            // Only Text is checked; MAUI's request also has a Uri and accepts either one.
            if (string.IsNullOrEmpty(request.Text))
                throw new ArgumentException("Text must be set.", nameof(request));
            // Title is ignored here; on Android MAUI shows it as the share chooser's title.
            Device.Send("intent", "android.intent.action.SEND " + request.Text);
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareMultipleFilesRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            if (request.Files == null || request.Files.Count == 0)
                throw new ArgumentException("No files to share.", nameof(request));
            Device.Send("intent", "android.intent.action.SEND_MULTIPLE " + string.Join(" ", request.Files.Select(f => f.FullPath)));
            return Task.CompletedTask;
        }
    }
}

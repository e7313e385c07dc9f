/*
 * Maps a file name to a MIME type through a fixed extension table, then answers media-kind
 * questions from that type alone. GetExtension cuts off any query or fragment and takes the
 * extension. GetMimeType looks that extension up and falls back to the generic binary type. Each
 * Is check compares or prefix-matches the returned string. Nothing changes after the table is
 * built, so calls can come in any order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Com.TalmeRex.Launcher.WinX.FileExplorer
{
    /// <summary>
    /// MIME types and media kinds judged by the file name's extension only, never by content.
    /// </summary>
    public static class MimeHelper
    {
        /// <summary>
        /// Matches none of the Is checks, so unknown files are never treated as media.
        /// </summary>
        private const string DefaultMimeType = "application/octet-stream";

        /// <summary>
        /// Keys keep the leading dot because Path.GetExtension returns it, and the comparer makes
        /// ".JPG" match ".jpg". A duplicate key makes Add throw while the type initializes, which
        /// breaks every method here.
        /// </summary>
        private static readonly Dictionary<string, string> mimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".png", "image/png" },
            { ".gif", "image/gif" },
            { ".bmp", "image/bmp" },
            { ".webp", "image/webp" },
            { ".heic", "image/heic" },
            { ".heif", "image/heif" },
            { ".mp4", "video/mp4" },
            { ".m4v", "video/mp4" },
            { ".3gp", "video/3gpp" },
            { ".webm", "video/webm" },
            { ".mkv", "video/x-matroska" },
            { ".avi", "video/x-msvideo" },
            { ".mov", "video/quicktime" },
            { ".mp3", "audio/mpeg" },
            { ".m4a", "audio/mp4" },
            { ".aac", "audio/aac" },
            { ".wav", "audio/wav" },
            { ".ogg", "audio/ogg" },
            { ".flac", "audio/flac" },
            { ".amr", "audio/amr" },
            { ".mid", "audio/midi" },
            { ".txt", "text/plain" },
            { ".log", "text/plain" },
            { ".csv", "text/csv" },
            { ".json", "application/json" },
            { ".xml", "text/xml" },
            { ".htm", "text/html" },
            { ".html", "text/html" },
            { ".pdf", "application/pdf" },
            { ".zip", "application/zip" },
            { ".apk", "application/vnd.android.package-archive" },
            { ".doc", "application/msword" },
            { ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { ".xls", "application/vnd.ms-excel" },
            { ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { ".ppt", "application/vnd.ms-powerpoint" },
            { ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
        };

        /// <summary>
        /// Never null: an unknown or missing extension gives "application/octet-stream".
        /// </summary>
        public static string GetMimeType(string fileName)
        {
            string extension = GetExtension(fileName);
            // "photo.JPG" gives ".JPG" and then "image/jpeg"; "notes" gives null and then the
            // default type.
            return extension != null && mimeTypes.TryGetValue(extension, out string mimeType) ? mimeType : DefaultMimeType;
        }

        /// <summary>
        /// The table holds only lowercase types, so a prefix check is enough; ".heic" counts as an
        /// image through "image/heic".
        /// </summary>
        public static bool IsImageFile(string fileName) => GetMimeType(fileName).StartsWith("image/");

        public static bool IsGifImageFile(string fileName) => GetMimeType(fileName) == "image/gif";

        public static bool IsVideoFile(string fileName) => GetMimeType(fileName).StartsWith("video/");

        public static bool IsAudioFile(string fileName) => GetMimeType(fileName).StartsWith("audio/");

        /// <summary>
        /// Plain text that the notepad page of the media viewer can open.
        /// </summary>
        public static bool IsTextFile(string fileName) => GetMimeType(fileName) == "text/plain";

        /// <summary>
        /// Anything the media viewer has a page for: image, text, video or audio.
        /// </summary>
        public static bool IsMediaFile(string fileName)
        {
            // Only "text/plain" counts as text, so ".csv", ".json" and ".html" files are not media
            // here.
            return IsImageFile(fileName) || IsTextFile(fileName) || IsVideoFile(fileName) || IsAudioFile(fileName);
        }

        private static string GetExtension(string fileName)
        {
            // Returning early keeps IndexOfAny from being called on null.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            // Content URIs and query strings carry no extension past these marks.
            int cut = fileName.IndexOfAny(new[] { '?', '#' });
            if (cut >= 0)
            {
                // "clip.mp4?x=1#t" becomes "clip.mp4", whose extension is ".mp4".
                fileName = fileName.Substring(0, cut);
            }

            string extension = Path.GetExtension(fileName);
            // A name with no extension, such as "README", gives "" here, which becomes null so
            // that GetMimeType needs only one check.
            return string.IsNullOrEmpty(extension) ? null : extension;
        }
    }
}

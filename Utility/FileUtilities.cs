/*
 * File helpers built on Java.IO: writing and reading a whole text file, emptying a directory and
 * deleting a directory tree. Writing and reading report failures to the user with a toast built
 * from a format string resource, then return false or the text read so far. The directory helpers
 * swallow every error silently.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Widget;
using Java.IO;
using Java.Lang;
using Java.Util;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
    class FileUtilities
    {
        /// <summary>
        /// Replaces any existing contents, because FileWriter opens the file without append. It
        /// returns true only after the write and flush succeed.
        /// </summary>
        public static async Task<bool> WriteToFileAsync(MainActivityBase mainActivity, string directory, string fileName, string content)
        {
            try
            {
                var file = new Java.IO.File(directory, fileName);
                // CreateNewFile throws when the parent directory does not exist, which sends
                // control to the toast and the false result.
                if (!file.Exists())
                {
                    file.CreateNewFile();
                }

                using (var fileWriter = new FileWriter(file))
                {
                    await fileWriter.WriteAsync(content);
                    fileWriter.Flush();
                    return true;
                }
            }
            catch
            {
                string message = string.Format(mainActivity.GetString(_Microsoft.Android.Resource.Designer.Resource.String.unknownErrorDuringWritingToFileFormat), fileName);
                mainActivity.ShowToast(message, ToastLength.Long);
                return false;
            }
        }

        /// <summary>
        /// Returns the whole file with lines joined by "\n". If the file is missing, it shows a
        /// toast and returns an empty string. On a read error it shows a toast and returns whatever
        /// was read before the error.
        /// </summary>
        public static string ReadFromFile(MainActivityBase mainActivity, string directory, string fileName)
        {
            string text = string.Empty;
            try
            {
                var file = new Java.IO.File(directory, fileName);
                if (!file.Exists())
                {
                    string message = string.Format(mainActivity.GetString(_Microsoft.Android.Resource.Designer.Resource.String.file_explorer_fileNotExistentErrorFormat), fileName);
                    mainActivity.ShowToast(message, ToastLength.Long);
                    return text;
                }

                using (var reader = new Scanner(file))
                {
                    while (reader.HasNextLine)
                    {
                        // A newline is added only between lines, and NextLine strips the
                        // separators. So "a\r\nb\n" comes back as "a\nb", and a trailing line
                        // break is lost.
                        text += reader.NextLine() + (reader.HasNextLine ? "\n" : string.Empty);
                    }
                }
            }
            catch
            {
                string message = string.Format(mainActivity.GetString(_Microsoft.Android.Resource.Designer.Resource.String.unknownErrorDuringReadingFromFileFormat), fileName);
                mainActivity.ShowToast(message, ToastLength.Long);
            }
            return text;
        }

        /// <summary>
        /// Deletes only the direct children and keeps the directory itself. A child directory that
        /// still holds files is not removed, because Java's Delete fails on non-empty directories
        /// without throwing.
        /// </summary>
        internal static async Task ClearDirectoryAsync(string directoryPath)
        {
            try
            {
                var file = new Java.IO.File(directoryPath);
                if (file.Exists())
                {
                    var childFiles = await file.ListFilesAsync();
                    foreach (var childFile in childFiles.ToList())
                    {
                        childFile.Delete();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Works depth first. It recurses into subdirectories and deletes files, then deletes the
        /// directory itself once it is empty, since Java's Delete removes only empty directories.
        /// </summary>
        internal static void DeleteDirectory(string directoryPath)
        {
            try
            {
                var file = new Java.IO.File(directoryPath);
                if (file.Exists())
                {
                    // If directoryPath names a plain file, ListFiles returns null, ToList throws,
                    // and the catch leaves the file in place.
                    var childFiles = file.ListFiles();
                    foreach (var childFile in childFiles.ToList())
                    {
                        if (childFile.IsDirectory)
                        {
                            DeleteDirectory(childFile.AbsolutePath);
                        }
                        else
                        {
                            childFile.Delete();
                        }
                    }
                    file.Delete();
                }
            }
            catch
            {
            }
        }
    }
}

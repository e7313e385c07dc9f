/*
 * Asks the Android media scanner to index one file or the direct entries of a folder. The
 * constructor records the target and creates a MediaScannerConnection with this object as client.
 * Scan connects, and OnMediaScannerConnected issues the scan once the service is bound. A single
 * file is scanned through the connection, which OnScanCompleted then closes. A folder's entries go
 * through the static ScanFile with no listener. Errors at each step are swallowed.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.Media;
using Android.Runtime;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Java.IO;
using Java.Lang;
using System.Linq;
using File = Java.IO.File;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class SingleMediaScanner : Java.Lang.Object, MediaScannerConnection.IMediaScannerConnectionClient,MediaScannerConnection.IOnScanCompletedListener
    {
        private readonly MediaScannerConnection scannerConnection;
        private readonly string fileOrFolderAbsolutePath;
        private readonly File[] filesToScan;
        /// <summary>
        /// Resolved from the shared static instance on each access and used as the Context.
        /// </summary>
        private MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;

        public SingleMediaScanner(string fileOrFolderAbsolutePath,bool isFolder=false)
        {
            scannerConnection = new MediaScannerConnection(MainActivity, this);

            if (!isFolder)
            {
                this.fileOrFolderAbsolutePath = fileOrFolderAbsolutePath;
            }
            else
            {
                File file = new File(fileOrFolderAbsolutePath);
                // ListFiles returns only direct entries and returns null for a path that is not a
                // readable directory. fileOrFolderAbsolutePath stays null here, which sends
                // OnMediaScannerConnected down the folder branch.
                filesToScan = file.ListFiles();
            }
        }

        /// <summary>
        /// Used by the Java interop layer to wrap an existing Java object; no fields are set.
        /// </summary>
        protected SingleMediaScanner(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public void Scan()
        {
            try { scannerConnection.Connect(); } catch { }
        }

        public void OnMediaScannerConnected()
        {
            try
            {
                if (!string.IsNullOrEmpty(fileOrFolderAbsolutePath))
                {
                    string mimeType = MimeHelper.GetMimeType(fileOrFolderAbsolutePath);
                    scannerConnection.ScanFile(fileOrFolderAbsolutePath, mimeType);
                }
                else
                {
                    // A null or empty listing scans nothing.
                    if(filesToScan?.Length>0)
                    {
                        string[] filePaths = (from t in filesToScan
                                              select t.AbsolutePath).ToArray();
                        // Both arrays are built from the same order, so each path lines up with
                        // its mime type by index.
                        string[] mimeTypes = (from t in filePaths
                                              select MimeHelper.GetMimeType(t)).ToArray();
                        MediaScannerConnection.ScanFile(MainActivity, filePaths, mimeTypes, null);
                        
                    }                    
                }
            }
            catch { }
        }

        /// <summary>
        /// Reached for the single-file scan; ends the connection after that one file.
        /// </summary>
        public void OnScanCompleted(string path, Android.Net.Uri uri)
        {
            try { scannerConnection.Disconnect(); } catch { }
        }
    }
}

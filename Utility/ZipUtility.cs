/*
 * Extracts a zip archive into a sibling folder named after it and packs a directory into a sibling
 * .zip, using SharpZipLib's FastZip and reporting any exception as false.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
    public class ZipUtility
    {
        public static bool TryUnzip(string zipFileName)
        {
            try
            {
                FastZip fastZip = new FastZip();
                // For /x/pack.zip the output is /x/pack; if .zip is absent or at index 0, the
                // archive path itself is used as the folder.
                int index = zipFileName.LastIndexOf(".zip");
                string outputFolder = zipFileName;
                if (index > 0)
                {
                    outputFolder = zipFileName.Substring(0, index);
                }
                fastZip.ExtractZip(zipFileName, outputFolder, null);
                return true;
            }
            catch { 
                return false;
            }
        }

        public static bool TryZip(string sourceDirectory)
        {
            try
            {
                var zipFileName = sourceDirectory + ".zip";

                FastZip fastZip = new FastZip();
                // Recursive, with empty file and directory filter strings; TryZip on a/b writes
                // a/b.zip, which TryUnzip extracts back to a/b.
                fastZip.CreateZip(zipFileName, sourceDirectory, true, string.Empty, string.Empty);

                return true;
            }
            catch { 
                return false;
            }
        }
    }
}

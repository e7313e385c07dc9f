/*
 * Drives the launcher host through scripted taps, keys and dumps on device folders whose sdcard/
 * holds test files. Each test then checks the printed dumps, the files left on disk and the saved
 * settings JSON. NewDevice builds the folder tree, Items and Settings pull labels and the
 * FolderView record out of the results, and WriteWav writes silent audio for the player checks.
 * Element i of a run is what command i printed, and where the first element is skipped every index
 * moves down by one. The last two tests call the history and MIME helpers directly, without a
 * host.
 */
using System.IO.Compression;
using System.Text.RegularExpressions;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Xunit;

namespace Com.TalmeRex.Launcher.WinX.Tests
{
    // Windows, browsing folders, file operations and the recycle bin, and the media viewer, each from the host's start on files made under the device's sdcard/.
    public class ExplorerTests
    {
        /// <summary>
        /// Builds a device with the Mail app and one entry per pair under sdcard/. A null text
        /// makes an empty folder instead of a file.
        /// </summary>
        static string NewDevice(params (string Path, string Text)[] files)
        {
            string device = HostSession.NewDevice(("com.example.mail", "Mail"));
            foreach (var (path, text) in files)
            {
                string full = Path.Combine(device, "sdcard", path);
                if (text == null)
                {
                    Directory.CreateDirectory(full);
                    continue;
                }
                // Parent folders are made first because File.WriteAllText does not create them;
                // "Documents/Sub/c.txt" needs both Documents and Sub to exist.
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                File.WriteAllText(full, text);
            }
            return device;
        }

        /// <summary>The item labels of the folder windows in a dump, in order (desktop icons left out).</summary>
        static List<string> Items(string dump) =>
            Regex.Matches(dump.Substring(Math.Max(0, dump.IndexOf("WindowsViewLayout"))), "#label1 \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToList();

        static string Settings(string device) => File.ReadAllText(Path.Combine(device, "data", "shared_prefs", "MainActivity.json")).Replace("\\u0022", "\"");

        [Fact]
        public void WindowMinimisesToItsPegSnapsMovesIsReusedBackClosesItAndShowDesktopMinimisesAll()
        {
            string device = NewDevice(("Documents/a.txt", "a"));
            var output = HostSession.Run(device, "tap cancel_button",
                "tap \"This PC\"", "tap minimize_button", "dump", "tap windowPegIcon",
                "tap options_button", "menu \"Align\"", "tap iconTextViewId4#4",
                "tap \"This PC\"", "dump", "key BACK", "dump").Skip(1).ToList();

            // Once minimised, the window leaves the dump but its taskbar peg stays.
            Assert.DoesNotContain("WindowsViewLayout", output[3]);
            Assert.Contains("WindowPegControl", output[3]);
            // After the peg tap and the Align pick, reopening This PC shows one window rather than
            // a second.
            Assert.Single(Regex.Matches(output[9], "WindowsViewLayout"));
            Assert.Contains(" This PC\"", output[9]);
            // The Align pick stores location code 2 in the FolderView record.
            Assert.Contains("\"FolderView\":{\"windowLocation\":2,", Settings(device));
            // BACK closes the window outright, so neither the window nor its peg is left.
            Assert.DoesNotContain("WindowsViewLayout", output[11]);
            Assert.DoesNotContain("WindowPegControl", output[11]);

            // The resize marker (the first marker, in the window) drags the right edge 600 px out of the left half.
            output = HostSession.Run(device, "tap \"This PC\"", "tap options_button", "menu \"Align\"", "swipe right iconTextViewId4#1",
                "swipe down native_header_bar", "tap \"Documents\"",
                "longtap \"a.txt\"", "menu \"Create desktop shortcut\"", "longtap \"a.txt\" #2", "menu \"Find on desktop\"", "dump");
            // No Skip here, so the index equals the command number: output[11] is the dump after
            // Find on desktop, which minimises the window and keeps its peg. The "#2" long tap
            // targets a second element labelled a.txt, which exists once the desktop shortcut has
            // been made.
            Assert.DoesNotContain("WindowsViewLayout", output[11]);
            Assert.Contains("WindowPegControl", output[11]);
            // y1 must start with a non-zero digit, so the header swipe has moved the window down
            // from the top. The width x2 − x1 must be 541 + 600 = 1141.
            var saved = Regex.Match(Settings(device), "\"FolderView\":{\"windowLocation\":0,\"x1\":(\\d+),\"x2\":(\\d+),\"y1\":[1-9]");
            Assert.Equal(541 + 600, int.Parse(saved.Groups[2].Value) - int.Parse(saved.Groups[1].Value));

            // Maximised, the place is saved as the full desktop; the close button ends the window and its peg.
            output = HostSession.Run(device, "tap \"This PC\"", "tap expand_compress_button", "tap close_button", "dump");
            // Maximising stores location code 5.
            Assert.Contains("\"FolderView\":{\"windowLocation\":5,", Settings(device));
            Assert.DoesNotContain("WindowPegControl", output[4]);

            // A re-layout of the windows (the taskbar turned vertical by a gesture) keeps where a maximised window restores to.
            HostSession.Run(device, "key ctrl+P", "tap \"Gestures\"", "tap \"Enable gestures\"", "tap close_button", "tap \"This PC\"",
                "tap minimize_button", "swipe down left", "tap windowPegIcon", "tap expand_compress_button");
            // The taskbar turns vertical while the window is minimised; after it is restored and
            // maximised, the stored code is 12.
            Assert.Contains("\"FolderView\":{\"windowLocation\":12,", Settings(device));
        }

        [Fact]
        public void BrowsesWithHistoryBreadcrumbSortSelectionViewStylesAndTheMediaStore()
        {
            string device = NewDevice(("Documents/a.txt", "aaaa"), ("Documents/b.txt", "b"), ("Documents/Sub/c.txt", "c"),
                ("Pictures/p1.png", "png"), ("Pictures/p2.png", "png"));
            // Indexes match command numbers: 2 is This PC, 4 Documents, 6 Sub, 8 after Back, 11
            // after Forward then Up, 14 after the sort and select-all taps, 17 the Details view,
            // 19 the storage root, 23 the Pictures listing and 25 Microsoft Office.
            var output = HostSession.Run(device,
                "tap \"This PC\"", "dump", "tap \"Documents\"", "dump", "tap \"Sub\"", "dump", "tap \"Back\"", "dump",
                "tap \"Forward\"", "tap \"Up\"", "dump", "tap filesheaderAsc", "tap selectalllink", "dump",
                "tap \"Small icons\"", "menu \"Details\"", "dump", "tap \"Internal storage (C:)\"", "dump",
                "tap \"Up\"", "tap \"Pictures\"", "tap label1#5", "dump", "tap \"Microsoft Office\"", "dump");

            Assert.Contains("Documents", Items(output[2]));
            // Folders list ahead of files, so Sub comes before a.txt and b.txt.
            Assert.Equal(new[] { "Sub", "a.txt", "b.txt" }, Items(output[4]));
            Assert.Contains("\"3 items\"", output[4]);
            Assert.Equal(new[] { "c.txt" }, Items(output[6]));
            Assert.Equal(new[] { "Sub", "a.txt", "b.txt" }, Items(output[8]));
            Assert.Equal(new[] { "Sub", "a.txt", "b.txt" }, Items(output[11]));
            // The header tap reverses the files while Sub stays first.
            Assert.Equal(new[] { "Sub", "b.txt", "a.txt" }, Items(output[14]));
            Assert.Contains("\"3 items | 3 selected\"", output[14]);
            // a.txt holds "aaaa", so the Details view shows 4 Bytes.
            Assert.Contains("#sizeTextView \"4 Bytes\"", output[17]);
            Assert.Contains("Pictures", Items(output[19]));
            // The storage root lists folders such as Pictures, not the files inside Documents.
            Assert.DoesNotContain("a.txt", Items(output[19]));
            // The listing's order is not fixed, so it is sorted before comparing.
            Assert.Equal(new[] { "p1.png", "p2.png" }, Items(output[23]).OrderBy(x => x));
            Assert.Contains("Install Word", Items(output[25]));
        }

        [Fact]
        public void NewRenameCopyDeleteToBinRestoreAndEmptyBin()
        {
            string device = NewDevice(("Documents/a.txt", "a"), ("Documents/b.txt", "b"));
            string docs = Path.Combine(device, "sdcard", "Documents");
            // With Skip(1), output[n] is command n counting from 0: output[10] is the Enter after
            // the empty rename and output[32] the dump of the Open file location dialog.
            var output = HostSession.Run(device, "tap cancel_button",
                "tap \"This PC\"", "tap \"Documents\"",
                "longtap \"b.txt\"", "menu \"Rename\"", "type editText1 c.txt", "key ENTER",
                "longtap \"a.txt\"", "menu \"Rename\"", "type editText1 \"\"", "key ENTER",
                "tap \"New\"", "menu \"Folder\"", "tap \"New\"", "menu \"Text document\"", "tap \"New\"", "menu \"Word document\"",
                "tap \"New\"", "menu \"Spreadsheet\"", "tap \"New\"", "menu \"Presentation\"",
                "longtap \"c.txt\"", "menu \"Copy\"", "tap \"New folder\"", "tap \"Paste\"", "tap \"Back\"",
                "longtap \"c.txt\"", "menu \"Delete\"", "tap ok_button",
                "tap \"Recycle bin\"", "longtap \"c.txt\"", "menu \"Open file location\"", "dump", "tap ok_button",
                "longtap \"c.txt\"", "menu \"Restore\"", "tap ok_button").Skip(1).ToList();

            // The empty name is refused, so a.txt keeps its name.
            Assert.Contains("toast: The folder name cannot be empty.", output[10]);
            // b.txt was renamed to c.txt and keeps its content "b".
            Assert.Equal("b", File.ReadAllText(Path.Combine(docs, "c.txt")));
            Assert.False(File.Exists(Path.Combine(docs, "b.txt")));
            // Copy leaves the source in place and puts a copy inside New folder.
            Assert.Equal("b", File.ReadAllText(Path.Combine(docs, "New folder", "c.txt")));
            Assert.Equal("New Text File", File.ReadAllText(Path.Combine(docs, "New file.txt")));
            // Each Office document is checked only as a zip that holds its main part.
            foreach (var (name, part) in new[] { ("New file.docx", "word/document.xml"), ("New file.xlsx", "xl/workbook.xml"), ("New file.pptx", "ppt/presentation.xml") })
            {
                using var zip = ZipFile.OpenRead(Path.Combine(docs, name));
                Assert.NotNull(zip.GetEntry(part));
            }
            // Open file location shows where the binned file came from, as a display path.
            Assert.Contains("#dialogMessage \"Internal storage (C:)/Documents/c.txt\"", output[32]);
            Assert.True(File.Exists(Path.Combine(docs, "c.txt")));
            // Restore put c.txt back in Documents and left data/Recycle Bin empty.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(device, "data", "Recycle Bin")));

            // No Skip here: output[14] is the Share step and output[24] the recycle bin dump.
            output = HostSession.Run(device,
                "tap \"This PC\"", "tap \"Documents\"", "longtap \"c.txt\"", "menu \"Delete\"", "tap cancel_button",
                "longtap \"New file.txt\"", "menu \"Cut\"", "tap \"New folder\"", "tap \"Paste\"", "tap \"Up\"",
                "longtap \"New folder\"", "menu \"Zip\"", "longtap \"New folder.zip\"", "menu \"Share\"",
                "longtap \"New folder\"", "menu \"Delete\"", "tap ok_button", "longtap \"New folder.zip\"", "menu \"Unzip\"",
                "longtap \"a.txt\"", "menu \"Delete\"", "tap ok_button", "tap \"Recycle bin\"", "dump",
                "tap \"Empty recycle bin\"", "tap ok_button");

            // Cancelling the delete keeps c.txt, and Cut moves New file.txt into New folder.
            Assert.True(File.Exists(Path.Combine(docs, "c.txt")));
            Assert.False(File.Exists(Path.Combine(docs, "New file.txt")));
            Assert.Contains("intent: android.intent.action.SEND_MULTIPLE " + Path.Combine(docs, "New folder.zip"), output[14]);
            // New folder was zipped, deleted and unzipped, and both of its files come back.
            Assert.Equal("New Text File", File.ReadAllText(Path.Combine(docs, "New folder", "New file.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(docs, "New folder", "c.txt")));
            Assert.False(File.Exists(Path.Combine(docs, "a.txt")));
            // Only labels after the last " Recycle bin" title are counted, which leaves out other
            // windows. In ordinal order the upper-case N sorts before a.
            Assert.Equal(new[] { "New folder", "a.txt" }, Items(output[24].Substring(output[24].LastIndexOf(" Recycle bin\""))).OrderBy(i => i, StringComparer.Ordinal));
            // Emptying the bin clears its folder on disk.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(device, "data", "Recycle Bin")));
        }

        [Fact]
        public void ViewerFindsSavesOnLeaveDeletesAndPlaysAudioAndVideo()
        {
            string device = NewDevice(("Documents/a.txt", "hello world hello"), ("Documents/b.txt", "world"), ("Documents/c.pdf", "%PDF"),
                ("Movies/clip.mp4", new string('v', 64000)));
            string docs = Path.Combine(device, "sdcard", "Documents");
            WriteWav(Path.Combine(device, "sdcard", "Music", "one.wav"), 10);
            WriteWav(Path.Combine(device, "sdcard", "Music", "two.wav"), 2.5);
            var output = HostSession.Run(device,
                "tap \"This PC\"", "tap \"Documents\"", "tap \"a.txt\"",
                "tap \"Type here to search\"", "type EditTextSearch world", "tap OkButton", "dump",
                "type mediaviewer_notepad_view changed text", "tap \"Next\"", "tap ok_button", "dump",
                "tap \"Next\"", "dump", "tap \"Delete\"", "tap ok_button");

            // "world" starts at index 6 of "hello world hello" and ends before 11, so only its
            // first match is selected.
            Assert.Contains("#mediaviewer_notepad_view \"hello world hello\" [selection 6-11]", output[7]);
            // Leaving the edited text with Next asks for confirmation once, and the OK saves it.
            Assert.Single(Regex.Matches(output[9], "dialog: ConfirmationDialog"));
            Assert.Equal("changed text", File.ReadAllText(Path.Combine(docs, "a.txt")));
            Assert.Contains("#mediaviewer_notepad_view \"world\"", output[11]);
            // The PDF gets the unsupported page, and Delete with OK removes it from Documents.
            Assert.Contains("MediaViewNotSupportedPage", output[13]);
            Assert.False(File.Exists(Path.Combine(docs, "c.pdf")));

            // Saved after its folder went to the bin, the text cannot be written, and the viewer says so.
            Directory.CreateDirectory(Path.Combine(docs, "Sub"));
            File.WriteAllText(Path.Combine(docs, "Sub", "d.txt"), "draft");
            // d.txt is edited, then Sub is deleted while that edit is pending. Closing the viewer
            // and confirming the save fails, and output[11] reports the failure.
            output = HostSession.Run(device, "tap \"This PC\"", "tap \"Documents\"", "tap \"Sub\"", "tap \"d.txt\"", "type mediaviewer_notepad_view changed",
                "tap \"Documents\"", "longtap \"Sub\"", "menu \"Delete\"", "tap ok_button", "tap close_button", "tap ok_button");
            Assert.Contains("toast: The operation failed.", output[11]);

            // Play, pause (the position stays), seek, and with "Play all" the end of one track plays the next. Whether opening
            // a track starts it is a race of the page's two prepares; leaving the page pauses it and coming back plays it.
            output = HostSession.Run(device,
                "tap \"This PC\"", "tap \"Music\"", "tap label1#5", "tap \"one.wav\"", "dump", "tap \"Next\"", "wait 1000", "tap \"Previous\"",
                "wait 1200", "tap mediaplaybackcontrol_playstop_button", "wait 1500", "dump", "wait 1500", "dump",
                "type mediaplaybackcontrol_seekbar 95", "dump", "tap \"Play all\"", "tap mediaplaybackcontrol_playstop_button", "wait 2500", "dump");

            Assert.Contains(" one.wav\"", output[5]);
            // one.wav holds 80000 samples at 8000 Hz, so its 10 s shows as 00:10.
            Assert.Contains("#mediaplaybackcontrol_total_play_time \"00:10\"", output[5]);
            // Both read after the pause has settled (the progress tick queued before it has run).
            string paused = Regex.Match(output[12], "#mediaplaybackcontrol_seekbar \\[(\\d+)/100\\]").Groups[1].Value;
            // After 1.5 s of play the bar has left 0. A dump 1.5 s later shows the same value, so
            // the pause holds the position.
            Assert.NotEqual("0", paused);
            Assert.Contains($"#mediaplaybackcontrol_seekbar [{paused}/100]", output[14]);
            // Seeking to 95 of 100 on 10 s gives 9.5 s, shown as 00:09.
            Assert.Contains("#mediaplaybackcontrol_current_play_time \"00:09\"", output[16]);
            // From 9.5 s, one.wav ends 0.5 s after play starts, well inside the 2.5 s wait, and
            // Play all moves on to two.wav.
            Assert.Contains(" two.wav\"", output[20]);

            output = HostSession.Run(device,
                "tap \"This PC\"", "tap \"Videos\"", "tap label1#5", "tap \"clip.mp4\"", "dump", "tap \"Full screen\"", "dump", "key BACK", "dump");

            // output[5] is the dump right after clip.mp4 opens, and the video is already playing.
            Assert.Contains("VideoView #MediaViewerVideoView [playing]", output[5]);
            // Full screen hides the taskbar and shows the exit button; BACK brings the taskbar
            // back at output[9].
            Assert.DoesNotContain("windowsTaskBarHorizontal", output[7]);
            Assert.Contains("exitFullscreenButton", output[7]);
            Assert.Contains("windowsTaskBarHorizontal", output[9]);

            // Zoomed in, a picture keeps the pager from swiping until Reset zoom; at the fitted size it cannot zoom out.
            PersonalizeTests.WritePng(Path.Combine(device, "sdcard", "Pictures", "p1.png"), 400, 200);
            PersonalizeTests.WritePng(Path.Combine(device, "sdcard", "Pictures", "p2.png"), 200, 400);
            // p1 is wide (400x200) and p2 tall (200x400). The swipe while zoomed stays on p1 at
            // output[7], the swipe after Reset zoom reaches p2 at output[10], and the pinch in at
            // fitted size still lets the swipe go back to p1 at output[13].
            output = HostSession.Run(device, "tap \"This PC\"", "tap \"Pictures\"", "tap label1#5", "tap \"p1.png\"",
                "pinch out mediaviewer_image_view", "swipe left mediaViewPager", "dump", "tap \"Reset zoom\"", "swipe left mediaViewPager", "dump",
                "pinch in mediaviewer_image_view", "swipe right mediaViewPager", "dump");

            Assert.Contains(" p1.png\"", output[7]);
            Assert.Contains(" p2.png\"", output[10]);
            Assert.Contains(" p1.png\"", output[13]);
        }

        /// <summary>
        /// Writes mono 8-bit PCM silence at 8000 Hz. For 2.5 s that is 20000 samples, so 20000 data
        /// bytes and a RIFF size of 36 + 20000.
        /// </summary>
        static void WriteWav(string path, double seconds)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            int rate = 8000, samples = (int)(rate * seconds);
            using var writer = new BinaryWriter(File.Create(path));
            // The char arrays are written one byte per ASCII letter and the ints as four
            // little-endian bytes each, which is the layout a RIFF header needs.
            writer.Write("RIFF".ToCharArray()); writer.Write(36 + samples); writer.Write("WAVEfmt ".ToCharArray());
            // The fmt chunk holds: size 16, format 1 (PCM), 1 channel, the rate, a byte rate equal
            // to the rate because each sample is one byte, block align 1, and 8 bits per sample.
            writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(rate); writer.Write(rate); writer.Write((short)1); writer.Write((short)8);
            // Unsigned 8-bit samples centre on 128, so every sample is silence.
            writer.Write("data".ToCharArray()); writer.Write(samples); writer.Write(Enumerable.Repeat((byte)128, samples).ToArray());
        }

        [Fact]
        public void NavigationHistoryDropsTheStepsAheadWhenANewStepIsAdded()
        {
            var manager = new NavigationManager();
            // An empty history has no step to go back to and returns null.
            Assert.Null(manager.MoveBack());
            foreach (var name in new[] { "A", "B", "C" })
                manager.AddNavigationStep(new NavigationStep(Utility.StorageMediaType.Files, "w", name, name));
            Assert.Equal("B", manager.MoveBack().FolderName);
            Assert.Equal("A", manager.MoveBack().FolderName);
            Assert.Null(manager.MoveBack());
            // Adding D while positioned at A drops B and C, so there is nothing ahead until the
            // next move back.
            manager.AddNavigationStep(new NavigationStep(Utility.StorageMediaType.Files, "w", "D", "D"));
            Assert.False(manager.CanMoveForward);
            Assert.Equal("A", manager.MoveBack().FolderName);
            Assert.Equal("D", manager.MoveForward().FolderName);
        }

        [Fact]
        public void MimeTypesComeFromTheExtensionOnly()
        {
            // An upper-case extension, or a URI with a query string, still maps by its extension.
            Assert.Equal("image/png", MimeHelper.GetMimeType("/sdcard/Pictures/P1.PNG"));
            Assert.Equal("audio/mpeg", MimeHelper.GetMimeType("content://x/song.mp3?id=3"));
            // A name with no extension falls back to application/octet-stream.
            Assert.Equal("application/octet-stream", MimeHelper.GetMimeType("README"));
            Assert.True(MimeHelper.IsTextFile("a.txt"));
            // .csv does not count as a text file.
            Assert.False(MimeHelper.IsTextFile("a.csv"));
            Assert.True(MimeHelper.IsMediaFile("clip.mp4"));
            Assert.False(MimeHelper.IsMediaFile("book.pdf"));
        }
    }
}

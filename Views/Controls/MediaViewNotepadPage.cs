/*
 * Text editor page of the media viewer: it loads the file into a SwipableEditText, tracks unsaved
 * edits with a dirty flag, and offers search and save. Swipes on the editor are forwarded to the
 * viewer, while pager swiping is turned off as long as this page is selected. Leaving or disposing
 * the page asks the user whether to save when there are edits, and disposal waits for the answer,
 * with isDisposeRequested blocking a second request meanwhile. Changes to the dirty flag refresh
 * the viewer's ribbon buttons.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.FileExplorer;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class MediaViewNotepadPage : MediaViewPageBase
    {
        private SwipableEditText notepadControl;
        /// <summary>
        /// The last search term and case option are kept so the next search dialog opens with them.
        /// </summary>
        private string oldSearchText;
        private bool matchCaseDuringSearch;
        /// <summary>
        /// Set once disposal is requested, which may still be waiting on the save dialog before
        /// isDisposed is set.
        /// </summary>
        private bool isDisposeRequested;

        private bool isNotePadTextDirty;
        public bool IsNotePadTextDirty
        {
            get
            {
                return this.isNotePadTextDirty;
            }
            private set
            {
                // Only a real change notifies the viewer, so setting the same value again does not
                // refresh the ribbon.
                if(this.isNotePadTextDirty != value)
                {
                    this.isNotePadTextDirty = value;
                    this.mediaViewer.UpdateRibbonButtonsVisibility();
                }
            }
        }

        public MediaViewNotepadPage(Context context) : base(context)
        {
        }

        public MediaViewNotepadPage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MediaViewNotepadPage(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected MediaViewNotepadPage(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The editor's swipe events go straight to the viewer's handlers; PrivateDispose detaches
        /// them.
        /// </summary>
        protected override void InitializeChild()
        {
            this.notepadControl = this.FindViewById<SwipableEditText>(Resource.Id.mediaviewer_notepad_view);
            this.notepadControl.OnSwipeLeft += this.mediaViewer.OnSwipeLeft;
            this.notepadControl.OnSwipeRight += this.mediaViewer.OnSwipeRight;
            this.TryPopulatingMediaViewAsync(this.fileName, this.fileUri, this.mediaType);
        }

        /// <summary>
        /// Returns true only when a non-empty stream reached the editor; a missing or empty file,
        /// or an exception, leaves the editor text as it was and returns false.
        /// </summary>
        private async Task<bool> TryPopulatingMediaViewAsync(string fileName, string fileUri, StorageMediaType storageMediaType)
        {
            try
            {
                this.mediaViewerProgressBar.Visibility = ViewStates.Visible;
                var uri = Android.Net.Uri.Parse(fileUri);

                using var fileStream = await FileExplorerService.LoadStreamAsync(this.mainActivity, fileUri, storageMediaType);
                if (fileStream != null && fileStream.Length > 0)
                {
                    await SetEditViewInsideContainer(fileStream);
                    return true;
                }
            }
            catch
            {

            }
            finally
            {
                if (!this.isDisposed)
                {
                    this.mediaViewerProgressBar.Visibility = ViewStates.Gone;
                }
            }

            return false;
        }

        private async Task SetEditViewInsideContainer(Stream stream)
        {
            // Reads the whole stream as text in one go.
            using var reader = new StreamReader(stream);
            var content = reader.ReadToEnd();

            // Unset the txt_changed watcher and then again set after setting the text
            this.notepadControl.TextChanged -= EditTextView_TextChanged;
            this.notepadControl.Text = content;
            this.notepadControl.TextChanged += EditTextView_TextChanged;
            this.notepadControl.Visibility = ViewStates.Visible;

            // After a 10 ms pause the flag is cleared, including anything set during that pause.
            await Task.Delay(10);
            this.IsNotePadTextDirty = false;
        }

        private void EditTextView_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.IsNotePadTextDirty = true;
        }

        /// <summary>
        /// If the user declined to save when leaving, the flag is still set, so coming back reloads
        /// the file and the editor's unsaved text is replaced by the file contents.
        /// </summary>
        public override void OnSelection()
        {
            if (this.IsNotePadTextDirty)
            {
                this.TryPopulatingMediaViewAsync(this.fileName, this.fileUri, this.mediaType);
            }

            this.mediaViewer.EnableViewPagerSwiping(false);
        }

        /// <summary>
        /// Prompts to save when there are edits, then hands swiping back to the pager.
        /// </summary>
        public override void OnUnselection()
        {
            this.ShowDialogToSaveNotePadAndCleanContainer();
            this.mediaViewer?.EnableViewPagerSwiping(true);
        }

        /// <summary>
        /// With duringDispose true, the real disposal runs only once the outcome is known: at once
        /// when nothing is dirty, otherwise from the dialog's confirm callback after saving or from
        /// its deny callback.
        /// </summary>
        private void ShowDialogToSaveNotePadAndCleanContainer(bool duringDispose = false, bool disposingFlag = false)
        {
            BaseUtilities.HideSoftKeyboard(this.mainActivity, this);

            if (!this.IsNotePadTextDirty)
            {
                if (duringDispose)
                {
                    this.PrivateDispose(disposingFlag);
                }
            }
            else
            {
                BaseUtilities.ShowDialogForConfirmation(
                this.mainActivity,
                () =>
                {
                    this.SaveNotepadData();
                    if (duringDispose)
                    {
                        this.PrivateDispose(disposingFlag);
                    }
                },
                () =>
                {
                    if (duringDispose)
                    {
                        this.PrivateDispose(disposingFlag);
                    }
                },
                Resource.String.dialog_save_file_changes_title,
                Resource.String.dialog_save_file_changes_description,
                Resource.String.dialog_save_file_changes_confirm,
                Resource.String.dialog_save_file_changes_deny,
                "");
            }
        }

        public void SearchNotepadData()
        {
            try
            {
                var dialogIdentifier = "SearchNotepad_fragment";

                var searchDialog = new SearchDialog(oldSearchText, matchCaseDuringSearch, SearchDialogResultCallback);
                searchDialog.Show(this.mainActivity.FragmentManager, dialogIdentifier);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Searches forward from the end of the current selection, so repeating a search moves to
        /// the next match; Math.Max covers a selection end of -1. Example: in "cat cat" with the
        /// first match selected (end 3), the next search finds index 4. There is no wrap-around, so
        /// past the last match a toast reports no matches.
        /// </summary>
        private void SearchDialogResultCallback(string searchTerm, bool matchCase)
        {
            try
            {
                // A dialog result that arrives after disposal is ignored.
                if(this.isDisposed)
                {
                    return;
                }

                this.oldSearchText = searchTerm;
                this.matchCaseDuringSearch = matchCase;
                if (!string.IsNullOrEmpty(searchTerm))
                {
                    var currentNotePadData = this.notepadControl.Text;
                    var selectionStart = Math.Max(this.notepadControl.SelectionEnd, 0);
                    // Match case uses a culture-aware case-sensitive comparison; otherwise an
                    // ordinal comparison ignoring case.
                    var indexOfSearchTerm = currentNotePadData.IndexOf(searchTerm, selectionStart, matchCase ? StringComparison.InvariantCulture : StringComparison.OrdinalIgnoreCase);
                    if (indexOfSearchTerm == -1)
                    {
                        BaseUtilities.ShowToast(this.mainActivity, Resource.String.toast_search_dialog_no_matches_found, ToastLength.Long);
                    }
                    else
                    {
                        this.notepadControl.SetSelection(indexOfSearchTerm, indexOfSearchTerm + searchTerm.Length);
                        this.notepadControl.RequestFocus();
                    }
                }
            }
            catch
            {

            }
        }

        public void SaveNotepadData()
        {
            try
            {
                // Writes only when dirty; if the editor is missing, the flag is still cleared
                // without writing.
                if (this.IsNotePadTextDirty)
                {
                    if (this.notepadControl != null)
                    {
                        this.mainActivity.FileExplorerService.WriteToFile(this.fileUri, this.notepadControl.Text);
                    }

                    this.IsNotePadTextDirty = false;
                    this.mediaViewer.UpdateRibbonButtonsVisibility();
                }
            }
            catch
            {
                // The file could not be written (its folder is gone, say): the edits stay unsaved.
                BaseUtilities.ShowToast(this.mainActivity, Resource.String.media_viewer_operation_failed, ToastLength.Long);
            }
        }

        /// <summary>
        /// Does not call base.Dispose itself; PrivateDispose does once the save prompt is settled,
        /// which is why isDisposeRequested is needed to stop a second prompt.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.isDisposed || this.isDisposeRequested)
            {
                return;
            }

            this.isDisposeRequested = true;

            this.ShowDialogToSaveNotePadAndCleanContainer(true, disposing);
        }

        private void PrivateDispose(bool disposing)
        {
            if (this.isDisposed)
            {
                return;
            }

            // Swipe handlers are removed while mediaViewer is still set, because base.Dispose
            // clears it and marks the page disposed.
            if (disposing)
            {
                if (this.mediaViewer != null)
                {
                    this.notepadControl.OnSwipeLeft -= this.mediaViewer.OnSwipeLeft;
                    this.notepadControl.OnSwipeRight -= this.mediaViewer.OnSwipeRight;
                }

                this.notepadControl.TextChanged -= EditTextView_TextChanged;
                this.notepadControl.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}

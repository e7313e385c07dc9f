/*
 * Keeps the launcher's in-app windows grouped by window type, tracks which one is active, and
 * raises events when windows are added, removed, re-iconed, activated or deactivated. Subclasses
 * create and remove windows, using ShouldCreateNewInstance to decide whether an existing window
 * with the same id can be reused. BringWindowToFront and MinimizeView hand the ActiveView
 * reference from one window to another. ShowDesktop closes every window, minimizes them all, or
 * toggles: one call minimizes the visible windows and remembers them, and a later call with none
 * visible restores them. Dispose only drops the reference to the main activity.
 */
using Android.OS;
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public abstract class WindowsManagerBase : IDisposable
    {
        #region Constants
        public const string PersonalizeWindow = "Personalize";

        public const string HelpPageWindow = "HelpPage";

        public const string FolderWindow = "FolderView";

        public const string MediaViewerWindow = "ImageViewer";
        #endregion


        private bool disposedValue;
        /// <summary>
        /// The constructor creates one windowsList entry per key here, so windowsList[windowType]
        /// throws KeyNotFoundException for any type outside these four.
        /// </summary>
        private readonly IList<string> windowTypes = new List<string>(4)
        {
            PersonalizeWindow, HelpPageWindow, FolderWindow, MediaViewerWindow
        };

        /// <summary>
        /// Each window type maps to its own list, and every key exists from construction, so
        /// lookups never find a missing list for a known type.
        /// </summary>
        protected readonly Dictionary<string, List<IWindowView>> windowsList;
        public abstract int DesktopWidth { get; }

        public abstract int DesktopHeight { get; }

        public delegate void WindowViewMetadataEventHandler(object sender, WindowViewMetadataEventArgs e);

        public delegate void WindowViewEventHandler(object sender, WindowViewEventArgs e);

        public event WindowViewMetadataEventHandler WindowViewIconUpdated;

        public event WindowViewEventHandler WindowViewAdded;

        public event WindowViewEventHandler WindowViewRemoved;

        public event WindowViewEventHandler WindowViewMadeActive;

        public event WindowViewEventHandler WindowViewMadeInactive;

        /// <summary>
        /// Holds the window that was active when a toggle minimized everything, so the restore can
        /// bring it back last and leave it on top.
        /// </summary>
        protected IWindowView ActiveWindowBeforeDoubleTap { get; set; }

        protected IWindowView ActiveView { get; set; }

        /// <summary>
        /// Replaced on each toggle-minimize and emptied after a restore, so a second restore brings
        /// nothing back.
        /// </summary>
        private List<IWindowView> windowsMinimizedByToggle = new List<IWindowView>();

        private static readonly string TAG = $"TalmeRexWinX_{nameof(WindowsManagerBase)}";

        protected MainActivityBase MainActivity { get; private set; }

        public WindowsManagerBase(MainActivityBase mainActivity)
        {
            MainActivity = mainActivity;
            windowsList = new Dictionary<string, List<IWindowView>>();

            foreach (var key in windowTypes)
            {
                windowsList.Add(key, new List<IWindowView>());
            }
        }

        public void ReorientWindows()
        {
            foreach (List<IWindowView> windowList in windowsList.Values)
            {
                // A lambda that always returns true makes All visit every element, so this works
                // as a for-each over the list.
                windowList.All(t =>
                {
                    t.ReOrientWindow();
                    return true;
                });
            }
        }


        public abstract Task CreateNewWindowAsync(string windowType, string windowId, DesktopAffiliation desktopAffiliation = DesktopAffiliation.None, object? input = null);

        public abstract void RemoveView(IWindowView windowsViewLayout);

        /// <summary>
        /// Returns true when a new window is needed and sets view to the existing window whose
        /// ChildWindow id matches, or null. For example, if a match sits on another desktop, the
        /// request names a desktop other than None, and both settings are on, the result is true
        /// but view is still set. If the request is None, the match is reused and the result is
        /// false.
        /// </summary>
        protected bool ShouldCreateNewInstance(string windowType, string windowId, DesktopAffiliation desktopAffiliation, out IWindowView view)
        {
            var list = windowsList[windowType];
            view = default;

            if (list == null || list.Count == 0)
                return true;

            view = list.Find(t => t.ChildWindow != null && t.ChildWindow.WindowViewId == windowId);

            bool shouldOpenInDifferentDesktop = MainActivity.LauncherSettings.UseDesktopAffinityForNativeWindows
                                                && MainActivity.LauncherSettings.SplitDesktopView
                                                && view != null
                                                && view.MyDesktopAffiliation != desktopAffiliation
                                                && desktopAffiliation != DesktopAffiliation.None;

            return view == null || shouldOpenInDifferentDesktop;
        }

        public void BringWindowToFront(IWindowView windowView)
        {
            try
            {
                BaseUtilities.UpdateDynamicViewsVisibility(MainActivity, default, out _, false);

                // The previous window is sent back before the new one comes forward, so only one
                // window is treated as active at a time.
                if (ActiveView != null && ActiveView != windowView)
                {
                    ActiveView.BringBack();
                }

                windowView.Visibility = ViewStates.Visible;
                windowView.BringToFront();
                ActiveView = windowView;
                InvokeWindowViewMadeActive(windowView);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers get no exception and ActiveView
                // may not have changed.
                Android.Util.Log.Error(TAG, $"BringWindowToFront. Exception: {ex}");
            }
        }

        public bool IsActiveView(IWindowView shell)
        {
            return shell == ActiveView;
        }

        public bool IsViewMinimized(IWindowView shell)
        {
            // Only Gone counts as minimized, so a window set to Invisible is reported as not
            // minimized.
            return shell.Visibility == ViewStates.Gone;
        }

        private List<IWindowView> GetWindowsWhichAreOpen()
        {
            List<IWindowView> windows = new List<IWindowView>();
            foreach (var windowList in windowsList.Values)
            {
                // Iterates a copy of the list, so changes made to it while scanning cannot break
                // the enumeration.
                windowList.ToList().All(t =>
                {
                    if (t.Visibility == ViewStates.Visible)
                        windows.Add(t);

                    return true;
                });
            }

            return windows;
        }

        private void MinimizeOrCloseAllWindows(bool onlyMinimize, bool disableToggle)
        {
            try
            {
                BaseUtilities.UpdateDynamicViewsVisibility(MainActivity, default, out _, false);

                // Windows are closed when the setting asks for it or when the caller wants more
                // than minimizing. Toggling applies only when not closing and the leave-minimized
                // setting is off. Example: onlyMinimize true with both settings false gives
                // toggle; with leave-minimized true, every window is minimized and nothing is
                // remembered.
                bool closeOnHomeButtonPress = MainActivity.LauncherSettings.CloseWindowsOnHomeButtonPress || !onlyMinimize;
                bool toggleOnHomeButtonPress = !closeOnHomeButtonPress && !MainActivity.LauncherSettings.LeaveWindowsMinimizedOnHomeButtonPress;

                if (toggleOnHomeButtonPress)
                {
                    var openWindows = GetWindowsWhichAreOpen();
                    if (openWindows.Count > 0)
                    {
                        // The active window is saved before MinimizeView clears ActiveView for
                        // each window.
                        ActiveWindowBeforeDoubleTap = ActiveView;
                        windowsMinimizedByToggle = openWindows;

                        foreach (var windowView in openWindows)
                        {
                            windowView.ChildWindow.OnMoveBackOrMinimizeShell();
                            MinimizeView(windowView);
                        }
                    }
                    else if (openWindows != null && !disableToggle)
                    {
                        // Only windows still held in some type list are restored, so a window
                        // closed after the minimize is not brought back.
                        foreach (var windowView in windowsMinimizedByToggle.Where(t => windowsList.Values.Any(l => l.Contains(t))))
                        {
                            BringWindowToFront(windowView);
                        }

                        windowsMinimizedByToggle = new List<IWindowView>();

                        if (ActiveWindowBeforeDoubleTap != null)
                        {
                            // Bringing this window forward again after the loop leaves the
                            // previously active window on top and set as ActiveView.
                            BringWindowToFront(ActiveWindowBeforeDoubleTap);
                        }

                        ActiveWindowBeforeDoubleTap = null;
                    }
                }
                else
                {
                    foreach (List<IWindowView> windowList in windowsList.Values)
                    {
                        // Works on a copy so that CloseView or MinimizeView can change the
                        // underlying list without breaking the enumeration.
                        windowList.ToList().All(t =>
                        {
                            if (closeOnHomeButtonPress)
                            {
                                t.CloseView();
                            }
                            else
                            {
                                t.ChildWindow.OnMoveBackOrMinimizeShell();
                                MinimizeView(t);
                            }

                            return true;
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(TAG, $"MinimizeOrCloseAllWindows. Exception: {ex}");
            }
        }

        /// <summary>
        /// With the defaults this runs the toggle path when settings allow it. Passing onlyMinimize
        /// false closes every window instead.
        /// </summary>
        public void ShowDesktop(bool onlyMinimize = true, bool disableToggle = false)
        {
            MinimizeOrCloseAllWindows(onlyMinimize, disableToggle);
        }

        public void MinimizeView(IWindowView windowView)
        {
            try
            {
                windowView.Visibility = ViewStates.Gone;
                InvokeWindowViewMadeInactive(windowView);

                // Clearing ActiveView keeps a later BringWindowToFront from calling BringBack on a
                // window that is already hidden.
                if (ActiveView == windowView)
                    ActiveView = null;
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(TAG, $"MinimizeView. Exception: {ex}");
            }
        }

        public void InvokeWindowViewIconUpdated(IWindowView windowView, string iconFont, string name)
        {
            // Public, unlike the other raisers, so code outside this class can report a changed
            // icon or name for a window.
            WindowViewIconUpdated?.Invoke(this, new WindowViewMetadataEventArgs(windowView, iconFont, name));
        }

        protected void InvokeWindowViewAdded(IWindowView windowView)
        {
            WindowViewAdded?.Invoke(this, new WindowViewEventArgs(windowView));
        }

        protected void InvokeWindowViewRemoved(IWindowView windowView)
        {
            WindowViewRemoved?.Invoke(this, new WindowViewEventArgs(windowView));
        }

        protected void InvokeWindowViewMadeActive(IWindowView windowView)
        {
            WindowViewMadeActive?.Invoke(this, new WindowViewEventArgs(windowView));
        }

        protected void InvokeWindowViewMadeInactive(IWindowView windowView)
        {
            WindowViewMadeInactive?.Invoke(this, new WindowViewEventArgs(windowView));
        }

        /// <summary>
        /// The flag makes repeated calls do nothing. Only the managed reference to the main
        /// activity is released, and the window lists are left as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    MainActivity = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // No finalizer runs after an explicit Dispose, since there is no unmanaged cleanup
            // left to do.
            GC.SuppressFinalize(this);
        }
    }
}

/*
 * Places window views on the launcher desktop and reports how much space they have.
 * CreateNewWindowAsync either inflates, registers and shows a new window, or reuses the one
 * ShouldCreateNewInstance returns and feeds it the new input. RemoveView undoes that registration
 * and clears the active-window references. Both keep windowsList, grouped by window type, in step
 * with the desktop view's children, and both notify listeners through the base class's Invoke
 * methods.
 */
using System;
using System.Threading.Tasks;
using Android.Util;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Services;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    public class WindowsManager : WindowsManagerBase
    {
        private static readonly string TAG = $"TalmeRexWinX_{typeof(WindowsManager).Name}";

        public WindowsManager(MainActivityBase mainActivity) : base(mainActivity)
        {
        }

        /// <summary>
        /// Looked up on every read, so it follows the current layout. Before layout the view's
        /// Width is 0.
        /// </summary>
        public override int DesktopWidth
        {
            get
            {
                var desktop = MainActivity.FindViewById<DesktopView>(Resource.Id.desktopView);

                return desktop.Width;
                
            }
        }

        public override int DesktopHeight
        {
            get
            {
                var desktop = MainActivity.FindViewById<DesktopView>(Resource.Id.desktopView);

                // Only a visible horizontal taskbar takes height. For example, a desktop 1080 high
                // with a horizontal taskbar 48 thick gives 1032, while a hidden or vertical
                // taskbar subtracts 0.
                var taskBarDebitThickness = (MainActivity.LauncherSettings.HideTaskBar || MainActivity.LauncherSettings.IsTaskbarVertical)  ?  0 :  MainActivity.LauncherSettings.TaskbarThickness;

                return desktop.Height - taskBarDebitThickness;
            }
        }

        public override async Task CreateNewWindowAsync(string windowType, string windowId, DesktopAffiliation desktopAffiliation, object input = null)
        {
            try
            {
                BaseUtilities.UpdateDynamicViewsVisibility(MainActivity, null, out _, false);

                IWindowView tempWindow = null;
                if (ShouldCreateNewInstance(windowType, windowId, desktopAffiliation, out tempWindow))
                {
                    // The starting position is read from LauncherSettings per window type.
                    WindowViewLocation windowLocation = MainActivity.LauncherSettings.GetWindowViewLocation(windowType);

                    var newWindow = (WindowsViewLayout)MainActivity.LayoutInflater.Inflate(Resource.Layout.windows_view_median_layout, null);

                    // Added to the list for its window type before the scenario content loads.
                    // This needs windowsList to already hold an entry for windowType.
                    windowsList[windowType].Add(newWindow);

                    newWindow.Initialize(MainActivity, windowType, desktopAffiliation);

                    newWindow.SetLocation(windowLocation, false);

                    var desktop = MainActivity.FindViewById<DesktopView>(Resource.Id.desktopView);
                    // Attached to the desktop before AddScenarioViewAsync runs. Listeners are told
                    // only after the content has been added.
                    desktop.AddView(newWindow);
                    await newWindow.AddScenarioViewAsync(windowType, windowId, input);

                    InvokeWindowViewAdded(newWindow);

                    BringWindowToFront(newWindow);
                }
                else
                {
                    // Reuse path: no second instance is made. The existing window is marked
                    // active, given the new input and raised.
                    InvokeWindowViewMadeActive(tempWindow);

                    // Window instance already created.
                    await tempWindow.ChildWindow.UpdateWindowInputAsync(input); 

                    BringWindowToFront(tempWindow);
                }

            }
            catch(Exception e)
            {
                Log.Error(TAG, $"CreateNewWindowAsync. Exception: {e}");
            }
        }

        /// <summary>
        /// The cast means only WindowsViewLayout instances can be removed. The window leaves its
        /// type's list and the desktop, and listeners are notified before the active-window fields
        /// are cleared. Exceptions are logged.
        /// </summary>
        public override void RemoveView(IWindowView windowsView)
        {
            try
            {
                if (windowsView == null)
                {
                    return;
                }

                var windowsViewLayout = (WindowsViewLayout)windowsView;

                windowsList[windowsViewLayout.WindowType].Remove(windowsViewLayout);

                var desktop = MainActivity.FindViewById<DesktopView>(Resource.Id.desktopView);

                if (desktop != null)
                {
                    desktop.RemoveView(windowsViewLayout);
                }

                InvokeWindowViewRemoved(windowsView);

                // Clears these references so they no longer point at a window that is off the
                // desktop.
                if (ActiveView == windowsViewLayout)
                {
                    ActiveView = null;
                }

                if (ActiveWindowBeforeDoubleTap == windowsViewLayout)
                {
                    ActiveWindowBeforeDoubleTap = null;
                }
                    
                
            }
            catch (Exception e)
            {
                Log.Error(TAG, $"RemoveView2. Exception: {e}");
            }
        }


    }
}

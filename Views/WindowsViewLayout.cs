/*
 * Hosts one child window view inside a movable, resizable frame on the launcher desktop, with a
 * header bar of icon buttons for compress/expand, minimize, close and an options menu. Initialize
 * must run first, because it sets the activity, desktop view, header buttons and event
 * subscriptions that the other members read. Placement goes through SetLocation, which persists a
 * WindowViewLocation and turns a named preset or a free-flow rectangle into start and end points.
 * It uses desktop width, hinge width, taskbar margins and the split-desktop affiliation, then
 * applies the result in TrySetPosition. Drag gestures and the alignment markers feed that same
 * path. CloseView ends in Dispose, which unhooks everything.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using Microsoft.Maui.Storage;
using static System.Math;
using Log = Android.Util.Log;

namespace Com.TalmeRex.Launcher.WinX.Views
{
    /// <summary>
    /// A RelativeLayout that acts as the frame for one IWindow child. It keeps its own rectangle in
    /// StartPosition/EndPosition and mirrors it into X/Y and LayoutParameters.
    /// </summary>
    public class WindowsViewLayout : RelativeLayout, IWindowView
    {
        private static readonly string TAG = $"TalmeRexWinX_{nameof(WindowsViewLayout)}";
        /// <summary>
        /// Marker ids are stored as each RoundedIcon's Tag and as dictionary keys. OnMarkerTouch
        /// switches on them, so each id must stay unique and match its entry in
        /// GetWindowAlignmentDataList.
        /// </summary>
        private const int ResizeMarkerId = 0;
        private const int MoveMarkerId = 1;
        private const int AlignTopLeftId = 2;
        private const int AlignLeftId = 3;
        private const int AlignBottomLeftId = 4;
        private const int AlignBottomId = 5;
        private const int AlignBottomRightId = 6;
        private const int AlignRightId = 7;
        private const int AlignTopRightId = 8;
        private const int AlignTopId = 9;
        private const int AlignCenterId = 10;
        /// <summary>
        /// Set by ConfigureChildViewAsync and cleared in Dispose. ChildWindow casts this same
        /// field, so the child must implement IWindow.
        /// </summary>
        private View childView;
        private CustomFontTextView windowLogo;
        private CustomFontTextView compressExpandButton;
        private CustomFontTextView minimizeButton;
        private CustomFontTextView closeButton;
        private CustomFontTextView optionsButton;
        private LinearLayout windowSpace;
        private DesktopView desktopView;
        /// <summary>
        /// True only when both native-window affinity and split desktop are enabled. It is read
        /// once in Initialize and not refreshed by ReOrientWindow.
        /// </summary>
        private bool useDesktopAffinity;
        /// <summary>
        /// Width of one desktop half when affinity is in use. SetLocation, validation and marker
        /// placement all scale from it, and ReOrientWindow refreshes it.
        /// </summary>
        private int desktopWidth;
        /// <summary>
        /// Raw pointer position from the previous Move event of a drag. It stays null until the
        /// first Move event and is reset on Up, so each drag starts fresh.
        /// </summary>
        private int? oldCurserX;
        private int? oldCurserY;
        /// <summary>
        /// Gesture intent for the current touch sequence. Down (or a marker) sets it, Move acts on
        /// it, and Up resets it to None.
        /// </summary>
        private WindowTouchIntent existingTouchLocation;
        /// <summary>
        /// Marker descriptions and views from the last ShowWindowAlignmentMarkers call. Removal
        /// clears both collections in place, so after a removal they are empty rather than null.
        /// </summary>
        private IList<WindowAlignmentData> windowAlignmentDataList;
        private Dictionary<int, RoundedIcon> markerIdToMarkerViewDictionary;
        private HorizontalScrollView leftSideView;
        private bool isDisposed;
        private int hingeWidth;
        private LinearLayout headerBar;
        /// <summary>
        /// Raised at the end of every SetLocation call and again when a drag ends. Dispose sets it
        /// to null.
        /// </summary>
        public event EventHandler WindowResized;

        public WindowsViewLayout(Context context) : base(context) { }

        public WindowsViewLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WindowsViewLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected WindowsViewLayout(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Point StartPosition { get; private set; }

        public Point EndPosition { get; private set; }

        /// <summary>
        /// Computed from the stored rectangle, not from the laid-out view. MoveOrResize uses
        /// base.Width when it needs the laid-out size.
        /// </summary>
        public int Width => EndPosition.X - StartPosition.X;

        /// <summary>
        /// Vertical extent of the stored rectangle minus a fixed 20. For example, a window spanning
        /// Y 100 to 700 reports 580.
        /// </summary>
        public int Height => EndPosition.Y - StartPosition.Y - 20;

        public string Icon { get; private set; }

        public string Name { get; private set; }

        private WindowViewLocation CurrentLocation { get; set; }

        /// <summary>
        /// Starts as the Default preset, so the first compress toggle has somewhere to return to.
        /// The setter ignores null, so the first SetLocation call, which passes the null
        /// CurrentLocation into it, leaves this default in place.
        /// </summary>
        private WindowViewLocation oldLocation = WindowViewLocation.Default(WindowLocation.Default);
        private WindowViewLocation OldLocation
        {
            get => oldLocation;
            set
            {
                if (value != null)
                {
                    oldLocation = value;
                }
            }
        }

        private MainActivity MainActivity { get; set; }

        public string WindowType { get; private set; }

        /// <summary>
        /// Null while no child has been added, because casting a null reference to an interface
        /// yields null.
        /// </summary>
        public IWindow ChildWindow => (IWindow)this.childView;

        public DesktopAffiliation MyDesktopAffiliation { get; private set; }

        /// <summary>
        /// An empty or null icon keeps the previous Icon, while the name is always replaced. The
        /// manager is notified with the icon argument as passed, not with the retained Icon.
        /// SetWindowTitle relies on this by passing null to change only the title.
        /// </summary>
        public void SetWindowLogo(string icon, string name)
        {
            if (!string.IsNullOrEmpty(icon))
            {
                Icon = icon;
            }
            Name = name;
            windowLogo.Text = Icon + " " + name;
            this.MainActivity.WindowsManagerBase.InvokeWindowViewIconUpdated(this, icon, name);
        }

        /// <summary>
        /// Reorients the window, in preparation for rotation.
        /// </summary>
        public void ReOrientWindow()
        {
            // Keeps the current instance so the second SetLocation below is not skipped by the
            // reference check; passing through a Custom clone first forces the layout to be
            // recomputed with the new desktop width and hinge width. The location that compress
            // and restore return to is put back afterwards, as both calls replace it.
            var oldLocation = CurrentLocation;
            var restoreLocation = OldLocation;
            // SetLocation reads hingeWidth and desktopWidth, so both are refreshed before either
            // relayout call below.
            hingeWidth = this.MainActivity.LauncherSettings.HingeWidth;
            desktopWidth = this.desktopView.GetRealDesktopWidth(this.useDesktopAffinity);
            var updatedlocation = this.CurrentLocation.CloneAndUpdate(WindowLocation.FreeFlow);
            // Both calls use saveLocation true, so each one validates and persists. The second
            // call writes the original location back to settings under WindowType.
            this.SetLocation(updatedlocation);
            this.SetLocation(oldLocation);
            this.OldLocation = restoreLocation;
        }

        /// <summary>
        /// Sets the location on Desktop
        /// </summary>
        private void SetLocation(WindowLocation value)
        {
            // Wraps a bare preset with WindowViewLocation.Default and saves it. Alignment markers
            // use this overload.
            SetLocation(WindowViewLocation.Default(value));
        }

        /// <summary>
        /// Set Location
        /// </summary>
        public void SetLocation(WindowViewLocation value, bool saveLocation = true)
        {
            // Validation only changes FreeFlow locations. The location is persisted per WindowType
            // before the reference check below, so settings are written even when no relayout
            // follows.
            if (saveLocation)
            {
                this.ValidatePositionAndUpdateIfOutOfBound(value);
                this.MainActivity.LauncherSettings.SetWindowViewLocation(this.WindowType, value);
            }

            // Markers are removed on every call, including the early return, so picking a marker
            // or re-applying a location always clears them.
            this.RemoveWindowAlignmentMarkers();
            // This is reference equality, not value equality. A new instance with the same content
            // still passes through and triggers a full relayout and a WindowResized event.
            if (ReferenceEquals(this.CurrentLocation, value))
            {
                return;
            }

            // The location being left is remembered unless it is FullScreenIgnoreSplit. After a
            // maximize across both screens, OldLocation still holds the location from before the
            // maximize.
            if (this.CurrentLocation == null || this.CurrentLocation.WindowLocation != WindowLocation.FullScreenIgnoreSplit)
            {
                this.OldLocation = this.CurrentLocation;
            }

            this.CurrentLocation = value;

            var taskbarThickness = this.desktopView.GetTaskbarThickness();
            // Only a top taskbar pushes windows down. windowHeight then becomes the bottom edge
            // coordinate rather than a height, because it adds that offset.
            var topMargin = this.MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.Top ? taskbarThickness : 0;
            var windowHeight = this.MainActivity.WindowsManagerBase.DesktopHeight + topMargin;
            // A vertical taskbar only adds a side margin when affinity is off or this window sits
            // on the taskbar's side. For example, with affinity on, a Right-affiliated window and
            // a left taskbar, leftMargin is 0.
            var leftMargin = this.MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.LeftVertical && !(this.useDesktopAffinity && MyDesktopAffiliation != DesktopAffiliation.Left) ? taskbarThickness : 0;
            var rightMargin = this.MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.RightVertical && !(this.useDesktopAffinity && MyDesktopAffiliation != DesktopAffiliation.Right) ? taskbarThickness : 0;
            // Right-affiliated windows are shifted past the left desktop and the hinge. For
            // example, desktopWidth 1000 and hinge 40 give an xOffset of 1040.
            var xOffset = this.useDesktopAffinity && MyDesktopAffiliation == DesktopAffiliation.Right ? this.desktopWidth + this.hingeWidth : 0;
            // Default and FreeFlow placements use this copy, which ignores the left taskbar
            // margin.
            var xOffsetNoMargin = xOffset;

            // Folding leftMargin into both values keeps right edges at desktop width minus the
            // right taskbar. For example, with width 1000 and a left taskbar of 60, xOffset is 60
            // and the end X is 60+1000-60=1000.
            rightMargin += leftMargin;
            xOffset += leftMargin;

            if (this.CurrentLocation.WindowLocation == WindowLocation.FullScreenIgnoreSplit)
            {
                // Spans both desktops and the hinge from the origin, ignoring taskbar margins. For
                // example, widths of 1000 and a hinge of 40 give an end X of 2040.
                this.TrySetPosition(new Android.Graphics.Point(0, 0), new Android.Graphics.Point(this.desktopWidth * 2 + this.hingeWidth, windowHeight));
                // FullScreenIgnoreSplit and Center both count as expanded, so the button shows the
                // collapse icon. Every other location shows the expand icon.
                compressExpandButton.Text = this.MainActivity.GetString(Resource.String.icon_collapse);
            }
            else if (this.CurrentLocation.WindowLocation == WindowLocation.Center)
            {
                // Center fills one desktop between the taskbar margins.
                TrySetPosition(new Android.Graphics.Point(xOffset, topMargin), new Android.Graphics.Point(xOffset + this.desktopWidth - rightMargin, windowHeight));
                compressExpandButton.Text = this.MainActivity.GetString(Resource.String.icon_collapse);
            }
            else
            {
                compressExpandButton.Text = this.MainActivity.GetString(Resource.String.icon_expand);
                switch (this.CurrentLocation.WindowLocation)
                {
                    case WindowLocation.Default:
                        // Default is the middle two thirds of the desktop. For example, width
                        // 1200, windowHeight 900 and topMargin 0 give (200,150) to (1000,750).
                        TrySetPosition(new Android.Graphics.Point(xOffsetNoMargin + (this.desktopWidth / 6), topMargin + (windowHeight / 6)), new Android.Graphics.Point(xOffsetNoMargin + (this.desktopWidth * 5 / 6), topMargin + (windowHeight * 5 / 6)));
                        break;
                    case WindowLocation.TopLeft:
                        // Half-width edges land at xOffset + desktopWidth/2 + 1 - leftMargin. With
                        // width 1000 and a left margin of 60 that is 501, so left halves end
                        // exactly where right halves start.
                        TrySetPosition(new Android.Graphics.Point(xOffset, topMargin), new Android.Graphics.Point(xOffset + (this.desktopWidth / 2) + 1 - leftMargin, (windowHeight / 2) + 1));
                        break;
                    case WindowLocation.Top:
                        TrySetPosition(new Android.Graphics.Point(xOffset, topMargin), new Android.Graphics.Point(xOffset + this.desktopWidth - rightMargin, (windowHeight / 2) + 1));
                        break;
                    case WindowLocation.BottomLeft:
                        // Bottom halves start at windowHeight/2 + 1, the same row where top halves
                        // end, so the quarters do not overlap.
                        TrySetPosition(new Android.Graphics.Point(xOffset, (windowHeight / 2) + 1), new Android.Graphics.Point(xOffset + (this.desktopWidth / 2) + 1 - leftMargin, windowHeight));
                        break;
                    case WindowLocation.Bottom:
                        TrySetPosition(new Android.Graphics.Point(xOffset, (windowHeight / 2) + 1), new Android.Graphics.Point(xOffset + this.desktopWidth - rightMargin, windowHeight));
                        break;
                    case WindowLocation.TopRight:
                        TrySetPosition(new Android.Graphics.Point(xOffset + (this.desktopWidth / 2) + 1 - leftMargin, topMargin), new Android.Graphics.Point(xOffset + this.desktopWidth - rightMargin, (windowHeight / 2) + 1));
                        break;
                    case WindowLocation.BottomRight:
                        TrySetPosition(new Android.Graphics.Point(xOffset + (this.desktopWidth / 2) + 1 - leftMargin, (windowHeight / 2) + 1), new Android.Graphics.Point(xOffset + this.desktopWidth - rightMargin, windowHeight));
                        break;
                    case WindowLocation.Left:
                        TrySetPosition(new Android.Graphics.Point(xOffset, topMargin), new Android.Graphics.Point(xOffset + (this.desktopWidth / 2) + 1 - leftMargin, windowHeight));
                        break;
                    case WindowLocation.Right:
                        TrySetPosition(new Android.Graphics.Point(xOffset + (this.desktopWidth / 2) + 1 - leftMargin, topMargin), new Android.Graphics.Point(xOffset + this.desktopWidth - rightMargin, windowHeight));
                        break;
                    case WindowLocation.FreeFlow:
                        // Only the stored start X is shifted by xOffsetNoMargin. The end point is
                        // used as stored.
                        var newStartPosition = new Android.Graphics.Point(xOffsetNoMargin + this.CurrentLocation.StartPosition.X, this.CurrentLocation.StartPosition.Y);
                        var newEndPosition =  new Android.Graphics.Point(this.CurrentLocation.EndPosition.X, this.CurrentLocation.EndPosition.Y);
                        TrySetPosition(newStartPosition, newEndPosition);
                        break;
                    default:
                        // Any other enum value reuses OldLocation's points when both are set.
                        // Otherwise the window stays where it was.
                        if (this.OldLocation.StartPosition != null && this.OldLocation.EndPosition != null)
                        {
                            TrySetPosition(this.OldLocation.StartPosition, this.OldLocation.EndPosition);
                        }
                        break;
                }
            }

            // This runs even when no case applied a position, so listeners are notified after
            // every relayout attempt.
            InvokeResizedEvent();
        }

        internal void SetWindowTitle(string newTitle)
        {
            // Passes a null icon so the current icon is kept and only the title changes.
            this.SetWindowLogo(null, newTitle);
        }

        private void ValidatePositionAndUpdateIfOutOfBound(WindowViewLocation value)
        {
            // Only FreeFlow rectangles are clamped; preset locations are computed later from the
            // desktop size.
            if (value.WindowLocation == WindowLocation.FreeFlow)
            {
                var windowHeight = this.desktopView.GetDesktopHeight();
                // The minimum kept size is one and a half times AppMaxSize, truncated. For
                // example, an AppMaxSize of 100 gives 150.
                int minSizeConsidered = (int)(this.MainActivity.DeviceConstants.AppMaxSize * 1.5);
                var startPosition = value.StartPosition;
                var endPostion = value.EndPosition;
                int startX = Max(0, startPosition.X);
                // On dual screen, when trying to go beyond the desktop width when left-right are split, position them in the L-R half, respectively.
                if (this.useDesktopAffinity && MyDesktopAffiliation == DesktopAffiliation.Right)
                {
                    if (startX > this.desktopWidth)
                    {
                        startX -= this.desktopWidth;
                    }
                    else if (startX > this.desktopWidth / 2)
                    {
                        startX = 0;
                    }
                }
                startPosition.X = startX;
                startPosition.Y = Max(0, startPosition.Y);

                // The start is pulled back so that at least minSizeConsidered remains before the
                // desktop's right and bottom edges. For example, width 1000 and a minimum of 150
                // turn a start X of 950 into 850.
                startPosition.X = Min(startPosition.X, this.desktopWidth - minSizeConsidered);
                startPosition.Y = Min(startPosition.Y, windowHeight - minSizeConsidered);

                // The end is pushed out to at least the minimum size past the start, so a
                // rectangle never collapses below that size. The points are changed in place and
                // then assigned back.
                endPostion.X = Max(startPosition.X + minSizeConsidered, endPostion.X);
                endPostion.Y = Max(startPosition.Y + minSizeConsidered, endPostion.Y);

                value.StartPosition = startPosition;
                value.EndPosition = endPostion;
            }
        }

        /// <summary>
        /// Returns false and changes nothing when either point is null. Otherwise it stores the
        /// points, sizes the view to their difference, and places it with SetX/SetY.
        /// </summary>
        public bool TrySetPosition(Point startPosition, Point endPosition)
        {
            if (startPosition != null && endPosition != null)
            {
                this.StartPosition = startPosition ?? throw new ArgumentNullException(nameof(startPosition));
                this.EndPosition = endPosition ?? throw new ArgumentNullException(nameof(endPosition));
                var width = endPosition.X - startPosition.X;
                var height = endPosition.Y - startPosition.Y;
                var layoutParams = new LayoutParams(width, height);
                // Anchoring to the parent's top-left makes the SetX/SetY values absolute offsets
                // within the parent.
                layoutParams.AddRule(LayoutRules.AlignParentLeft);
                layoutParams.AddRule(LayoutRules.AlignParentTop);
                this.SetX(startPosition.X);
                this.SetY(startPosition.Y);
                LayoutParameters = layoutParams;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Must run before any other call, since MainActivity, desktopView, the header views and
        /// the settings-derived fields are all assigned here. The FindViewById calls expect the
        /// header layout to be inflated into this view already.
        /// </summary>
        public void Initialize(MainActivityBase mainActivity, string windowType, DesktopAffiliation affiliation)
        {
            Log.Info(TAG, "Inside Initialize");
            this.MainActivity = (MainActivity)mainActivity;
            this.desktopView = this.MainActivity.FindViewById<DesktopView>(Resource.Id.desktopView);
            this.useDesktopAffinity = this.MainActivity.LauncherSettings.UseDesktopAffinityForNativeWindows && this.MainActivity.LauncherSettings.SplitDesktopView;
            this.hingeWidth = this.MainActivity.LauncherSettings.HingeWidth;
            this.desktopWidth = this.desktopView.GetRealDesktopWidth(useDesktopAffinity);
            this.MyDesktopAffiliation = affiliation;

            // An unspecified affiliation is resolved from whichever desktop half was touched last,
            // so a new window opens on the side the user was using.
            if (MyDesktopAffiliation == DesktopAffiliation.None)
            {
                MyDesktopAffiliation = this.desktopView.WasLeftDesktopTouchedLast ? DesktopAffiliation.Left : DesktopAffiliation.Right;
            }

            this.WindowType = windowType;

            headerBar = FindViewById<LinearLayout>(Resource.Id.native_header_bar);
            windowSpace = FindViewById<LinearLayout>(Resource.Id.window_space);
            windowLogo = FindViewById<CustomFontTextView>(Resource.Id.window_logo);
            compressExpandButton = FindViewById<CustomFontTextView>(Resource.Id.expand_compress_button);
            minimizeButton = FindViewById<CustomFontTextView>(Resource.Id.minimize_button);
            closeButton = FindViewById<CustomFontTextView>(Resource.Id.close_button);
            optionsButton = FindViewById<CustomFontTextView>(Resource.Id.options_button);

            BaseUtilities.ConfigureAsyncButtonHandlers(compressExpandButton, new EventHandler(this.OnCompressExpandButtonClick));
            BaseUtilities.ConfigureAsyncButtonHandlers(closeButton, new EventHandler(this.OnCloseButtonClick));
            BaseUtilities.ConfigureAsyncButtonHandlers(this.minimizeButton, new EventHandler(this.OnMinimizeButtonClickAsync));
            BaseUtilities.ConfigureAsyncButtonHandlers(this.optionsButton, new EventHandler(this.OnOptionsButtonClickAsync));

            this.leftSideView = FindViewById<HorizontalScrollView>(Resource.Id.left_side_view);

            // Applies the current background once now. The subscriptions registered next reapply
            // it on later setting changes.
            this.WinXSettingsChanged();
            RegisterOrUnregisterEvents(true);
        }

        public void HideHeaderBar()
        {
            // Gone rather than Invisible, so the header bar also gives up its layout space.
            this.headerBar.Visibility = ViewStates.Gone;
        }

        public void ShowHeaderBar()
        {
            this.headerBar.Visibility = ViewStates.Visible;
        }

        private async Task KeyboardService_BackKeyPressedAsync(object sender, EventArgs e)
        {
            var windowsManager = this.MainActivity.WindowsManagerBase;
            // Only the frontmost, non-minimized window reacts to the back key, so one press
            // affects one window.
            if (windowsManager.IsActiveView(this) && !windowsManager.IsViewMinimized(this))
            {
                // The child gets the first chance to handle back. If it reports nothing done, the
                // whole window is closed.
                var performedBackButtonAction = await this.ChildWindow.TryToActOnBackbuttonPressAsync();
                if (!performedBackButtonAction)
                {
                    this.OnCloseButtonClick(null, null);
                }
            }
        }

        /// <summary>
        /// The optional parameters let this serve both as a direct call and as an EventHandler for
        /// the three settings events.
        /// </summary>
        private void WinXSettingsChanged(object sender = null, EventArgs e = null)
        {
            // Legacy Windows 10 mode uses square corners (radius 0); other modes use WideRadius.
            var roundedRadiusToSet = this.MainActivity.LauncherSettings.IsLegacyWindows10Mode ? 0 : this.MainActivity.DeviceConstants.WideRadius;
            BaseUtilities.SetRoundedViewColorAndRadius(this, ThemeUtilities.WindowColor, roundedRadiusToSet, ThemeUtilities.OutlineColor1);
        }

        private void WindowsViewLayout_Touch(object sender, TouchEventArgs e)
        {
            this.OnTouch(e);
        }

        /// <summary>
        /// The resize-marker flag only stops the header-move intent from being set on Down. The
        /// intent itself was already chosen by OnMarkerTouch.
        /// </summary>
        private void OnTouchResizeMarker(object sender, TouchEventArgs e)
        {
            this.OnTouch(e, true);
        }

        private void OnTouch(TouchEventArgs e, bool resizeMarkersTouched = false)
        {
            try
            {
                // Down starts a header drag only when free movement is allowed and the raw Y
                // exceeds MinDistanceToTriggerMove. Any Down also refreshes dynamic views and
                // raises this window in the manager.
                if (e.Event.Action == MotionEventActions.Down)
                {
                    var rawX = (int)e.Event.RawX;
                    var rawY = (int)e.Event.RawY;
                    if (!resizeMarkersTouched && !this.MainActivity.LauncherSettings.DoNotMoveWindowsFreely && rawY > this.MainActivity.DeviceConstants.MinDistanceToTriggerMove)
                    {
                        this.existingTouchLocation = WindowTouchIntent.Move;
                    }

                    BaseUtilities.UpdateDynamicViewsVisibility(this.MainActivity, null, out _, false);
                    this.MainActivity.WindowsManagerBase.BringWindowToFront(this);
                }
                else if (e.Event.Action == MotionEventActions.Move)
                {
                    if (this.existingTouchLocation != WindowTouchIntent.None)
                    {
                        this.MoveOrResize((int)e.Event.RawX, (int)e.Event.RawY);
                    }

                    // Markers are removed on every Move event, so starting a drag hides any
                    // alignment markers that were shown.
                    this.RemoveWindowAlignmentMarkers();
                }
                else if (e.Event.Action == MotionEventActions.Up)
                {
                    if (this.existingTouchLocation != WindowTouchIntent.None)
                    {
                        // The dragged rectangle is saved as FreeFlow, which runs it through
                        // validation and may clamp it. SetLocation already raises WindowResized,
                        // so listeners get it twice on this path.
                        this.SetLocation(new WindowViewLocation { WindowLocation = WindowLocation.FreeFlow, StartPosition = this.StartPosition, EndPosition = this.EndPosition });
                        this.InvokeResizedEvent();
                    }
                    // A plain tap (intent None) still comes through here, so it raises the window
                    // and restores full-color buttons.
                    this.BringToFront();
                    this.oldCurserX = null;
                    this.oldCurserY = null;
                    this.existingTouchLocation = WindowTouchIntent.None;
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"OnTouch. Exception: {ex}");
            }
        }

        private void RemoveWindowAlignmentMarkers()
        {
            // Passes the field collections, which the overload empties in place.
            this.RemoveWindowAlignmentMarkers(this.windowAlignmentDataList, this.markerIdToMarkerViewDictionary);
        }

        private void OnMarkerTouch(object sender, TouchEventArgs e)
        {
            var markerIcon = sender as RoundedIcon;
            if (markerIcon != null)
            {
                // Tag holds the boxed marker id set in ShowWindowAlignmentMarkers.
                var markerIconId = (int)markerIcon.Tag;
                switch (markerIconId)
                {
                    // The move and resize markers set the intent on Down and forward every event
                    // to OnTouch. The same Move and Up handling used for header drags then moves
                    // or resizes the window and saves it.
                    case MoveMarkerId:
                        if (e.Event.Action == MotionEventActions.Down)
                        {
                            this.existingTouchLocation = WindowTouchIntent.Move;
                        }
                        this.OnTouchResizeMarker(sender, e);
                        break;
                    case ResizeMarkerId:
                        if (e.Event.Action == MotionEventActions.Down)
                        {
                            this.existingTouchLocation = WindowTouchIntent.Resize;
                        }
                        this.OnTouchResizeMarker(sender, e);
                        break;
                    // Alignment markers act only on Down. SetLocation saves the preset and removes
                    // all markers, including the one touched.
                    case AlignTopLeftId:
                        if (e.Event.Action == MotionEventActions.Down)
                        {
                            this.SetLocation(WindowLocation.TopLeft);
                        }
                        break;
                    case AlignLeftId:
                        if (e.Event.Action == MotionEventActions.Down)
                        {
                            this.SetLocation(WindowLocation.Left);
                        }
                        break;
                    case AlignBottomLeftId:
                        if (e.Event.Action == MotionEventActions.Down)
                        {
                            this.SetLocation(WindowLocation.BottomLeft);
                        }
                        break;
                    case AlignBottomId:
                        if (e.Event.Action == MotionEventActions.Down)
                        {
                            this.SetLocation(WindowLocation.Bottom);
                        }
                        break;
                    case AlignBottomRightId:
                        if (e.Event.Action == MotionEventActions.Down)
                        {
                            this.SetLocation(WindowLocation.BottomRight);
                        }
                        break;
                    case AlignRightId:
                        if (e.Event.Action == MotionEventActions.Down)
                        {
                            this.SetLocation(WindowLocation.Right);
                        }
                        break;
                    case AlignTopRightId:
                        if (e.Event.Action == MotionEventActions.Down)
                        {
                            this.SetLocation(WindowLocation.TopRight);
                        }
                        break;
                    case AlignTopId:
                        if (e.Event.Action == MotionEventActions.Down)
                        {
                            this.SetLocation(WindowLocation.Top);
                        }
                        break;
                    // The center marker applies Default, the middle two thirds of the desktop, not
                    // the Center preset.
                    case AlignCenterId:
                        if (e.Event.Action == MotionEventActions.Down)
                        {
                            this.SetLocation(WindowLocation.Default);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void MoveOrResize(int newX, int newY)
        {
            switch (this.existingTouchLocation)
            {
                // The first Move event only records the pointer. Each later one shifts by the
                // pointer delta while keeping the laid-out size. For example, a pointer moving
                // from 400 to 430 with StartPosition.X at 100 gives 130.
                case WindowTouchIntent.Move:
                    var currentCursorX = newX;
                    var currentCursorY = newY;
                    if (this.oldCurserX.HasValue && this.oldCurserY.HasValue)
                    {
                        var startX = newX - this.oldCurserX.Value + this.StartPosition.X;
                        var startY = newY - this.oldCurserY.Value + this.StartPosition.Y;

                        TrySetPosition(new Android.Graphics.Point(startX, startY), new Android.Graphics.Point(startX + base.Width, startY + base.Height));
                    }

                    this.oldCurserX = currentCursorX;
                    this.oldCurserY = currentCursorY;
                    break;
                case WindowTouchIntent.Resize:
                    // Resizing keeps the start corner and puts the end corner at the pointer's raw
                    // coordinates. No clamping happens until Up saves the result.
                    TrySetPosition(this.StartPosition, new Point(newX, newY));
                    break;
                default:
                    break;
            }
        }

        public override void BringToFront()
        {
            // Being frontmost draws the header controls in the full text color. BringBack switches
            // them to the dull contrast color.
            base.BringToFront();
            this.ChangeButtonsFocusColor(true);
        }

        private void ChangeButtonsFocusColor(bool bringToFront)
        {
            var buttonColor = bringToFront ? ThemeUtilities.MyTextColor : ThemeUtilities.MyDullTextContrastColor;
            optionsButton.SetTextColor(buttonColor);
            windowLogo.SetTextColor(buttonColor);
            closeButton.SetTextColor(buttonColor);
            compressExpandButton.SetTextColor(buttonColor);
            minimizeButton.SetTextColor(buttonColor);
            windowLogo.SetTextColor(buttonColor);
        }

        public async Task AddScenarioViewAsync(string childViewType, string windowId, object input)
        {
            // An unrecognized type falls through and adds no child, leaving childView null. All
            // built-in icons are tinted with the same color.
            var windowTitle = string.Empty;
            var color = "#FF2800";
            switch (childViewType)
            {
                case "Personalize":
                    var personalizeView = new PersonalizeView(this.MainActivity);
                    windowTitle = this.MainActivity.GetString(Resource.String.windowTitle_personalize);
                    var icon = BaseUtilities.UpdateIconWithColor(Resource.String.icon_personalize, color);
                    await ConfigureChildViewAsync(personalizeView, windowTitle, icon, windowId, input);
                    break;
                case "HelpPage":
                    var helpPageView = new HelpPageView(this.MainActivity);
                    windowTitle = this.MainActivity.GetString(Resource.String.windowTitle_helpPage);
                    var helpIcon = BaseUtilities.UpdateIconWithColor(Resource.String.icon_help, color);
                    await ConfigureChildViewAsync(helpPageView, windowTitle, helpIcon, windowId, input);
                    break;
                // Folder and image windows pass an empty title.
                case "FolderView":
                    var folderView = new FolderView(this.MainActivity);
                    await ConfigureChildViewAsync(folderView, windowTitle, this.MainActivity.LauncherSettings.FolderOpenIcon, windowId, input);
                    break;
                case "ImageViewer":
                    var imageViewerView = new MediaViewer(this.MainActivity);
                    var imageViewerIcon = BaseUtilities.UpdateIconWithColor(Resource.String.icon_image, color);
                    await ConfigureChildViewAsync(imageViewerView, windowTitle, imageViewerIcon, windowId, input);
                    break;
                default:
                    break;
            }
        }

        private async Task ConfigureChildViewAsync(IWindow childView, string windowTitle, string icon, string windowId, object input)
        {
            // The child is attached and stored before its initialization, so it is already in the
            // view tree and reachable through ChildWindow when InitializeWindowAsync runs with
            // this frame as host.
            this.windowSpace.AddView((View)childView);
            this.childView = (View)childView;
            this.SetWindowLogo(icon, windowTitle);
            await childView.InitializeWindowAsync(this, windowId, input);
        }

        public void BringBack()
        {
            // With no child yet, nothing happens and the header colors stay as they are.
            if (this.childView != null)
            {
                this.ChildWindow.OnMoveBackOrMinimizeShell();
                this.ChangeButtonsFocusColor(false);
            }
        }

        private void InvokeResizedEvent()
        {
            WindowResized?.Invoke(this, new EventArgs());
        }

        private async void OnCompressExpandButtonClick(object sender, EventArgs e)
        {
            try
            {
                // Disposal is checked before and after the press effect, because the window can be
                // closed while the effect is awaited.
                if (isDisposed)
                {
                    return;
                }

                var button = ((View)sender);
                await BaseUtilities.ShowPressEffectAsync(button);

                if (isDisposed)
                {
                    return;
                }

                // OldLocation is copied before SetLocation replaces it with the location being
                // left. For example, going from Center back to a FreeFlow location would otherwise
                // lose those points.
                var oldLocation = this.OldLocation.Clone();
                this.MainActivity.WindowsManagerBase.BringWindowToFront(this);
                // Acts as a toggle: any location other than Center goes to Center, and Center goes
                // back to OldLocation. From FullScreenIgnoreSplit this leads to Center.
                this.SetLocation(this.CurrentLocation.WindowLocation != WindowLocation.Center ? WindowViewLocation.Default(WindowLocation.Center) : this.OldLocation);
                if (this.CurrentLocation.WindowLocation == WindowLocation.FreeFlow)
                {
                    // Restored FreeFlow points are applied again directly, without the
                    // xOffsetNoMargin shift and the validation that SetLocation applies.
                    this.TrySetPosition(oldLocation.StartPosition, oldLocation.EndPosition);
                }
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"OnCompressExpandButtonClick. Exception: {ex}");
            }
        }

        public bool MaximizeView()
        {
            // Without split-plus-affinity, maximizing means the Center preset, and the return
            // value tells whether a change was started. The toggle awaits the press effect first,
            // so the location may change after this returns.
            if (!this.MainActivity.LauncherSettings.SplitDesktopView || !this.MainActivity.LauncherSettings.UseDesktopAffinityForNativeWindows)
            {
                if (this.CurrentLocation.WindowLocation != WindowLocation.Center)
                {
                    this.OnCompressExpandButtonClick(null, null);
                    return true;
                }
                return false;
            }

            // With split and affinity on, the window spans both screens. The result is true even
            // if the relayout threw and was logged; only a disposed window returns false.
            try
            {
                if (isDisposed)
                {
                    return false;
                }
                
                this.MainActivity.WindowsManagerBase.BringWindowToFront(this);
                var targetLocation = WindowViewLocation.Default(WindowLocation.FullScreenIgnoreSplit);
                this.SetLocation(targetLocation);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"MaximizeView. Exception: {ex}");
            }
            return true;
        }

        public void CompressView()
        {
            Log.Info(TAG, $"Window location: {this.CurrentLocation.WindowLocation}");
            // Runs the same toggle as the header button, so the outcome depends on the current
            // location: Center returns to OldLocation, and anything else goes to Center.
            this.OnCompressExpandButtonClick(null, null);
        }

        private async void OnCloseButtonClick(object sender, EventArgs e)
        {
            var button = ((View)sender);
            // The press effect finishes before closing, so it plays on a view that is still
            // attached.
            await BaseUtilities.ShowPressEffectAsync(button);

            this.CloseView();
        }

        public void CloseView()
        {
            // The order matters. The child is hidden, the frame leaves the manager, markers are
            // removed from the desktop, the child is told it closed, and only then does Dispose
            // null the references these steps use.
            try
            {
                if (this.childView != null)
                {
                    this.childView.Visibility = ViewStates.Gone;
                }
                this.MainActivity.WindowsManagerBase.RemoveView(this);
                this.RemoveWindowAlignmentMarkers();
                this.ChildWindow?.OnViewClosed();

                this.Dispose();
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"CloseView. Exception: {ex}");
            }
        }

        private async void OnMinimizeButtonClickAsync(object sender, EventArgs e)
        {
            try
            {
                // Minimizing hands the frame to the manager first and then notifies the child,
                // just as BringBack does when a window loses focus.
                if (isDisposed)
                {
                    return;
                }
                var button = ((View)sender);
                await BaseUtilities.ShowPressEffectAsync(button);

                if (isDisposed)
                {
                    return;
                }
                this.MainActivity.WindowsManagerBase.MinimizeView(this);
                this.ChildWindow.OnMoveBackOrMinimizeShell();
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"OnMinimizeButtonClickAsync. Exception: {ex}");
            }
        }

        private async void OnOptionsButtonClickAsync(object sender, EventArgs e)
        {
            try
            {
                if (isDisposed)
                {
                    return;
                }
                var button = ((View)sender);
                await BaseUtilities.ShowPressEffectAsync(button);

                if (isDisposed)
                {
                    return;
                }
                this.MainActivity.WindowsManagerBase.BringWindowToFront(this);
                // A new menu is built on each press, anchored to the options button, so its item
                // visibility always reflects the current location.
                var menu = new IconizedMenu(this.MainActivity, this.optionsButton);
                menu.SetMenuItemClickedEventHandler(this.Menu_MenuItemClick);
                menu.Inflate(Resource.Menu.windows_menu);
                this.DisablePopupMenuItemBasedOnCurrentLocation(menu);
                menu.Show();
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed.
                Log.Error(TAG, $"CloseView. Exception: {ex}");
            }
        }

        private void DisablePopupMenuItemBasedOnCurrentLocation(IconizedMenu menu)
        {
            // Expand is hidden by default and compress shown. Only when the window is at Center
            // are they swapped, so one toggle item is visible at a time.
            menu.HideMenuItem(Resource.Id.popup_expand);
            var currentLocation = this.CurrentLocation.WindowLocation;
            switch (currentLocation)
            {
                case WindowLocation.Center:
                    menu.HideMenuItem(Resource.Id.popup_compress);
                    menu.UnhideMenuItem(Resource.Id.popup_expand);
                    break;
                default:
                    break;
            }
        }

        private void Menu_MenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // The menu reports the clicked item control as sender. Any error, including a
                // failed cast, is swallowed.
                var menuItemSelected = (PopupMenuItemControl)sender;
                switch (menuItemSelected.ItemId)
                {
                    case Resource.Id.popup_align:
                        this.ShowWindowAlignmentMarkers();
                        break;
                    case Resource.Id.popup_minimize:
                        this.OnMinimizeButtonClickAsync(null, null);
                        break;
                    case Resource.Id.popup_compress:
                    case Resource.Id.popup_expand:
                        this.OnCompressExpandButtonClick(null, null);
                        break;
                    case Resource.Id.popup_personalize:
                        // Opens a separate Personalize window on the same desktop side. The
                        // returned task is not awaited.
                        this.MainActivity.WindowsManagerBase.CreateNewWindowAsync("Personalize", "Personalize", this.MyDesktopAffiliation, 9);
                        break;
                    case Resource.Id.popup_close:
                        this.OnCloseButtonClick(null, null);
                        break;
                    default:
                        break;
                }
            }
            catch
            {
                // supress crash
            }
        }

        /// <summary>
        /// Gets the data list that is align markers
        /// </summary>
        private IList<WindowAlignmentData> GetWindowAlignmentDataList()
        {
            // Marker coordinates use the taskbar margins only for the left and right x positions;
            // vertical positions ignore a top taskbar.
            var taskbarThickness = this.desktopView.GetTaskbarThickness();
            var leftMargin = this.MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.LeftVertical ? taskbarThickness : 0;
            var rightMargin = this.MainActivity.LauncherSettings.CurrentTaskbarPosition == TaskbarPosition.RightVertical ? taskbarThickness : 0;

            // Subtracting ButtonSize keeps the bottom row of markers inside the desktop.
            var windowHeight = this.desktopView.GetDesktopHeight() - this.MainActivity.DeviceConstants.ButtonSize;
            var leftPositionX = this.useDesktopAffinity && this.MyDesktopAffiliation == DesktopAffiliation.Right ? this.desktopWidth + this.hingeWidth : leftMargin;
            // Used with AlignParentRight, so negative values move markers left from the parent's
            // right edge. A Left-affiliated window under affinity is pulled back by a full desktop
            // and the hinge.
            var rightPositionX = !(this.useDesktopAffinity && this.MyDesktopAffiliation != DesktopAffiliation.Right) ? -rightMargin : -this.desktopWidth - this.hingeWidth;
            // For example, width 1000 and hinge 40 place center markers at X 1540 on the right
            // desktop and at X 460 otherwise.
            var centerPositionX = this.useDesktopAffinity && this.MyDesktopAffiliation == DesktopAffiliation.Right ? this.desktopWidth * 3 / 2 + this.hingeWidth : (this.desktopWidth / 2) - this.hingeWidth;
            return new List<WindowAlignmentData>()
            {
                //Custom position ->
                new WindowAlignmentData
                {
                    // The move and resize markers are children of this window; the rest go on the
                    // desktop. Each entry's WindowLocation only decides which markers are skipped
                    // as current. The action on touch comes from Id, so BottomRight and TopRight
                    // are skipped when the window is at Bottom or Top.
                    Id = ResizeMarkerId,
                    LayoutRules = new global::Android.Widget.LayoutRules[] {global::Android.Widget.LayoutRules.AlignParentRight, global::Android.Widget.LayoutRules.AlignParentBottom},
                    Parent = this,
                    Position = new Point(0, 0),
                    TextIconResource = Resource.String.icon_resizeWindowMarker,
                    BackGroundColor = global::Android.Graphics.Color.Red,
                    WindowLocation = WindowLocation.FreeFlow
                },
                new WindowAlignmentData
                {
                    Id = MoveMarkerId,
                    LayoutRules = new global::Android.Widget.LayoutRules[] { global::Android.Widget.LayoutRules.AlignParentLeft, global::Android.Widget.LayoutRules.AlignParentTop },
                    Parent = this,
                    Position = new Point(GetMoveMarkerPositionToSet(), 0),
                    TextIconResource = Resource.String.icon_move,
                    BackGroundColor = global::Android.Graphics.Color.Red,
                    WindowLocation = WindowLocation.FreeFlow
                },
                // Top 10% left corner ->
                new WindowAlignmentData
                {
                    Id = AlignTopLeftId,
                    LayoutRules = new global::Android.Widget.LayoutRules[] { global::Android.Widget.LayoutRules.AlignParentLeft, global::Android.Widget.LayoutRules.AlignParentTop },
                    Parent = this.desktopView,
                    Position = new Point(leftPositionX, 0),
                    TextIconResource = Resource.String.icon_alignTopLeft,
                    BackGroundColor = global::Android.Graphics.Color.Black,
                    WindowLocation = WindowLocation.TopLeft
                },
                // Top half left corner ->
                new WindowAlignmentData
                {
                    Id = AlignLeftId,
                    LayoutRules = new global::Android.Widget.LayoutRules[] { global::Android.Widget.LayoutRules.AlignParentLeft, global::Android.Widget.LayoutRules.AlignParentTop },
                    Parent = this.desktopView,
                    Position = new Point(leftPositionX, windowHeight / 2),
                    TextIconResource = Resource.String.icon_alignLeft,
                    BackGroundColor = global::Android.Graphics.Color.Black,
                    WindowLocation = WindowLocation.Left
                },
                // Bottom Left corner ->
                new WindowAlignmentData
                {
                    Id = AlignBottomLeftId,
                    LayoutRules = new global::Android.Widget.LayoutRules[] { global::Android.Widget.LayoutRules.AlignParentLeft, global::Android.Widget.LayoutRules.AlignParentTop },
                    Parent = this.desktopView ,
                    Position = new Point(leftPositionX, windowHeight),
                    TextIconResource = Resource.String.icon_alignBottomLeft,
                    BackGroundColor = global::Android.Graphics.Color.Black,
                    WindowLocation = WindowLocation.BottomLeft
                },
                // Bottom Split left ->
                new WindowAlignmentData
                {
                    Id = AlignBottomId,
                    LayoutRules = new global::Android.Widget.LayoutRules[] { global::Android.Widget.LayoutRules.AlignParentLeft, global::Android.Widget.LayoutRules.AlignParentTop },
                    Parent = this.desktopView ,
                    Position = new Point(centerPositionX, windowHeight),
                    TextIconResource = Resource.String.icon_alignBottom,
                    BackGroundColor = global::Android.Graphics.Color.Black,
                    WindowLocation = WindowLocation.Bottom
                },
                // Bottom right corner ->
                new WindowAlignmentData
                {
                    Id = AlignBottomRightId,
                    LayoutRules = new global::Android.Widget.LayoutRules[] { global::Android.Widget.LayoutRules.AlignParentRight, global::Android.Widget.LayoutRules.AlignParentTop },
                    Parent = this.desktopView,
                    Position = new Point(rightPositionX, windowHeight),
                    TextIconResource = Resource.String.icon_alignBottomRight,
                    BackGroundColor = global::Android.Graphics.Color.Black,
                    WindowLocation = WindowLocation.Bottom
                },
                // Top half right corner ->
                new WindowAlignmentData
                {
                    Id = AlignRightId,
                    LayoutRules = new global::Android.Widget.LayoutRules[] { global::Android.Widget.LayoutRules.AlignParentRight, global::Android.Widget.LayoutRules.AlignParentTop },
                    Parent = this.desktopView,
                    Position = new Point(rightPositionX, windowHeight / 2),
                    TextIconResource = Resource.String.icon_alignRight,
                    BackGroundColor = global::Android.Graphics.Color.Black,
                    WindowLocation = WindowLocation.Right
                },
                // Top 10% right corner ->
                new WindowAlignmentData
                {
                    Id = AlignTopRightId,
                    LayoutRules = new global::Android.Widget.LayoutRules[] { global::Android.Widget.LayoutRules.AlignParentRight, global::Android.Widget.LayoutRules.AlignParentTop },
                    Parent = this.desktopView,
                    Position = new Point(rightPositionX, 0),
                    TextIconResource = Resource.String.icon_alignTopRight,
                    BackGroundColor = global::Android.Graphics.Color.Black,
                    WindowLocation = WindowLocation.Top
                },
                // Top Split right corner ->
                new WindowAlignmentData
                {
                    Id = AlignTopId,
                    LayoutRules = new global::Android.Widget.LayoutRules[] { global::Android.Widget.LayoutRules.AlignParentLeft, global::Android.Widget.LayoutRules.AlignParentTop },
                    Parent = this.desktopView,
                    Position = new Point(centerPositionX, 0),
                    TextIconResource = Resource.String.icon_alignTop,
                    BackGroundColor = global::Android.Graphics.Color.Black,
                    WindowLocation = WindowLocation.Top
                },
                // Center fixed ->
                new WindowAlignmentData
                {
                    Id = AlignCenterId,
                    LayoutRules = new global::Android.Widget.LayoutRules[] { global::Android.Widget.LayoutRules.AlignParentLeft, global::Android.Widget.LayoutRules.AlignParentTop },
                    Parent = this.desktopView,
                    Position = new Point(centerPositionX, windowHeight / 2),
                    TextIconResource = Resource.String.icon_collapse,
                    BackGroundColor = global::Android.Graphics.Color.Black,
                    WindowLocation = WindowLocation.Default
                }
            };
        }

        private int GetMoveMarkerPositionToSet()
        {
            // Centers the move marker on the window's stored width. For example, Width 800 and
            // ButtonSize 48 give 376.
            return (this.Width - this.MainActivity.DeviceConstants.ButtonSize) / 2;
        }

        /// <summary>
        /// Place's the markers on the desktop to show window alignment available to user
        /// </summary>
        private void ShowWindowAlignmentMarkers()
        {
            try
            {
                // Clearing first keeps repeated Align choices from stacking duplicate markers.
                this.RemoveWindowAlignmentMarkers();
                this.windowAlignmentDataList = this.GetWindowAlignmentDataList();
                this.markerIdToMarkerViewDictionary = new Dictionary<int, RoundedIcon>();
                foreach (var currentItem in this.windowAlignmentDataList)
                {
                    // The marker for the preset already in use is not shown. FreeFlow windows get
                    // every marker, since no preset matches them.
                    if (this.CurrentLocation.WindowLocation != WindowLocation.FreeFlow && this.CurrentLocation.WindowLocation == currentItem.WindowLocation)
                    {
                        continue;
                    }

                    var markerIcon = new RoundedIcon(this.MainActivity) { ButtonIcon = this.MainActivity.GetString(currentItem.TextIconResource), Tag = currentItem.Id };
                    markerIcon.Touch += this.OnMarkerTouch;
                    // The icon is added before its LayoutParameters are read, because the
                    // parameters it casts and updates come from being added to the parent.
                    currentItem.Parent.AddView(markerIcon);
                    markerIcon.SetX(currentItem.Position.X);
                    markerIcon.SetY(currentItem.Position.Y);
                    markerIcon.SetRoundedBackgroundColor(currentItem.BackGroundColor);

                    var layoutParams = (LayoutParams)markerIcon.LayoutParameters;
                    foreach (var alignToItem in currentItem.LayoutRules)
                    {
                        layoutParams.AddRule(alignToItem);
                    }
                    // Keyed by marker id, so each id in the data list must be unique.
                    this.markerIdToMarkerViewDictionary.Add(currentItem.Id, markerIcon);
                }
            }
            catch
            {
                // do nothing, no crash
            }
        }

        /// <summary>
        /// Removes the markers the resides the container that was inflated by ShowWindowAlignmentMarkers(). Also disposes the markers
        /// and clears the lists so that they may not be reused.
        /// </summary>
        private void RemoveWindowAlignmentMarkers(IList<WindowAlignmentData> windowAlignmentDataList, Dictionary<int, RoundedIcon> markerIdToMarkerViewDictionary)
        {
            // Does nothing before the first ShowWindowAlignmentMarkers call, when both fields are
            // still null.
            if (windowAlignmentDataList != null && markerIdToMarkerViewDictionary != null)
            {
                foreach (var currentWindowAlignmentData in windowAlignmentDataList)
                {
                    RoundedIcon markerView;
                    if (markerIdToMarkerViewDictionary.TryGetValue(currentWindowAlignmentData.Id, out markerView))
                    {
                        // Each marker is unhooked, taken out of the parent recorded in its data
                        // entry, and disposed. Both collections are then cleared so the same views
                        // are never removed twice.
                        markerView.Touch -= this.OnMarkerTouch;
                        currentWindowAlignmentData.Parent.RemoveView(markerView);
                        markerView.Dispose();
                    }
                }
                markerIdToMarkerViewDictionary.Clear();
                windowAlignmentDataList.Clear();
            }
        }

        private void RegisterOrUnregisterEvents(bool register)
        {
            try
            {
                // Does nothing once MainActivity is null, so Dispose must unregister before it
                // clears that reference. Errors are swallowed.
                if (this.MainActivity != null)
                {
                    if (register)
                    {
                        this.MainActivity.LauncherSettings.TransparencyChanged += this.WinXSettingsChanged;
                        this.MainActivity.LauncherSettings.ThemeColorChanged += this.WinXSettingsChanged;
                        this.MainActivity.LauncherSettings.LauncherStyleChanged += this.WinXSettingsChanged;
                        this.MainActivity.KeyboardService.BackKeyPressedAsync += this.KeyboardService_BackKeyPressedAsync;
                        // Touches on the left side view and on the frame itself both go to the
                        // same OnTouch handling, so either one can start a header drag.
                        this.leftSideView.Touch += this.WindowsViewLayout_Touch;
                        this.Touch += this.WindowsViewLayout_Touch;
                    }
                    else
                    {
                        this.MainActivity.LauncherSettings.TransparencyChanged -= this.WinXSettingsChanged;
                        this.MainActivity.LauncherSettings.ThemeColorChanged -= this.WinXSettingsChanged;
                        this.MainActivity.LauncherSettings.LauncherStyleChanged -= this.WinXSettingsChanged;
                        this.MainActivity.KeyboardService.BackKeyPressedAsync -= this.KeyboardService_BackKeyPressedAsync;
                        this.leftSideView.Touch -= this.WindowsViewLayout_Touch;
                        this.Touch -= this.WindowsViewLayout_Touch;
                    }
                }
            }
            catch
            {
                // Do nothing, don't crash
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The guard makes repeated Dispose calls harmless. The async button handlers check
            // isDisposed after their awaits.
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    Log.Debug(TAG, "Disposing");
                    this.WindowResized = null;
                    // Handlers are removed with new delegates built from the same instance
                    // methods, which compare equal to the ones added in Initialize.
                    BaseUtilities.RemoveButtonHandlers(this.compressExpandButton, new EventHandler(this.OnCompressExpandButtonClick));
                    BaseUtilities.RemoveButtonHandlers(this.closeButton, new EventHandler(this.OnCloseButtonClick));
                    BaseUtilities.RemoveButtonHandlers(this.minimizeButton, new EventHandler(this.OnMinimizeButtonClickAsync));
                    BaseUtilities.RemoveButtonHandlers(this.optionsButton, new EventHandler(this.OnOptionsButtonClickAsync));
                    // Unregistering comes before leftSideView and MainActivity are nulled, because
                    // it reads both.
                    RegisterOrUnregisterEvents(false);
                    this.leftSideView = null;
                    this.desktopView = null;
                    this.MainActivity = null;
                    this.childView = null;
                    this.windowLogo?.Dispose();
                    this.compressExpandButton?.Dispose();
                    this.minimizeButton?.Dispose();
                    this.closeButton?.Dispose();
                    this.optionsButton?.Dispose();
                    Log.Debug(TAG, "Disposed");
                }
                // The flag is set for both disposing and finalizer paths, before the base class
                // releases the native view.
                this.isDisposed = true;
                base.Dispose(disposing);
            }
        }
    }
}

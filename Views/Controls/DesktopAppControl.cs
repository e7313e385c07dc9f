/*
 * Places an app icon or a hosted widget on a desktop grid, keeping grid cell and span values and
 * turning them into pixels through the desktop view's cell size. Touch Down stores the position
 * and time and posts a 500 ms callback that tests for a long press. Move drags the control once
 * CanAppBeMovedWithTouch is set. Up either snaps and saves the new position or counts as a click.
 * The resize dialog's arrow handlers change the spans and save them. DesktopViewReference must be
 * set before the grid and span setters run, and Initialize must run before touches arrive, because
 * it creates the handler.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Widgets;
using Exception = System.Exception;
using Math = System.Math;
using ResOrientation = Android.Content.Res.Orientation;
using WidgetOrientation = Android.Widget.Orientation;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls;

public class DesktopAppControl : DesktopAppControlBase, IDesktopAppControl, View.IOnTouchListener, IResizableControl
{
    private static readonly string TAG = $"TalmeRexWinX_{nameof(DesktopAppControl)}";
    /// <summary>
    /// Set on Down; OnUp and OnLongClick compare it with the 500 ms threshold to tell a tap from a
    /// long press.
    /// </summary>
    private DateTime timeOfClickingDown;
    /// <summary>
    /// Set on Down and cleared on Up, so a delayed long-press callback arriving after release does
    /// nothing.
    /// </summary>
    private bool touchDownHappened;
    private Point rawLocationAtDown;
    private bool isMoving;
    protected WeakHandler handler;
    /// <summary>
    /// Last raw cursor position seen by Move; null until the first Move of a gesture, so that call
    /// only records a starting point.
    /// </summary>
    private int? oldCurserX, oldCurserY;
    private int gridX, gridY, spanY, spanX;
    private Point rawLocationDuringMove;

    private DateTime clickTime;
    private ResizeControl resizeControl;

    private TransparentDialogFragment dialogFrag;
    /// <summary>
    /// Filled by the desktop view while placing the control; PersistToLocalStorage disposes the
    /// control when it is set.
    /// </summary>
    private bool disposeAppControlAfterMove;

    public View WidgetHostView { get; private set; }
    public int DesktopId { get; set; }
    public IDesktopView DesktopViewReference { get; set; }

    public bool SupportSmoothResize => false;

    public bool IsWidthChangeable => AppType == AppType.Widget;

    public bool SupportsResettingSize => AppType != AppType.Widget;

    public DesktopAppControl(Context context) : base(context) { }

    public DesktopAppControl(Context context, IAttributeSet attrs) : base(context, attrs) { }

    public DesktopAppControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

    protected DesktopAppControl(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

    public int GridX
    {
        get => gridX;
        set
        {
            // Out-of-range columns are clamped to the last one and saved. Example: with
            // CellsCountX 5, a value of 7 becomes 4, and X = cellWidth * 4 + LeftDesktopPadding.
            if (MainActivity.LauncherSettings.CellsCountX <= value)
            {
                value = MainActivity.LauncherSettings.CellsCountX - 1;
                gridX = value;
                PersistToLocalStorage();
            }

            gridX = value;
            var newX = DesktopViewReference.GetCellWidth() * value + BaseUtilities.LeftDesktopPadding;
            SetX(newX);
        }
    }
    public int GridY
    {
        get => gridY;
        set
        {
            if (MainActivity.LauncherSettings.CellsCountY <= value)
            {
                value = MainActivity.LauncherSettings.CellsCountY - 1;
                gridY = value;
                PersistToLocalStorage();
            }

            gridY = value;
            var newY = DesktopViewReference.GetCellHeight() * value + BaseUtilities.TopDesktopPadding;
            SetY(newY);
        }
    }
    public virtual int SpanX
    {
        get => spanX;
        set
        {
            var valueChanged = value != spanX;
            // valueChanged is taken before clamping, and a span below 1 is stored as 1.
            spanX = Math.Max(1, value);
            var cellWidth = DesktopViewReference.GetCellWidth();
            var fullSpanWidth = SpanX * cellWidth;

            // A widget takes its full span width; a one-span app takes one cell; a wider app wraps
            // its content.
            LayoutParameters.Width = AppType == AppType.Widget ? fullSpanWidth : spanX == 1 ? cellWidth : WindowManagerLayoutParams.WrapContent;

            if (valueChanged)
            {
                // SetAppSize assigns SpanX again with the same value, so this branch is skipped on
                // that pass and does not recurse.
                SetAppSize(MainActivity.LauncherSettings.DesktopAppSize);
            }

            RequestLayout();

            if (Orientation == WidgetOrientation.Vertical)
            {
                labelTextView.SetMaxWidth(fullSpanWidth);
            }
            else
            {
                // A horizontal layout puts the icon beside the label, so the icon size and margin
                // are taken from the label's width. Example: 400 - 16 - 96 = 288.
                int maxWidth = fullSpanWidth - MainActivity.DeviceConstants.ControlMargin - MainActivity.LauncherSettings.DesktopAppSize;
                labelTextView.SetMaxWidth(maxWidth);
            }
        }
    }
    public int SpanY
    {
        get => spanY;
        set
        {
            var valueChanged = value != spanY;
            spanY = Math.Max(1, value);
            var cellHeight = DesktopViewReference.GetCellHeight();
            LayoutParameters.Height = AppType == AppType.Widget ? SpanY * cellHeight : spanX == 1 ? cellHeight : WindowManagerLayoutParams.WrapContent;

            if (valueChanged)
            {
                SetAppSize(MainActivity.LauncherSettings.DesktopAppSize);
            }

            RequestLayout();
        }
    }

    public override string ToString()
    {
        return $"{base.ToString()},{nameof(DesktopId)}:{DesktopId}, {nameof(GridX)}:{gridX}, {nameof(GridY)}:{gridY}";
    }

    public override bool OnTouchEvent(MotionEvent e)
    {
        if (AppType == AppType.Widget)
        {
            return base.OnTouchEvent(e);
        }
        else
        {
            // Non-widget touches go to the parent, which is cast to RelativeLayout, so that the
            // desktop handles the gestures; widgets keep theirs.
            return ((RelativeLayout)Parent).OnTouchEvent(e);
        }
    }

    public override bool OnDragEvent(DragEvent e)
    {
        return DesktopViewReference.OnDragEvent(e);
    }

    protected override void SetCustomConfiguration()
    {
        base.SetCustomConfiguration();
        // Widgets listen on the whole control, because their own children are hidden; apps listen
        // on the icon layout.
        if (AppType == AppType.Widget)
        {
            SetOnTouchListener(this);
        }
        else
        {
            AppControlLayout.SetOnTouchListener(this);
        }

        if (MainActivity.LauncherSettings.KeepLabelAlwaysBelowIcon)
        {
            Orientation = WidgetOrientation.Vertical;
            SetTextViewGravity(ResOrientation.Portrait);
        }
    }

    public override void Initialize(App app, bool loadImage = true)
    {
        base.Initialize(app, loadImage);
        if (app is DesktopApp ap)
        {
            DesktopId = ap.DesktopId;
            // Spans are set before the grid position, so the pixel width is right when X is
            // placed.
            SpanX = ap.SpanX;
            SpanY = ap.SpanY;
            // The gridY field is filled before the GridX setter runs, because clamping X calls
            // PersistToLocalStorage, which saves GridY.
            gridY = ap.GridY;
            GridX = ap.GridX;
            GridY = ap.GridY;

            if (AppType == AppType.Widget)
            {
                HideOriginalChildControls();
                LauncherAppWidgetHostView widgetHostView = MainActivity.AppWidgetHost.CreateView(ap.PackageName);
                if (widgetHostView != null)
                {

                    // Spans are computed only for a newly placed widget whose stored spans are
                    // both 0. Example: shortest side 1080, 5 columns, cell 216; MinWidth 250 gives
                    // 250 / 216 + 1 = 2, capped at 5.
                    if (widgetHostView.AppWidgetInfo != null && ap.SpanX == 0 && ap.SpanY == 0)
                    {
                        var widgetWidth = widgetHostView.AppWidgetInfo.MinWidth;
                        var widgetHeight = widgetHostView.AppWidgetInfo.MinHeight;

                        var shortestSide = Math.Min(DesktopViewReference.GetDesktopWidth(true), DesktopViewReference.GetDesktopHeight());
                        var desktopGridX = MainActivity.LauncherSettings.CellsCountX;
                        var desktopGridY = MainActivity.LauncherSettings.CellsCountY;

                        var desktopIconSizeX = shortestSide / desktopGridX;
                        var desktopIconSizeY = shortestSide / desktopGridY;

                        var desiredXSpan = Math.Min(desktopGridX, widgetWidth / desktopIconSizeX + 1);
                        var desiredYSpan = Math.Min(desktopGridY, widgetHeight / desktopIconSizeY + 1);

                        // Writing back to the model keeps the computed size for later saves.
                        ap.SpanX = desiredXSpan;
                        ap.SpanY = desiredYSpan;

                        SpanX = desiredXSpan;
                        SpanY = desiredYSpan;
                    }

                    WidgetHostView = widgetHostView;
                    widgetHostView.DesktopAppControl = this;
                    AddView(WidgetHostView);
                }
            }
        }

        // The handler runs OnTouchCallback after the delay posted on touch Down.
        Action act = () => OnTouchCallback();
        handler = new WeakHandler(act);
    }

    protected override void OnMenuItemClick(object sender, EventArgs e)
    {
        try
        {
            var menu = (PopupMenuItemControl)sender;
            switch (menu.ItemId)
            {
                case Resource.Id.menu_alignOrResize:
                    if (!BaseUtilities.IsAppLayoutFrozen(MainActivity))
                    {
                        var tag = "appResize_fragment";
                        // Any earlier resize control is disposed before a new one replaces it.
                        resizeControl?.Dispose();
                        resizeControl = new ResizeControl(MainActivity);
                        dialogFrag = new TransparentDialogFragment(resizeControl);
                        resizeControl.Initialize(this);
                        dialogFrag.Show(MainActivity.FragmentManager, tag);
                    }
                    break;
                case Resource.Id.menu_move_to_next_desktop:
                    if (!BaseUtilities.IsAppLayoutFrozen(MainActivity))
                    {
                        // Moving on is refused when this is the only app on the desktop; a toast
                        // reports it instead.
                        if (DesktopViewReference.CountOfApps(DesktopId) > 1)
                        {
                            TryChangingDesktopId(DesktopId + 1, persistToStorage: true, incrementDesktopIdIfNeeded: true);
                        }
                        else
                        {
                            BaseUtilities.ShowToast(MainActivity, Resource.String.toast_error_during_move_next, ToastLength.Long);
                        }
                    }

                    break;
                case Resource.Id.menu_move_to_previous_desktop:
                    if (!BaseUtilities.IsAppLayoutFrozen(MainActivity))
                    {
                        var moved = false;

                        // Desktop 0 has no previous desktop, so moved stays false and the error
                        // toast shows.
                        if (DesktopId > 0)
                        {
                            moved = TryChangingDesktopId(DesktopId - 1, persistToStorage: true);
                        }

                        if (!moved)
                        {
                            BaseUtilities.ShowToast(MainActivity, Resource.String.toast_error_during_move_previous, ToastLength.Long);
                        }
                    }

                    break;

                default:
                    base.OnMenuItemClick(sender, e);
                    break;
            }
        }
        catch (Exception ex)
        {
            Android.Util.Log.Error(TAG, $"OnMenuItemClick. Exception: {ex}");
        }
    }

    private bool TryChangingDesktopId(int newDesktopId, bool persistToStorage = true, bool incrementDesktopIdIfNeeded = false)
    {
        var origDesktopId = DesktopId;
        // Asking for the current desktop returns false without calling the desktop view.
        if (origDesktopId != newDesktopId)
        {
            return DesktopViewReference.TryUpdateAppDesktopId(this, origDesktopId, newDesktopId, persistToStorage, incrementDesktopIdIfNeeded);
        }
        return false;
    }

    protected override void PersistToLocalStorage()
    {
        MainActivity.AppService.UpdateDesktopAppLocationToLocalStorage(Label, this, GridX, GridY, SpanX, SpanY, desktopId: DesktopId, parentId: ParentId, newIsSecure: IsSecure);

        // The flag is cleared before Dispose runs, so it acts once per save.
        if (disposeAppControlAfterMove)
        {
            disposeAppControlAfterMove = false;
            Dispose();
        }
    }

    public override void SetAppSize(int size)
    {
        var icon = IconView;
        var iconParams = (FrameLayout.LayoutParams)icon.LayoutParameters;

        // The icon grows with the span. Example: size 96 at span 2×2 gives 192×192.
        var newLayoutWith = SpanX * size;
        var newLayoutHeight = SpanY * size;

        iconParams.Width = newLayoutWith;
        iconParams.Height = newLayoutHeight;

        icon.LayoutParameters = iconParams;

        // Assigning the current span again recomputes the layout width and the label limit for the
        // new icon size.
        SpanX = spanX;
    }

    public virtual bool OnTouch(View v, MotionEvent e)
    {
        int x = (int)e.RawX;
        int y = (int)e.RawY;

        switch (e.Action)
        {
            case MotionEventActions.Move:
                rawLocationDuringMove = new Point(x, y);
                // Dragging starts only after something sets CanAppBeMovedWithTouch; the first
                // qualifying Move enters move mode and shows the grid marks.
                if (CanAppBeMovedWithTouch)
                {
                    if (!isMoving)
                    {
                        isMoving = true;
                        EnableMoveMode();
                        DesktopViewReference.ChangeGridMarksVisibility(true);
                    }

                    // While the finger is down the control follows it without snapping or saving;
                    // those happen on Up.
                    Move(x, y, false, false);

                    if (BaseUtilities.IsQualifiedForMotion(rawLocationAtDown, rawLocationDuringMove, MainActivity.DeviceConstants.DistanceThresholdForAppMotion))
                    {
                        //Dismiss long-click menu after a little move to prevent confusion. Don't remove it. It's importand that this if is nested within "CanAppBeMovedWithTouch"
                        menu?.DismissMenu();
                        menu = null;
                    }
                }
                break;
            case MotionEventActions.Down:
                rawLocationAtDown = new Point(x, y);
                timeOfClickingDown = DateTime.Now;
                touchDownHappened = true;
                // After 500 ms OnTouchCallback runs OnLongClick, which checks whether the finger
                // is still down and has stayed in place.
                handler.PostDelayed(500);
                break;
            case MotionEventActions.Up:
                return OnUp(x, y, v);
        }
        // Widgets return false so that the widget host view still gets the events; apps consume
        // them.
        if (AppType == AppType.Widget)
        {
            return false;
        }
        return true;
    }

    private bool OnUp(int currX, int currY, View v)
    {
        try
        {
            touchDownHappened = false;
            CancelMoveMode();
            var upTime = new Point(currX, currY);
            // Clearing MovingAppControl ends the desktop's tracking of this drag.
            DesktopViewReference.MovingAppControl = null;

            // Movement past the threshold is a drop: the control snaps to a cell and the new
            // position is saved.
            if (BaseUtilities.IsQualifiedForMotion(rawLocationAtDown, upTime, MainActivity.DeviceConstants.DistanceThresholdForAppMotion))
            {
                Move(currX, currY, true, true);
            }
            else
            {
                // A short, still press counts as a tap. For a widget it returns false, so the
                // widget handles the tap itself.
                if (BaseUtilities.IsTimeWithinThreshold(timeOfClickingDown, 500, false))
                {
                    if (AppType != AppType.Widget)
                    {
                        OnClick(v);
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // The cursor state is reset so that the next drag starts with a fresh delta.
            oldCurserX = null;
            oldCurserY = null;
            rawLocationDuringMove = null;
        }
        catch (Exception ex)
        {
            Android.Util.Log.Error(TAG, $"DesktopAppControl.OnUp. Exception: {ex}");
        }
        return true;
    }

    private void OnTouchCallback()
    {
        //when control is deleted/disposed we don't need to check
        if (IsDisposed)
            return;

        if (AppType == AppType.Widget)
        {
            OnLongClick(labelTextView);
        }
        else
        {
            OnLongClick(IconView);
        }
    }

    protected override DesktopAffiliation GetDesktopAffiliation()
    {
        return DesktopViewReference.GetDesktopAffiliation(DesktopId);
    }
    protected override void CustomMenuSetup()
    {
        if (DesktopId <= 0)
            menu.HideMenuItem(Resource.Id.menu_move_to_previous_desktop);

        if (DesktopViewReference.CountOfApps(DesktopId) <= 1)
            menu.HideMenuItem(Resource.Id.menu_move_to_next_desktop);


        if (AppType == AppType.Widget)
        {
            menu.HideMenuItem(Resource.Id.menu_tile_app);
            menu.HideMenuItem(Resource.Id.menu_pin_app);
            menu.HideMenuItem(Resource.Id.menu_uninstall);
            menu.HideMenuItem(Resource.Id.menu_change_icon);
            menu.HideMenuItem(Resource.Id.menu_appInfo);
            menu.HideMenuItem(Resource.Id.menu_share);
            menu.HideMenuItem(Resource.Id.menu_remove_from_desktop);
            menu.UnhideMenuItem(Resource.Id.menu_delete);
        }
    }

    public void ChangeOrientation(ResOrientation orientation)
    {
        if (MainActivity.LauncherSettings.KeepLabelAlwaysBelowIcon)
        {
            Orientation = WidgetOrientation.Vertical;
            SetTextViewGravity(ResOrientation.Portrait);
        }
        else
        {
            // The second assignment decides the layout: landscape puts the label beside the icon,
            // portrait puts it below.
            Orientation = orientation == ResOrientation.Landscape ? WidgetOrientation.Vertical : WidgetOrientation.Horizontal;
            Orientation = orientation == ResOrientation.Landscape ? WidgetOrientation.Horizontal : WidgetOrientation.Vertical;
            SetTextViewGravity(orientation);
        }

        //Set coordinates
        GridX = GridX;
        GridY = GridY;
        SpanX = SpanX;
        SpanY = SpanY;

        if (AppType == AppType.Widget && WidgetHostView != null)
        {
            WidgetHostView.RefreshDrawableState();
        }
    }

    public override void OnClick(View v)
    {
        if (v != null)
        {
            // With double-click turned off, a single tap launches at once.
            if (!MainActivity.LauncherSettings.EnableDoubleClick)
            {
                ExecuteOnDoubleClick(v);
            }
            else
            {
                // A second tap within 500 ms launches. Resetting clickTime to MinValue keeps a
                // third tap from counting as another double.
                if (BaseUtilities.IsTimeWithinThreshold(clickTime, 500, false))
                {
                    //double-press
                    clickTime = DateTime.MinValue;
                    ExecuteOnDoubleClick(v);
                }
                else
                {
                    //first-press
                    clickTime = DateTime.Now;
                    // The first tap moves focus from the currently focused view to this control.
                    BaseUtilities.OnFocusChange(BaseUtilities.InFocusView, new View.FocusChangeEventArgs(false), true);
                    BaseUtilities.OnFocusChange(this, new View.FocusChangeEventArgs(true), true);
                }
            }
        }
    }
    private void ExecuteOnDoubleClick(View v)
    {
        base.OnClick(v);
        if (AppType == AppType.Widget)
        {
            // A widget also passes the click on to its host view.
            WidgetHostView.PerformClick();
        }
    }

    protected virtual void Move(int newRawX, int newRawY, bool snap, bool persistToLocalStorage)
    {
        if (BaseUtilities.IsAppLayoutFrozen(MainActivity))
        {
            return;
        }
        // The position moves by the cursor delta. Example: old cursor 100, new 130, GetX 200 gives
        // newX 230.
        if (oldCurserX != null && oldCurserY != null)
        {
            var newX = newRawX - oldCurserX.Value + (int)GetX();
            var newY = newRawY - oldCurserY.Value + (int)GetY();

            SetNewAppPosition(newX, newY, snap, persistToLocalStorage);
        }

        oldCurserX = newRawX;
        oldCurserY = newRawY;
    }

    /// <summary>
    /// Widgets count as long-pressed whenever widgets are unlocked. Apps need the press to last
    /// past 500 ms. Both need no motion past the threshold and no scroll in progress. A right click
    /// counts as long-pressed without a touch.
    /// </summary>
    public override bool OnLongClick(View v)
    {
        try
        {
            isMoving = false;
            int longClickMilliseconds = 500;

            var longclickDetected = AppType == AppType.Widget ? !MainActivity.LauncherSettings.LockWidgets : !BaseUtilities.IsTimeWithinThreshold(timeOfClickingDown, longClickMilliseconds, false);
            var qualfiedForMotion = BaseUtilities.IsQualifiedForMotion(rawLocationAtDown, rawLocationDuringMove, MainActivity.DeviceConstants.DistanceThresholdForAppMotion);
            var inScrollMode = DesktopViewReference.IsInScrollMode();

            // While the desktop is scrolling, no long press is reported.
            if (inScrollMode)
            {
                return false;
            }
            if (IsRightClick || (touchDownHappened && longclickDetected && !qualfiedForMotion))
            {

                return base.OnLongClick(v);
            }
        }
        catch { }

        return false;
    }

    private void SetNewAppPosition(int rawX, int rawY, bool snap, bool persistToLocalStorage)
    {
        var configChangeRequired = false;
        if (!snap)
        {
            SetX(rawX);
            SetY(rawY);
        }
        else
        {
            var cellWidth = DesktopViewReference.GetCellWidth();
            var cellHeight = DesktopViewReference.GetCellHeight();

            //New X, Y of app top-left corner
            rawX += cellWidth / 2;
            rawY += cellHeight / 2;

            int newXCoordinate = rawX / cellWidth;
            int newYCoordinate = rawY / cellHeight;

            int countOfXCells = MainActivity.LauncherSettings.CellsCountX;

            if (persistToLocalStorage)
            {
                // Dropping past the right edge sends the control to the next desktop; past the
                // left edge, to the previous one; above the top, it asks to be removed.
                if (newXCoordinate >= countOfXCells)
                {
                    configChangeRequired = TryChangingDesktopId(DesktopId + 1, persistToLocalStorage, incrementDesktopIdIfNeeded: true);
                }
                else if (newXCoordinate < 0 || rawX < 0)
                {
                    configChangeRequired = TryChangingDesktopId(DesktopId - 1, persistToLocalStorage, incrementDesktopIdIfNeeded: true);
                }
                else if (rawY < 0)
                {
                    RequestRemoveFromDesktop();
                }
            }

            // The desktop view fits the control inside the grid and may set
            // disposeAppControlAfterMove for the save that follows.
            if (!configChangeRequired)
            {
                // We call ValidateSurroundingLocationsForEmptySpaceAndSetIt even if the position was
                // changed by the user unintentionally. This is because of it makes sure that the whole 
                // app is positioned within parent GridView and not halfway inside it, so that it looks
                // like a mistake due to user's clumsyness has not happened.
                configChangeRequired = DesktopViewReference.ValidateSurrpoundingLocationsForEmptySpaceAndSetIt(this, newXCoordinate, newYCoordinate, out disposeAppControlAfterMove);
            }
        }

        // Only a move that changed something is saved, and only on a drop.
        if (persistToLocalStorage && configChangeRequired)
        {
            PersistToLocalStorage();
        }

        // The flag is always cleared at the end, so it cannot affect a later save.
        disposeAppControlAfterMove = false;
    }

    private void EnableMoveMode()
    {
        isMoving = true;
        CanAppBeMovedWithTouch = true;
        SetBackgroundColor(ThemeUtilities.UnpressedButtonColor);
        // Registering with the desktop view lets it find the dragged control; OnUp clears it.
        DesktopViewReference.MovingAppControl = this;
    }

    public void CancelMoveMode()
    {
        isMoving = false;
        CanAppBeMovedWithTouch = false;
        SetBackgroundColor(Color.Transparent);
        DesktopViewReference.ChangeGridMarksVisibility(false);
    }

    public void CompleteUnfinishedMove()
    {
        // A cursor that was never recorded passes 0, and the null view makes OnClick do nothing,
        // so only the drop logic can run.
        OnUp(!oldCurserX.HasValue ? 0 : oldCurserX.Value, !oldCurserY.HasValue ? 0 : oldCurserY.Value, null);
    }

    void IncreaseWidth()
    {
        if (AppType != AppType.Widget)
            return;

        // The wider rectangle must be free on this desktop, with this control itself ignored.
        if (DesktopViewReference.IsRectangularSpaceAvailable(gridX, gridY, spanX + 1, spanY, DesktopId, this, out var _))
        {
            SpanX += 1;
            PersistToLocalStorage();
        }
    }

    void DecreaseWidth()
    {
        if (AppType != AppType.Widget)
            return;

        // The SpanX setter keeps the span at least 1, so shrinking stops at one cell.
        SpanX -= 1;
        PersistToLocalStorage();
    }

    void DecreaseHeight()
    {
        SpanY -= 1;
        // Apps shrink both spans so that they stay square.
        if (AppType != AppType.Widget)
        {
            SpanX -= 1;
        }
        PersistToLocalStorage();
    }

    void IncreaseHeight()
    {
        if (AppType == AppType.Widget)
        {
            if (DesktopViewReference.IsRectangularSpaceAvailable(gridX, gridY, spanX, spanY + 1, DesktopId, this, out var otherAppControl))
            {
                SpanY += 1;
                PersistToLocalStorage();
            }
        }
        else
        {
            // Apps grow square, and only up to a span of 4.
            if (SpanX <= 3)
            {
                SpanX += 1;
                SpanY += 1;
                PersistToLocalStorage();
            }
        }
    }

    public void OnDialogLaunch()
    {
        SetBackgroundColor(ThemeUtilities.UnpressedButtonColor);
    }

    public void OnDialogDismiss()
    {
        try
        {
            // Each step has its own try, so a failing dismiss still disposes the control and
            // resets the background.
            dialogFrag?.Dismiss();
        }
        catch
        {

        }

        try
        {
            resizeControl?.Dispose();
        }
        catch
        {

        }

        SetBackgroundColor(Color.Transparent);
    }

    public void OnPressUpArrow()
    {
        // The up arrow shrinks a widget's height but enlarges an app icon.
        if (AppType == AppType.Widget)
        {
            DecreaseHeight();
        }
        else
        {
            IncreaseHeight();
        }
    }

    public void OnPressDownArrow()
    {
        if (AppType == AppType.Widget)
        {
            IncreaseHeight();
        }
        else
        {
            DecreaseHeight();
        }
    }

    public void OnPressLeftArrow()
    {
        DecreaseWidth();
    }

    public void OnPressRightArrow()
    {
        IncreaseWidth();
    }

    public void OnResetSize()
    {
        // Widgets keep their size; apps go back to one cell.
        if (AppType != AppType.Widget)
        {
            SpanX = 1;
            SpanY = 1;
            PersistToLocalStorage();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposing the handler stops a pending long-press callback from reaching this
            // control.
            handler?.Dispose();
            handler = null;

            resizeControl?.Dispose();
            dialogFrag?.Dispose();
            WidgetHostView?.Dispose();

            DesktopViewReference = null;
        }

        base.Dispose(disposing);
    }
}

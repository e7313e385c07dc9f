/*
 * Implements the base launcher item view (app, folder, file, shortcut or widget) that inflates its
 * own layout, shows an icon, a text icon, a label and a notification badge, and reacts to click,
 * long click, mouse right click, drag and inline rename. Data arrives from an App model through
 * InitializeLight (display fields and icon) or Initialize (that plus the rename editor, listeners
 * and event subscriptions), so Initialize must run before rename or right click can work. Icons
 * load asynchronously through the activity's AppService, falling back to file metadata and then to
 * a shortcut bitmap. Most members reach the shared MainActivityBase.MainActivityInstance for
 * settings and services, and a long click opens an IconizedMenu whose actions go back to those
 * services.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using _Microsoft.Android.Resource.Designer;
using static Android.Views.ViewGroup;
using AndroidGravity = Android.Views.GravityFlags;
using AndroidLayoutRules = Android.Widget.LayoutRules;
using App = Com.TalmeRex.Launcher.WinX.Data.App.App;
using AppType = Com.TalmeRex.Launcher.WinX.Utility.AppType;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls;

/// <summary>
/// Abstract LinearLayout that listens for its own clicks, long clicks and editor actions;
/// subclasses can swap the layout through Inflater and the virtual view properties.
/// </summary>
public abstract class AppControlBase : LinearLayout, Api.Views.Interfaces.IAppControlBase, Data.App.IAppUniqueInfo, Android.Views.View.IOnClickListener, Android.Views.View.IOnLongClickListener, Data.App.IAppInfo, TextView.IOnEditorActionListener
{
    /// <summary>
    /// Log tag used by the catch blocks that report exceptions through Android.Util.Log.Error.
    /// </summary>
    private readonly static string TAG = "TalmeRexWinX_"
        + typeof(AppControlBase).Name;

    /// <summary>
    /// Backing flag for IsSecure, whose setter also redraws folder icons.
    /// </summary>
    private bool isSecure = false;
    /// <summary>
    /// Label view cached in DrawViews; the rename methods toggle its visibility, while Label reads
    /// through the LabelTextView lookup.
    /// </summary>
    protected TextView labelTextView;

    protected bool IsDisposed { get; private set; }
    public bool IsRecentlyUsedApp { get; set; }
    /// <summary>
    /// Re-reads the static activity instance on every access; InitializeLight and Initialize check
    /// it for null, most other members dereference it directly.
    /// </summary>
    protected MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;
    public string PackageName { get; protected set; }
    public bool HasDynamicIcon { get; protected set; }
    public Android.Content.PM.LauncherActivityInfo LauncherActivityInfo { get; private set; }

    public AppType AppType { get; private set; }

    public string Name { get; protected set; }

    /// <summary>
    /// The getter returns an empty string when the layout has no label view. The setter also
    /// rebuilds the accessibility description: the bare label when the badge count is 0, otherwise
    /// the label, a space and the badge text.
    /// </summary>
    public string Label
    {
        get
        {
            return this.LabelTextView == null ? string.Empty : this.LabelTextView.Text;
        }
        protected set
        {
            if (this.LabelTextView is not null)
            {
                this.LabelTextView.Text = value;
            }
            Utility.BaseUtilities.SetContentDescription(this, this.badgeCount == 0 ? value : value + " " + this.BadgeTextView.Text);
        }
    }

    /// <summary>
    /// Forwards directly to the check box in the inflated layout.
    /// </summary>
    public virtual bool Checked
    {
        get
        {
            return this.CheckBox.Checked;
        }
        set
        {
            this.CheckBox.Checked = value;
        }
    }

    /// <summary>
    /// Each of these lookups runs FindViewById on every access, with no caching; subclasses
    /// override them to point at the ids of the layout their Inflater inflates.
    /// </summary>
    protected LinearLayout AppControlLayout => FindViewById<LinearLayout>(Resource.Id.appControlLayout);
    protected virtual CheckBox CheckBox => FindViewById<CheckBox>(Resource.Id.checkBox1);
    protected virtual ImageView IconView => FindViewById<ImageView>(Resource.Id.icon4);
    protected virtual CustomFontTextView TextIconView => FindViewById<CustomFontTextView>(Resource.Id.iconTextView1);

    protected virtual LinearLayout BadgeIconView => FindViewById<LinearLayout>(Resource.Id.badgeIcon2);
    protected virtual TextView BadgeTextView => FindViewById<TextView>(Resource.Id.badgeText2);
    protected virtual TextView LabelTextView => FindViewById<TextView>(Resource.Id.label1);
    protected virtual LinearLayout TextEditFrame => FindViewById<LinearLayout>(Resource.Id.textEditFrame1);
    protected virtual EditText EditTextView => FindViewById<EditText>(Resource.Id.editText1);

    public override string ToString()
    {
        return this.PackageName + "," + this.Label;
    }

    /// <summary>
    /// Assigning a non-null drawable clears the text icon so only one icon shows; assigning null
    /// leaves any text icon in place.
    /// </summary>
    public Drawable Icon
    {
        get
        {
            return this.IconView.Drawable;
        }
        protected set
        {
            this.IconView.SetImageDrawable(value);

            if (value is not null)
            {
                this.TextIcon = string.Empty;
            }
        }
    }

    /// <summary>
    /// Null or whitespace values are stored as an empty string, and any exception from the view is
    /// swallowed.
    /// </summary>
    public string TextIcon
    {
        get
        {
            return this.TextIconView.Text;
        }
        protected set
        {
            try
            {
                this.TextIconView.Text = string.IsNullOrWhiteSpace(value) ? string.Empty : value;
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// For non-folder types the setter only stores the flag. For folders it first asks the icon
    /// pack service for a custom icon and uses it when present, so the flag then does not change
    /// the picture; otherwise it picks the locked or plain full-folder icon from settings, shown
    /// unthemed, and falls back to the built-in drawable.
    /// </summary>
    public bool IsSecure
    {
        get
        {
            return this.isSecure;
        }
        set
        {
            this.isSecure = value;

            if (this.AppType == AppType.Folder)
            {
                //Load any custom folder view, and return if the custom view is set.
                var bitmap = this.MainActivity.IconPackService.FetchIconBitmap(this, null);
                if (bitmap is not null)
                {
                    this.SetBitmapDrawable(bitmap);
                    return;
                }
                //End of loading custom folder view
                if (this.isSecure)
                {
                    if (this.MainActivity.LauncherSettings.LockedFolderFullIcon is not null)
                    {
                        this.SetShortcutBitmap(this.MainActivity.LauncherSettings.LockedFolderFullIcon, false);
                    }
                    else
                    {
                        SetIconResource(Resource.Drawable.lockedFolderFull);
                    }
                }
                else
                {
                    if (this.MainActivity.LauncherSettings.FolderFullIcon is not null)
                    {
                        this.SetShortcutBitmap(this.MainActivity.LauncherSettings.FolderFullIcon, false);
                    }
                    else
                    {
                        SetIconResource(Resource.Drawable.FullFolder);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ids of 0 or below are ignored, so IconResource keeps the last valid id. It sets the image
    /// directly rather than through Icon, so a text icon is not cleared here.
    /// </summary>
    public void SetIconResource(int resource)
    {
        if (resource > 0)
        {
            this.IconResource = resource;
            this.IconView.SetImageResource(resource);
        }
    }

    /// <summary>
    /// ShortcutBitmap is stored even when null, but a null bitmap leaves the icon unchanged. With
    /// themed true the icon pack's themed version is used, falling back to the raw bitmap when
    /// theming returns null.
    /// </summary>
    public void SetShortcutBitmap(Bitmap value, bool themed = true)
    {
        this.ShortcutBitmap = value;
        if (value is not null)
        {
            if (themed)
            {
                var tempIcon = this.MainActivity.IconPackService.GetThemedBitmap(value, null);
                this.Icon = Utility.BaseUtilities.ConvertBitmapToDrawable(this.MainActivity, tempIcon ?? value);
            }
            else
            {
                this.Icon = Utility.BaseUtilities.ConvertBitmapToDrawable(this.MainActivity, value);
            }
        }
    }

    /// <summary>
    /// A null drawable is ignored, so the current icon stays.
    /// </summary>
    public void SetBitmapDrawable(Drawable value)
    {
        if (value is not null)
        {
            this.Icon = value;
        }
    }

    private int badgeCount = 0;
    /// <summary>
    /// A count of 0 hides the badge; any other value shows it with text from GetBadgeCountText, and
    /// the accessibility description is rebuilt the same way the Label setter does. Exceptions are
    /// swallowed, so an update can stop partway, for example when a subclass layout lacks the badge
    /// views.
    /// </summary>
    public int BadgeCount
    {
        get
        {
            return this.badgeCount;
        }
        set
        {
            try
            {
                this.badgeCount = value;
                this.BadgeIconView.Visibility = this.badgeCount == 0 ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
                this.BadgeTextView.Text = Data.NotificationData.GetBadgeCountText(value);
                Utility.BaseUtilities.SetContentDescription(this, this.badgeCount == 0 ? this.Label : this.Label + " " + this.BadgeTextView.Text);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Last bitmap passed to SetShortcutBitmap, including null.
    /// </summary>
    public Bitmap ShortcutBitmap { get; private set; }

    /// <summary>
    /// Each public constructor inflates and configures the views through DrawViews.
    /// </summary>
    public AppControlBase(Context context) : base(context)
    {
        DrawViews(context);
    }

    public AppControlBase(Context context, Android.Util.IAttributeSet attrs)
        : base(context, attrs)
    {
        DrawViews(context);
    }

    public AppControlBase(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr)
        : base(context, attrs, defStyleAttr)
    {
        DrawViews(context);
    }

    /// <summary>
    /// Constructor for Java peers created by the runtime; it inflates nothing and does not call
    /// DrawViews.
    /// </summary>
    protected AppControlBase(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

    /// <summary>
    /// Setting the orientation also applies it to the inner appControlLayout, so its children are
    /// laid out in the same direction as this view.
    /// </summary>
    public override Android.Widget.Orientation Orientation
    {
        get
        {
            return base.Orientation;
        }
        set
        {
            this.AppControlLayout.Orientation = value;
            base.Orientation = value;
        }
    }

    public int IconResource { get; private set; }

    /// <summary>
    /// Inflater is virtual and runs here, during the base constructor, before any subclass
    /// constructor body. The activity instance must already exist because the badge color is read
    /// from its settings without a null check.
    /// </summary>
    private void DrawViews(Context context)
    {
        var inflater = (Android.Views.LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        Inflater(inflater);

        // Wrap-content RelativeLayout parameters pinned to the parent's top-left corner.
        var rule = new RelativeLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
        rule.AddRule(AndroidLayoutRules.AlignParentLeft);
        rule.AddRule(AndroidLayoutRules.AlignParentTop);
        this.LayoutParameters = rule;
        Utility.BaseUtilities.SetBadgeColor(BadgeIconView, this.MainActivity.LauncherSettings.BadgeColor);
        this.Focusable = true;
        // Not clickable until SetCustomConfiguration registers the click listeners, which on
        // Android also makes the view clickable.
        this.Clickable = false;
        this.labelTextView = LabelTextView;

        // Tints the check box with the theme text color so it matches the label.
        this.CheckBox.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(Utility.ThemeUtilities.MyTextColor);
    }

    /// <summary>
    /// Default layout inflated and attached to this view; subclasses override to inflate a
    /// different layout.
    /// </summary>
    protected virtual void Inflater(Android.Views.LayoutInflater inflater)
    {
        inflater.Inflate(Resource.Layout.AppControl, this);
    }

    /// <summary>
    /// Called from Initialize; horizontal orientation reaches the inner layout through the
    /// Orientation override, and this instance becomes its own click and long-click listener.
    /// </summary>
    protected virtual void SetCustomConfiguration()
    {
        this.Orientation = Android.Widget.Orientation.Horizontal;
        SetGravity(AndroidGravity.Start);
        this.SetOnLongClickListener(this);
        this.SetOnClickListener(this);
    }

    /// <summary>
    /// Binds display data only: no rename editor, listeners or right-click subscription. A null app
    /// returns early, and every exception is swallowed, so a failure leaves the fields set so far.
    /// </summary>
    public virtual void InitializeLight(App app, bool loadImage = true)
    {
        try
        {
            if (app is null)
            {
                return;
            }
            this.Label = app.Label;
            this.Name = app.Name;
            this.PackageName = app.PackageName;
            this.LauncherActivityInfo = app.LauncherActivityInfo;
            // AppType must be set before IsSecure, because the IsSecure setter redraws only when
            // the type is Folder.
            this.AppType = app.AppType;
            this.IsSecure = app.IsSecure;
            this.HasDynamicIcon = app.HasDynamicIcon;

            if (this.MainActivity is not null && this.MainActivity.NotificationDataList is not null)
            {
                // Folders ask for a badge count with the folder flag set.
                this.BadgeCount = this.MainActivity.NotificationDataList.GetBadgeCount(app.PackageName, app.AppType == AppType.Folder);
            }

            if (loadImage)
            {
                // Fire-and-forget: the task is not awaited, so exceptions after its first await
                // are not caught by this method.
                _ = LoadImageAsync(app);
            }
            else
            {
                // Without an image the icon area shows a divider-colored placeholder and both icon
                // forms are cleared.
                this.IconView.SetBackgroundColor(Utility.ThemeUtilities.DividerMask);
                this.Icon = null;
                this.TextIcon = null;
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Clears the placeholder background first. Prefers the AppService icon; if none comes back,
    /// file metadata supplies one through SetMetaData. A shortcut bitmap on the app is applied
    /// last, themed, and replaces whatever was set before.
    /// </summary>
    public virtual async Task LoadImageAsync(App app)
    {
        this.IconView.SetBackgroundColor(Color.Transparent);

        var thumbnail = await this.MainActivity.AppService.LoadIcon(app);
        if (thumbnail is not null)
        {
            this.Icon = thumbnail;
        }
        else
        {
            var metaData = await this.MainActivity.AppService.GetFileMetadataAsync(app);
            this.SetMetaData(metaData);
        }
        //Set bitmap separately
        if (app.ShortcutBitmap is not null)
        {
            this.SetShortcutBitmap(app.ShortcutBitmap, true);
        }
    }

    /// <summary>
    /// Same effect as assigning Icon; a non-null drawable ends with the text icon cleared.
    /// </summary>
    public void SetIcon(Drawable drawable)
    {
        this.Icon = drawable;
        if (this.Icon is not null)
        {
            this.TextIcon = string.Empty;
        }
    }

    /// <summary>
    /// Applies the first available source in this order: drawable, then a resource id above 0, then
    /// a raw bitmap, themed by default. The background is cleared whenever metadata is non-null,
    /// even if none of the three applied; null metadata changes nothing.
    /// </summary>
    public virtual void SetMetaData(FileExplorer.FileMetadata metadata)
    {
        try
        {
            if (metadata is not null)
            {
                if (metadata.BitmapDrawable is not null)
                {
                    this.SetBitmapDrawable(metadata.BitmapDrawable);
                }
                else if (metadata.IconResource > 0)
                {
                    this.SetIconResource(metadata.IconResource);
                }
                else if (metadata.Bitmap is not null)
                {
                    this.SetShortcutBitmap(metadata.Bitmap);
                }
                this.IconView.SetBackgroundColor(Color.Transparent);
            }
        }
        catch (Exception ex)
        {
            Android.Util.Log.Error(TAG, $"SetMetaData. Exception: {ex}");
        }
    }

    /// <summary>
    /// Full setup on top of InitializeLight: caches the rename views, wires the editor and click
    /// listeners, and subscribes to hover, focus and right-click events. Handlers are removed
    /// before being added, so calling Initialize again on the same control does not subscribe
    /// twice.
    /// </summary>
    public virtual void Initialize(App app, bool loadImage = true)
    {
        if (app is null)
        {
            return;
        }

        try
        {
            InitializeLight(app, loadImage);
            this.textEditFrame = TextEditFrame;
            this.editText = EditTextView;
            this.editText.SetBackgroundColor(Utility.ThemeUtilities.MyTextContrastColor);
            this.editText.SetOnEditorActionListener(this);
            SetCustomConfiguration();

            this.Hover -= Utility.BaseUtilities.OnViewHover;
            this.FocusChange -= Utility.BaseUtilities.OnFocusChange;

            this.Hover += Utility.BaseUtilities.OnViewHover;
            this.FocusChange += Utility.BaseUtilities.OnFocusChange;

			if (this.MainActivity is not null && this.MainActivity.KeyboardService is not null) {
            	this.MainActivity.KeyboardService.MouseRightClicked -= KeyboardService_MouseRightClicked;
	            this.MainActivity.KeyboardService.MouseRightClicked += KeyboardService_MouseRightClicked;
			}

            InitializeRunnablesIfNull();
        }
        catch (Exception ex)
        {
            Android.Util.Log.Error(TAG, $"Initialize. Exception: {ex}");
        }
    }

    /// <summary>
    /// Every initialized control receives this event, so only the one that is currently the focused
    /// view reacts. IsRightClick stays true only for the duration of OnLongClick so overrides can
    /// tell a right click from a touch.
    /// </summary>
    private void KeyboardService_MouseRightClicked(object sender, EventArgs e)
    {
        var control = Utility.BaseUtilities.InFocusView;
        if (control is not null && control == this)
        {
            IsRightClick = true;
            OnLongClick(this.LabelTextView);
            IsRightClick = false;
        }
    }

    /// <summary>True while a right click (mouse or gamepad) runs the long click, which no touch started.</summary>
    protected bool IsRightClick { get; private set; }

    /// <summary>
    /// Assumes both the activity and its KeyboardService are non-null; there is no check here.
    /// </summary>
    public void ClearEventListners()
    {
        this.MainActivity.KeyboardService.MouseRightClicked -= KeyboardService_MouseRightClicked;
    }

    private void UninstallApp()
    {
        this.MainActivity.AppService.UninstallApp(this.PackageName);
    }

    /// <summary>
    /// The cast requires the icon's parent to use FrameLayout parameters. A size of 96 gives a 96
    /// by 96 pixel icon centered in that frame.
    /// </summary>
    public virtual void SetAppSize(int size)
    {
        var iconView = IconView;
        var layoutParams = (FrameLayout.LayoutParams)iconView.LayoutParameters;
        layoutParams.Width = size;
        layoutParams.Height = size;
        layoutParams.Gravity = AndroidGravity.Center;
        iconView.LayoutParameters = layoutParams;
    }

    /// <summary>
    /// Size is in scaled pixels, so it follows the user's font scale.
    /// </summary>
    public void SetAppLabelSize(int labelSize)
    {
        this.LabelTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, labelSize);
    }

    /// <summary>
    /// Optionally closes the start panel first, then launches by Name and PackageName; widgets are
    /// never launched from here.
    /// </summary>
    public virtual void OnClick(Android.Views.View v)
    {
        try
        {
            if (this.MainActivity.LauncherSettings.CloseStartPanelOnAppOpen)
            {
                bool tempControl;
                Utility.BaseUtilities.UpdateDynamicViewsVisibility((MainActivityBase)Context, null, out tempControl, false);
            }

            if (this.AppType != AppType.Widget)
            {
                this.MainActivity.AppService.LaunchApp(this.Name, this.PackageName);
            }
        }
        catch (Exception ex)
        {
            Android.Util.Log.Error(TAG, $"OnClick. Exception: {ex}");
        }
    }

    /// <summary>
    /// Hides the whole inner layout so a subclass can show its own content instead.
    /// </summary>
    protected void HideOriginalChildControls()
    {
        this.AppControlLayout.Visibility = Android.Views.ViewStates.Gone;
    }

    /// <summary>
    /// Copies only four fields, so the result has no icon, secure flag or badge; it is used for
    /// sharing.
    /// </summary>
    protected App ConvertToApp()
    {
        return new App
        {
            PackageName = this.PackageName,
            Name = this.Name,
            AppType = this.AppType,
            Label = this.Label
        };
    }

    /// <summary>
    /// Menu from the latest long click, replaced on each one; DelayedCallback dismisses it during a
    /// drag.
    /// </summary>
    protected IconizedMenu menu;

    public virtual bool OnLongClick(Android.Views.View v)
    {
        return OnLongClickPrivate(v);
    }

    /// <summary>
    /// Always returns true, consuming the long click even when PackageName is empty and no menu
    /// appears.
    /// </summary>
    private bool OnLongClickPrivate(Android.Views.View v)
    {
        if (string.IsNullOrEmpty(this.PackageName))
        {
            return true;
        }

        this.menu = new IconizedMenu(this.MainActivity, this);
        this.menu.SetMenuItemClickedEventHandler(OnMenuItemClick);

        try
        {
            this.menu.Inflate(Resource.Menu.appList_menu, this.PackageName);

            // Remove-recent is hidden first and unhidden further down only for recently used apps.
            this.menu.HideMenuItem(Resource.Id.menu_removeRecentApp);

            // Rename is hidden for recent apps only when Windows 11 mode and hidden pinned-app
            // labels are both on.
            if (this.IsRecentlyUsedApp && this.MainActivity.LauncherSettings.IsWindows11Mode && this.MainActivity.LauncherSettings.HidePinnedAppsLabel)
            {
                this.menu.HideMenuItem(Resource.Id.menu_rename);
            }

            if (this.MainActivity.AppService.IsAppTiled(this))
            {
                this.menu.HideMenuItem(Resource.Id.menu_tile_app);
            }

            if (this.MainActivity.AppService.IsAppPinned(this))
            {
                this.menu.HideMenuItem(Resource.Id.menu_pin_app);
            }

            if (this.MainActivity.AppService.IsCurrentAppHidden(this.PackageName))
            {
                this.menu.HideMenuItem(Resource.Id.menu_hideAway);
            }

            // Disables rather than hides, so the tile item stays visible but inactive unless
            // already hidden above.
            if (this.MainActivity.LauncherSettings.LockTiledApps)
            {
                this.menu.DisableMenuItem(Resource.Id.menu_tile_app);
            }

            // Exactly one of add-to-desktop or go-to-desktop-location stays visible.
            if (this.MainActivity.AppService.IsAppOnDesktop(this))
            {
                this.menu.HideMenuItem(Resource.Id.menu_add_to_desktop);
            }
            else
            {
                this.menu.HideMenuItem(Resource.Id.menu_go_to_desktop_location);
            }

            if (IsRecentlyUsedApp)
            {
                this.menu.UnhideMenuItem(Resource.Id.menu_removeRecentApp);
            }

            this.menu.Show();

            // The drag starts right after the menu shows; if the drag keeps going, the delayed
            // callback closes the menu.
            SafelyStartDragAndDrop();
        }
        catch (Exception ex)
        {
            Android.Util.Log.Error(TAG, $"OnLongClick. Exception: {ex}");
        }

        return true;
    }

    /// <summary>
    /// Drag starts only above API level M. The clip defaults to empty plain text; system files send
    /// a content URI, apps send their store link as text. Global flags let other apps receive the
    /// drop and read or write the URI. All exceptions are swallowed.
    /// </summary>
    protected void SafelyStartDragAndDrop()
    {
        try
        {
            if ((int)Android.OS.Build.VERSION.SdkInt > (int)Android.OS.BuildVersionCodes.M)
            {
                var dragData = ClipData.NewPlainText(string.Empty, string.Empty);
                if (this.AppType == AppType.SystemFile || this.AppType == AppType.SystemFileShortcut)
                {
                    try
                    {
                        var packageName = MainActivity.PackageName;
                        // Media paths are parsed as URIs directly; other paths go through
                        // FileProvider with an authority built from the app package name, and if
                        // that throws the inner catch keeps the empty clip.
                        var uri = FileExplorer.FileExplorerService.IsMediaFile(this.PackageName) ? Android.Net.Uri.Parse(this.PackageName): AndroidX.Core.Content.FileProvider.GetUriForFile(MainActivity, MainActivity.ApplicationContext.PackageName + ".com.package.name.provider", new Java.IO.File(this.PackageName));
                        dragData = ClipData.NewUri(MainActivity.ApplicationContext.ContentResolver, "Image", uri);
                    }
                    catch { }
                }
                else if (this.AppType == AppType.App)
                {
                    dragData = ClipData.NewPlainText("Great app", "https://play.google.com/store/apps/details?id=" + this.PackageName);
                }

                var dragShadowBuilder = new DragShadowBuilder(this);
                this.StartDragAndDrop(dragData, dragShadowBuilder, this, (int)(Android.Views.DragFlags.Global | Android.Views.DragFlags.GlobalUriRead | Android.Views.DragFlags.GlobalUriWrite));
            }
        }
        catch {}
    }

    /// <summary>
    /// Created once in Initialize and only above API level M, matching drag support; while null,
    /// OnDragEvent schedules nothing.
    /// </summary>
    private Utility.WeakHandler? handler;

    private void InitializeRunnablesIfNull()
    {
        if (this.handler is null && (int)Android.OS.Build.VERSION.SdkInt > (int)Android.OS.BuildVersionCodes.M)
        {
            Action delay = () =>
            {
                DelayedCallback();
            };

            this.handler = new Utility.WeakHandler(delay);
        }
    }

    /// <summary>
    /// Reset on drag start and set on drag end; the delayed callback dismisses the menu only while
    /// this is still false.
    /// </summary>
    private bool dragEnded = false;
    private void DelayedCallback()
    {
        if (!this.dragEnded)
        {
            this.menu?.DismissMenu();
        }
    }

    /// <summary>
    /// Started returns true so this view keeps receiving drag events; each control receiving
    /// Started posts its own callback, which touches only its own menu. Ended records the end and
    /// falls through to the base handler.
    /// </summary>
    public override bool OnDragEvent(Android.Views.DragEvent e)
    {
        switch (e.Action)
        {
            case Android.Views.DragAction.Started:
                // Schedules the delayed callback after the drag starts; if the drag
                // has not ended by then, the context menu opened by the same long click is
                // dismissed, so a long press that turns into a drag does not leave the menu on
                // screen.
                this.handler?.PostDelayed(Utility.BaseConstants.MENU_DISMISS_DELAY_DURING_DRAG_MS);
                this.dragEnded = false;
                return true;

            case Android.Views.DragAction.Ended:
                this.dragEnded = true;
                break;

            // Exited is consumed without further handling.
            case Android.Views.DragAction.Exited:
                return true;
        }
        return base.OnDragEvent(e);
    }

    /// <summary>
    /// Rename the folder or file
    /// </summary>
    public void RenameFolderOrFile()
    {
        // A frozen layout blocks renaming. Initialize must have run, because the editor fields are
        // set only there; the label is swapped for the editor prefilled with the current label,
        // and the keyboard opens.
        if (Utility.BaseUtilities.IsAppLayoutFrozen(this.MainActivity))
        {
            return;
        }
        this.textEditFrame.Visibility = Android.Views.ViewStates.Visible;
        this.labelTextView.Visibility = Android.Views.ViewStates.Gone;
        this.editText.Text = this.Label;
        Utility.BaseUtilities.ShowSoftKeyboard(this.MainActivity, this.editText);
    }

    public void UpdateIconForApp()
    {
        // A frozen layout blocks icon changes as well.
        if (Utility.BaseUtilities.IsAppLayoutFrozen(this.MainActivity))
        {
            return;
        }

        this.MainActivity.IconPackService.ShowIconChangeDialogForIndividualApps(this, this.AppType, this.LauncherActivityInfo);
    }

    /// <summary>
    /// Assigned only in Initialize; null until then.
    /// </summary>
    private EditText editText;
    private LinearLayout textEditFrame;

    /// <summary>
    /// Finishes the rename on the Done action or on a key event whose code is Enter; other actions
    /// return false and are left to the editor.
    /// </summary>
    public bool OnEditorAction(TextView v, [Android.Runtime.GeneratedEnum] Android.Views.InputMethods.ImeAction actionId, Android.Views.KeyEvent? e)
    {
        if (actionId == Android.Views.InputMethods.ImeAction.Done
            || (e is not null
                && e.KeyCode == Android.Views.Keycode.Enter))
        {
            return RenameFolderOrFileDone();
        }
        return false;
    }

    /// <summary>
    /// Non-empty text is trimmed, so "  Docs " becomes "Docs", and the editor closes; returning
    /// false lets the editor's default handling continue. Empty text shows an error toast and
    /// returns true, consuming the action so the editor stays open.
    /// </summary>
    private bool RenameFolderOrFileDone()
    {
        try
        {
            if (!string.IsNullOrEmpty(this.editText.Text))
            {
                this.Label = this.editText.Text.Trim();
                this.textEditFrame.Visibility = Android.Views.ViewStates.Gone;
                this.labelTextView.Visibility = Android.Views.ViewStates.Visible;
                OnRenameControl(this.Label);
                Utility.BaseUtilities.HideSoftKeyboard(this.MainActivity, this);
                return false;
            }
            Utility.BaseUtilities.ShowToast(this.MainActivity, Resource.String.appControl_emptyFolderNameError, ToastLength.Long);
            return true;
        }
        catch { return false; }
    }

    /// <summary>
    /// Folders are persisted under their new name first; then the custom metadata label is updated
    /// for every type.
    /// </summary>
    protected virtual void OnRenameControl(string newLabel)
    {
        if (this.AppType == AppType.Folder)
        {
            this.MainActivity.AppService.RenameFolderAndSaveToLocalStorage(this);
        }
        this.MainActivity.AppService.UpdateLabelOfCustomMetadata(this);
    }

    /// <summary>
    /// The sender must be a PopupMenuItemControl. Tile and pin both call PinApps and differ only in
    /// the flag, false for tile and true for pin; unknown ids are ignored.
    /// </summary>
    protected virtual void OnMenuItemClick(object sender, EventArgs e)
    {
        var item = (PopupMenuItemControl)sender;
        switch (item.ItemId)
        {
            case Resource.Id.menu_add_to_desktop:
                this.MainActivity.AppService.AddAppsToDesktopView(new List<Data.App.IAppUniqueInfo>() { this }, null);
                break;

            case Resource.Id.menu_uninstall:
                UninstallApp();
                break;

            case Resource.Id.menu_rename:
                RenameFolderOrFile();
                break;

            case Resource.Id.menu_change_icon:
                UpdateIconForApp();
                break;

            case Resource.Id.menu_appInfo:
                this.MainActivity.AppService.DisplayAppDetails(this.PackageName);
                break;

            case Resource.Id.menu_share:
                this.MainActivity.FileExplorerService.ShareAsync([ConvertToApp()], Utility.StorageMediaType.FolderAppControl);
                break;

            case Resource.Id.menu_tile_app:
                this.MainActivity.AppService.PinApps(new[] { this }, false);
                break;

            case Resource.Id.menu_pin_app:
                this.MainActivity.AppService.PinApps(new[] { this }, true);
                break;

            case Resource.Id.menu_hideAway:
                this.MainActivity.AppService.HideApp(this.PackageName);
                break;

            case Resource.Id.menu_go_to_desktop_location:
                this.MainActivity.AppService.HighlightDesktopApp(this);
                break;

            case Resource.Id.menu_removeRecentApp:
                this.MainActivity.AppService.RemoveRecentApp(this);
                break;
        }
    }

    /// <summary>
    /// When disposing, drops the activity info, detaches the menu handler, the hover, focus and
    /// right-click subscriptions and the click listeners, so the keyboard service no longer holds
    /// this control, and disposes the icon views and handler. IsDisposed is set in both cases,
    /// before the base dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.LauncherActivityInfo = null;
            this.menu?.SetMenuItemClickedEventHandler(null);
            this.Hover -= Utility.BaseUtilities.OnViewHover;

            this.FocusChange -= Utility.BaseUtilities.OnFocusChange;
            if (this.MainActivity is not null && this.MainActivity.KeyboardService is not null)
            {
            	this.MainActivity.KeyboardService.MouseRightClicked -= KeyboardService_MouseRightClicked;
            }

            this.SetOnLongClickListener(null);
            this.SetOnClickListener(null);
            this.TextIconView?.Dispose();
            this.IconView?.Dispose();
            this.handler?.Dispose();
            this.handler = null;
        }
        this.IsDisposed = true;
        base.Dispose(disposing);
    }
}

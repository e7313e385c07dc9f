using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.TalmeRex.Launcher.WinX.Data;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    /// <summary>
    /// Replaces <see cref="Android.Widget.PopupMenu"/>. 
    /// The challenge with <see cref="Android.Widget.PopupMenu"/> is that the menu can't be dynamically
    /// manipulated or queried after it has been inflated. This class fixes that issue.
    /// </summary>
    /// <remarks>
    /// The underlying infrastructure uses a PopupWindow going with the assumption that
    /// this IconizedMenu will be self-sufficient and self-contained view.
    /// It should not be relying on some other container or views external to it
    /// as this will run into the negative condition of troubleshooting how to
    /// move the anchor view to view the content behind the PopupWindow.
    /// </remarks>
    public class IconizedMenu
    {
        /// <summary>
        /// Log tag shared by all menu instances.
        /// </summary>
        private static readonly string TAG = $"TalmeRexWinX_{typeof(IconizedMenu).Name}";
        private MainActivityBase mainActivity;
        private View bindingAnchorView;

        private const string MenuXmlElement_Item = "item";
        private const string MenuXmlElement_Partition = "partition";

        private const string MenuXmlAttribute_Id = "id";
        private const string MenuXmlAttribute_Title = "title";
        private const string MenuXmlAttribute_TitleStringResource = "titleStringResource";
        private const string MenuXmlAttribute_Shortcut = "menuShortcut";
        private const string MenuXmlAttribute_Icon = "icon";

        /// <summary>
        /// There this two step construction process here. In this step, using the inflated XML, prepare the
        /// following structures and data:
        ///     1) PopupWindow
        ///     2) A View representation for the XML
        ///     3) A dictionary mapping IDs to Control instannces for the XML
        /// </summary>
        private PopupWindow popupWindow;
        private ScrollView popupView;
        private Dictionary<int, PopupMenuItemControl> menuItemIdToMenuItemDictionary;

        /// <summary>
        /// The one menu currently shown; Show replaces it and DismissMenu and Dispose clear it, so
        /// at most one popup is open.
        /// </summary>
        private static IconizedMenu currentMenu;

        /// <summary>
        /// Constructs an IconizedMenu.
        /// </summary>
        /// <param name="context">The context to use.</param>
        /// <param name="view">The view to anchor the popup to.</param>
        public IconizedMenu(MainActivityBase context, View view)
        {
            this.mainActivity = context;
            this.bindingAnchorView = view;
        }

        /// <summary>
        /// Receives clicks for static XML items only; dynamic shortcut items launch their shortcut
        /// directly.
        /// </summary>
        private event EventHandler MenuItemClicked;

        #region Static functions

        public static void DismissCurrentMenu()
        {
            currentMenu?.DismissMenu();
        }

        #endregion

        #region Inflate methods

        /// <summary>
        /// Sets the menu item clicked event handler.
        /// </summary>
        /// <param name="onMenuItemClickHandler"></param>
        public void SetMenuItemClickedEventHandler(EventHandler onMenuItemClickHandler)
        {
            // Replaces any earlier handler rather than adding to it.
            this.MenuItemClicked = onMenuItemClickHandler;
        }

        /// <summary>
        /// Inflates the menu for the input menu resource (inflated XML).
        /// Inflation grouping will happen based on the resource file definition. Each partition creates a separate grouping
        /// </summary>
        /// <param name="menuResource">Menu resource file.</param>
        /// <param name="appPackageName">The package name of the application, if the shortcuts are to be populated into the menu items.</param>
        public void Inflate(int menuResource, string appPackageName = null)
        {
            // App shortcuts, when any are found, form the first group, placed before the XML
            // partitions.
            IList<ShortcutInfo> shortcuts = this.FetchAppSpecificShortcuts(appPackageName);
            List<List<PopupMenuItemDataBase>> menuItemDataListGrouping = new List<List<PopupMenuItemDataBase>>();

            if (shortcuts != null && shortcuts.Count > 0)
            {
                List<PopupMenuItemDataBase> list = new List<PopupMenuItemDataBase>();
                menuItemDataListGrouping.Add(list);

                LauncherApps launcherApps = (LauncherApps)this.mainActivity.GetSystemService(Context.LauncherAppsService);
                foreach (ShortcutInfo shortcut in shortcuts)
                {
                    PopupMenuItemDataDynamic menuItem = new PopupMenuItemDataDynamic()
                    {
                        Title = shortcut.Label(),
                        ShortcutPackage = shortcut.Package,
                        ShortcutId = shortcut.Id,
                        Icon = launcherApps.GetShortcutBadgedIconDrawable(shortcut, 1)
                    };
                    list.Add(menuItem);
                }
            }

            using (XmlReader parser = this.mainActivity.Resources.GetXml(menuResource))
            {
                List<PopupMenuItemDataBase> currentList = null;

                // Skips to the root menu element, so each read after this walks the children.
                parser.MoveToContent();

                while (parser.Read())
                {
                    // A new group is started lazily on the first node after a partition, so a
                    // partition as the last node can leave an empty group and an extra separator.
                    if (currentList == null)
                    {
                        currentList = new List<PopupMenuItemDataBase>();
                        menuItemDataListGrouping.Add(currentList);
                    }

                    if (parser.NodeType == XmlNodeType.Element)
                    {
                        // A partition closes the current group; following items go into a new
                        // group drawn after a separator.
                        if (parser.Name == MenuXmlElement_Partition)
                        {
                            currentList = null;
                        }

                        if (parser.Name == MenuXmlElement_Item)
                        {
                            PopupMenuItemDataStatic menuItem = new PopupMenuItemDataStatic();

                            for (int i = 0; i < parser.AttributeCount; i++)
                            {
                                parser.MoveToAttribute(i);

                                // Attribute names are matched by substring, case-insensitively, so
                                // namespaced names still match. The order of the checks matters:
                                // "titleStringResource" must be tested before "title", since it
                                // also contains it.
                                if (parser.Name.Contains(MenuXmlAttribute_Id, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Resource references arrive as "@" followed by a number;
                                    // dropping the first character gives the numeric id. A value
                                    // in any other form makes int.Parse throw.
                                    menuItem.ResourceId = int.Parse(parser.Value.Substring(1, parser.Value.Length - 1));

                                }
                                else if (parser.Name.Contains(MenuXmlAttribute_TitleStringResource, StringComparison.OrdinalIgnoreCase))
                                {
                                    menuItem.Title = this.mainActivity.GetString(int.Parse(parser.Value.Substring(1, parser.Value.Length - 1)));

                                }
                                else if (parser.Name.Contains(MenuXmlAttribute_Shortcut, StringComparison.OrdinalIgnoreCase))
                                {
                                    menuItem.ShortcutCommand = parser.Value;

                                }
                                else if (parser.Name.Contains(MenuXmlAttribute_Title, StringComparison.OrdinalIgnoreCase))
                                {
                                    menuItem.Title = parser.Value;

                                }
                                else if (parser.Name.Contains(MenuXmlAttribute_Icon, StringComparison.OrdinalIgnoreCase))
                                {
                                    string menuIconValue = parser.Value;
                                    // An icon value in "@" plus number form is resolved as a
                                    // string resource; any other value is used as the icon text
                                    // itself.
                                    if (!string.IsNullOrEmpty(menuIconValue) &&
                                        int.TryParse(menuIconValue.Substring(1, menuIconValue.Length - 1), out int resourceId))
                                    {
                                        menuItem.IconText = this.mainActivity.GetString(resourceId);
                                    }
                                    else
                                    {
                                        menuItem.IconText = menuIconValue;
                                    }
                                }
                            }

                            // Items seen before any partition use the group created at the top of
                            // the loop, so currentList is never null here.
                            currentList.Add(menuItem);
                        }
                    }
                }
            }

            // Static XML groups follow the shortcut group in the final order.
            this.Inflate(menuItemDataListGrouping);
        }

        /// <summary>
        /// This method doesn't inflate the menu from an XML, but rather inflates using menu items passed in.
        /// </summary>
        /// <param name="menuItemData">The dynamic menu items to show.</param>
        public void Inflate(List<PopupMenuItemDataBase> menuItemData)
        {
            List<List<PopupMenuItemDataBase>> menuItemDataListGrouping = new List<List<PopupMenuItemDataBase>>()
            {
                menuItemData
            };
            this.Inflate(menuItemDataListGrouping);
        }

        /// <summary>
        /// Builds the view tree for every group, with a one-pixel gray separator between groups.
        /// Only static items go into the id map, so hide, unhide, disable and the visibility check
        /// in Show never see dynamic shortcut items.
        /// </summary>
        private void Inflate(List<List<PopupMenuItemDataBase>> menuItemDataListGrouping)
        {
            this.popupView = (ScrollView)this.mainActivity.LayoutInflater.Inflate(Resource.Layout.PopupMenu, null);
            LinearLayout menuLayout = this.popupView.FindViewById<LinearLayout>(Resource.Id.popupMenuLayout);
            this.UpdateMenuViewToMatchWindowsStyle(menuLayout);

            this.menuItemIdToMenuItemDictionary = new Dictionary<int, PopupMenuItemControl>();

            bool firstFlag = true;

            foreach (var menuItemDataList in menuItemDataListGrouping)
            {
                if (!firstFlag)
                {
                    //Draw a separator
                    LinearLayout horizontalLineView = new LinearLayout(this.mainActivity);
                    LinearLayout.LayoutParams lineLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 1);
                    int horizontalPadding = this.mainActivity.DeviceConstants.ControlMargin;
                    lineLayoutParams.SetMargins(horizontalPadding, 0, horizontalPadding, 0);
                    horizontalLineView.SetBackgroundColor(Color.Gray);
                    menuLayout.AddView(horizontalLineView, lineLayoutParams);
                }
                firstFlag = false;

                foreach (var temporaryMenuItemData in menuItemDataList)
                {
                    if (temporaryMenuItemData is PopupMenuItemDataStatic)
                    {
                        PopupMenuItemDataStatic menuItemData = temporaryMenuItemData as PopupMenuItemDataStatic;

                        PopupMenuItemControl popupMenuItemControl = new PopupMenuItemControl(this.mainActivity)
                        {
                            Label = temporaryMenuItemData.Title,
                            Shortcut = menuItemData.ShortcutCommand,
                            Icon = menuItemData.IconText,
                            ItemId = menuItemData.ResourceId,
                        };
                        popupMenuItemControl.SetClickedEventHandler(this.OnMenuItemClicked);

                        menuLayout.AddView(popupMenuItemControl);

                        // A duplicate resource id in one menu makes Dictionary.Add throw.
                        this.menuItemIdToMenuItemDictionary.Add(menuItemData.ResourceId, popupMenuItemControl);
                    }
                    else if (temporaryMenuItemData is PopupMenuItemDataDynamic)
                    {
                        PopupMenuItemDataDynamic menuItemData = temporaryMenuItemData as PopupMenuItemDataDynamic;

                        PopupMenuItemControlDynamic popupMenuItemControl = new PopupMenuItemControlDynamic(this.mainActivity)
                        {
                            Label = temporaryMenuItemData.Title,
                            Icon = menuItemData.Icon,
                            ShortcutPackage = menuItemData.ShortcutPackage,
                            ShortcutId = menuItemData.ShortcutId,
                        };
                        popupMenuItemControl.SetClickedEventHandler(this.OnMenuItemClicked);

                        menuLayout.AddView(popupMenuItemControl);
                    }
                }
            }
        }

        private void UpdateMenuViewToMatchWindowsStyle(LinearLayout view)
        {
            try
            {
                Color color = ThemeUtilities.WindowColorWithTransparency;
                // Legacy Windows 10 mode uses square corners; otherwise the wide device radius.
                int wideRadiusValue = this.mainActivity.LauncherSettings.IsLegacyWindows10Mode ? 0 :
                    this.mainActivity.DeviceConstants.WideRadius;

                view.SetRoundedViewColorAndRadius(color, wideRadiusValue, ThemeUtilities.OutlineColor1);
            }
            catch (Exception ex)
            {
                Log.Error(TAG, $"UpdateMenuViewToMatchWindowsStyle. Exception: {ex}");
            }
        }

        #endregion

        /// <summary>
        /// Returns null for no package or on any failure, such as when the launcher cannot query
        /// shortcuts. Both manifest and dynamic shortcuts for the current user are included.
        /// </summary>
        private IList<ShortcutInfo> FetchAppSpecificShortcuts(string appPackageName)
        {
            try
            {
                if (string.IsNullOrEmpty(appPackageName))
                {
                    return null;
                }

                LauncherApps launcherApps = (LauncherApps)this.mainActivity.GetSystemService(Context.LauncherAppsService);
                LauncherApps.ShortcutQuery shortcutQuery = new LauncherApps.ShortcutQuery();  
                shortcutQuery.SetQueryFlags(LauncherAppsShortcutQueryFlags.MatchDynamic | LauncherAppsShortcutQueryFlags.MatchManifest);
                shortcutQuery.SetPackage(appPackageName);

                return launcherApps.GetShortcuts(shortcutQuery, Android.OS.Process.MyUserHandle());
            }
            catch
            {
                return null;
            }
        }

        private void OnMenuItemClicked(object sender, EventArgs e)
        {
            if (sender is PopupMenuItemControlDynamic)
            {
                PopupMenuItemControlDynamic dynamicTypeMenu = sender as PopupMenuItemControlDynamic;
                this.mainActivity.AppService.LaunchShortcut(dynamicTypeMenu.ShortcutPackage, dynamicTypeMenu.ShortcutId);
            }
            else
            {
                this.MenuItemClicked?.Invoke(sender, new EventArgs());
            }

            // Any item click closes the popup after its action runs.
            this.popupWindow.Dismiss();
        }

        /// <summary>
        /// Dismisses the popup and releases its views; errors are swallowed so the static current
        /// menu is always cleared.
        /// </summary>
        public void DismissMenu()
        {
            try
            {
                this.popupWindow.Dismiss();
                this.Dispose();
            }
            catch
            {
            }
            finally
            {
                currentMenu = null;
            }
        }

        #region Menu item disable, hide and unhide

        /// <summary>
        /// Hides the menu item for the input ID.
        /// </summary>
        /// <param name="menuItemResourceId"></param>
        public void HideMenuItem(int menuItemResourceId)
        {
            PopupMenuItemControl menuItem;
            if (this.menuItemIdToMenuItemDictionary.TryGetValue(menuItemResourceId, out menuItem))
            {
                menuItem.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Unhides the menu item for the input ID.
        /// </summary>
        /// <param name="menuItemResourceId"></param>
        public void UnhideMenuItem(int menuItemResourceId)
        {
            PopupMenuItemControl menuItem;
            if (this.menuItemIdToMenuItemDictionary.TryGetValue(menuItemResourceId, out menuItem))
            {
                menuItem.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Disables the menu item for the input ID.
        /// </summary>
        /// <param name="menuItemResourceId"></param>
        public void DisableMenuItem(int menuItemResourceId)
        {
            PopupMenuItemControl menuItem;
            if (this.menuItemIdToMenuItemDictionary.TryGetValue(menuItemResourceId, out menuItem))
            {
                menuItem.Disable();
            }
        }
        #endregion

        /// <summary>
        /// WALKAROUND: If this is not sufficiently handled then this will cause memory leaks! 
        /// Unhandled items: 
        ///     1) Static variables such as handlers for events.
        ///     2) Mappings to the individual subcontrols that are referenced outside of this 'popupView'.
        ///     3) The 'popupView' itself. It is required to kill that since new instances of Popupmenu
        ///         are constructed continually.
        /// </summary>
        private void Dispose()
        {
            // After this runs the instance is no longer usable; showing it again needs a fresh
            // inflate and would fail without one.
            this.mainActivity = null;
            currentMenu = null;

            LinearLayout menuLayout = this.popupView.FindViewById<LinearLayout>(Resource.Id.popupMenuLayout);
            menuLayout.DisposeAndRemoveChildren(true);
            this.popupView.Dispose();

            this.MenuItemClicked = null;
            this.menuItemIdToMenuItemDictionary.Clear();
          
            this.popupWindow?.Dispose();
        }

        /// <summary>
        /// Shows the menu as a drop-down anchored to the bound view.
        /// Only one menu is visible at a time; the previously shown menu is dismissed.
        /// </summary>
        public void Show()
        {
            // Dismissing the previous menu must come before the assignment, since DismissMenu
            // clears currentMenu.
            currentMenu?.DismissMenu(); //Dismiss the currently visible menu, as there should be only one menu visible at a time.
            currentMenu = this; //Set the static currenntMenu to 'this'

            // Only static items are counted, so a menu made only of app shortcuts is treated as
            // empty and is not shown.
            bool areAnyItemsVisible = this.menuItemIdToMenuItemDictionary.Values.Any(t => t.Visibility == ViewStates.Visible);
            if (!areAnyItemsVisible)
            {
                //Nothing to show; so show nothing
                currentMenu.DismissMenu();
                return;
            }

            this.bindingAnchorView.PlaySoundEffect(SoundEffects.Click);
            // WrapContent as a measure spec stands in for an unspecified measure, letting the view
            // report its full natural size.
            this.popupView.Measure(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            // Height is capped at three quarters of the desktop height; the scroll view scrolls
            // the rest. For a desktop of 1600 pixels the cap is 1200.
            int popupViewHeight = Math.Min(this.popupView.MeasuredHeight, (int)(this.mainActivity.WindowsManagerBase.DesktopHeight * 0.75));

            // The popup window starts non-focusable so touches outside dismiss it without taking
            // key focus; it is made focusable only when the accessible context menu setting is on.
            this.popupView.Focusable = false;
            this.popupWindow = new PopupWindow(this.popupView)
            {
                OutsideTouchable = true,
                Touchable = true,
                Width = this.popupView.MeasuredWidth,
                Height = popupViewHeight,
                AnimationStyle = Resource.Style.Animation
            };

            if (this.mainActivity.LauncherSettings.MakeContextMenuAccessible)
            {
                this.popupWindow.Focusable = true;
            }

            // A background drawable is set so the outside-touchable setting can dismiss the popup.
            this.popupWindow.SetBackgroundDrawable(this.mainActivity.ConvertBitmapToDrawable(null));

            try
            {
                // A failure here, for example with a detached anchor, shows an error toast instead
                // of crashing.
                this.popupWindow.ShowAsDropDown(this.bindingAnchorView); //Show the popup
            }
            catch
            {
                this.mainActivity.ShowToast(Resource.String.iconizedMenu_showError, ToastLength.Long);
            }
        }
    }
}

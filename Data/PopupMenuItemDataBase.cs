/*
 * Popup menu item records that share a Title. The dynamic variant carries a drawable icon plus a
 * shortcut package and id; the static variant carries an icon text, a command string and a
 * resource id.
 */
namespace Com.TalmeRex.Launcher.WinX.Data;
public class PopupMenuItemDataBase
{
    public string Title { get; set; }
}

public class PopupMenuItemDataDynamic : PopupMenuItemDataBase
{
    public Android.Graphics.Drawables.Drawable Icon { get; set; }
    public string ShortcutPackage { get; set; }
    public string ShortcutId { get; set; }

}

public class PopupMenuItemDataStatic : PopupMenuItemDataBase
{
    public string IconText { get; set; }
    public string ShortcutCommand { get; set; }
    public int ResourceId { get; set; }
}

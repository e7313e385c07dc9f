using Android.Provider;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
	/// <summary>
	/// Request codes for activity results. Each must stay unique so a result is routed to the right
	/// handler.
	/// </summary>
	public static class ActivityRequestCodes
	{
		public const int ADD_DEVICE_ADMIN = 500;
		public const int PICK_APPWIDGET = 600;
		public const int PICK_SHORTCUT = 700;
		public const int CREATE_SHORTCUT = 800;
		public const int CONFIGURE_APPWIDGET = 900;
		public const int PICK_IMAGE_FOR_WALLPAPER = 1000;
		public const int PICK_IMAGE_FOR_ICON = 1100;
		public const int PICK_IMAGE_FOR_CHANGE_ICON_SETTING = 1200;
		public const int REQUEST_BIND_APPWIDGET = 1300;
		public const int CONFIRM_DEVICE_CREDENTIALS = 1400;
	}

	public enum ColorEntity
	{
		Desktop,
		Theme,
		Tiles
	}

	public enum ColorScheme
	{
		Dark,
		Light,
		System         
	}

	public enum DesktopBackgroundType
	{
		WinXWallpaper,
		SystemWallpaper,
		Color,
		BingWallPaper
	}

	/// <summary>
	/// None is the default value, so an unset field means no transfer.
	/// </summary>
	public enum DataTransferAction
	{
		None,
		UploadToRemoteDrive,
		DownloadFromRemoteDrive,
		CopyRemoteDriveToRemoteDrive
	}

	public enum FilesSortOption
	{
		DateDescending,
		DateAscending,
		NameAscending,
		NameDescending,
		SizeAscending,
		SizeDescending
	}

	public enum ContactsDisplayFlag
	{
		//Normal
		All,

		//Priority
		Favorite
	}

	public enum DesktopAffiliation
	{
		None,
		Left,
		Right
	}

	public enum FileActionState
	{
		/// <summary>
		/// NA is the default value of an unset field, kept apart from every real outcome.
		/// </summary>
		NA,

		Succeeded,
		Failed,
		EmptyFile,
		NoOp,
		Canceled
	}

	// device types supported by our app
	public enum DeviceType
	{
		Flat,

		FoldType,

		HingeType
	}

	// device fold statuses relevant to our app
	public enum DeviceFoldStatus
	{
		Closed,

		FullOpen,

		HalfOpen
	}

	public enum CreateOption
	{
		None,
		Folder,
		TxtFile,
		WordFile,
		ExcelFile,
		PowerpointFile
	}

	public enum AudioType
	{
		Ringer,
		VoiceCall,
		Media,
		Notification,
		System
	}

	/// <summary>
	/// Members take numbers from their order, so add new ones at the end to keep stored values
	/// meaningful.
	/// </summary>
	public enum BackupType
	{
		LauncherSettings,
		TiledApps,
		PinnedApps,
		DesktopApps,
		HiddenApps,
		AppsMetadata,
		LauncherAgnosticSettings
	}

	public enum DynamicViewAlignment
	{
		//text, directionality, orientation
		Start,
		//gravity:center_horizontal
		Center,
		//text, directionality, orientation
		End,
		// The members below have no rule of their own: along a horizontal taskbar they fall
		// back to End, along a vertical one to the top.
		Bottom,
		BottomJustified,
		BottomRight,
		Top,
		VerticallyBelowSearch
	}

	/// <summary>
	/// Used for drag and drop. Numbers follow declaration order, so add new types only at the end.
	/// </summary>
	public enum AppType
	{
		App,
		Widget,
		Folder,
		File,
		Shortcut,
		SystemFolder,
		SystemFile,
		SystemFileShortcut,
		SystemFolderShortcut,
		RecycleBinFolder
	}

	/// <summary>
	/// None is the default, meaning the clipboard has no pending cut or copy.
	/// </summary>
	public enum ClipboardExpectedAction
	{
		None,
		Cut,
		Copy
	}
}

namespace Com.TalmeRex.Launcher.WinX.Utility
{
	/// <summary>
	/// Keys of AppServiceBase.WelcomeVideoApps. Keys 1 and 2 are the introduction and premium
	/// videos that AppService adds first, so these start at 3; pages read the videos by key.
	/// </summary>
	public enum WelcomeVideoActionEnum
	{
		Foldable = 3,
		DragDrop = 4,
		FolderSecurity = 5,
		KeyboardAndMouse = 6
	}

	/// <summary>
	/// Keys of AppServiceBase.WalkthroughVideoApps; pages read the videos by key.
	/// </summary>
	public enum WalkThroughVideoActionEnum
	{
		WindowsManager = 1
	}
}

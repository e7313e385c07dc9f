namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	/// <summary>
	/// Immutable app identity. The name and the label are optional and default to null.
	/// </summary>
	public class AppUniqueInfo : IAppUniqueInfo
	{
		public AppUniqueInfo( string packageName, string name = null, string label = null )
		{
			PackageName = packageName;
			Name = name;
			Label = label;
		}

		public string PackageName { get; }

		public string Name { get; }

		public string Label { get; }
	}
}

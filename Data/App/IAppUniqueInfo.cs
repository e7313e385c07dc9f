/*
 * Identifies an app by its package name and name, with a label.
 */
namespace Com.TalmeRex.Launcher.WinX.Data.App
{
	public interface IAppUniqueInfo
	{
		string PackageName { get; }

		string Name { get; }

		string Label { get; }
	}
}

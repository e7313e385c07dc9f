using System.Threading.Tasks;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
namespace Com.TalmeRex.Launcher.WinX.Api.Views.Interfaces
{
    /// <summary>
    /// Don't reuse the same button [id] between HeaderBar and FooterBar
    /// 
    /// The calling code uses this to uniquely identify views
    /// </summary>
    public interface IWindow
	{
		MainActivityBase MainActivity { get; }

		IWindowView Shell { get; }

		string WindowViewId { get; }

		/// <summary>
		/// Receives the hosting shell, window id and an untyped input that each window must cast
		/// itself.
		/// </summary>
		Task InitializeWindowAsync( IWindowView Shell, string windowId, object input );

		/// <summary>
		/// Replaces the input of a window that is already initialized.
		/// </summary>
		Task UpdateWindowInputAsync( object input );

		void OnViewClosed();

		Task<bool> TryToActOnBackbuttonPressAsync();

		/// <summary>
		/// Good place to remove resources. Is called everytime shell is removed or minimized. Absence of this call doesn't mean shell is closed
		/// 
		/// Just means that it was just comined back to the desktop. Will be called everytime header bar is removed
		/// </summary>
		void OnMoveBackOrMinimizeShell();
	}
}

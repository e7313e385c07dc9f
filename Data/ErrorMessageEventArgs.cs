/*
 * Event arguments that carry one error message string, set only through the constructor.
 */
using System;

namespace Com.TalmeRex.Launcher.WinX.Data;
public class ErrorMessageEventArgs : EventArgs
{
	public ErrorMessageEventArgs(string errorMessage) =>
		ErrorMessage = errorMessage;
	public string ErrorMessage { get; private set; }
}

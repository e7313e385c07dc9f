/*
 * Records unhandled managed exceptions raised through the Android environment as a crash message
 * in the activity's local storage. It then sends that message by email and clears it when
 * CheckLastLoadCrashMessageAndAskEmailPermission is called. The constructor subscribes to
 * AndroidEnvironment.UnhandledExceptionRaiser and Dispose unsubscribes, so every unhandled
 * exception in between overwrites the stored message. The stored text stays in storage until a
 * check finds it and clears it.
 */
using System;
using Android.Runtime;
using Android.Util;
using Com.TalmeRex.Launcher.WinX.Services;
using Java.Lang;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
    public class ExceptionHandler : Java.Lang.Object
    {
        private static readonly string TAG = $"TalmeRexWinX_{ nameof(ExceptionHandler) }";
        private MainActivityBase mainActivity;

        public ExceptionHandler(MainActivityBase mainActivity)
        {
            this.mainActivity = mainActivity;
            AndroidEnvironment.UnhandledExceptionRaiser += OnAndroidEnvironmentUnhandledExceptionRaiser;
        }

        /// <summary>
        /// Constructor used when the runtime wraps an existing Java instance. It leaves
        /// mainActivity null and does not subscribe to the event.
        /// </summary>
        protected ExceptionHandler(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private void OnAndroidEnvironmentUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs unhandledExceptionEventArgs)
        {
            // The original exception is kept as the inner exception, so the stored ToString text
            // includes its type, message and stack trace under this label.
            var ex = new System.Exception("OnAndroidEnvironmentUnhandledExceptionRaiser", unhandledExceptionEventArgs.Exception);
            LogUnhandledException(ex);
        }

        private void LogUnhandledException(System.Exception exception)
        {
            // Errors while saving are swallowed, so recording a crash can never throw from inside
            // the crash handler itself.
            try
            {
                var errorMessage = $"Time: {DateTime.Now}\r\nError: Unhandled Exception\r\n{exception.ToString()}";
                mainActivity.LocalStorageService.AppCrashMessageFromLastRun = errorMessage;
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                // Unsubscribing removes this instance from the static event, so the event no
                // longer keeps the handler and its activity alive.
                AndroidEnvironment.UnhandledExceptionRaiser -= OnAndroidEnvironmentUnhandledExceptionRaiser;
                mainActivity = null;
                Log.Debug(TAG, "Disposed");
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Does nothing when no message is stored. Any error, for example after Dispose has set
        /// mainActivity to null, is swallowed.
        /// </summary>
        public void CheckLastLoadCrashMessageAndAskEmailPermission()
        {
            try
            {
                var crashMessage = mainActivity.LocalStorageService.AppCrashMessageFromLastRun;
                if (!string.IsNullOrEmpty(crashMessage))
                {
                    // The send must start before the message is cleared, because SendEmailForCrash
                    // reads the message from storage again. Clearing first would send an empty
                    // report.
                    SendEmailForCrash();
                    mainActivity.LocalStorageService.AppCrashMessageFromLastRun = string.Empty;
                }
            }
            catch
            {
            }
        }

        private void SendEmailForCrash()
        {
            var crashMessage = mainActivity.LocalStorageService.AppCrashMessageFromLastRun;
            // The returned task is not awaited, so the caller clears the stored message right
            // after the send starts, whether or not the email succeeds.
            SendgridEmailService.SendCrashReportEmailAsync(mainActivity, crashMessage);
        }
    }
}

#nullable enable
using System;

using Android.App;
using Android.Content;

namespace Com.TalmeRex.Launcher.WinX.Data.App
{

    /// <summary>
    /// Activity result args
    /// </summary>
    public class ActivityResultEventArgs : EventArgs
    {

        /// <summary>
        /// Carries the result of a started activity to listeners.
        /// </summary>
        public ActivityResultEventArgs(int requestCode, Result resultCode, Intent data)
        {
            RequestCode = requestCode;
            ResultCode = resultCode;
            Data = data;
        }

        /// <summary>
        /// Activity result request code
        /// </summary>
        public int RequestCode { get; private set; }

        /// <summary>
        /// Activity result code
        /// </summary>
        public Result ResultCode { get; private set; }

        /// <summary>
        /// Activity result data
        /// </summary>
        public Intent Data { get; private set; }
    }
}

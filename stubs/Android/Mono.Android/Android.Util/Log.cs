// Stand-in of Mono.Android: Android.Util.Log and AndroidException. Logging writes nothing unless the
// environment variable LAUNCHER_LOG=1, then it goes to stderr.
using System;

namespace Android.Util
{
    public sealed partial class Log : Java.Lang.Object
    {
        static readonly bool enabled = Environment.GetEnvironmentVariable("LAUNCHER_LOG") == "1";

        static int Write(string level, string tag, string msg, Exception tr = null)
        {
            if (!enabled)
                return 0;
            string line = level + "/" + tag + ": " + msg + (tr != null ? Environment.NewLine + tr : "");
            Console.Error.WriteLine(line);
            return line.Length;
        }

        public static int Verbose(string tag, string msg) => Write("V", tag, msg);

        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        public static int Info(string tag, string format, params object[] args) => Write("I", tag, string.Format(format, args));

        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        public static int Warn(string tag, string msg, Java.Lang.Throwable tr) => Write("W", tag, msg, tr);

        public static int Error(string tag, string msg) => Write("E", tag, msg);

        public static int Error(string tag, string msg, Java.Lang.Throwable tr) => Write("E", tag, msg, tr);

        public static int Error(string tag, string format, params object[] args) => Write("E", tag, string.Format(format, args));

        public static int Wtf(string tag, string msg) => Write("F", tag, msg);

        public static string GetStackTraceString(Java.Lang.Throwable tr) => tr?.ToString() ?? "";
    }

    public partial class AndroidException : Java.Lang.Exception
    {
        public AndroidException()
        {
        }

        public AndroidException(string message) : base(message)
        {
        }
    }
}

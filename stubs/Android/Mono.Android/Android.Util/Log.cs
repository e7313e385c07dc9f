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
            // The count is of characters in the line, where Android's Log methods return the
            // number of bytes written to the log.
            return line.Length;
        }

        public static int Verbose(string tag, string msg) => Write("V", tag, msg);

        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Info(string tag, string msg) => Write("I", tag, msg);

        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        public static int Error(string tag, string msg) => Write("E", tag, msg);
    }

    public partial class AndroidException : Java.Lang.Exception
    {
        public AndroidException(string message) : base(message)
        {
        }
    }
}

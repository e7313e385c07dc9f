// Stand-in of Mono.Android: Android.OS.LocaleList, the user's preferred locales.
namespace Android.OS
{
    public sealed partial class LocaleList : Java.Lang.Object, IParcelable
    {
        readonly Java.Util.Locale[] list;

        public LocaleList(params Java.Util.Locale[] list)
        {
            this.list = list ?? new Java.Util.Locale[0];
        }

        /// <summary>
        /// Holds only the default locale, not the user's full preference list.
        /// </summary>
        public static LocaleList Default => new LocaleList(Java.Util.Locale.Default);

        public int Size() => list.Length;

        public Java.Util.Locale Get(int index) => index >= 0 && index < list.Length ? list[index] : null;

        public override string ToString() => "[" + string.Join(",", (object[])list) + "]";
    }
}

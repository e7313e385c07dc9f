// Stand-in of Mono.Android: Android.Widget.Toast. Show() records the text as a "toast" that leaves the app.
using Android.Content;

namespace Android.Widget
{
    public partial class Toast : Java.Lang.Object
    {
        Toast(Context context, string text, ToastLength duration)
        {
            Context = context;
            Text = text;
            Duration = duration;
        }

        public Context Context { get; private set; }

        /// <summary>Stand-in: the text shown.</summary>
        public string Text { get; private set; }

        public ToastLength Duration { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text ?? "", duration);

        public static Toast MakeText(Context context, int resId, ToastLength duration) =>
            new Toast(context, Android.Content.Res.Resources.System.GetString(resId), duration);

        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast(context, text?.ToString() ?? "", duration);

        public void SetText(string text) => Text = text ?? "";

        public virtual void Show() => Android.Stub.Device.Send("toast", Text);

        /// <summary>
        /// Cancel does nothing here; Android's cancel hides a shown toast.
        /// </summary>
        public virtual void Cancel()
        {
        }
    }
}

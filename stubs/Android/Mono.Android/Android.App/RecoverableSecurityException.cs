// Stand-in of Mono.Android: Android.App.RecoverableSecurityException and RemoteAction (the consent the user can give).
namespace Android.App
{
    public sealed partial class RecoverableSecurityException : Java.Lang.SecurityException
    {
        /// <summary>
        /// This stub drops cause and uses userMessage as the message; on Android the message comes
        /// from cause.
        /// </summary>
        public RecoverableSecurityException(Java.Lang.Throwable cause, string userMessage, RemoteAction userAction) : base(userMessage)
        {
            UserAction = userAction;
        }

        public RemoteAction UserAction { get; }
    }

    public sealed partial class RemoteAction : Java.Lang.Object, Android.OS.IParcelable
    {
        public RemoteAction(Android.Graphics.Drawables.Icon icon, string title, string contentDescription, PendingIntent intent)
        {
            Icon = icon;
            Title = title;
            ContentDescription = contentDescription;
            ActionIntent = intent;
        }

        public Android.Graphics.Drawables.Icon Icon { get; }

        public string Title { get; }

        public string ContentDescription { get; }

        public PendingIntent ActionIntent { get; }
    }
}

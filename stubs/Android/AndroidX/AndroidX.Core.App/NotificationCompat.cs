// Stand-in of AndroidX: AndroidX.Core.App.NotificationCompat with its Builder, which builds the
// notification through Android.App.Notification.Builder.
using Android.App;
using Android.Content;
using AndroidX.StandIn;

namespace AndroidX.Core.App
{
    public partial class NotificationCompat : Java.Lang.Object
    {
        public partial class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly string channelId;
            bool autoCancel;
            string title;
            string text;
            int smallIcon;
            PendingIntent contentIntent;

            public Builder(Context context, string channelId)
            {
                this.context = context;
                this.channelId = channelId;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                this.autoCancel = autoCancel;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                this.text = text;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                smallIcon = icon;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                contentIntent = intent;
                return this;
            }

            public Notification Build()
            {
                // The stub always builds through Notification.Builder(context, channelId), which
                // exists only from API 26; the AndroidX builder also runs on older platforms,
                // where it drops the channel id.
                var builder = new Notification.Builder(context, channelId)
                    .SetAutoCancel(autoCancel)
                    .SetContentTitle(title)
                    .SetContentText(text)
                    .SetSmallIcon(smallIcon);
                if (contentIntent != null)
                    builder = builder.SetContentIntent(contentIntent);
                return builder.Build();
            }
        }
    }
}

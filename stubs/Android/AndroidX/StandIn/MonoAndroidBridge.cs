// Part of the AndroidX stand-in, not of a library: a pre-merge bridge to Mono.Android members that
// other helpers write in parallel (ViewGroup.AddView, Context.GetColor, Bitmap.GetPixel, ...).
// These are extension members, which C# uses only when the type has no such member of its own: once
// the owners' Mono.Android stand-in is merged, every call in the AndroidX, Syncfusion and Play
// stand-ins binds to the owner's member and this file is unused (it can then be deleted, which also
// checks at compile time that every bridged member exists). Until then the bodies reach the members
// at run time (dynamic / reflection).
using System;
using System.Reflection;

namespace AndroidX.StandIn
{
    internal static class MonoAndroidBridge
    {
        static object CallStatic(Type type, string name, params object[] args)
        {
            foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name == name && method.GetParameters().Length == args.Length)
                    return method.Invoke(null, args);
            }
            throw new MissingMethodException(type.FullName, name);
        }

        static object GetStatic(Type type, string name)
        {
            var property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Static)
                ?? throw new MissingMemberException(type.FullName, name);
            return property.GetValue(null);
        }

        extension(Android.Views.ViewGroup group)
        {
            public void AddView(Android.Views.View child) => ((dynamic)group).AddView(child);

            public void RemoveView(Android.Views.View child) => ((dynamic)group).RemoveView(child);

            public void RemoveAllViews() => ((dynamic)group).RemoveAllViews();
        }

        extension(Android.Views.MotionEvent e)
        {
            public Android.Views.MotionEventActions Action => (Android.Views.MotionEventActions)(int)((dynamic)e).Action;

            public float RawX => (float)((dynamic)e).RawX;

            public float RawY => (float)((dynamic)e).RawY;
        }

        extension(Android.Views.View view)
        {
            public void SetOnClickListener(Android.Views.View.IOnClickListener listener) => ((dynamic)view).SetOnClickListener(listener);
        }

        extension(Android.Widget.TextView textView)
        {
            public string Text
            {
                get => (string)((dynamic)textView).Text;
                set => ((dynamic)textView).Text = value;
            }
        }

        extension(Android.Views.LayoutInflater)
        {
            public static Android.Views.LayoutInflater From(Android.Content.Context context)
                => (Android.Views.LayoutInflater)CallStatic(typeof(Android.Views.LayoutInflater), "From", context);
        }

        extension(Android.Content.Context context)
        {
            public Android.Graphics.Drawables.Drawable GetDrawable(int id) => (Android.Graphics.Drawables.Drawable)((dynamic)context).GetDrawable(id);

            public Android.Graphics.Color GetColor(int id) => (Android.Graphics.Color)((dynamic)context).GetColor(id);

            public Android.Content.Res.Resources Resources => (Android.Content.Res.Resources)((dynamic)context).Resources;
        }

        extension(Android.Graphics.Color color)
        {
            public int ToArgb() => (int)((dynamic)color).ToArgb();
        }

        extension(Android.Content.Res.Resources resources)
        {
            public Android.Graphics.Typeface GetFont(int id) => (Android.Graphics.Typeface)((dynamic)resources).GetFont(id);
        }

        extension(Android.Graphics.Bitmap bitmap)
        {
            public int Width => (int)((dynamic)bitmap).Width;

            public int Height => (int)((dynamic)bitmap).Height;

            public int GetPixel(int x, int y) => (int)((dynamic)bitmap).GetPixel(x, y);
        }

        extension(Java.IO.File file)
        {
            public string AbsolutePath => (string)((dynamic)file).AbsolutePath;
        }

        extension(Android.Net.Uri)
        {
            public static Android.Net.Uri Parse(string uriString)
                => (Android.Net.Uri)CallStatic(typeof(Android.Net.Uri), "Parse", uriString);
        }

        extension(Java.Util.Calendar calendar)
        {
            public long TimeInMillis
            {
                get => (long)((dynamic)calendar).TimeInMillis;
                set => ((dynamic)calendar).TimeInMillis = value;
            }
        }

        extension(Java.Util.Calendar)
        {
            public static Java.Util.Calendar Instance => (Java.Util.Calendar)GetStatic(typeof(Java.Util.Calendar), "Instance");
        }

        extension(Java.Util.Locale locale)
        {
            public string ToLanguageTag() => (string)((dynamic)locale).ToLanguageTag();
        }

        extension(Android.App.Notification.Builder builder)
        {
            public Android.App.Notification.Builder SetAutoCancel(bool autoCancel) => (Android.App.Notification.Builder)((dynamic)builder).SetAutoCancel(autoCancel);

            public Android.App.Notification.Builder SetContentTitle(string title) => (Android.App.Notification.Builder)((dynamic)builder).SetContentTitle(title);

            public Android.App.Notification.Builder SetContentText(string text) => (Android.App.Notification.Builder)((dynamic)builder).SetContentText(text);

            public Android.App.Notification.Builder SetSmallIcon(int icon) => (Android.App.Notification.Builder)((dynamic)builder).SetSmallIcon(icon);

            public Android.App.Notification.Builder SetContentIntent(Android.App.PendingIntent intent) => (Android.App.Notification.Builder)((dynamic)builder).SetContentIntent(intent);

            public Android.App.Notification Build() => (Android.App.Notification)((dynamic)builder).Build();
        }
    }
}

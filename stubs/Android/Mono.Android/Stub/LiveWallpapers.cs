// Part of the Android stand-in, not of Android: the system's live-wallpaper screen. When the app asks for
// ACTION_CHANGE_LIVE_WALLPAPER, the screen is shown (recorded); the user's OK (the host's "result OK") makes the
// system create the wallpaper service, take its engine and give it a visible surface, as Android does.
using System;
using Android.Content;

namespace Android.Stub
{
    public static partial class LiveWallpapers
    {
        public const string ActionChangeLiveWallpaper = "android.service.wallpaper.CHANGE_LIVE_WALLPAPER";
        const string ExtraComponent = "android.service.wallpaper.extra.LIVE_WALLPAPER_COMPONENT";

        /// <summary>The open live-wallpaper screen's request, or null.</summary>
        public static Intent Shown { get; internal set; }

        /// <summary>The engine of the live wallpaper that is set, or null.</summary>
        public static Android.Service.Wallpaper.WallpaperService.Engine Engine { get; private set; }

        /// <summary>The user's answer on the open screen: OK sets the wallpaper (on the main thread).</summary>
        public static void Answer(bool ok)
        {
            var request = Shown;
            Shown = null;
            if (!ok || !(request?.GetParcelableExtra(ExtraComponent) is ComponentName component))
                return;
            var type = ActivityThread.FindAppType(component.ClassName);
            if (type == null || !typeof(Android.Service.Wallpaper.WallpaperService).IsAssignableFrom(type))
                throw new InvalidOperationException("No live wallpaper service " + component.ClassName);
            Engine?.OnVisibilityChanged(false);
            Engine?.OnDestroy();
            var service = (Android.Service.Wallpaper.WallpaperService)Instances.Create(type, ContextImpl.Instance);
            service.Attach(ContextImpl.Instance);
            service.OnCreate();
            var holder = new Surface();
            Engine = service.OnCreateEngine();
            Engine.OnCreate(holder);
            Engine.OnSurfaceCreated(holder);
            Engine.OnVisibilityChanged(true);
            Device.Send("live wallpaper", component.FlattenToShortString());
        }

        /// <summary>The wallpaper's surface: a canvas per frame; the first frame posted is reported.</summary>
        sealed class Surface : Java.Lang.Object, Android.Views.ISurfaceHolder
        {
            int frames;

            public Android.Graphics.Canvas LockCanvas() =>
                new Android.Graphics.Canvas(Android.Graphics.Bitmap.CreateBitmap(1080, 1920, Android.Graphics.Bitmap.Config.Argb8888));

            public void UnlockCanvasAndPost(Android.Graphics.Canvas canvas)
            {
                if (frames++ == 0)
                    Device.Send("live wallpaper", "frame drawn");
            }
        }
    }
}

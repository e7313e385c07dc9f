// Stand-in of Mono.Android: Android.Service.Wallpaper.WallpaperService and its Engine, the base classes of a
// live wallpaper. The engine keeps its preview flag and surface holder; the system (host or test) drives it
// through the On* callbacks.
using System;

namespace Android.Service.Wallpaper
{
    public abstract partial class WallpaperService : Android.App.Service
    {
        protected WallpaperService()
        {
        }

        public abstract Engine OnCreateEngine();

        public partial class Engine : Java.Lang.Object
        {
            public Engine(WallpaperService service)
            {
            }

            protected Engine(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            /// <summary>The surface the wallpaper draws on; set by OnCreate/OnSurfaceCreated (called by the host or a test).</summary>
            public Android.Views.ISurfaceHolder SurfaceHolder { get; private set; }

            /// <summary>Whether this engine shows a preview (the wallpaper picker's) rather than the home screen.</summary>
            public bool IsPreview { get; internal set; }

            /// <summary>Whether touch events are sent to the engine (kept only).</summary>
            internal bool TouchEventsEnabled { get; private set; }

            public void SetTouchEventsEnabled(bool enabled) => TouchEventsEnabled = enabled;

            public virtual void OnCreate(Android.Views.ISurfaceHolder surfaceHolder)
            {
                SurfaceHolder = surfaceHolder;
            }

            public virtual void OnDestroy()
            {
            }

            public virtual void OnVisibilityChanged(bool visible)
            {
            }

            public virtual void OnSurfaceCreated(Android.Views.ISurfaceHolder holder)
            {
                SurfaceHolder = holder;
            }

            public virtual void OnSurfaceDestroyed(Android.Views.ISurfaceHolder holder)
            {
            }
        }
    }
}

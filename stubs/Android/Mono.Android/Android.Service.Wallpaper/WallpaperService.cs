// Stand-in of Mono.Android: Android.Service.Wallpaper.WallpaperService and its Engine, the base classes of a
// live wallpaper. The engine keeps its visibility, preview flag and surface holder; the system (host or test)
// drives it through the On* callbacks.
using System;

namespace Android.Service.Wallpaper
{
    public abstract partial class WallpaperService : Android.App.Service
    {
        public const string ServiceInterface = "android.service.wallpaper.WallpaperService";

        protected WallpaperService()
        {
        }

        public abstract Engine OnCreateEngine();

        public partial class Engine : Java.Lang.Object
        {
            public Engine(WallpaperService service)
            {
                Service = service;
            }

            protected Engine(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            internal WallpaperService Service { get; }

            /// <summary>The surface the wallpaper draws on; set by whoever creates the surface (host or test).</summary>
            public Android.Views.ISurfaceHolder SurfaceHolder { get; internal set; }

            public bool IsPreview { get; internal set; }

            public bool IsVisible { get; private set; }

            public int DesiredMinimumWidth { get; internal set; }

            public int DesiredMinimumHeight { get; internal set; }

            public bool TouchEventsEnabled { get; private set; }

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

            /// <summary>What the system does when the wallpaper is shown or hidden: keeps IsVisible, then calls OnVisibilityChanged.</summary>
            public void DispatchVisibilityChanged(bool visible)
            {
                IsVisible = visible;
                OnVisibilityChanged(visible);
            }

            public virtual void OnSurfaceCreated(Android.Views.ISurfaceHolder holder)
            {
                SurfaceHolder = holder;
            }

            public virtual void OnSurfaceChanged(Android.Views.ISurfaceHolder holder, int format, int width, int height)
            {
                SurfaceHolder = holder;
            }

            public virtual void OnSurfaceDestroyed(Android.Views.ISurfaceHolder holder)
            {
            }

            public virtual void OnOffsetsChanged(float xOffset, float yOffset, float xOffsetStep, float yOffsetStep, int xPixelOffset, int yPixelOffset)
            {
            }
        }
    }
}

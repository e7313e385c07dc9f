// Stand-in of Mono.Android: Android.App.ActivityManager, KeyguardManager, StatusBarManager and WallpaperManager.
using System;
using Android.Content;

namespace Android.App
{
    public partial class ActivityManager : Java.Lang.Object
    {
        /// <summary>Fills the memory figures from device.json ("memory": {"totalMb", "availableMb"}) or this machine.</summary>
        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            var info = GC.GetGCMemoryInfo();
            long total = info.TotalAvailableMemoryBytes;
            var totalMb = Android.Stub.Device.Setting("memory", "totalMb");
            var availMb = Android.Stub.Device.Setting("memory", "availableMb");
            outInfo.TotalMem = totalMb != null ? (long)totalMb.GetValue<double>() * 1024 * 1024 : total;
            outInfo.AvailMem = availMb != null ? (long)availMb.GetValue<double>() * 1024 * 1024 : Math.Max(0, total - info.MemoryLoadBytes);
            // Here the threshold is a tenth of the total, so with 4096 MB total, LowMemory turns
            // true at 409 MB available or less; on Android the system sets the threshold.
            outInfo.Threshold = outInfo.TotalMem / 10;
            outInfo.LowMemory = outInfo.AvailMem <= outInfo.Threshold;
        }

        public partial class MemoryInfo : Java.Lang.Object, Android.OS.IParcelable
        {
            public long AvailMem { get; set; }

            public long TotalMem { get; set; }

            public long Threshold { get; set; }

            public bool LowMemory { get; set; }
        }
    }

    public partial class KeyguardManager : Java.Lang.Object
    {
        /// <summary>From device.json "keyguardSecure" (default false: no lock screen set).</summary>
        public bool IsKeyguardSecure => Android.Stub.Device.Setting("keyguardSecure")?.GetValue<bool>() ?? false;

        /// <summary>
        /// Only the title is put in the intent; the description is dropped, while Android adds it
        /// as an extra as well.
        /// </summary>
        public Intent CreateConfirmDeviceCredentialIntent(string title, string description) =>
            IsKeyguardSecure ? new Intent("android.app.action.CONFIRM_DEVICE_CREDENTIAL").PutExtra("android.app.extra.TITLE", title) : null;
    }

    public partial class StatusBarManager : Java.Lang.Object
    {
        public void ExpandNotificationsPanel() => Android.Stub.Device.Send("intent", "expand notifications panel");
    }

    public partial class WallpaperManager : Java.Lang.Object
    {
        public const string ActionChangeLiveWallpaper = "android.service.wallpaper.CHANGE_LIVE_WALLPAPER";
        public const string ExtraLiveWallpaperComponent = "android.service.wallpaper.extra.LIVE_WALLPAPER_COMPONENT";

        static Android.Graphics.Bitmap bitmap;
        static Android.Graphics.Drawables.Drawable drawable;

        public WallpaperManager()
        {
        }

        public static WallpaperManager GetInstance(Context context) =>
            (WallpaperManager)(context ?? Android.Stub.ContextImpl.Instance).GetSystemService(Context.WallpaperService);

        /// <summary>Stand-in: the bitmap last set.</summary>
        public Android.Graphics.Bitmap Bitmap => bitmap;

        /// <summary>Stand-in: the wallpaper last set, as a drawable.</summary>
        public Android.Graphics.Drawables.Drawable Drawable => drawable;

        public void SetBitmap(Android.Graphics.Bitmap value)
        {
            // The system keeps its own copy: the caller may recycle its bitmap once set.
            bitmap = Android.Graphics.Bitmap.CreateBitmap(value, 0, 0, value.Width, value.Height);
            drawable = new Android.Graphics.Drawables.BitmapDrawable(null, bitmap);
            Android.Stub.Device.Send("intent", "set wallpaper bitmap");
        }

        public void ClearWallpaper()
        {
            bitmap = null;
            drawable = null;
        }

        /// <summary>
        /// This stub always returns null, even after SetBitmap; Android gives the colors of the
        /// current wallpaper.
        /// </summary>
        public WallpaperColors GetWallpaperColors(WallpaperManagerFlags which) => null;
    }

    [Flags]
    public enum WallpaperManagerFlags
    {
        System = 1,
        Lock = 2,
    }

    public sealed partial class WallpaperColors : Java.Lang.Object, Android.OS.IParcelable
    {
        public WallpaperColors(Android.Graphics.ColorObject primaryColor, Android.Graphics.ColorObject secondaryColor, Android.Graphics.ColorObject tertiaryColor)
        {
            PrimaryColor = primaryColor;
            SecondaryColor = secondaryColor;
            TertiaryColor = tertiaryColor;
        }

        public Android.Graphics.ColorObject PrimaryColor { get; }

        public Android.Graphics.ColorObject SecondaryColor { get; }

        public Android.Graphics.ColorObject TertiaryColor { get; }

        /// <summary>The colors of a bitmap: the average of its pixels (sampled), a darker and a lighter shade.</summary>
        public static WallpaperColors FromBitmap(Android.Graphics.Bitmap bitmap)
        {
            long a = 0, r = 0, g = 0, b = 0, n = 0;
            int stepX = Math.Max(1, bitmap.Width / 32), stepY = Math.Max(1, bitmap.Height / 32);
            for (int y = 0; y < bitmap.Height; y += stepY)
                for (int x = 0; x < bitmap.Width; x += stepX)
                {
                    int p = bitmap.GetPixel(x, y);
                    a += (p >> 24) & 0xff; r += (p >> 16) & 0xff; g += (p >> 8) & 0xff; b += p & 0xff;
                    n++;
                }
            if (n == 0)
                n = 1;
            int Argb(long ca, long cr, long cg, long cb) => (int)((ca << 24) | (Math.Clamp(cr, 0, 255) << 16) | (Math.Clamp(cg, 0, 255) << 8) | Math.Clamp(cb, 0, 255));
            long ar = r / n, ag = g / n, ab = b / n;
            return new WallpaperColors(
                Android.Graphics.ColorObject.ValueOf(Argb(255, ar, ag, ab)),
                Android.Graphics.ColorObject.ValueOf(Argb(255, ar * 2 / 3, ag * 2 / 3, ab * 2 / 3)),
                Android.Graphics.ColorObject.ValueOf(Argb(255, ar + (255 - ar) / 3, ag + (255 - ag) / 3, ab + (255 - ab) / 3)));
        }
    }
}

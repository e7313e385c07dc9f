/*
 * Passes .NET objects through Java APIs that accept only Java.Lang.Object: ToJavaObject wraps them
 * in a JavaHolder and ToNetObject unwraps them. The file also holds extension helpers for file
 * system entries, streams, dictionaries, views and shortcuts, plus wrappers that forward to
 * BaseUtilities. ToNetObject accepts only holders made by ToJavaObject and disposes the holder it
 * unwraps, so each wrapped value can be read back once.
 */
using Android.Runtime;
using System.IO;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Views;

namespace Com.TalmeRex.Launcher.WinX.Utility
{
    /// <summary>
    /// A Java peer whose only content is a managed reference. Java code can store and pass it
    /// around but cannot read it.
    /// </summary>
    public class JavaHolder : Java.Lang.Object
    {
        public readonly object Instance;
        public JavaHolder(object instance)
        {
            Instance = instance;
        }

        /// <summary>
        /// Constructor used when the runtime rebuilds a peer from a Java reference. Instance stays
        /// null in that case.
        /// </summary>
        protected JavaHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public static class MethodExtensions
    {
        public static Java.Lang.Object ToJavaObject<TObject>(this TObject value)
        {
            // Null references map to null. Default values of value types are still wrapped,
            // because 0 or false is real data: ToJavaObject(0) returns a holder, while a null
            // string returns null.
            if (Equals(value, default(TObject)) && !typeof(TObject).IsValueType)
                return null;

            var holder = new JavaHolder(value);
            return holder;
        }

        public static TObject ToNetObject<TObject>(this Java.Lang.Object value)
        {
            if (value == null)
                return default(TObject);

            // Any Java object that is not a JavaHolder is rejected with an exception rather than
            // returned as a default value.
            if (!(value is JavaHolder))
                throw new InvalidOperationException("Unable to convert to .NET object. Only Java.Lang.Object created with .ToJavaObject() can be converted.");

            TObject result;
            try
            {
                // If the cast fails, InvalidCastException propagates, but the finally block still
                // disposes the holder. The holder is unusable after this call either way.
                result = (TObject)((JavaHolder)value).Instance;
            }
            finally
            {
                value.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Returns false for null or non-existent entries, so a missing path is never reported as a
        /// directory.
        /// </summary>
        public static bool IsDirectory(this FileSystemInfo fsi)
        {
            if (fsi == null || !fsi.Exists)
            {
                return false;
            }

            return  (fsi.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
        }

        /// <summary>
        /// Returns false for null or non-existent entries, just like IsDirectory.
        /// </summary>
        public static bool IsVisible(this FileSystemInfo fsi)
        {
            if (fsi == null || !fsi.Exists)
            {
                return false;
            }

            var isHidden = (fsi.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
            return !isHidden; // It's visible if it is not hidden.
        }

        /// <summary>
        /// Returns the same instance when the input is already a MemoryStream, so its position is
        /// unchanged. A new copy starts from the input's current position and is left positioned at
        /// its end, so the caller must seek to 0 before reading it.
        /// </summary>
        public static MemoryStream GetMemoryStream(this Stream instream)
        {
            if (instream is MemoryStream ms)
            {
                return ms;
            }

            MemoryStream outstrm = new MemoryStream();
            instream.CopyTo(outstrm);
            return outstrm;
        }

        /// <summary>
        /// Makes a shallow copy with the default key comparer. Keys and values are shared with the
        /// input, not cloned.
        /// </summary>
        public static Dictionary<T, U> CloneDictionary<T, U>(this Dictionary<T, U> input)
        {
            Dictionary<T, U> output = new Dictionary<T, U>();
            foreach (var item in input) { output.Add(item.Key, item.Value); }
            return output;
        }

        /// <summary>
        /// Tries the sources in order. The two custom controls report their own BackgroundColor. A
        /// plain view with a ColorDrawable background gives that color. Any other background gives
        /// the color GetColorFromRGBA builds from (255, 255, 255, 0). Any exception gives opaque
        /// white.
        /// </summary>
        public static Android.Graphics.Color GetBackgroundColor(this Android.Views.View view)
        {
            try
            {
                if (view is Views.Controls.CompoundButtonControl)
                {
                    var compoundButtonControl = view as Views.Controls.CompoundButtonControl;
                    return compoundButtonControl.BackgroundColor;
                }

                if (view is Views.Controls.RibbonButtonControl)
                {
                    var ribbonButtonControl = view as Views.Controls.RibbonButtonControl;
                    return ribbonButtonControl.BackgroundColor;
                }

                var drawable = view.Background as Android.Graphics.Drawables.ColorDrawable;
                var backgroundColor = drawable != null ? drawable.Color : BaseUtilities.GetColorFromRGBA(255, 255, 255, 0);
                return backgroundColor;
            }
            catch
            {
                return Android.Graphics.Color.White;
            }    
        }

        /// <summary>
        /// Falls back from ShortLabel to LongLabel to Id. A shortcut with both labels empty is
        /// shown by its id.
        /// </summary>
        public static string Label(this Android.Content.PM.ShortcutInfo shortcutInfo)
        {
            string label = shortcutInfo.ShortLabel;
            if (string.IsNullOrEmpty(label))
            {
                label = shortcutInfo.LongLabel;
            }

            if (string.IsNullOrEmpty(label))
            {
                label = shortcutInfo.Id;
            }

            return label;
        }

        /// <summary>
        /// Disposes each child's managed wrapper, then removes all children in one call. The child
        /// count is read once before the loop, and any exception ends the method silently, possibly
        /// with later steps skipped.
        /// </summary>
        public static void DisposeAndRemoveChildren(this Android.Views.ViewGroup viewGroup, bool disposeContainer = false)
        {
            try
            {
                if (viewGroup == null)
                    return;

                var childCount = viewGroup.ChildCount;
                for (int i = 0; i < childCount; i++)
                {
                    var childView = viewGroup.GetChildAt(i);
                    childView.Dispose();
                }

                viewGroup.RemoveAllViews();

                if (disposeContainer)
                {
                    viewGroup?.Dispose();
                }
            }
            catch
            {
            }
        }

        // Extension forms of BaseUtilities helpers. They live here because files that import
        // BaseUtilities with 'using static' call the same helpers by their plain names.
        public static View UpdateDynamicViewsVisibility(this MainActivityBase context, int? currentViewId, out bool wasAnythingVisible, bool show = false) => BaseUtilities.UpdateDynamicViewsVisibility(context, currentViewId, out wasAnythingVisible, show);

        public static void ConfigureAsyncButtonHandlers(this View button, EventHandler eventHandler) => BaseUtilities.ConfigureAsyncButtonHandlers(button, eventHandler);

        public static void RemoveButtonHandlers(this View button, EventHandler eventHandler) => BaseUtilities.RemoveButtonHandlers(button, eventHandler);

        /// <summary>
        /// The default radius -1 and a null strokeColor are passed on unchanged, so BaseUtilities
        /// decides what those values mean.
        /// </summary>
        public static void SetRoundedViewColorAndRadius(this ViewGroup viewLayout, Color? color, int radius = -1, Color? strokeColor = null) => BaseUtilities.SetRoundedViewColorAndRadius(viewLayout, color, radius, strokeColor);

        public static void ShowConfirmationDialogForRestartingLauncher(this MainActivityBase mainActivity, int messageResource) => BaseUtilities.ShowConfirmationDialogForRestartingLauncher(mainActivity, messageResource);

        /// <summary>
        /// Returns the BaseUtilities task unchanged, so awaiting it waits for the press effect to
        /// finish.
        /// </summary>
        public static Task ShowPressEffectAsync(this View button) => BaseUtilities.ShowPressEffectAsync(button);
    }
}

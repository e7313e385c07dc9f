// Stand-in of Mono.Android: Android.Widget.ProgressBar, keeps Min, Max and Progress (clamped).
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class ProgressBar : View
    {
        public ProgressBar(Context context) : this(context, null, 0)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if (!(attrs is XmlAttributeSet set))
                return;
            if (int.TryParse(set.GetFrameworkValue("min"), out int min))
                this.min = min;
            if (int.TryParse(set.GetFrameworkValue("max"), out int max))
                this.max = max;
            if (int.TryParse(set.GetFrameworkValue("progress"), out int progress))
                this.progress = Math.Max(this.min, Math.Min(this.max, progress));
            Indeterminate = set.GetFrameworkValue("indeterminate") == "true";
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr)
        {
        }

        protected ProgressBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        int min;
        int max = 100;
        int progress;

        public virtual int Min
        {
            get => min;
            set
            {
                min = Math.Min(value, max);
                if (progress < min)
                    SetProgressInternal(min, false);
            }
        }

        public virtual int Max
        {
            get => max;
            set
            {
                max = Math.Max(value, min);
                if (progress > max)
                    SetProgressInternal(max, false);
            }
        }

        public virtual int Progress
        {
            get => progress;
            set => SetProgressInternal(value, false);
        }

        public virtual bool Indeterminate { get; set; }

        /// <summary>Clamps the value; when it changes, OnProgressRefresh tells subclasses (SeekBar's listener).</summary>
        internal void SetProgressInternal(int value, bool fromUser)
        {
            // Clamps and stores the value even while Indeterminate is true; Android's ProgressBar
            // ignores progress changes in indeterminate mode.
            value = Math.Max(min, Math.Min(max, value));
            if (value == progress)
                return;
            progress = value;
            OnProgressRefresh(value, fromUser);
        }

        internal virtual void OnProgressRefresh(int value, bool fromUser)
        {
        }

        public override string ToString() => base.ToString() + " [" + progress + "/" + max + "]";
    }
}

// Stand-in of Mono.Android: Android.Widget.SeekBar. Progress changes reach the listener and the events; the host
// moves it as the user would with UserSeek (start tracking, progress from the user, stop tracking).
using System;
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public partial class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : this(context, null, 0)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Focusable = true;
        }

        protected SeekBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        IOnSeekBarChangeListener listener;

        public virtual void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => listener = l;

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged
        {
            add => Adapter().Progress += value;
            remove => Adapter().Progress -= value;
        }

        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch
        {
            add => Adapter().Start += value;
            remove => Adapter().Start -= value;
        }

        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch
        {
            add => Adapter().Stop += value;
            remove => Adapter().Stop -= value;
        }

        SeekBarAdapter Adapter()
        {
            if (!(listener is SeekBarAdapter adapter))
                listener = adapter = new SeekBarAdapter();
            return adapter;
        }

        internal override void OnProgressRefresh(int value, bool fromUser) => listener?.OnProgressChanged(this, value, fromUser);

        /// <summary>Stand-in: what a drag of the thumb does (the host's way to set a seek bar).</summary>
        public void UserSeek(int progress)
        {
            listener?.OnStartTrackingTouch(this);
            SetProgressInternal(progress, true);
            listener?.OnStopTrackingTouch(this);
        }

        public partial interface IOnSeekBarChangeListener
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);

            void OnStartTrackingTouch(SeekBar seekBar);

            void OnStopTrackingTouch(SeekBar seekBar);
        }

        public partial class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; private set; }

            public int Progress { get; private set; }

            public bool FromUser { get; private set; }
        }

        public partial class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; private set; }
        }

        public partial class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; private set; }
        }

        sealed class SeekBarAdapter : Java.Lang.Object, IOnSeekBarChangeListener
        {
            public EventHandler<ProgressChangedEventArgs> Progress;
            public EventHandler<StartTrackingTouchEventArgs> Start;
            public EventHandler<StopTrackingTouchEventArgs> Stop;

            public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser) => Progress?.Invoke(seekBar, new ProgressChangedEventArgs(seekBar, progress, fromUser));

            public void OnStartTrackingTouch(SeekBar seekBar) => Start?.Invoke(seekBar, new StartTrackingTouchEventArgs(seekBar));

            public void OnStopTrackingTouch(SeekBar seekBar) => Stop?.Invoke(seekBar, new StopTrackingTouchEventArgs(seekBar));
        }
    }
}

/*
 * A row with an icon, a label and a seek bar that shows and changes the volume of one audio type
 * through the launcher audio service. The constructors inflate the layout and wire the hover,
 * focus and seek bar listeners. Callers set AudioType, which also sets the label, and then call
 * Populate to read the current and maximum volume from the service. Each progress change the seek
 * bar reports updates the icon and writes the value back to the service.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Com.TalmeRex.Launcher.WinX.Utility;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class VolumeControl : Android.Widget.LinearLayout, SeekBar.IOnSeekBarChangeListener
    {
        private static readonly string TAG = $"TalmeRexWinX_{nameof(VolumeControl)}";

        private AudioType audioType;
        private TextView volumeLabel;
        private CustomFontTextView volumeIcon;
        private SeekBar volumeBar;

        /// <summary>
        /// Resolved through the static shared instance rather than the constructor's context, so
        /// calls go to whatever instance that static holds at the time.
        /// </summary>
        private MainActivityBase MainActivity => MainActivityBase.MainActivityInstance;

        /// <summary>
        /// Setting the type refreshes the label at once; the volume itself is read only when
        /// Populate runs.
        /// </summary>
        public AudioType AudioType
        {
            get
            {
                return this.audioType;
            }

            set
            {
                this.audioType = value;
                this.volumeLabel.Text = this.GetLabelValue(this.audioType);
            }
        }

        public VolumeControl(MainActivityBase context) : base(context)
        {
            this.DrawViews(context);
        }

        public VolumeControl(MainActivityBase context, IAttributeSet attrs) : base(context, attrs)
        {
            this.DrawViews(context);
        }

        public VolumeControl(MainActivityBase context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.DrawViews(context);
        }

        protected VolumeControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Inflates the VolumeControl layout into this view as its root, sizes the view to wrap its
        /// content, and caches the three child views, which are assumed to be present.
        /// </summary>
        private void DrawViews(MainActivityBase context)
        {
            Log.Info(TAG, "Inside DrawViews");
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.VolumeControl, this);
            this.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            this.Orientation = Orientation.Horizontal;
            this.volumeLabel = FindViewById<TextView>(Resource.Id.volumeLabel)!;
            this.volumeIcon = FindViewById<CustomFontTextView>(Resource.Id.volumeImage)!;
            this.volumeBar = FindViewById<SeekBar>(Resource.Id.volumeBar)!;
            this.Hover += VolumeControl_Hover;
            this.volumeBar.FocusChange += VolumeControl_FocusChange;
            this.volumeBar.SetOnSeekBarChangeListener(this);
        }

        private void VolumeControl_Hover(object? sender, View.HoverEventArgs e)
        {
            BaseUtilities.OnViewHover(this, e);
        }

        private void VolumeControl_FocusChange(object? sender, View.FocusChangeEventArgs e)
        {
            BaseUtilities.OnFocusChange(this, e);
        }

        public void Populate()
        {
            try
            {
                Log.Info(TAG, "Inside Populate");
                // The service returns the current volume and reports the maximum through the out
                // parameter.
                var volume = this.MainActivity.LauncherAudioService.GetVolumeInformation(this.AudioType, out int maxVolume);
                this.SetVolume(volume);
                this.volumeBar.Max = maxVolume;
                this.SetIcon(volume);
            }
            catch (Exception e)
            {
                Log.Error(TAG, $"{nameof(Populate)}. {nameof(Exception)}: {e}");
            }
        }

        /// <summary>
        /// Chooses mute at 0, half below half of Max (integer division), and full otherwise. For
        /// example, with Max 15 the threshold is 7, so 6 gives half and 7 gives full.
        /// </summary>
        private void SetIcon(int volume)
        {
            var icon = volume == 0
                    ? Resource.String.icon_volume_mute
                    : (volume < (this.volumeBar.Max / 2)
                        ? Resource.String.icon_volume_half
                        : Resource.String.icon_volume_full);
            this.volumeIcon.Text = this.MainActivity.GetString(icon);
        }

        /// <summary>
        /// When called from OnProgressChanged, the value equals the reported progress, so this
        /// guard leaves Progress untouched there.
        /// </summary>
        private void SetVolume(int value)
        {
            if (this.volumeBar.Progress != value)
            {
                this.volumeBar.Progress = value;
            }
        }

        private void SetServiceVolume(int volume)
        {
            this.MainActivity.LauncherAudioService.SetStreamVolume(this.AudioType, volume);
        }

        /// <summary>
        /// Maps each known AudioType to its label string; any other value yields null.
        /// </summary>
        private string GetLabelValue(AudioType audioType)
        {
            return audioType switch
            {
                AudioType.Media => this.MainActivity.GetString(Resource.String.volume_media_label),
                AudioType.Notification => this.MainActivity.GetString(Resource.String.volume_notification_label),
                AudioType.Ringer => this.MainActivity.GetString(Resource.String.volume_ringer_label),
                AudioType.VoiceCall => this.MainActivity.GetString(Resource.String.volume_voicecall_label),
                AudioType.System => this.MainActivity.GetString(Resource.String.volume_system_label),
                _ => null,
            };
        }

        /// <summary>
        /// Unsubscribes the hover, focus and seek bar listeners added in DrawViews before disposing
        /// the seek bar and icon views.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Debug(TAG, "Disposing");
                this.Hover -= VolumeControl_Hover;
                this.volumeBar.FocusChange -= VolumeControl_FocusChange;
                this.volumeBar.SetOnSeekBarChangeListener(null);
                this.volumeBar?.Dispose();
                this.volumeIcon?.Dispose();
                Log.Debug(TAG, "Disposed");
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs for user drags and for programmatic Progress changes alike; the new value goes
        /// straight to the service with no check of fromUser.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnProgressChanged(SeekBar? seekBar, int progress, bool fromUser)
        {
            this.SetIcon(progress);
            this.SetVolume(progress);
            this.SetServiceVolume(progress);
        }

        /// <summary>
        /// Touch start needs no action, because every change is handled in OnProgressChanged.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnStartTrackingTouch(SeekBar? seekBar)
        {
        }

        void SeekBar.IOnSeekBarChangeListener.OnStopTrackingTouch(SeekBar? seekBar)
        {
        }
    }
}

/*
 * Shows a seek bar, current and total time labels and rewind, play/pause and forward buttons for
 * media driven through an IMediaPlaybackControlData, and keeps them in step with it. The
 * constructors inflate the layout, Initialize then looks up the child views and wires the buttons
 * and a WeakHandler built around RecurringCallback, and SetDataAndPlayAsync attaches the data and
 * starts playback. While Playing is set true, each refresh posts another 500 ms delay to that
 * handler, so labels and seek bar are polled until the data reports it stopped or a refresh fails.
 * Seek bar moves more than 5 percent away from the real position become seeks.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Data.MediaPlayback;

namespace Com.TalmeRex.Launcher.WinX.Views.Controls
{
    public class MediaPlaybackControl : LinearLayout, SeekBar.IOnSeekBarChangeListener
    {
        protected MainActivity mainActivity;
        private AppCompatSeekBar seekbar;
        private TextView currentPlayTime;
        private TextView totalPlayTime;
        private bool playingField;
        private IconizedButton playStopButton;
        private WeakHandler handler;
        private IconizedButton rewindButton;
        private IMediaPlaybackControlData playbackControlData;
        private IconizedButton forwardButton;

        /// <summary>
        /// Setting the flag swaps the play/stop button's icon text between the pause and play
        /// strings; it needs Initialize to have run, because playStopButton is looked up there.
        /// </summary>
        public bool Playing
        {
            get => playingField;
            set
            {
                playingField = value;
                var buttonText = playingField ? Resource.String.media_playback_button_pause : Resource.String.media_playback_button_play;
                playStopButton.ButtonIcon = mainActivity.GetString(buttonText);

                // Only a true value posts the next refresh, so setting false (from Pause, or from
                // RecurringCallback seeing the media stopped) ends the 500 ms polling loop.
                if (playingField)
                {
                    handler?.PostDelayed(500);
                }
            }
        }

        public MediaPlaybackControl(Context context) : base(context)
        {
            DrawViews(context);
        }

        public MediaPlaybackControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DrawViews(context);
        }

        public MediaPlaybackControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            DrawViews(context);
        }

        /// <summary>
        /// Used when the runtime wraps an existing Java view; unlike the other constructors it does
        /// not inflate the layout.
        /// </summary>
        protected MediaPlaybackControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The context must be a MainActivity or the cast throws; inflating into this makes the
        /// layout's views children of this control, which is what lets the FindViewById calls in
        /// Initialize find them.
        /// </summary>
        private void DrawViews(Context context)
        {
            this.mainActivity = (MainActivity)context;
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.mediaplayback_control_linearlayout, this);

            this.Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Making the control visible refreshes the time labels and seek bar at once instead of
        /// waiting for the next poll.
        /// </summary>
        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                base.Visibility = value;
                if (value == ViewStates.Visible)
                {
                    RecurringCallback();
                }
            }
        }

        /// <summary>
        /// Must run once before SetDataAndPlayAsync or Playing are used; the seek bar works in
        /// percent, 0 to 100, and reports its changes to this control.
        /// </summary>
        public void Initialize()
        {
            this.seekbar = FindViewById<AppCompatSeekBar>(Resource.Id.mediaplaybackcontrol_seekbar);
            this.seekbar.Max = 100;
            this.seekbar.SetOnSeekBarChangeListener(this);
            this.currentPlayTime = FindViewById<TextView>(Resource.Id.mediaplaybackcontrol_current_play_time);
            this.totalPlayTime = FindViewById<TextView>(Resource.Id.mediaplaybackcontrol_total_play_time);

            Action callback = () => RecurringCallback();
            this.handler = new WeakHandler(callback);
            this.rewindButton = FindViewById<IconizedButton>(Resource.Id.mediaplaybackcontrol_rewind_button);
            this.rewindButton.ConfigureAsyncButtonHandlers(OnRewindButtonClick);
            this.forwardButton = FindViewById<IconizedButton>(Resource.Id.mediaplaybackcontrol_forward_button);
            this.forwardButton.ConfigureAsyncButtonHandlers(OnForwardButtonClick);
            this.playStopButton = FindViewById<IconizedButton>(Resource.Id.mediaplaybackcontrol_playstop_button);
            this.playStopButton.ConfigureAsyncButtonHandlers(OnPlayStopButtonClick);
        }

        /// <summary>
        /// The time area is hidden with Invisible, so it keeps its space, while rewind and forward
        /// use Gone and collapse; forward always mirrors rewind. Playing is set true only after the
        /// data has prepared and started the media, which starts polling; any exception is
        /// swallowed and leaves Playing unchanged.
        /// </summary>
        internal async Task SetDataAndPlayAsync(IMediaPlaybackControlData playbackControlData)
        {
            try
            {
                this.playbackControlData = playbackControlData;

                var mediaTrackingContainer = this.FindViewById<LinearLayout>(Resource.Id.mediaplaybackcontrol_media_tracking_linear_container);
                mediaTrackingContainer.Visibility = playbackControlData.ShowTimeFlowControls() ? ViewStates.Visible : ViewStates.Invisible;
                this.rewindButton.Visibility = playbackControlData.ShowForwardRewindControls() ? ViewStates.Visible : ViewStates.Gone;
                this.forwardButton.Visibility = this.rewindButton.Visibility;
                await this.playbackControlData.PrepareAndStartMediaAsync(false);
                this.Playing = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// The press effect runs first, then the data moves the position forward and the display is
        /// refreshed immediately rather than on the next poll.
        /// </summary>
        private async void OnForwardButtonClick(object sender, EventArgs e)
        {
            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            try
            {
                this.playbackControlData?.ChangeMediaCurrentPosition(true);
                this.TryToUpdateTimestampsAndSeekbarPosition();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same flow as the forward handler, passing false to ChangeMediaCurrentPosition.
        /// </summary>
        private async void OnRewindButtonClick(object sender, EventArgs e)
        {
            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);
            try
            {
                this.playbackControlData?.ChangeMediaCurrentPosition(false);
                this.TryToUpdateTimestampsAndSeekbarPosition();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Toggles on what the data reports through IsPlaying, not on the Playing flag, so the
        /// button follows the real player state; nothing happens before data is attached.
        /// </summary>
        private async void OnPlayStopButtonClick(object sender, EventArgs e)
        {
            var button = (View)sender;
            await BaseUtilities.ShowPressEffectAsync(button);

            try
            {
                if (this.playbackControlData != null)
                {
                    if (!this.playbackControlData.IsPlaying())
                    {
                        Start();
                    }
                    else
                    {
                        Pause();
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// One poll tick: if the display could not be refreshed (control gone, no data, negative
        /// duration or an error) Playing is left alone and no new tick is posted; otherwise Playing
        /// is set from the data, which posts the next tick while media plays.
        /// </summary>
        private void RecurringCallback()
        {
            try
            {
                if (!this.TryToUpdateTimestampsAndSeekbarPosition())
                {
                    return;
                }

                this.Playing = this.playbackControlData.IsPlaying();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns false when nothing could be shown; the total time text is written before the
        /// duration check, so it still updates when the duration is negative.
        /// </summary>
        private bool TryToUpdateTimestampsAndSeekbarPosition()
        {
            try
            {
                if (this.Visibility == ViewStates.Gone || this.playbackControlData == null)
                {
                    return false;
                }

                var totalDuration = this.playbackControlData.GetMediaDuration();
                this.totalPlayTime.Text = this.playbackControlData.GetMediaDurationDisplayable();

                if (totalDuration < 0)
                {
                    return false;
                }
                else if (totalDuration == 0)
                {
                    // A zero duration becomes 1000 only to keep the division below from dividing
                    // by zero; position 0 then gives progress 0.
                    totalDuration = 1000;
                }

                var currentPlayingPositionInMs = this.playbackControlData.GetCurrentMediaPosition();
                this.currentPlayTime.Text = this.playbackControlData.GetCurrentMediaPositionDisplayable();

                // Whole-number percent played: 30000 ms of 120000 ms gives 3000000 / 120000 = 25.
                // This assignment also raises OnProgressChanged, where it matches the real
                // position and so causes no seek.
                var progress = currentPlayingPositionInMs * 100 / totalDuration;
                this.seekbar.Progress = progress;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Pauses through the data and sets Playing false, which stops the polling loop; does
        /// nothing without data.
        /// </summary>
        internal void Pause()
        {
            try
            {
                if (this.playbackControlData != null)
                {
                    this.playbackControlData.PauseMedia();
                    this.Playing = false;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Starts through the data; setting Playing true restarts polling.
        /// </summary>
        internal void Start()
        {
            try
            {
                if (this.playbackControlData != null)
                {
                    this.playbackControlData.StartMedia();
                    this.Playing = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The handler goes first so no pending tick reaches the other fields, then button handlers
        /// and the seek bar listener are detached before those views are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.handler?.Dispose();
            this.handler = null;

            this.mainActivity = null;
            this.rewindButton.RemoveButtonHandlers(OnRewindButtonClick);
            this.forwardButton.RemoveButtonHandlers(OnForwardButtonClick);
            this.playStopButton.RemoveButtonHandlers(OnPlayStopButtonClick);
            this.rewindButton?.Dispose();
            this.forwardButton?.Dispose();
            this.playStopButton?.Dispose();
            this.seekbar?.SetOnSeekBarChangeListener(null);
            this.seekbar?.Dispose();
            this.playbackControlData = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Fires for user drags and for the Progress assignments made by the refresh. A seek
        /// happens only when the new percent differs from the real position's percent by more than
        /// 5 points, so refresh-driven updates never seek. Example: duration 200000 ms, position
        /// 50000 ms gives 25; a drag to 60 differs by 35, so the media seeks to 200000 * 60 / 100 =
        /// 120000 ms.
        /// </summary>
        void SeekBar.IOnSeekBarChangeListener.OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            try
            {
                if (this.playbackControlData != null)
                {
                    var currentProgress = progress;
                    var totalDuration = this.playbackControlData.GetMediaDuration();

                    if (totalDuration == 0)
                    {
                        // Here a zero duration becomes 100, not 1000 as in the refresh; it only
                        // guards the division.
                        totalDuration = 100;
                    }

                    var currentPlayingPositionInMs = this.playbackControlData.GetCurrentMediaPosition();
                    var currentPlayProgress = currentPlayingPositionInMs * 100 / totalDuration;

                    var playTimeToMove = totalDuration * currentProgress / 100;
                    var maxOffsetToChange = Math.Abs(currentPlayProgress - currentProgress);
                    if (maxOffsetToChange > 5)
                    {
                        this.playbackControlData.SeekMediaPositionTo(playTimeToMove);
                        this.TryToUpdateTimestampsAndSeekbarPosition();
                    }
                }
            }
            catch
            {

            }
        }

        void SeekBar.IOnSeekBarChangeListener.OnStartTrackingTouch(SeekBar seekBar)
        {
            // Do nothing
        }

        void SeekBar.IOnSeekBarChangeListener.OnStopTrackingTouch(SeekBar seekBar)
        {
            // Do nothing
        }
    }
}

// Stand-in of Mono.Android: Android.Media.MediaPlayer. Nothing is heard: it keeps the data source and a play
// clock, so position/duration/playing state behave; the duration is read from a WAV header, else estimated
// from the file size at 128 kbit/s. When the clock passes the end, the completion listener is called
// (on the SynchronizationContext that was current at Start, i.e. the main thread).
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Media
{
    public partial class MediaPlayer : Java.Lang.Object
    {
        public partial interface IOnCompletionListener
        {
            void OnCompletion(MediaPlayer mp);
        }

        enum State { Idle, Initialized, Prepared, Started, Paused, Stopped, Completed, End }

        State state = State.Idle;
        string source;
        int duration = -1;
        int basePosition;
        readonly Stopwatch clock = new Stopwatch();
        IOnCompletionListener completionListener;
        Timer completionTimer;
        SynchronizationContext context;

        public MediaPlayer()
        {
        }

        public bool IsPlaying => state == State.Started;

        public int CurrentPosition
        {
            get
            {
                if (state == State.Idle || state == State.Initialized)
                    return 0;
                long pos = basePosition + clock.ElapsedMilliseconds;
                return duration > 0 ? (int)Math.Min(pos, duration) : (int)pos;
            }
        }

        public int Duration => state == State.Idle || state == State.Initialized ? -1 : duration;

        public void SetOnCompletionListener(IOnCompletionListener listener) => completionListener = listener;

        internal void SetDataSource(string path)
        {
            if (state != State.Idle)
                throw new InvalidOperationException("setDataSource called in state " + state);
            source = path;
            state = State.Initialized;
        }

        void SetDataSource(Android.Content.Context context, Android.Net.Uri uri)
        {
            string path = uri.Scheme == null || uri.Scheme == "file" ? uri.Path : uri.ToString();
            if (uri.Scheme == "content")
                path = new Android.Content.ContentResolver(context).FileOf(uri) ?? path;
            SetDataSource(path);
        }

        public Task SetDataSourceAsync(Android.Content.Context context, Android.Net.Uri uri) => Task.Run(() => SetDataSource(context, uri));

        public void Prepare()
        {
            if (state != State.Initialized && state != State.Stopped)
                throw new InvalidOperationException("prepare called in state " + state);
            duration = MeasureDuration(source);
            basePosition = 0;
            clock.Reset();
            state = State.Prepared;
        }

        static int MeasureDuration(string path)
        {
            if (path == null || !File.Exists(path))
                throw new IOException("Prepare failed.: status=0x1 (" + path + ")");
            var info = new FileInfo(path);
            using (var stream = info.OpenRead())
            {
                var header = new byte[44];
                if (stream.Read(header, 0, 44) == 44 && header[0] == 'R' && header[1] == 'I' && header[8] == 'W' && header[9] == 'A')
                {
                    int byteRate = BitConverter.ToInt32(header, 28);
                    if (byteRate > 0)
                        return (int)((info.Length - 44) * 1000 / byteRate);
                }
            }
            return (int)(info.Length * 8 / 128);
        }

        public void Start()
        {
            if (state != State.Prepared && state != State.Paused && state != State.Started && state != State.Completed)
                throw new InvalidOperationException("start called in state " + state);
            if (state == State.Completed)
                basePosition = 0;
            context = SynchronizationContext.Current;
            state = State.Started;
            clock.Restart();
            ScheduleCompletion();
        }

        public void Pause()
        {
            if (state != State.Started && state != State.Paused)
                throw new InvalidOperationException("pause called in state " + state);
            basePosition = CurrentPosition;
            clock.Reset();
            StopTimer();
            state = State.Paused;
        }

        public void Stop()
        {
            // Android lists Initialized as a state in which stop is not allowed; this stub accepts
            // it and moves to Stopped.
            if (state == State.Idle || state == State.End)
                throw new InvalidOperationException("stop called in state " + state);
            StopTimer();
            clock.Reset();
            basePosition = 0;
            state = State.Stopped;
        }

        /// <summary>
        /// Android allows seekTo only in the Prepared, Started, Paused and PlaybackCompleted
        /// states, but this stub checks no state and only moves the stored position.
        /// </summary>
        public void SeekTo(int msec)
        {
            bool running = state == State.Started;
            basePosition = Math.Max(0, duration > 0 ? Math.Min(msec, duration) : msec);
            if (running)
            {
                clock.Restart();
                ScheduleCompletion();
            }
        }

        public void Reset()
        {
            StopTimer();
            clock.Reset();
            basePosition = 0;
            duration = -1;
            source = null;
            state = State.Idle;
        }

        public void Release()
        {
            Reset();
            completionListener = null;
            state = State.End;
        }

        void ScheduleCompletion()
        {
            StopTimer();
            if (duration <= 0)
                return;
            int remaining = Math.Max(0, duration - basePosition);
            completionTimer = new Timer(_ => Complete(), null, remaining, Timeout.Infinite);
        }

        void StopTimer()
        {
            completionTimer?.Dispose();
            completionTimer = null;
        }

        void Complete()
        {
            void Run()
            {
                if (state != State.Started)
                    return;
                basePosition = duration;
                clock.Reset();
                state = State.Completed;
                completionListener?.OnCompletion(this);
            }
            if (context != null)
                context.Post(_ => Run(), null);
            else
                Run();
        }

        protected override void Dispose(bool disposing)
        {
            StopTimer();
            base.Dispose(disposing);
        }
    }
}

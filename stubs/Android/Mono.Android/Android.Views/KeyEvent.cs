// Stand-in of Mono.Android: Android.Views.KeyEvent, one key press or release with its modifier keys.
namespace Android.Views
{
    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
            Source = InputSourceType.Keyboard;
        }

        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState)
            : this(action, code)
        {
            DownTime = downTime;
            eventTime_ = eventTime;
            RepeatCount = repeat;
            MetaState = metaState;
        }

        long eventTime_;

        public KeyEventActions Action { get; private set; }

        public Keycode KeyCode { get; private set; }

        public int RepeatCount { get; private set; }

        public MetaKeyStates MetaState { get; private set; }

        public long DownTime { get; private set; }

        public long EventTime => eventTime_;

        public InputSourceType Source { get; set; }

        public override string ToString() => "KeyEvent { action=" + Action + ", keyCode=" + KeyCode + ", metaState=" + MetaState + " }";
    }
}

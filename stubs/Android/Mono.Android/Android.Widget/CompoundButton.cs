// Stand-in of Mono.Android: Android.Widget.CompoundButton, a button with a checked state (CheckBox, RadioButton,
// Switch). Setting Checked raises CheckedChange and the listener; a click toggles it.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Widget
{
    public abstract partial class CompoundButton : Button
    {
        protected CompoundButton(Context context) : this(context, null, 0)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if (attrs is XmlAttributeSet set && set.GetFrameworkValue("checked") == "true")
                isChecked = true;
        }

        protected CompoundButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        bool isChecked;
        bool broadcasting;

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                if (broadcasting)
                    return;
                broadcasting = true;
                try
                {
                    onCheckedChange?.OnCheckedChanged(this, value);
                    CheckedStateChanged?.Invoke(this, value);
                }
                finally
                {
                    broadcasting = false;
                }
            }
        }

        /// <summary>Stand-in: lets a RadioGroup follow its buttons.</summary>
        internal event Action<CompoundButton, bool> CheckedStateChanged;

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            // Always reports the click as handled in this stub; Android returns what the base
            // click returns, which is true only when a click listener ran.
            return true;
        }

        public virtual ColorStateList ButtonTintList { get; set; }

        IOnCheckedChangeListener onCheckedChange;

        public virtual void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => onCheckedChange = listener;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange
        {
            add
            {
                if (!(onCheckedChange is CheckedChangeAdapter adapter))
                    SetOnCheckedChangeListener(adapter = new CheckedChangeAdapter());
                adapter.Handler += value;
            }
            remove
            {
                if (onCheckedChange is CheckedChangeAdapter adapter)
                    adapter.Handler -= value;
            }
        }

        public override string ToString() => base.ToString() + (isChecked ? " [checked]" : "");

        public partial interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; private set; }
        }

        sealed class CheckedChangeAdapter : Java.Lang.Object, IOnCheckedChangeListener
        {
            public EventHandler<CheckedChangeEventArgs> Handler;

            public void OnCheckedChanged(CompoundButton buttonView, bool isChecked) => Handler?.Invoke(buttonView, new CheckedChangeEventArgs(isChecked));
        }
    }
}

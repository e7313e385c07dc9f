// Stand-in of Mono.Android: Android.Widget.RadioGroup, a LinearLayout that keeps at most one of its RadioButtons
// checked: checking one unchecks the others.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : this(context, null)
        {
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if ((attrs as XmlAttributeSet)?.GetFrameworkValue("orientation") == null)
                Orientation = Orientation.Vertical;
        }

        protected RadioGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        bool updating;

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            if (child is RadioButton button)
            {
                button.CheckedStateChanged += OnButtonChecked;
                if (button.Checked)
                    OnButtonChecked(button, true);
            }
        }

        public override void RemoveViewAt(int index)
        {
            if (GetChildAt(index) is RadioButton button)
                button.CheckedStateChanged -= OnButtonChecked;
            base.RemoveViewAt(index);
        }

        void OnButtonChecked(CompoundButton button, bool isChecked)
        {
            if (updating || !isChecked)
                return;
            updating = true;
            try
            {
                for (int i = 0; i < ChildCount; i++)
                    if (GetChildAt(i) is RadioButton other && other != button && other.Checked)
                        other.Checked = false;
            }
            finally
            {
                updating = false;
            }
        }
    }
}

// Stand-in of Mono.Android: Android.Widget.RadioGroup, a LinearLayout that keeps at most one of its RadioButtons
// checked and raises CheckedChange with the checked id.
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
            var set = attrs as XmlAttributeSet;
            if (set?.GetFrameworkValue("orientation") == null)
                Orientation = Orientation.Vertical;
            if (set != null)
            {
                int id = Android.Stub.ResourceTable.IdOfReference(set.GetFrameworkValue("checkedButton"));
                if (id != 0)
                    pendingCheck = id;
            }
        }

        protected RadioGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        int checkedId = View.NoId;
        int pendingCheck = View.NoId;
        bool updating;

        public int CheckedRadioButtonId => checkedId;

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            foreach (var button in RadioButtonsOf(child))
            {
                button.CheckedStateChanged += OnButtonChecked;
                if (button.Id == View.NoId)
                    button.Id = View.GenerateViewId();
                if (button.Checked)
                    SetCheckedId(button.Id, button);
                else if (button.Id == pendingCheck)
                    Check(pendingCheck);
            }
        }

        public override void RemoveViewAt(int index)
        {
            var child = GetChildAt(index);
            if (child != null)
                foreach (var button in RadioButtonsOf(child))
                    button.CheckedStateChanged -= OnButtonChecked;
            base.RemoveViewAt(index);
        }

        static System.Collections.Generic.IEnumerable<RadioButton> RadioButtonsOf(View child)
        {
            if (child is RadioButton button)
                yield return button;
        }

        void OnButtonChecked(CompoundButton button, bool isChecked)
        {
            if (updating)
                return;
            if (isChecked)
                SetCheckedId(button.Id, button);
            else if (checkedId == button.Id)
                SetCheckedId(View.NoId, null);
        }

        void SetCheckedId(int id, CompoundButton except)
        {
            updating = true;
            try
            {
                for (int i = 0; i < ChildCount; i++)
                    if (GetChildAt(i) is RadioButton other && other != except && other.Id != id && other.Checked)
                        other.Checked = false;
            }
            finally
            {
                updating = false;
            }
            if (checkedId == id)
                return;
            checkedId = id;
            onCheckedChange?.OnCheckedChanged(this, id);
        }

        /// <summary>Checks the button with this id (View.NoId clears the selection).</summary>
        public void Check(int id)
        {
            if (id == View.NoId)
            {
                ClearCheck();
                return;
            }
            if (FindViewById(id) is RadioButton button)
            {
                updating = true;
                try
                {
                    button.Checked = true;
                }
                finally
                {
                    updating = false;
                }
            }
            SetCheckedId(id, null);
        }

        public void ClearCheck()
        {
            updating = true;
            try
            {
                for (int i = 0; i < ChildCount; i++)
                    if (GetChildAt(i) is RadioButton other)
                        other.Checked = false;
            }
            finally
            {
                updating = false;
            }
            if (checkedId != View.NoId)
            {
                checkedId = View.NoId;
                onCheckedChange?.OnCheckedChanged(this, View.NoId);
            }
        }

        IOnCheckedChangeListener onCheckedChange;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => onCheckedChange = listener;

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

        public partial interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(RadioGroup group, int checkedId);
        }

        public partial class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; private set; }
        }

        sealed class CheckedChangeAdapter : Java.Lang.Object, IOnCheckedChangeListener
        {
            public EventHandler<CheckedChangeEventArgs> Handler;

            public void OnCheckedChanged(RadioGroup group, int checkedId) => Handler?.Invoke(group, new CheckedChangeEventArgs(checkedId));
        }
    }
}

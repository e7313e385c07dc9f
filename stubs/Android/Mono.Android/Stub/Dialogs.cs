// Part of the Android stand-in, not of Android: the dialogs that are open, with their buttons, so the host
// program and tests can see them and press a button ("ok", "cancel", "neutral" or the button's text).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Stub
{
    public static partial class Dialogs
    {
        sealed class Button
        {
            public int Which;
            public string Text;
            public Action Click;
        }

        static readonly List<Java.Lang.Object> open = new List<Java.Lang.Object>();
        static readonly Dictionary<Java.Lang.Object, List<Button>> buttons = new Dictionary<Java.Lang.Object, List<Button>>();
        static readonly Dictionary<Java.Lang.Object, Action> dismissers = new Dictionary<Java.Lang.Object, Action>();

        /// <summary>The open dialogs, oldest first (Android.App.Dialog, or another dialog type that registered itself).</summary>
        public static IReadOnlyList<Java.Lang.Object> Open
        {
            get { lock (open) return open.ToList(); }
        }

        /// <summary>The dialog on top, or null.</summary>
        public static Java.Lang.Object Current
        {
            get { lock (open) return open.LastOrDefault(); }
        }

        /// <summary>A dialog is shown: it is recorded as "dialog: title | message" and kept as open; dismiss closes it.</summary>
        public static void Shown(Java.Lang.Object dialog, string title, string message, Action dismiss)
        {
            lock (open)
            {
                open.Remove(dialog);
                open.Add(dialog);
                dismissers[dialog] = dismiss;
            }
            Device.Send("dialog", (title ?? "") + " | " + (message ?? ""));
        }

        /// <summary>A dialog is dismissed: it is no longer open.</summary>
        public static void Closed(Java.Lang.Object dialog)
        {
            lock (open)
            {
                open.Remove(dialog);
                dismissers.Remove(dialog);
            }
        }

        /// <summary>Sets a button of a dialog: which is DialogInterface.ButtonPositive/Negative/Neutral (or an item index).</summary>
        public static void SetButton(Java.Lang.Object dialog, int which, string text, Action click)
        {
            lock (open)
            {
                if (!buttons.TryGetValue(dialog, out var list))
                    buttons[dialog] = list = new List<Button>();
                list.RemoveAll(b => b.Which == which);
                list.Add(new Button { Which = which, Text = text, Click = click });
            }
        }

        /// <summary>The buttons of a dialog as (which, text).</summary>
        public static IReadOnlyList<(int Which, string Text)> ButtonsOf(Java.Lang.Object dialog)
        {
            lock (open)
                return buttons.TryGetValue(dialog, out var list) ? list.Select(b => (b.Which, b.Text)).ToList() : new List<(int, string)>();
        }

        /// <summary>True when the current dialog has the button (see Press).</summary>
        public static bool HasButton(string button)
        {
            var dialog = Current;
            return dialog != null && Find(dialog, button) != null;
        }

        static Button Find(Java.Lang.Object dialog, string button)
        {
            int which = (button ?? "").Trim().ToLowerInvariant() switch
            {
                "ok" or "positive" or "yes" => Android.Content.DialogInterface.ButtonPositive,
                "cancel" or "negative" or "no" => Android.Content.DialogInterface.ButtonNegative,
                "neutral" => Android.Content.DialogInterface.ButtonNeutral,
                _ => 0,
            };
            lock (open)
            {
                if (!buttons.TryGetValue(dialog, out var list))
                    return null;
                return list.FirstOrDefault(b => string.Equals(b.Text, button, StringComparison.OrdinalIgnoreCase))
                    ?? (which != 0 ? list.FirstOrDefault(b => b.Which == which) : null);
            }
        }

        /// <summary>Presses a button of the current dialog on the main thread: its click runs, then the dialog is dismissed.</summary>
        public static void Press(string button)
        {
            MainThread.Run(() =>
            {
                var dialog = Current ?? throw new InvalidOperationException("No dialog is open.");
                var found = Find(dialog, button);
                if (found == null)
                {
                    if (string.Equals(button, "cancel", StringComparison.OrdinalIgnoreCase) && dialog is Android.Content.IDialogInterface cancellable)
                    {
                        cancellable.Cancel();
                        return;
                    }
                    throw new InvalidOperationException("The dialog has no button " + button + ".");
                }
                found.Click?.Invoke();
                Action dismiss;
                lock (open)
                    dismissers.TryGetValue(dialog, out dismiss);
                if (found.Which < 0)
                    dismiss?.Invoke();
            });
        }
    }
}

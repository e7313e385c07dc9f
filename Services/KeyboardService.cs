/*
 * Turns Android key events and gesture callbacks into launcher events. OnKeyDown handles the keys
 * that act as Back first, then Ctrl shortcuts, then mouse and gamepad buttons. OnKeyUp clears the
 * remembered key. A Ctrl shortcut takes two OnKeyDown calls: the Ctrl press is stored through
 * PreviousKeyPressed with a timestamp, and the next key is matched against it. The gesture methods
 * only forward a GestureMotion through Swiped, and Dispose drops the main activity and several
 * event subscriptions.
 */
using Android.Views;
using Com.TalmeRex.Launcher.WinX.Data.App;
using Com.TalmeRex.Launcher.WinX.Utility;
using Com.TalmeRex.Launcher.WinX.Views.Controls;
using System;
using System.Threading.Tasks;

namespace Com.TalmeRex.Launcher.WinX.Services
{
    /// <summary>
    /// To handle all key press options.
    /// </summary>
    public class KeyboardService : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// To store previous key presssed: needed for control key combinations.
        /// </summary>
        private Keycode previousKeyPressed;

        /// <summary>
        /// Instance of main activity class (WinX_Main)
        /// </summary>
        private MainActivityBase mainActivity;
        /// <summary>
        /// Time of the last write to PreviousKeyPressed. The getter checks it against the 3000
        /// threshold, so a Ctrl press only combines with a key that follows it soon enough.
        /// </summary>
        private DateTime keyClickTime;

        private bool disposedValue;
        #endregion

        public KeyboardService(MainActivityBase mainActivity)
        {
            this.mainActivity = mainActivity;
            // Keycode.A stands for "no modifier". It matches neither Ctrl check, so the first key
            // pressed cannot complete a shortcut.
            previousKeyPressed = Keycode.A;
        }
        /// <summary>
        /// Handlers return a Task, but OnKeyDown invokes BackKeyPressedAsync without awaiting it,
        /// so the key is reported as consumed before the handlers finish.
        /// </summary>
        public delegate Task EventHandlerAsync(object sender, EventArgs e);

        public event EventHandlerAsync BackKeyPressedAsync;
        public event EventHandler DesktopRightShiftRequested;
        public event EventHandler DesktopLeftShiftRequested;
        public delegate void SwipeEventHandler(object sender, SwipeEventArgs e);
        public event SwipeEventHandler Swiped;
        public event EventHandler MouseRightClicked;
        public event EventHandler HomeButtonClicked;
        public event EventHandler CtrlFClicked;
        public event EventHandler CtrlHClicked;
        public event EventHandler CtrlIClicked;
        public event EventHandler CtrlMClicked;
        public event EventHandler CtrlPClicked;
        public event EventHandler CtrlSClicked;
        public event EventHandler CtrlWClicked;

        private Keycode PreviousKeyPressed
        {
            get
            {
                // When BaseUtilities.IsTimeWithinThreshold rejects keyClickTime against 3000,
                // Keycode.A is returned instead of the stored key, so a stale Ctrl press no longer
                // starts a shortcut.
                return BaseUtilities.IsTimeWithinThreshold(keyClickTime, 3000, false) ? previousKeyPressed : Keycode.A;
            }
            set
            {
                previousKeyPressed = value;
                // Every write restarts the threshold window, including the reset to Keycode.A in
                // OnKeyUp.
                keyClickTime = DateTime.Now;
            }
        }
        public void OnSwipeUpFromLeft()
        {
            Swiped?.Invoke(this, new SwipeEventArgs(GestureMotion.SwipeUpFromLeft));
        }
        
        public void OnDoubleTap()
        {
            Swiped?.Invoke(this, new SwipeEventArgs(GestureMotion.DoubleTap));
        }
    
        public void OnSwipeUpFromRight()
        {
            Swiped?.Invoke(this, new SwipeEventArgs(GestureMotion.SwipeUpFromRight));
        }

        public void OnSwipeDownFromLeft()
        {
            Swiped?.Invoke(this, new SwipeEventArgs(GestureMotion.SwipeDownFromLeft));
        }

        public void OnSwipeDownFromRight()
        {
            Swiped?.Invoke(this, new SwipeEventArgs(GestureMotion.SwipeDownFromRight));
        }

        /// <summary>
        /// Called when a key down event has occurred.
        /// </summary>
        /// <param name="keyCode">The code for the physical key that was pressed.</param>
        /// <param name="e">"The details of the key press, encapsulated in a Android.Views.KeyEvent"</param>
        /// <returns>If KeyDown returns true, the key press will be consumed and not sent to the foreground window in this case.</returns>
        public bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Back with a repeat count above zero, i.e. a held key, falls through instead of being
            // handled again, and so does a Back from the mouse (a right click, below); gamepad B
            // and Y always act as Back.
            if ((keyCode == Keycode.Back && e.RepeatCount == 0 && e.Source != InputSourceType.Mouse) || keyCode == Keycode.ButtonB || keyCode == Keycode.ButtonY)
            {
                // Open dynamic views get the first chance to consume Back. The Back event is
                // raised only if nothing was dismissed, and the key is consumed either way.
                BaseUtilities.UpdateDynamicViewsVisibility(mainActivity, null, out bool viewsDismissed, false);
                if (!viewsDismissed)
                {
                    BackKeyPressedAsync?.Invoke(this, new EventArgs());
                }
                return true;
            }

            bool consumed = false;
            // Example: Ctrl then F raises CtrlFClicked. A matched shortcut returns before
            // PreviousKeyPressed is written, so Ctrl stays remembered and its timestamp is not
            // refreshed. Ctrl+F followed by Ctrl+S therefore works while still within the window
            // counted from the Ctrl press.
            if (PreviousKeyPressed == Keycode.CtrlLeft || PreviousKeyPressed == Keycode.CtrlRight)
            {
                switch (keyCode)
                {
                    case Keycode.F:
                        CtrlFClicked?.Invoke(this, new EventArgs());
                        consumed = true;
                        break;

                    case Keycode.S:
                        CtrlSClicked?.Invoke(this, new EventArgs());
                        consumed = true;
                        break;

                    case Keycode.M:
                        CtrlMClicked?.Invoke(this, new EventArgs());
                        consumed = true;
                        break;

                    case Keycode.P:
                        CtrlPClicked?.Invoke(this, new EventArgs());
                        consumed = true;
                        break;

                    case Keycode.H:
                        CtrlHClicked?.Invoke(this, new EventArgs());
                        consumed = true;
                        break;

                    case Keycode.I:
                        CtrlIClicked?.Invoke(this, new EventArgs());
                        consumed = true;
                        break;

                    case Keycode.W:
                        CtrlWClicked?.Invoke(this, new EventArgs());
                        consumed = true;
                        break;

                    case Keycode.T:
                        mainActivity.AppService.AddShortcut();
                        consumed = true;
                        break;

                    case Keycode.N:
                        mainActivity.AppService.CreateNewFolder();
                        consumed = true;
                        break;
                    
                    case Keycode.DpadRight:
                        DesktopRightShiftRequested?.Invoke(this, new EventArgs());
                        consumed = true;
                        break;
                    
                    case Keycode.DpadLeft:
                        DesktopLeftShiftRequested?.Invoke(this, new EventArgs());
                        consumed = true;
                        break;
                }
            }

            if (consumed)
            {
                return true;
            }

            // Any key that is not part of a shortcut replaces the remembered key, so Ctrl followed
            // by an unmatched key such as Q cancels the pending shortcut. A Ctrl key itself is
            // stored here, which arms the next press.
            PreviousKeyPressed = keyCode;

            // A Back event whose source is the mouse is handled as a right click.
            if (keyCode == Keycode.Back && e.Source == InputSourceType.Mouse)
            {
                IconizedMenu.DismissCurrentMenu();
                MouseRightClicked?.Invoke(this, new EventArgs());
                return true;
            }

            // Gamepad shoulder and thumb buttons act as a right click, and A and X click the view
            // in focus. Each of them first dismisses any open IconizedMenu.
            switch (keyCode)
            {
                case Keycode.ButtonL1:
                case Keycode.ButtonL2:
                case Keycode.ButtonR1:
                case Keycode.ButtonR2:
                case Keycode.ButtonThumbl:
                case Keycode.ButtonThumbr:
                    IconizedMenu.DismissCurrentMenu();
                    MouseRightClicked?.Invoke(this, new EventArgs());
                    return true;

                case Keycode.ButtonA:
                case Keycode.ButtonX:
                    IconizedMenu.DismissCurrentMenu();
                    View view = BaseUtilities.InFocusView;
                    view?.CallOnClick();

                    return true;

                // Only Escape from a keyboard source maps to Home. From any other source it breaks
                // out and falls to the final return false.
                case Keycode.Escape:
                    if (e.Source == InputSourceType.Keyboard)
                    {
                        HomeButtonClicked?.Invoke(this, new EventArgs());
                        return true;
                    }
                    break;
            }

            // Returning false leaves the key unconsumed, so it goes on to the default handling.
            return false;
        }

        public bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            // Releasing the remembered key, typically Ctrl, clears it and consumes the key-up.
            // Releasing the second key of a shortcut does not match Ctrl, so it returns false.
            if (PreviousKeyPressed == keyCode)
            {
                PreviousKeyPressed = Keycode.A;
                return true;
            }

            return false;
        }

        #region IDisposable methods

        protected virtual void Dispose(bool disposing)
        {
            // The disposedValue flag turns repeated Dispose calls into no-ops.
            if (!disposedValue)
            {
                if (disposing)
                {
                    BackKeyPressedAsync = null;
                    DesktopRightShiftRequested = null;
                    DesktopLeftShiftRequested= null;
                    Swiped = null;
                    MouseRightClicked = null;
                    mainActivity = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

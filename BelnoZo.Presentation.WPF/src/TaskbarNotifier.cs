using System;
using System.Windows;
using System.Windows.Threading;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    public enum DisplayStates { Hidden, Opened }

    /// <summary>
    /// Pop-up window at the lower right of the work area (written for the build from Notifier, its caller: the
    /// tree has none). Notify shows it; once Opened it stays for StayOpenMilliseconds and then hides unless
    /// _blnWait is set. Hiding raises animationFinished.
    /// </summary>
    public class TaskbarNotifier : Window
    {
        protected bool _blnWait;
        private DisplayStates _enmDisplayState = DisplayStates.Hidden;
        private readonly DispatcherTimer _tmrStayOpen;

        public event genericEventHandler animationFinished;

        public TaskbarNotifier()
        {
            WindowStyle = WindowStyle.ToolWindow;
            ShowInTaskbar = false;
            Topmost = true;
            ResizeMode = ResizeMode.NoResize;
            Width = 300;
            SizeToContent = SizeToContent.Height;
            _tmrStayOpen = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(StayOpenMilliseconds) };
            _tmrStayOpen.Tick += (sender, e) =>
            {
                if (!_blnWait)
                    DisplayState = DisplayStates.Hidden;
            };
        }

        public int StayOpenMilliseconds { get; set; } = 5000;

        /// <summary>
        /// Opened (re)starts the stay-open time; Hidden hides the window and raises animationFinished.
        /// </summary>
        public DisplayStates DisplayState
        {
            get { return _enmDisplayState; }
            set
            {
                _enmDisplayState = value;
                _tmrStayOpen.Stop();
                if (value == DisplayStates.Opened)
                {
                    _tmrStayOpen.Interval = TimeSpan.FromMilliseconds(StayOpenMilliseconds);
                    _tmrStayOpen.Start();
                    return;
                }
                Hide();
                animationFinished?.Invoke();
            }
        }

        public void Notify()
        {
            UpdateLayout();
            Rect rctWorkArea = SystemParameters.WorkArea;
            Left = rctWorkArea.Right - ActualWidth;
            Top = rctWorkArea.Bottom - ActualHeight;
            Show();
            DisplayState = DisplayStates.Opened;
        }

        public void ForceHidden()
        {
            DisplayState = DisplayStates.Hidden;
        }
    }
}

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.WPF.UserControls;
using ErrorHandling;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Root of the WPF views (written for the build: the tree has none). Implements IForm for every view: the
    /// window events become load/closing/closed/escapePressed/closedWithReason, and status messages are shown
    /// in a KnightRider laid over the window content.
    /// </summary>
    public class BaseWindow : Window, IForm
    {
        private KnightRider _knightRider;
        private bool _blnClosed;

        public event LoadEventHandler load;
        public event ClosingEventHandler closing;
        public event ClosedEventHandler closed;
        public event genericEventHandler escapePressed;
        public event genericEventHandler<CloseReason> closedWithReason;

        public BaseWindow()
        {
            Loaded += (sender, e) => load?.Invoke();
            PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Escape)
                    escapePressed?.Invoke();
            };
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
                closing?.Invoke();
        }

        protected override void OnClosed(EventArgs e)
        {
            _blnClosed = true;
            base.OnClosed(e);
            closed?.Invoke(this);
            // WPF gives no close reason; as with a WinForms Close(), a close counts as the user's.
            closedWithReason?.Invoke(CloseReason.UserClosing);
        }

        /// <summary>
        /// The message bar's view model; the bar is laid over the content on first use, once the window has an
        /// adorner layer.
        /// </summary>
        private KnightRiderViewModel KnightRider
        {
            get
            {
                KnightRider objKnightRider = _knightRider ?? new KnightRider();
                if (_knightRider == null && Content is UIElement element)
                {
                    ApplyTemplate();
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
                    if (layer != null)
                    {
                        layer.Add(new KnightRiderAdorner(element, objKnightRider));
                        _knightRider = objKnightRider;
                    }
                }
                return (KnightRiderViewModel)objKnightRider.DataContext;
            }
        }

        public void SetMessage(LogCode pCode, GUIKnightRiderType pType)
        {
            KnightRider.SetMessage(pCode.ToString(), pType);
        }

        public void SetMessage(GUIMessageCode pCode, GUIKnightRiderType pType)
        {
            KnightRider.SetMessage(pCode.ToString(), pType);
        }

        /// <summary>
        /// The callers pass progress messages this way (checking the connection, loading, sending), so the bar
        /// shows them as busy.
        /// </summary>
        public void SetMessage(GUIMessageCode pCode)
        {
            KnightRider.SetMessage(pCode.ToString(), GUIKnightRiderType.Busy);
        }

        public void SetMessage(int pCode, GUIKnightRiderType pType, string pMessage)
        {
            KnightRider.SetMessage(pCode, pType, pMessage);
        }

        public void SetMessage(GUIMessageCode pCode, GUIKnightRiderType pType, string pMessage)
        {
            KnightRider.SetMessage(pCode.ToString(), pType, pMessage);
        }

        public void ClearMessage()
        {
            _knightRider?.ClearMessage();
        }

        public void activate()
        {
            if (WindowState == WindowState.Minimized)
                WindowState = WindowState.Normal;
            Activate();
        }

        public void showDialog()
        {
            ShowDialog();
        }

        public void setRighToLeft(bool RightToLeft)
        {
            FlowDirection = RightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        public bool getClosed()
        {
            return _blnClosed;
        }

        /// <summary>
        /// The visibility the views' show/hide setters give a control: hidden controls take no room.
        /// </summary>
        protected static Visibility Shown(bool pValue)
        {
            return pValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Dornevio.OfficeAddin.WPFPresentation.Properties;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    /// <summary>
    /// Interaction logic for BusyView.xaml
    /// </summary>
    public partial class BusyView : Window
    {
        /// <summary>
        /// Invoked with no arguments, so the delegate must take no parameters or the invoke throws.
        /// </summary>
        Delegate busyCallBack;
        bool closed = false;
        bool isCancellable;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="busyCallBack">callback function to call</param>
        public BusyView(Delegate busyCallBack)
        {
            InitializeComponent();
            this.busyCallBack = busyCallBack;
            this.Closed += new EventHandler(BusyView_Closed);
            closed = false;
            this.IsCancellable = true;
        }

        /// <summary>
        /// event handler for on close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BusyView_Closed(object sender, EventArgs e)
        {
            // Set once the window closes, so callers polling IsClosed can stop sending work to a
            // closed window.
            this.closed = true;
        }
        /// <summary>
        /// event handler for on window loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Runs the callback as soon as the window has loaded, on the window's own thread, so
            // the task blocks the dialog until it returns.
            this.Dispatcher.Invoke(this.busyCallBack, new object[] {});
        }
        /// <summary>
        /// call busy call back function
        /// </summary>
        public void Call()
        {

            this.Dispatcher.Invoke(this.busyCallBack, new object[] {});
        }

        public string BusyMessage
        {
            set
            {
                lblLoding.Content  =value;
            }
        }

        public bool IsClosed
        {
            get
            {
                return closed;
            }
        }

        /// <summary>
        /// Stored only; the cancel button does not read it.
        /// </summary>
        public bool IsCancellable
        {
            get
            {
                return isCancellable;
            }
            set
            {
                isCancellable = value;
            }
        }

        private delegate void CloseDelegate();

        public void CloseIt(bool result)
        {
            // Marshals to the window's thread because setting DialogResult from another thread
            // throws; setting it also closes the window.
            this.Dispatcher.Invoke(new CloseDelegate(() => 
            { 
                // Only valid while the window was opened with ShowDialog; otherwise the assignment
                // throws.
                DialogResult = result; 
            }));
        }
    }
}

/*
 * Presents the file or folder name of a notification in a WPF window and reports the user's
 * choices back through ISetNotification. The constructor makes a SetNotificationViewModel, sets it
 * as DataContext and only then calls InitializeComponent. A caller pushes the name in with
 * SetFileOrFolderName and subscribes to the save, cancel and online events, which the click
 * handlers raise.
 */
using BelnoZo.Presentation.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Interaction logic for SetNotification.xaml
    /// </summary>
    public partial class SetNotification : BaseWindow, ISetNotification
    {
        private SetNotificationViewModel _vwmSetNotification;

        public SetNotification()
        {
            _vwmSetNotification = new SetNotificationViewModel();
            // Set before InitializeComponent, so the view model is in place when the XAML elements
            // are built.
            DataContext = _vwmSetNotification;

            InitializeComponent();
        }

        #region ISetNotification implementation

        #region Events
        public event ClickEventHandler cancelClicked;

        public event ClickEventHandler saveClicked;

        public event ClickEventHandler onlineClicked;

        #endregion
        #region Methods

        public void SetFileOrFolderName(String pValue)
        {
            // Goes through the view model's setter, which raises the change notification that
            // refreshes the window.
            _vwmSetNotification.FileOrFolderName = pValue;
        }

        #endregion

        #region Events

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // An event with no subscribers is null, and calling it would throw, so the click is
            // ignored then.
            if (saveClicked != null)
            {
                saveClicked();
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (cancelClicked != null)
            {
                cancelClicked();
            }
        }

        private void lnkOnline_Click(object sender, RoutedEventArgs e)
        {
            if (onlineClicked != null)
            {
                onlineClicked();
            }
        }

        #endregion

        #endregion
    }
}

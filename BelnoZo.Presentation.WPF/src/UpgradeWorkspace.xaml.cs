/*
 * Code-behind for the upgrade prompt window. It builds an UpgradeWorkspaceViewModel and makes it
 * the DataContext. It turns the upgrade, cancel and learn-more clicks into parameterless events
 * that outside code subscribes to. Outside code supplies the fileserver label through
 * SetFileserverLabel, which writes to the view model rather than to a control.
 */
using System.Windows;
using System.Windows.Controls;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.WPF
{
    public partial class UpgradeWorkspace : BaseWindow, IUpgradeWorkspace, IForm
    {
        private UpgradeWorkspaceViewModel _vwmUpgradeWorkspace;

        public UpgradeWorkspace()
        {
            _vwmUpgradeWorkspace = new UpgradeWorkspaceViewModel();
            this.DataContext = _vwmUpgradeWorkspace;
            InitializeComponent();
        }
        
        public event ClickEventHandler upgradeClicked;
        public event ClickEventHandler learnMoreClicked;
        public event ClickEventHandler cancelClicked;

        /// <summary>
        /// Goes through the view model setter, which passes the property name to onPropertyChanged
        /// for the bound label.
        /// </summary>
        public void SetFileserverLabel(string pValue)
        {
            _vwmUpgradeWorkspace.FileserverLabel = pValue;
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the event field is null, so the click is ignored instead of
            // throwing.
            if (upgradeClicked != null)
            {
                upgradeClicked();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (cancelClicked != null)
            {
                cancelClicked();
            }
        }

        private void lnkLearnMore_Click(object sender, RoutedEventArgs e)
        {
            if (learnMoreClicked != null)
            {
                learnMoreClicked();
            }
        }
    }
}

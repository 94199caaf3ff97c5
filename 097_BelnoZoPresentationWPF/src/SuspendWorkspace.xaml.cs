using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Confirms that a workspace is to be suspended (068 SuspendWorkspaceController). The question names the
    /// workspace and its account, whichever setter comes first.
    /// </summary>
    public partial class SuspendWorkspace : BaseWindow, ISuspendWorkspace
    {
        private string _strLabel = string.Empty;
        private string _strAccount = string.Empty;

        public SuspendWorkspace()
        {
            InitializeComponent();
        }

        public event ClickEventHandler suspendWorkspaceClicked;
        public event ClickEventHandler cancelClicked;

        public void SetWorkspaceLabel(string pLabel)
        {
            _strLabel = pLabel;
            showQuestion();
        }

        public void SetAccount(string pAccount)
        {
            _strAccount = pAccount;
            showQuestion();
        }

        private void showQuestion()
        {
            lblQuestion.Text = "Suspend the workspace " + _strLabel + " of " + _strAccount + "?";
        }

        private void btnSuspend_Click(object sender, RoutedEventArgs e)
        {
            suspendWorkspaceClicked?.Invoke();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            cancelClicked?.Invoke();
        }
    }
}

using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Confirms that a workspace is to be removed (068 RemoveWorkspaceController). The question names the
    /// workspace and its account, whichever setter comes first.
    /// </summary>
    public partial class RemoveWorkspace : BaseWindow, IRemoveWorkspace
    {
        private string _strLabel = string.Empty;
        private string _strAccount = string.Empty;

        public RemoveWorkspace()
        {
            InitializeComponent();
        }

        public event ClickEventHandler removeWorkspaceClicked;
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
            lblQuestion.Text = "Remove the workspace " + _strLabel + " of " + _strAccount + "?";
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            removeWorkspaceClicked?.Invoke();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            cancelClicked?.Invoke();
        }
    }
}

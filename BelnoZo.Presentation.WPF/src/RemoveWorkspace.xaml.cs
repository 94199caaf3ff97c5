using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Confirms that a workspace is to be removed (068 RemoveWorkspaceController). The question names the
    /// workspace and its account, whichever setter comes first. SuspendWorkspace is the same window under another verb.
    /// </summary>
    public partial class RemoveWorkspace : BaseWindow, IRemoveWorkspace
    {
        private string _strLabel = string.Empty;
        private string _strAccount = string.Empty;
        protected string Verb = "Remove";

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
            lblQuestion.Text = Verb + " the workspace " + _strLabel + " of " + _strAccount + "?";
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

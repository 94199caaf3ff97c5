using System.Windows;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    /// <summary>
    /// Asks whether an attachment is to be replaced by a link (written from ReplaceConfirmationController and
    /// IReplaceConfirmationView; the view came without its files). Yes or No raises ReplaceConfirmed with the choices;
    /// closing the window otherwise raises nothing.
    /// </summary>
    public partial class ReplaceConfirmationView : Window, IReplaceConfirmationView
    {
        public event ReplaceConfirmedEventHandler ReplaceConfirmed;

        public ReplaceConfirmationView()
        {
            InitializeComponent();
            for (int i = 1; i <= 100; i++)
                cboMB.Items.Add(i.ToString());
        }

        /// <summary>
        /// Shows the dialog with the size rule preset and blocks until it closes.
        /// </summary>
        public void GetConfirmation(bool restrictFileSize, int fileSize)
        {
            chkForFileSize.IsChecked = restrictFileSize;
            cboMB.Text = fileSize.ToString();
            cboMB.IsEnabled = restrictFileSize;
            ShowDialog();
        }

        private void chkForFileSize_CheckedChanged(object sender, RoutedEventArgs e)
        {
            cboMB.IsEnabled = chkForFileSize.IsChecked == true;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            Confirm(true);
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Confirm(false);
        }

        private void Confirm(bool replace)
        {
            int size;
            ReplaceConfirmedEventArgs args = new ReplaceConfirmedEventArgs();
            args.Replace = replace;
            args.AskAlways = chkAlwaysAsk.IsChecked == true;
            args.RestrictFileSize = chkForFileSize.IsChecked == true;
            args.FileSize = int.TryParse(cboMB.Text, out size) ? size : 0;
            if (ReplaceConfirmed != null)
                ReplaceConfirmed(this, args);
            DialogResult = replace;
        }
    }
}

using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Makes a link to a file or folder from the Explorer menu (068 GetLinkController). The link's options are
    /// those of a PrideRia, so its view model serves; an option left unchecked goes out as -1 (no limit) or as an
    /// empty password.
    /// </summary>
    public partial class GetLink : BaseWindow, IGetLink
    {
        private PrideRiaViewModel _vwmGetLink;

        public GetLink()
        {
            _vwmGetLink = new PrideRiaViewModel();
            DataContext = _vwmGetLink;
            InitializeComponent();
        }

        public event genericEventHandler<int, int, bool, string, string, bool> copyToClipboardClicked;
        public event genericEventHandler cancelClicked;

        public void SetName(string pValue)
        {
            _vwmGetLink.FileName = pValue;
        }

        private void btnCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            copyToClipboardClicked?.Invoke(
                _vwmGetLink.ExpireChecked ? _vwmGetLink.DaysAvailable : -1,
                _vwmGetLink.MaxDownloadsChecked ? _vwmGetLink.NumberOfDownloads : -1,
                _vwmGetLink.NotifyMe,
                _vwmGetLink.PasswordProtectChecked ? txtPassword.Password : string.Empty,
                _vwmGetLink.AccessType,
                chkRequireIdentification.IsChecked == true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            cancelClicked?.Invoke();
        }
    }
}

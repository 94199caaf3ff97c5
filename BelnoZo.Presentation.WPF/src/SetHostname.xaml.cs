/*
 * Collects the server for the first connection and, where enabled, a country; both reach the
 * subscriber only as events with this window as sender.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BelnoZo.Branding;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Asks for the server on first start (068 SetHostnameController): Connect hands on the entered host, and
    /// picking a country (offered only when the controller enables it) hands on the country.
    /// </summary>
    public partial class SetHostname : BaseWindow, ISetHostname
    {
        public SetHostname()
        {
            InitializeComponent();
            txtHostname.Focus();
        }

        public event EventHandler<HostnameEvenArgs> SetHostnameClicked;
        public event EventHandler<CountryEvenArgs> SetCounrtryClicked;

        public void EnableCountrySelection(bool value)
        {
            // One flag drives both the label and the combo box through the value Shown gives, so
            // they are always shown or hidden together.
            lblCountry.Visibility = cboCountry.Visibility = Shown(value);
        }

        public void SetAvailableCountries(List<Country> countries)
        {
            cboCountry.ItemsSource = countries;
        }

        public void SetDefaultHostName(string hostname)
        {
            txtHostname.Text = hostname;
        }

        public void SetValidationStatus(GUIValidationStatus eValidStatus)
        {
            // The status appears as its enum member name, not as a worded message.
            lblValidationStatus.Text = eValidStatus.ToString();
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            // Blanks at both ends are trimmed before the host is handed on; an empty box still
            // raises the event, with an empty string.
            SetHostnameClicked?.Invoke(this, new HostnameEvenArgs(txtHostname.Text.Trim()));
        }

        private void cboCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a selected Country raises the event; a selection that changes to null raises
            // nothing.
            if (cboCountry.SelectedItem is Country objCountry)
                SetCounrtryClicked?.Invoke(this, new CountryEvenArgs(objCountry));
        }
    }
}

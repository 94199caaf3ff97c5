/*
 * Shows the closing screen of the add-account wizard. The constructor fills four combo boxes with
 * every value of their enums and preselects Unknown in three of them, leaving industry unselected.
 * Setters push the message, the account status and the getting-started check and its enabled state
 * into controls, and getters read the selections back. The close click raises closeClicked with no
 * data, so the choices are available only through the getters.
 */
using System;
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// Last step of adding an account (068 FinishAddAccountWizardController): the getting-started choice and,
    /// where the brand asks them, the marketing questions. An unanswered question reads as Unknown (the
    /// industry as empty), which the controller drops.
    /// </summary>
    public partial class FinishAddAccountWizard : BaseWindow, IFinishAddAccountWizard
    {
        public FinishAddAccountWizard()
        {
            InitializeComponent();
            // Industry gets no preselection, so getIndustry returns an empty string until the user
            // picks one.
            cboIndustry.ItemsSource = Enum.GetValues(typeof(GUIIndustry));
            cboBusinessSize.ItemsSource = Enum.GetValues(typeof(GUIBusinessSize));
            cboUserType.ItemsSource = Enum.GetValues(typeof(GUIBusinessUser));
            cboWorkLocation.ItemsSource = Enum.GetValues(typeof(GUIWorkLocation));
            // The getters unbox SelectedItem with a cast, which needs a value to be there.
            // Preselecting Unknown gives each of these three boxes one from the start.
            cboBusinessSize.SelectedItem = GUIBusinessSize.Unknown;
            cboUserType.SelectedItem = GUIBusinessUser.Unknown;
            cboWorkLocation.SelectedItem = GUIWorkLocation.Unknown;
        }

        public event ClickEventHandler closeClicked;

        public void SetMessage(string pMessage)
        {
            lblMessage.Text = pMessage;
        }

        public void SetShowGettingStarted(bool pShowGettingStarted)
        {
            chkShowGettingStarted.IsChecked = pShowGettingStarted;
        }

        public bool GetShowGettingStarted()
        {
            // IsChecked is a nullable bool, so comparing with true maps both unchecked and
            // indeterminate (null) to false.
            return chkShowGettingStarted.IsChecked == true;
        }

        public void SetShowGettingStartedEnabled(bool pValue)
        {
            chkShowGettingStarted.IsEnabled = pValue;
        }

        public void SetShowMarketingQuestions(bool pValue)
        {
            grdMarketingQuestions.Visibility = Shown(pValue);
        }

        public void SetAccountStatus(GUIAccountStatus pAccountStatus)
        {
            // The enum member's name is shown as it is, with no localization.
            lblAccountStatus.Text = pAccountStatus.ToString();
        }

        public string getIndustry()
        {
            // With no selection this gives an empty string; with a selection it gives the enum
            // member's name.
            return cboIndustry.SelectedItem?.ToString() ?? string.Empty;
        }

        public GUIBusinessSize getBusinessSize()
        {
            // The list holds only GUIBusinessSize values, so a selected item always unboxes to
            // this type.
            return (GUIBusinessSize)cboBusinessSize.SelectedItem;
        }

        public GUIBusinessUser getUserType()
        {
            return (GUIBusinessUser)cboUserType.SelectedItem;
        }

        public GUIWorkLocation getWorkLocation()
        {
            return (GUIWorkLocation)cboWorkLocation.SelectedItem;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // With no handler attached the click does nothing.
            closeClicked?.Invoke();
        }
    }
}

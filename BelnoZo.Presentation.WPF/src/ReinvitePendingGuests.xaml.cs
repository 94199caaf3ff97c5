/*
 * Hosts the reinvite dialog, whose state lives in a ReinvitePendingGuestsViewModel used as its
 * data context. Callers fill it through SetEmailAddresses and either SetMessage or
 * SetDefaultMessage, then read back the message and the chosen addresses. Beyond raising
 * reinviteClicked or cancelClicked, the window does not handle its buttons, so the subscriber
 * decides what each click does.
 */
using System;
using System.Windows;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.WPF
{
	/// <summary>
	/// Interaction logic for ReinvitePendingGuests.xaml
	/// </summary>
	public partial class ReinvitePendingGuests : BaseWindow, IReinvitePendingGuests
	{
		/// <summary>
		/// Assigned in the constructor; every public method below forwards to this view model.
		/// </summary>
		private ReinvitePendingGuestsViewModel _vwmReinvitePendingGuests;

		#region Erstellen

		public ReinvitePendingGuests()
		{
			// Set as DataContext before InitializeComponent so the XAML elements pick up the view
			// model as they are created.
			_vwmReinvitePendingGuests = new ReinvitePendingGuestsViewModel();
			this.DataContext = _vwmReinvitePendingGuests;
			InitializeComponent();
		}

		#endregion

		#region public event

		public event BelnoZo.Presentation.Interfaces.ClickEventHandler reinviteClicked;
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler cancelClicked;

		#endregion

		#region public methods

		public void SetMessage(string pValue)
		{
			_vwmReinvitePendingGuests.Message = pValue;
		}

		public string GetMessage()
		{
			return _vwmReinvitePendingGuests.Message;
		}

		public void SetEmailAddresses(System.Collections.Generic.List<string> pValue)
		{
			_vwmReinvitePendingGuests.SetEmailAddresses(pValue);
		}

		public System.Collections.Generic.List<string> GetSelectedEmailAddresses()
		{
			// Returns a fresh copy of the view model's selection, so the caller can change it
			// without affecting the dialog.
			return _vwmReinvitePendingGuests.getSelectedEmailAddresses();
		}

		public void SetDefaultMessage(string pWorkspaceLabel, string pName)
		{
			// Fills the localized template with the workspace label as argument 0 and the name as
			// argument 1, replacing any message already present.
			_vwmReinvitePendingGuests.Message = String.Format(LocalizedStrings.ReinvitePendingGuests_txtDefaultMessage, pWorkspaceLabel, pName);
		}
		#endregion

		#region GUI Events

		private void btnReinvite_Click(object sender, RoutedEventArgs e)
		{
			// With no subscriber the click does nothing.
			if (reinviteClicked != null)
				reinviteClicked();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			if (cancelClicked != null)
				cancelClicked();
		}


		#endregion
	}
}

/*
 * Hosts the remove-guests dialog over a RemoveGuestsViewModel used as its data context. Callers
 * set the fileserver label and the addresses and subscribe to removeClicked and cancelClicked.
 * After a click they read the selection through getSelectedEmailAddresses.
 */
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
	/// <summary>
	/// Interaction logic for RemoveGuests.xaml
	/// </summary>
	public partial class RemoveGuests : BaseWindow, IRemoveGuests
	{
		private RemoveGuestsViewModel _vwmRemoveGuests;

		#region Erstellen

		public RemoveGuests()
		{
			_vwmRemoveGuests = new RemoveGuestsViewModel();
			// Assigned before InitializeComponent so bindings created by the XAML resolve against
			// this view model.
			this.DataContext = _vwmRemoveGuests;
			InitializeComponent();
		}

		#endregion

		#region public event

		public event BelnoZo.Presentation.Interfaces.ClickEventHandler removeClicked;
		public event BelnoZo.Presentation.Interfaces.ClickEventHandler cancelClicked;

		#endregion

		#region public methods

		public void SetFileserverLabel(string pValue)
		{
			_vwmRemoveGuests.FileserverLabel = pValue;
		}

		public void SetEmailAddresses(System.Collections.Generic.List<string> pValue)
		{
			// Goes through the EmailAddresses setter, which keeps the caller's list itself and
			// raises the change notification.
			_vwmRemoveGuests.EmailAddresses = pValue;
		}

		public System.Collections.Generic.List<string> getSelectedEmailAddresses()
		{
			// Hands back the view model's own list, not a copy, so changes made by the caller show
			// up in SelectedItems.
			return _vwmRemoveGuests.SelectedItems;
		}
		#endregion

		#region GUI Events

		private void btnRemove_Click(object sender, RoutedEventArgs e)
		{
			// Raised only when something has subscribed; otherwise the click is ignored.
			if (removeClicked != null)
				removeClicked();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			if (cancelClicked != null)
				cancelClicked();
		}


		#endregion
	}
}

/*
 * Holds the state behind the reinvite dialog: an editable message, the offered addresses and the
 * addresses the user selected. Addresses enter through SetEmailAddresses and leave through
 * getSelectedEmailAddresses, both as copies. Message and SelectedItems raise change notifications
 * for binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using BelnoZo.Presentation.Interfaces.Properties;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    public class ReinvitePendingGuestsViewModel : ViewModel
	{
		private string _strMessage;
		private ObservableCollection<string> _lstEmailAddresses;
		private ObservableCollection<string> _lstSelectedEmailAddresses;
		private List<string> _lstSelectedItems;
		
		public ReinvitePendingGuestsViewModel()
        {
			_strMessage = String.Empty;
			_lstEmailAddresses = new ObservableCollection<string>();
			_lstSelectedEmailAddresses = new ObservableCollection<string>();
			_lstSelectedItems = new List<string>();
        }

		public double MaxHeight
		{
			// A quarter of the maximized primary screen height, for example 1040 pixels gives 260.
			get { return (SystemParameters.MaximizedPrimaryScreenHeight / 4); }
		}

		public List<String> SelectedItems
		{
			get { return _lstSelectedItems; }
			set
			{
				_lstSelectedItems = value;
				onPropertyChanged("SelectedItems");
			}
		}

		#region properties

		public string Message
		{
			get { return _strMessage; }
			set {
					_strMessage = value;
					onPropertyChanged("Message");
				}
		}

		public List<string> EmailAddresses
		{
			// Builds a new list on every read, so edits to the returned list never reach the
			// stored addresses.
			get { return new List<string> (_lstEmailAddresses.ToArray());}
		}

		public void SetEmailAddresses(List<string> pValue)
		{
			// Clears and refills the same observable collection instead of replacing it, then
			// notifies EmailAddresses; an empty input leaves it empty, and a null input throws at
			// pValue.Count after the clear.
			_lstEmailAddresses.Clear();
			for (int i = 0; i < pValue.Count; i++)
			{
				_lstEmailAddresses.Add(pValue[i]);
			}
			onPropertyChanged("EmailAddresses");
		}

		public List<string> getSelectedEmailAddresses()
		{
			return new List<String>(_lstSelectedItems.ToArray ());
		}
		#endregion
	}
}

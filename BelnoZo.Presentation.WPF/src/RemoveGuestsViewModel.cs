/*
 * Holds the fileserver label, the offered addresses and the selected addresses for the
 * remove-guests dialog, raising a change notification on every property set so bound controls
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.WPF
{
    public class RemoveGuestsViewModel : ViewModel
	{
		private string _strFileserverLabel;
		private List<string> _lstEmailAddresses;
		private List<string> _lstSelectedItems;
		
		public RemoveGuestsViewModel()
        {
			_strFileserverLabel = String.Empty;
			
			_lstEmailAddresses = new List<string>();
			_lstSelectedItems = new List<String>();
        }

		/// <summary>
		/// The setter replaces the list as a whole and the getter returns it as is; no copy is made
		/// either way.
		/// </summary>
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

		public string FileserverLabel
		{
			get { return _strFileserverLabel; }
			set
			{
				_strFileserverLabel = value;
				onPropertyChanged("FileserverLabel");
			}
		}

		public List<string> EmailAddresses
		{
			get { return _lstEmailAddresses; }
			set
			{
				_lstEmailAddresses = value;
				onPropertyChanged("EmailAddresses");
			}
		}

		public double MaxHeight
		{
			// Half the maximized primary screen height, for example 1040 pixels gives 520.
			get { return (SystemParameters.MaximizedPrimaryScreenHeight / 2); }
		}

		public void SetEmailAddresses(List<string> pValue)
		{
			// Empties the list held until now before pointing the field at pValue, so any holder
			// of the earlier list sees it cleared; a null pValue is stored as is.
			_lstEmailAddresses.Clear();
			_lstEmailAddresses = pValue;
			onPropertyChanged("EmailAddresses");
		}
		#endregion
	}
}

/*
 * Holds the state of the rename-workspace dialog: the label being entered, the previous label and
 * a validation status that starts at New. Each setter stores and notifies only when the value
 * actually changes, so repeated identical assignments raise no change notification.
 */
using System;
using System.Windows;
using BelnoZo.Presentation.Interfaces;


namespace BelnoZo.Presentation.WPF
{
    public class RenameWorkspaceViewModel : ViewModel
	{
		private string							_strFileserverLabel;
		private string							_strOldFileserverLabel;
		private GUIValidationStatus				_enmValidationStatus;
		
		public RenameWorkspaceViewModel()
        {
			_strFileserverLabel = String.Empty;
			_strOldFileserverLabel = String.Empty;
			_enmValidationStatus = GUIValidationStatus.New;
        }

		#region properties

		public bool FileServerLabelIsEmpty
		{
			get
			{
				// True for both null and an empty string; a label made only of spaces counts as
				// non-empty.
				return String.IsNullOrEmpty(_strFileserverLabel);
			}
		}
		public string OldFileserverLabel
		{
			get { return _strOldFileserverLabel; }
			set
			{
				if (value != _strOldFileserverLabel)
				{
					_strOldFileserverLabel = value;
					onPropertyChanged("OldFileserverLabel");
				}
			}
		}
		public string FileserverLabel
		{
			get { return _strFileserverLabel; }
			set {
					// String inequality here is ordinal, so setting the same text twice raises
					// FileserverLabel only once, while a change only in letter case still
					// notifies.
					if (value != _strFileserverLabel)
					{
						_strFileserverLabel = value;
						onPropertyChanged("FileserverLabel");
					}
				}
		}

		public GUIValidationStatus ValidationStatus
		{
			get { return _enmValidationStatus; }
			set
			{
				if (value != _enmValidationStatus)
				{
					_enmValidationStatus = value;
					onPropertyChanged("ValidationStatus");
				}
			}
		}
		#endregion
	}
}

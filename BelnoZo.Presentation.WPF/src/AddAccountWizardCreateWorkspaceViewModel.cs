using System.Collections.ObjectModel;
using BelnoZo.Presentation.Interfaces;
using System.Collections.Generic;

namespace BelnoZo.Presentation.WPF
{
    /// <summary>
    /// State for the dialog where the user creates the team and personal drives. Each drive has its
    /// own DriveLetterSelectorViewModel, which holds the chosen letter and whether the drive is
    /// selected.
    /// </summary>
    public class AddAccountWizardCreateWorkspaceViewModel : ViewModel
	{
		private string _strTeamFileserverLabel;
		private string _strPersonalFileserverLabel;
		private bool _blnIsValid;
		private DriveLetterSelectorViewModel _vwmTeamSelector;
		private DriveLetterSelectorViewModel _vwmPersonalSelector;
		private GUIValidationStatus _objTeamFileserverValidationStatus;
		private GUIValidationStatus _objPersonalFileserverValidationStatus;
		/// <summary>
		/// The personal option starts available. It is disabled only when the view calls
		/// SetEnablePersonalFileserver(false).
		/// </summary>
		private bool _blnEnablePersonalFileserver = true;

		public AddAccountWizardCreateWorkspaceViewModel()
		{
			_strTeamFileserverLabel = string.Empty;
			_strPersonalFileserverLabel = string.Empty;
			// Starts as true so Continue is enabled until validation reports otherwise.
			_blnIsValid = true;
			_vwmTeamSelector = new DriveLetterSelectorViewModel(true, false, null);
			_vwmPersonalSelector = new DriveLetterSelectorViewModel(true, false, null);
			// Both statuses start as Indeterminate until validation has run for that drive.
			_objTeamFileserverValidationStatus = GUIValidationStatus.Indeterminate;
			_objPersonalFileserverValidationStatus = GUIValidationStatus.Indeterminate;
		}


		#region Public properties
		/// <summary>
		/// The DriveLetterSelector is not just a combobox with all the drive letters. It supports custom functions to improve UI behaviours
		/// </summary>
		public DriveLetterSelectorViewModel TeamDriveLetterSelector
		{
			get 
			{
				return _vwmTeamSelector;
			}
		}


		public DriveLetterSelectorViewModel PersonalDriveLetterSelector
		{
			get
			{
				return _vwmPersonalSelector;
			}
		}


		public string TeamFileserverLabel
		{
			get
			{
				return _strTeamFileserverLabel;
			}

			set
			{
				if (value != _strTeamFileserverLabel)
				{
					_strTeamFileserverLabel = value;
					onPropertyChanged("TeamFileserverLabel");
				}
			}
		}


		public string PersonalFileserverLabel
		{
			get
			{
				return _strPersonalFileserverLabel;
			}

			set
			{
				if (value != _strPersonalFileserverLabel)
				{
					_strPersonalFileserverLabel = value;
					onPropertyChanged("PersonalFileserverLabel");
				}
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether this instance is valid.
		/// This property is used to enable and disable the button in the view.
		/// It should be bound to a property in the viewmodel that performs validation of the whole form.
		/// </summary>
		/// <value>
		///  <c>true</c> if this instance is valid; otherwise, <c>false</c>.
		/// </value>
		public bool IsValid
		{
			get
			{
				return _blnIsValid;
			}
			set
			{
				if (value != _blnIsValid)
				{
					_blnIsValid = value;
					onPropertyChanged("IsValid");
				}
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether the personal fileserver can be chosen.
		/// </summary>
		public bool EnablePersonalFileserver
		{
			get
			{
				return _blnEnablePersonalFileserver;
			}
			set
			{
				if (value != _blnEnablePersonalFileserver)
				{
					_blnEnablePersonalFileserver = value;
					onPropertyChanged("EnablePersonalFileserver");
				}
			}
		}


		public GUIValidationStatus TeamFileserverValidationStatus
		{
			get
			{
				return _objTeamFileserverValidationStatus;
			}

			set
			{
				if (value != _objTeamFileserverValidationStatus)
				{
					_objTeamFileserverValidationStatus = value;
					onPropertyChanged("TeamFileserverValidationStatus");
				}
			}
		}


		public GUIValidationStatus PersonalFileserverValidationStatus
		{
			get
			{
				return _objPersonalFileserverValidationStatus;
			}

			set
			{
				if (value != _objPersonalFileserverValidationStatus)
				{
					_objPersonalFileserverValidationStatus = value;
					onPropertyChanged("PersonalFileserverValidationStatus");
				}
			}
		}


		/// <summary>
		/// Has no backing field. The selector is the single store for the letter, so the ComboBox
		/// binding and this property always agree.
		/// </summary>
		public string SelectedTeamFileserverDriveLetter
		{
			get
			{
				return _vwmTeamSelector.SelectedDriveLetter;
			}

			set
			{
				// The equality check avoids writing the same letter back to the selector.
				if (value != _vwmTeamSelector.SelectedDriveLetter)
				{
					_vwmTeamSelector.SelectedDriveLetter = value;
				}
			}
		}


		public string SelectedPersonalFileserverDriveLetter
		{
			get
			{
				return _vwmPersonalSelector.SelectedDriveLetter;
			}

			set
			{
				if (value != _vwmPersonalSelector.SelectedDriveLetter)
				{
					_vwmPersonalSelector.SelectedDriveLetter = value;
				}
			}
		}


		/// <summary>
		/// The checkbox state is the selector's IsEnabled value. Checking a drive enables its
		/// letter ComboBox and unchecking disables it, with no separate flag to keep in step. Any
		/// change notification comes from the selector, not from this class.
		/// </summary>
		public bool TeamFileserverIsChecked
		{
			get
			{
				return _vwmTeamSelector.IsEnabled;
			}

			set
			{
				if (value != _vwmTeamSelector.IsEnabled)
				{
					_vwmTeamSelector.IsEnabled = value;
				}
			}
		}


		public bool PersonalFileserverIsChecked
		{
			get
			{
				return _vwmPersonalSelector.IsEnabled;
			}

			set
			{
				if (value != _vwmPersonalSelector.IsEnabled)
				{
					_vwmPersonalSelector.IsEnabled = value;
				}
			}
		}
		#endregion



		#region Public functions
		/// <summary>
		/// Only the team selector receives the list. The personal ComboBox shows whatever list its
		/// own selector already holds. A null list throws.
		/// </summary>
		public void SetUnusedDriveLetters(List<string> pDriveLetters)
		{
			// A new collection is assigned rather than the existing one being edited, so the
			// binding picks up the replacement.
			ObservableCollection<string> unusedLetters = new ObservableCollection<string>();
			for (int i = 0; i < pDriveLetters.Count; i++)
			{
				unusedLetters.Add(pDriveLetters[i]);
			}

			_vwmTeamSelector.UnusedDriveLetters = unusedLetters;
		}


		/// <summary>
		/// The drive letter arrays are static. They retain their drive letters until you tell them to relase the drive letter.
		/// For all arrays to track and manage the drive letters available, always run FreeDriveLetters()
		/// whenever the form is being closed, since closing the form doesnt necessarily mean always
		/// that the object is destroyed in the memory.
		/// </summary>
		public void FreeDriveLetters()
		{
			// Both selectors are freed whether or not their drive was checked. This makes it fine
			// to call on every close, including a cancel.
			_vwmPersonalSelector.FreeDriveLetter();
			_vwmTeamSelector.FreeDriveLetter();
		}
		#endregion
	}
}

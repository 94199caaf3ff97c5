/*
 * Holds the display state for one workspace to be activated: a label, a message, a required
 * disk-space figure, the workspace type and a drive-letter selector that it creates and keeps. The
 * constructor turns the message code into text once, and afterwards only Label and
 * RequiredDiskSpace can change. Each of those two setters raises a change notification only when
 * the value actually differs. Callers pass the available drive letters in through
 * SetUnusedDriveLetters and release the selector's letter with FreeDriveLetter.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using System.Windows.Controls;
using System.Windows;


namespace BelnoZo.Presentation.WPF
{
	public class ActivateWorkspacesWorkspaceViewModel : ViewModel

	{
		#region Member vars

		private string _strLabel;
		private string _strMessage;
		private DriveLetterSelectorViewModel _vwmSelector;
		private GUIWorkspaceType _gwtWorkspaceType;
		/// <summary>
		/// The -2 starting value is always overwritten in the constructor, so RequiredDiskSpace
		/// never returns it.
		/// </summary>
		private long _lngRequiredDiskSpace = -2L;

		#endregion Member vars

		public ActivateWorkspacesWorkspaceViewModel(string pLabel,
		                                            string pReservedDriveLetter,
		                                            bool pFixed,
		                                            GUIMessageCode pMessage,
		                                            GUIWorkspaceType pTypeWorkspace,
		                                            long pRequiredDiskSpace)
		{
			_strLabel = pLabel;
			_gwtWorkspaceType = pTypeWorkspace;

			// The enum member's name is the resource key, so renaming a GUIMessageCode member
			// breaks the lookup and the raw name is shown instead.
			string strMessageKey = pMessage.ToString();
			string strMessage = LocalizedStrings.getString(strMessageKey);

			if (!string.IsNullOrEmpty(strMessage))
			{
				_strMessage = strMessage; // Localized
			}
			else
			{
				_strMessage = strMessageKey; // Fallback is the untranslated key.
			}

			_lngRequiredDiskSpace = pRequiredDiskSpace;

			_vwmSelector = new DriveLetterSelectorViewModel(true,
			                                               pFixed,
			                                               pReservedDriveLetter
                                                           );
		}




		#region Public Properties

		public double Max_Height
		{
			get 
			{
				// Example: a maximized primary screen height of 1000 gives a cap of 1000 × 0.65 =
				// 650. The cap is recomputed on each read, but no change notification is raised
				// for it.
				return SystemParameters.MaximizedPrimaryScreenHeight * 0.65;
			}
		}

		public string Label
		{
			get
			{
				return _strLabel;
			}
			set
			{
				// Comparing first means that assigning the current value again raises no
				// PropertyChanged, so bindings are not refreshed for nothing.
				if (_strLabel != value)
				{
					_strLabel = value;
					onPropertyChanged("Label");
				}
			}
		}

		public long RequiredDiskSpace
		{
			get
			{
				return _lngRequiredDiskSpace;
			}
			set
			{
				if (_lngRequiredDiskSpace != value)
				{
					_lngRequiredDiskSpace = value;
					onPropertyChanged("RequiredDiskSpace");
				}
			}
		}

		public string Message
		{
			get
			{
				return _strMessage;
			}
		}

		/// <summary>
		/// The DriveLetterSelector is not just a combobox with all the drive letters. It supports custom functions to improve UI behaviours
		/// </summary>
		public DriveLetterSelectorViewModel DriveLetterSelector
		{
			get
			{
				return _vwmSelector;
			}
		}

		/// <summary>
		/// Gets the workspace type.
		/// </summary>
		/// <value>The type of the workspace.</value>
		public GUIWorkspaceType WorkspaceType
		{
			get
			{
				return _gwtWorkspaceType;
			}
		} 
		#endregion






		#region Public Methods
		public void SetUnusedDriveLetters(List<string> pDriveLetters)
		{
			// The selector gets a new collection that replaces its whole set. A null list throws
			// at pDriveLetters.Count, and an empty list hands over an empty collection.
			ObservableCollection<string> unusedLetters = new ObservableCollection<string>();
			for (int i = 0; i < pDriveLetters.Count; i++)
			{
				unusedLetters.Add(pDriveLetters[i]);
			}

			_vwmSelector.UnusedDriveLetters = unusedLetters;
		}


		public void FreeDriveLetter()
		{
			// This only forwards to the selector, and this view model keeps no drive-letter state
			// of its own.
			_vwmSelector.FreeDriveLetter();
		}
		#endregion
	}
}

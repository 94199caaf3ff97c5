/*
 * WPF window for the add-account wizard step that creates a team fileserver and a personal
 * fileserver. It creates its view model and sets it as DataContext before InitializeComponent, so
 * the XAML bindings find it when they are built. The control handlers only raise the interface
 * events and leave validation and navigation to the subscriber. That subscriber then reads and
 * writes the form state through the Get/Set methods, each of which forwards to the view model.
 * When the closed event fires, the handler unsubscribes itself and releases the drive letters of
 * both selectors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.Interfaces.Properties;
using System.Collections.Generic;
using Utilities;

namespace BelnoZo.Presentation.WPF
{
	/// <summary>
	/// Interaction logic for AddAccountWizardCreateWorkspace.xaml
	/// </summary>
	public partial class AddAccountWizardCreateWorkspace : BaseWindow, IAddAccountWizardCreateWorkspace
	{
		private AddAccountWizardCreateWorkspaceViewModel _vwmCreateWorkspace;

		public AddAccountWizardCreateWorkspace()
		{
			_vwmCreateWorkspace = new AddAccountWizardCreateWorkspaceViewModel();
			// Subscribing here ties the release of drive letters to the window closing, not to the
			// object being collected.
			this.closed += new ClosedEventHandler(AddAccountWizardCreateWorkspace_closed);

			this.DataContext = _vwmCreateWorkspace;
			this.InitializeComponent();
		}


		private void AddAccountWizardCreateWorkspace_closed(IForm sender)
		{
			// Do clean-up.
			// See FreeDriveLetters() comment as to why it's important to always clean up when the form is closed.
			this.closed -= new ClosedEventHandler(AddAccountWizardCreateWorkspace_closed);
			// The handler is removed before the release, so a later closed notification from this
			// window does not run the release again.
			_vwmCreateWorkspace.FreeDriveLetters();
		}


		#region Events
		public event ClickEventHandler moreInfoClicked;
		public event ClickEventHandler continueClicked;
		public event ClickEventHandler cancelClicked;
		public event genericEventHandler<string> teamFileserverLabelChanged;
		public event genericEventHandler<string> personalFileserverLabelChanged;
		public event ChangedEventHandler validateTeamFileserver;
		public event ChangedEventHandler validatePersonalFileserver;
		#endregion


		#region Public Methods
		/// <summary>
		/// Each handler checks for null because an event with no subscribers is null, and invoking
		/// it would throw a NullReferenceException.
		/// </summary>
		private void lnkMoreInfo_Click(object sender, RoutedEventArgs e)
		{
			if (moreInfoClicked != null)
			{
				moreInfoClicked();
			}
		}


		private void btnContinue_Click(object sender, RoutedEventArgs e)
		{
			if (continueClicked != null)
			{
				continueClicked();
			}
		}


		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			if (cancelClicked != null)
			{
				cancelClicked();
			}
		}


		//UI events
		private void txtTeamFileserverLabel_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (teamFileserverLabelChanged != null)
			{
				// The value sent is read from the view model, not from the TextBox. It matches the
				// typed text only if the binding has already updated the source by the time
				// TextChanged fires.
				teamFileserverLabelChanged(_vwmCreateWorkspace.TeamFileserverLabel);
			}
		}


		private void txtPersonalFileserverLabel_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (personalFileserverLabelChanged != null)
			{
				personalFileserverLabelChanged(_vwmCreateWorkspace.PersonalFileserverLabel);
			}
		}


		private void chkPersonal_Checked(object sender, RoutedEventArgs e)
		{
			if (validatePersonalFileserver != null)
			{
				validatePersonalFileserver();
			}
		}


		/// <summary>
		/// Checking a box validates its own fileserver, but unchecking it validates the other one:
		/// personal unchecked triggers team validation, and team unchecked triggers personal
		/// validation.
		/// </summary>
		private void chkPersonal_Unchecked(object sender, RoutedEventArgs e)
		{
			if (validateTeamFileserver != null)
			{
				validateTeamFileserver();
			}
		}


		private void chkTeam_Checked(object sender, RoutedEventArgs e)
		{
			if (validateTeamFileserver != null)
			{
				validateTeamFileserver();
			}
		}


		private void chkTeam_Unchecked(object sender, RoutedEventArgs e)
		{
			if (validatePersonalFileserver != null)
			{
				validatePersonalFileserver();
			}
		}
		#endregion



        #region Getters and Setters
		public string GetTeamFileserverLabel()
		{
			return _vwmCreateWorkspace.TeamFileserverLabel;
		}


		public void SetTeamFileserverLabel(string pLabel)
		{
			_vwmCreateWorkspace.TeamFileserverLabel = pLabel;
		}


		public string GetPersonalFileserverLabel()
		{
			return _vwmCreateWorkspace.PersonalFileserverLabel;
		}


		public void SetPersonalFileserverLabel(string pLabel)
		{
			_vwmCreateWorkspace.PersonalFileserverLabel = pLabel;
		}


		public bool GetCreateTeamFileserver()
		{
			// The checkbox state is not stored on its own: it is the team selector's IsEnabled
			// flag, so setting it also turns that drive-letter selector on or off.
			return _vwmCreateWorkspace.TeamFileserverIsChecked;
		}


		public void SetCreateTeamFileserver(bool pCreate)
		{
			_vwmCreateWorkspace.TeamFileserverIsChecked = pCreate;
		}


		public bool GetCreatePersonalFileserver()
		{
			return _vwmCreateWorkspace.PersonalFileserverIsChecked;
		}


		public void SetCreatePersonalFileserver(bool pCreate)
		{
			_vwmCreateWorkspace.PersonalFileserverIsChecked = pCreate;
		}


		public void SetUnusedDriveLetters(List<string> pDriveLetters)
		{
			// The view model copies these letters into the team selector's UnusedDriveLetters.
			_vwmCreateWorkspace.SetUnusedDriveLetters(pDriveLetters);
		}


		public void SetTeamFileserverDriveLetter(string pValue)
		{
			_vwmCreateWorkspace.SelectedTeamFileserverDriveLetter = pValue;
		}


		public void SetPersonalFileserverDriveLetter(string pValue)
		{
			_vwmCreateWorkspace.SelectedPersonalFileserverDriveLetter = pValue;
		}


		public string GetTeamFileserverDriveLetter()
		{
			return _vwmCreateWorkspace.SelectedTeamFileserverDriveLetter;
		}


		public string GetPersonalFileserverDriveLetter()
		{
			return _vwmCreateWorkspace.SelectedPersonalFileserverDriveLetter;
		}


		public void SetFormIsValid(bool pValue)
		{
			// The view model compares before notifying, so setting the same validity twice raises
			// no PropertyChanged.
			_vwmCreateWorkspace.IsValid = pValue;
		}


		public void SetTeamFileserverValidationStatus(GUIValidationStatus pValue)
		{
			_vwmCreateWorkspace.TeamFileserverValidationStatus = pValue;
		}

		public void SetPersonalFileserverValidationStatus(GUIValidationStatus pValue)
		{
			_vwmCreateWorkspace.PersonalFileserverValidationStatus = pValue;
		}

		public void SetEnablePersonalFileserver(bool pValue)
		{
			_vwmCreateWorkspace.EnablePersonalFileserver = pValue;
		}
		#endregion
	}
}

/*
 * Settings window for the dashboard. It creates a view model and makes it the data context, so
 * that every public property reads and writes that view model and the bound controls show the same
 * values. SetFixedSettings copies lock flags for settings the user may not change. Button clicks
 * are passed to subscribers as parameterless events. Typing and pasting into the two kb/s boxes
 * are filtered to digits, dots and minus signs.
 */
using System.Windows;
using System.Windows.Controls;

using System;
using BelnoZo.Presentation.Interfaces;

using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Input;
using BelnoZo.Presentation.Interfaces.Properties;

namespace BelnoZo.Presentation.WPF
{

	/// <summary>
	/// Interaction logic for DashboardSettings.xaml
	/// </summary>
	public partial class DashboardSettings : BaseWindow, IDashboardSettings, IForm
	{
		#region members

		private DashboardSettingsViewModel _vwmDashboardSettings;

		/// <summary>
		/// Matches any run of characters that is not a digit, dot or minus sign, so a single match
		/// means the text must be rejected.
		/// </summary>
		static readonly Regex _regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text

		#endregion

		#region ctor

		public DashboardSettings()
		{
			this._vwmDashboardSettings = new DashboardSettingsViewModel();
			// The data context is set before InitializeComponent so that bindings declared in the
			// XAML find the view model when they are created.
			this.DataContext = this._vwmDashboardSettings;

			this.InitializeComponent();
      /* Use Handler to allow only numbers to paste in kb/s*/
      DataObject.AddPastingHandler(DownloadInKB, PasteHandler);
      // Must follow InitializeComponent, because DownloadInKB and UploadInKB are assigned only
      // there.
      DataObject.AddPastingHandler(UploadInKB, PasteHandler);
      
    }

    #endregion

    #region events

    public event ClickEventHandler closeClicked;
		public event ClickEventHandler proxySettingsClicked;
		public event ClickEventHandler checkPollMessagesNowClicked;

		#endregion

		#region public

		public GUILanguage GetLanguage()
		{
			return this._vwmDashboardSettings.getSelectedLanguage();
		}

		/// <summary>
		/// This and the following properties only forward to the view model and hold no state of
		/// their own.
		/// </summary>
		public bool AutoSolveConflict
		{
			get 
			{
				return this._vwmDashboardSettings.AutoSolveConflict;
			}
			set 
			{
				this._vwmDashboardSettings.AutoSolveConflict = value;
			}
		}

    public bool AllowImportAsWebDrive
    {
      get
      {
        return this._vwmDashboardSettings.AllowImportAsWebDrive;
      }
      set
      {
        this._vwmDashboardSettings.AllowImportAsWebDrive = value;
      }
    }

    public bool EnableBandwidthControl
		{
			get 
			{
        return this._vwmDashboardSettings.EnableBandwidthControl;
      }
			set 
			{
        this._vwmDashboardSettings.EnableBandwidthControl = value;
      }
		}

    public bool EnableBandwidthUpload
    {
      get
      {
        return this._vwmDashboardSettings.EnableBandwidthUpload;
      }
      set
      {
        this._vwmDashboardSettings.EnableBandwidthUpload = value;
      }
    }

    public bool EnableBandwidthDownload
    {
      get
      {
        return this._vwmDashboardSettings.EnableBandwidthDownload;
      }
      set
      {
        this._vwmDashboardSettings.EnableBandwidthDownload = value;
      }
    }

    public long BandwidthUploadSpeedInBytesPerSecond
		{
			get 
			{
        return this._vwmDashboardSettings.BandwidthUploadSpeedInBytesPerSecond;
      }
			set 
			{
        this._vwmDashboardSettings.BandwidthUploadSpeedInBytesPerSecond = value;
      }
		}

    public long BandwidthDownloadSpeedInBytesPerSecond
		{
			get 
			{
        return this._vwmDashboardSettings.BandwidthDownloadSpeedInBytesPerSecond;
      }
			set 
			{
        this._vwmDashboardSettings.BandwidthDownloadSpeedInBytesPerSecond = value;
      }
		}

		public bool AllowFolderSync
		{
			get 
			{
        return this._vwmDashboardSettings.AllowFolderSync;
      }
			set 
			{
        this._vwmDashboardSettings.AllowFolderSync = value;
      }
		}

		public bool MountForAllUsers
		{
			get
			{
				return this._vwmDashboardSettings.MountForAllUsers;
			}
			set
			{
				this._vwmDashboardSettings.MountForAllUsers = value;
			}
		}

		#endregion

		#region UI events clean up

		private void btnProxySettings_Click(object sender, RoutedEventArgs e)
		{
			// If no handler is subscribed, the click does nothing.
			if (null != this.proxySettingsClicked)
			{
				this.proxySettingsClicked();
			}
		}

		private void btnCheckNow_Click(object sender, RoutedEventArgs e)
		{
			if (null != this.checkPollMessagesNowClicked)
			{
				this.checkPollMessagesNowClicked();
			}
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			if (null != this.closeClicked)
			{
				this.closeClicked();
			}
		}

		#endregion

		#region ViewModel

		public void SetLanguage(GUILanguage pValue)
		{
			string text = pValue.ToString();
			// The enum's name is used as the key for the localized display text.
			string res = LocalizedStrings.getString(text);
			// The view model holds the selected language as the enum paired with its display text.
			KeyValuePair<GUILanguage, string> pair = new KeyValuePair<GUILanguage, string>(pValue, res);
			this._vwmDashboardSettings.SelectedLanguage = pair;
		}

		/// <summary>
		/// Applies the settings that are locked and cannot be changed by the user
		/// </summary>
		/// <param name="settings"></param>
		public void SetFixedSettings(DashboardFixedSettings settings)
		{
			// Only these five locks are set here; bandwidth and speed settings get no fixed flag.
			this._vwmDashboardSettings.FixedLanguageSetting = settings.LanguageFixed;
			this._vwmDashboardSettings.FixedAutoSolveConflict = settings.AutoSolveConflict;
      this._vwmDashboardSettings.FixedAllowImportAsWebDrive = settings.ImportAsWebDrive;
      this._vwmDashboardSettings.FixedAllowFolderSync = settings.AllowfolderSync;
			this._vwmDashboardSettings.FixedMountForAllUsers = settings.MountForAllUsers;
		}
		#endregion

		#region methods

		/// <summary>
		/// checks if the text holds only digits, dots and minus signs
		/// </summary>
		/// <param name="text"></param>
		/// <returns>returns true if the text holds no other characters</returns>
		public static bool IsAlphabetic(string text)
		{
			// Returns true when the regex finds nothing; for example "12.5" and "" pass, while
			// "12a" and "1,5" fail. It checks characters only, so "1-.-" also passes.
			return !_regex.IsMatch(text);
		}

		/// <summary>
		/// Blocks typed characters other than digits, dots and minus signs
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void KbPerSecondPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
		{
			if (!IsAlphabetic(e.Text))
			{
				// Marking the event handled stops the character from reaching the text box.
				e.Handled = true;
			}
		}


    /// <summary>
    /// When pasting, allow only text of digits, dots and minus signs
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PasteHandler(object sender, DataObjectPastingEventArgs e)
    {
      Boolean isText = false;
      
      // Pastes with no string form are cancelled, because isText stays false.
      if (e.DataObject.GetDataPresent(typeof(String)))
      {
        if (DashboardSettings.IsAlphabetic(e.DataObject.GetData(typeof(String)) as String))
            isText = true;
      }
      
      // Cancelling the command rejects the whole paste, not only the characters that are not
      // allowed.
      if (!isText) e.CancelCommand();
    }

		#endregion

    void IForm.Close()
    {
      // Inside the class this calls the window's own Close, not this explicit interface member, so
      // there is no recursion.
      this.Close();
    }

    void IForm.Show()
    {
      this.Show();
    }
 	}
}

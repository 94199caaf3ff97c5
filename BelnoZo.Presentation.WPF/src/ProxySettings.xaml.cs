/*
 * Hosts a proxy-settings window whose values live in a ProxySettingsViewModel used as the
 * DataContext. The IProxySettings getters and setters read and write that view model, so callers
 * never touch the bound controls. OK and Cancel go through commands on the view model, which
 * re-raise them as the okClicked and cancelClicked events for whoever has subscribed. The password
 * is the exception: it is read and written directly on the pwdbProxyPassword control.
 */
using BelnoZo.Presentation.Interfaces;
using System.Windows;

namespace BelnoZo.Presentation.WPF
{
	/// <summary>
	/// Représente la fenêtre des paramètres de proxy.
	/// </summary>
	public partial class ProxySettings : BaseWindow, IProxySettings
	{
		/// <summary>
		/// Created once in the constructor and shared by the bindings and by all accessors except
		/// the password pair.
		/// </summary>
		private ProxySettingsViewModel _viewModel;

		/// <summary>
		/// Initialises a new instance of the <see cref="ProxySettings"/> class.
		/// </summary>
		public ProxySettings()
		{
			this._viewModel = new ProxySettingsViewModel();
			this.DataContext = this._viewModel;

			// The commands are assigned before InitializeComponent because cmdOKClick and
			// cmdCancelClick raise no change notification, so a binding that had already read them
			// would keep the null value.
			this._viewModel.cmdOKClick = new RelayCommand(
				new System.Action<object>
				(
					(object obj) =>
					{
						// Clicking does nothing when no one has subscribed; the window neither
						// closes nor saves by itself.
						if (okClicked != null)
						{
							okClicked();
						}
					}));

			this._viewModel.cmdCancelClick = new RelayCommand(
				new System.Action<object>
				(
					(object obj) =>
					{
						if(this.cancelClicked != null)
						{
							this.cancelClicked();
						}
					}));

			this.InitializeComponent();
		}

		public event ClickEventHandler okClicked;

		public event ClickEventHandler cancelClicked;

		#region IProxySettings

		public Interfaces.GUIProxySetting getSelectedProxySetting()
		{
			return this._viewModel.SelectedProxySetting;
		}

		public void setSelectedProxySetting(Interfaces.GUIProxySetting pSelectedProxySetting)
		{
			this._viewModel.SelectedProxySetting = pSelectedProxySetting;
		}

		public GUIProxyType getSelectedProxyType()
		{
			return this._viewModel.SelectedProxyType;
		}

		public void setSelectedProxyType(GUIProxyType pSelectedProxyType)
		{
			this._viewModel.SelectedProxyType = pSelectedProxyType;
		}

		public string getProxyServerAddress()
		{
			return this._viewModel.ProxyServerAddress;
		}

		public void setProxyServerAddress(string pProxyServerAddress)
		{
			this._viewModel.ProxyServerAddress = pProxyServerAddress;
		}

		public int getProxyServerPort()
		{
			return this._viewModel.ProxyServerPort;
		}

		public void setProxyServerPort(int pProxyServerPort)
		{
			this._viewModel.ProxyServerPort = pProxyServerPort;
		}

		public bool getCredentialsRequired()
		{
			return this._viewModel.CredentialsRequired;
		}

		public void setCredentialsRequired(bool pCredentialsRequired)
		{
			this._viewModel.CredentialsRequired = pCredentialsRequired;
		}

		public string getProxyUsername()
		{
			return this._viewModel.ProxyUsername;
		}

		public void setProxyUsername(string pProxyUsername)
		{
			this._viewModel.ProxyUsername = pProxyUsername;
		}

		public string getProxyPassword()
		{
			// The password is not held in the view model but comes straight from the control, so
			// it only exists once InitializeComponent has run.
			return this.pwdbProxyPassword.Password;
		}

		public void setProxyPassword(string pProxyPassword)
		{
			this.pwdbProxyPassword.Password = pProxyPassword;
		}

		void IForm.Close()
		{
			base.Close();
		}

		void IForm.Show()
		{
			base.Show();
		}

		#endregion
	}
}

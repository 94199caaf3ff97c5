/*
 * Holds the proxy form state for data binding. Each property setter stores its value and then
 * calls onPropertyChanged with the property's name so bound controls refresh. The OK and Cancel
 * commands are plain properties that the window fills in. A port of zero is treated as unset and
 * shown as a localized default.
 */
namespace BelnoZo.Presentation.WPF
{
	#region Using Directives

	using BelnoZo.Presentation.Interfaces;
	using BelnoZo.Presentation.Interfaces.Properties;

	using System.Windows.Input;

	#endregion

	using GUIProxySetting = BelnoZo.Presentation.Interfaces.GUIProxySetting;
	using GUIProxyType = BelnoZo.Presentation.Interfaces.GUIProxyType;

	/// <summary>
	/// Classe ViewModel de la fenêtre <see cref="ProxySettings"/>.
	/// </summary>
	public class ProxySettingsViewModel : ViewModel
	{
		public ICommand cmdOKClick { get; set;}
		public ICommand cmdCancelClick { get; set;}

		private GUIProxySetting _selectedProxySetting;
		private GUIProxyType _selectedProxyType;
		private string _proxyServerAddress;
		private int _proxyServerPort;
		private string _proxyUsername;
		private bool _credentialsRequired;

		public GUIProxySetting SelectedProxySetting
		{
			get
			{
				return this._selectedProxySetting;
			}

			set
			{
				this._selectedProxySetting = value;
				// The string must match the property name exactly or bindings will not refresh;
				// the notification is raised even when the new value equals the old one.
				this.onPropertyChanged("SelectedProxySetting");
			}
		}

		public GUIProxyType SelectedProxyType
		{
			get
			{
				return this._selectedProxyType;
			}

			set
			{
				this._selectedProxyType = value;
				this.onPropertyChanged("SelectedProxyType");
			}
		}

		public string ProxyServerAddress
		{
			get
			{
				return this._proxyServerAddress;
			}

			set
			{
				this._proxyServerAddress = value;
				this.onPropertyChanged("ProxyServerAddress");
			}
		}

		public int ProxyServerPort
		{
			get
			{
				// Zero means unset, so after setting 0, reading returns the parsed value of
				// ProxySettings_DefaultPort instead. int.Parse throws if that resource is not an
				// integer.
				if(this._proxyServerPort == 0)
				{
					return int.Parse(LocalizedStrings.ProxySettings_DefaultPort);
				}

				return this._proxyServerPort;
			}

			set
			{
				this._proxyServerPort = value;
				this.onPropertyChanged("ProxyServerPort");
			}
		}

		public bool CredentialsRequired
		{
			get
			{
				return this._credentialsRequired;
			}

			set
			{
				this._credentialsRequired = value;
				this.onPropertyChanged("CredentialsRequired");
			}
		}

		public string ProxyUsername
		{
			get
			{
				return this._proxyUsername;
			}

			set
			{
				this._proxyUsername = value;
				this.onPropertyChanged("ProxyUsername");
			}
		}
	}
}

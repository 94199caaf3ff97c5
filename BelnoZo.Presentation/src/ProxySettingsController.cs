/*
 * Edits the proxy configuration held in Settings. On load, loadDataFromSettings turns
 * Settings.ProxyType into the form's choice and fills in the host, port and credentials. On OK,
 * testProxySettings checks the entry, and only when it passes does saveDataToSettings write it
 * back and the form close. The no-proxy and IE-settings choices skip the check. A static proxy is
 * probed with ProxyManager.proxyWorks against Settings.ControllerApiUrl. Saving ends by clearing
 * ProxyCreator's cached proxies so none built from the old values remain.
 */
using ErrorHandling;
using DaldeNor;
using System;
using System.Net;
using Utilities;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Logging;
using BelnoZo.Business;

namespace BelnoZo.Presentation
{
	public class ProxySettingsController :
			BaseController<IProxySettings, ProxySettingsFormInfo>
	{
		private static readonly ILog log = LogManager.GetClassLogger( typeof( ProxySettingsController ) );
		public ProxySettingsController( IProxySettings pGuiInterface )
			: base( pGuiInterface ) { }

		public ProxySettingsController( IProxySettings pGuiInterface, ProxySettingsFormInfo pFormInfo )
			: base( pGuiInterface, pFormInfo ) { }

		protected override void initialise( )
		{
			_GuiInterface.closed += new ClosedEventHandler( _GuiInterface_closed );
			_GuiInterface.load += new LoadEventHandler( _GuiInterface_load );
			_GuiInterface.cancelClicked += new ClickEventHandler( _GuiInterface_cancelClicked );
			_GuiInterface.okClicked += new ClickEventHandler( _GuiInterface_okClicked );
		}

		private void _GuiInterface_load( )
		{
			loadDataFromSettings( );
		}

		private void _GuiInterface_closed( IForm sender )
		{
			_GuiInterface.closed -= new ClosedEventHandler( _GuiInterface_closed );
			_GuiInterface.load -= new LoadEventHandler( _GuiInterface_load );
			_GuiInterface.cancelClicked -= new ClickEventHandler( _GuiInterface_cancelClicked );
			_GuiInterface.okClicked -= new ClickEventHandler( _GuiInterface_okClicked );
		}
		private void _GuiInterface_cancelClicked( )
		{
			_GuiInterface.Close( );
		}

		private void _GuiInterface_okClicked( )
		{
			// If the test fails, testProxySettings replaces this message with an error and the
			// form stays open for correction.
			_GuiInterface.SetMessage( GUIMessageCode.Checking, GUIKnightRiderType.Centre );

			if( testProxySettings( ) )
			{
				saveDataToSettings( );

				_GuiInterface.ClearMessage( );
				_GuiInterface.Close( );
			}
		}

		private bool testProxySettings( )
		{
			// we dont have to test this
			if( _GuiInterface.getSelectedProxySetting( ) == GUIProxySetting.NoProxy ||
				_GuiInterface.getSelectedProxySetting( ) == GUIProxySetting.UseIEProxySettings )
			{
				return true;
			}

			try
			{
				// The proxy address is "address:port", e.g. host "proxyhost" and port 8080 give
				// "proxyhost:8080". An address that is not a valid URI makes the WebProxy
				// constructor throw, and the catch below turns that into the incorrect-settings
				// message.
				WebProxy testProxy = new WebProxy( string.Format( "{0}:{1}",
						_GuiInterface.getProxyServerAddress( ),
						_GuiInterface.getProxyServerPort( ) ) );

				// Credentials stay null when the form says none are required, so the probe runs
				// without authentication.
				NetworkCredential credentials = null;
				if( _GuiInterface.getCredentialsRequired( ) )
				{
					credentials = new NetworkCredential( _GuiInterface.getProxyUsername( ), _GuiInterface.getProxyPassword( ) );
				}

				ConnectionStatusOverProxy StatusOverProxy = ProxyManager.proxyWorks( testProxy, Settings.ControllerApiUrl, credentials );
				switch( StatusOverProxy )
				{
					case ConnectionStatusOverProxy.Works:
						return true;
					case ConnectionStatusOverProxy.WrongCredentials:
						_GuiInterface.SetMessage( LogCode.ProxyError, GUIKnightRiderType.Off );
						return false;
					// Failed and any unlisted status leave the switch and reach the
					// incorrect-settings message at the end, the same outcome as an exception.
					case ConnectionStatusOverProxy.Failed:
					default:
						break;
				}
			}
			catch( Exception ex ) { log.Error( "Error checking whether proxy works or not", ex ); }

			_GuiInterface.SetMessage( LogCode.IncorrectProxySettings, GUIKnightRiderType.Off );
			return false;
		}

		private void saveDataToSettings( )
		{
			// Host and port are saved whichever option is chosen, so choosing NoProxy keeps the
			// last typed address for the next time the form loads.
			Settings.ProxyHost = _GuiInterface.getProxyServerAddress( );
			Settings.ProxyPort = _GuiInterface.getProxyServerPort( );

			switch( _GuiInterface.getSelectedProxySetting( ) )
			{
				case GUIProxySetting.NoProxy:
					Settings.ProxyType = ProxyType.NoProxy;
					break;

				case GUIProxySetting.UseIEProxySettings:
					Settings.ProxyType = ProxyType.AutoDetect;
					break;

				case GUIProxySetting.ValidProxyDefinition:
					_GuiInterface.getSelectedProxyType( );

					Settings.ProxyType = ProxyType.Static;

					// Without required credentials, only the auth method changes to NoAuth. The
					// stored username and password keep their earlier values.
					if( _GuiInterface.getCredentialsRequired( ) )
					{
						Settings.ProxyAuthMethod = ProxyAuthMethod.Basic;
						Settings.ProxyUsername = _GuiInterface.getProxyUsername( );
						Settings.ProxyPassword = _GuiInterface.getProxyPassword( );
					}
					else
					{
						Settings.ProxyAuthMethod = ProxyAuthMethod.NoAuth;
					}
					break;
			}

			ProxyCreator.clearCachedProxies( );
		}

		private void loadDataFromSettings( )
		{
			_GuiInterface.setProxyServerAddress( Settings.ProxyHost );
			_GuiInterface.setProxyServerPort( Settings.ProxyPort );

			// Any ProxyType other than Static or AutoDetect, including NoProxy, shows as the
			// no-proxy choice.
			switch( Settings.ProxyType )
			{
				case ProxyType.NoProxy:
				default:
					_GuiInterface.setSelectedProxySetting( GUIProxySetting.NoProxy );
					break;

				case ProxyType.Static:
					_GuiInterface.setSelectedProxySetting( GUIProxySetting.ValidProxyDefinition );

					// A static proxy is always presented as HTTP, whatever type was chosen when it
					// was saved.
					_GuiInterface.setSelectedProxyType( GUIProxyType.HTTP );

					_GuiInterface.setCredentialsRequired( Settings.ProxyAuthMethod == ProxyAuthMethod.Basic );

					// Username and password are filled in even when the auth method is NoAuth, so
					// earlier saved values reappear if the user ticks credentials again.
					_GuiInterface.setProxyUsername( Settings.ProxyUsername );
					_GuiInterface.setProxyPassword( Settings.ProxyPassword );
					break;

				case ProxyType.AutoDetect:
					_GuiInterface.setSelectedProxySetting( GUIProxySetting.UseIEProxySettings );
					break;
			}
		}
	}
}

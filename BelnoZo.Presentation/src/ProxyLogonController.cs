/*
 * Asks for proxy credentials and accepts them only if the proxy does not reject them. initialise
 * first clears Settings.AskProxyCredentials, then wires the form events. On load, the form shows
 * the URL from the form info. OK builds a NetworkCredential from the typed name and password and
 * probes MyFormInfo.Proxy against MyFormInfo.Url with ProxyManager.proxyWorks. A WrongCredentials
 * result keeps the form open with a proxy error. Any other result hands the credentials to the
 * form, raises AskProxyCredentials again and closes.
 */
using ErrorHandling;
using DaldeNor;
using System.Net;
using Utilities;
using Utilities.Service;
using BelnoZo.Business;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Logging;

namespace BelnoZo.Presentation
{
	public class ProxyLogonController : BaseController<IProxyLogon, ProxyLogonFormInfo>
	{
		public ProxyLogonController( IProxyLogon pGuiInterface )
			: base( pGuiInterface ) { }

		public ProxyLogonController( IProxyLogon pGuiInterface, ProxyLogonFormInfo pFormInfo )
			: base( pGuiInterface, pFormInfo ) { }

		protected override void initialise( )
		{
			Settings.AskProxyCredentials = false; //Reset value to false so connection won't loop

			_GuiInterface.okClicked += new ClickEventHandler( _GuiInterface_okClicked );
			_GuiInterface.cancelClicked += new ClickEventHandler( _GuiInterface_cancelClicked );
			_GuiInterface.closed += new ClosedEventHandler( _GuiInterface_closed );
			_GuiInterface.load += new LoadEventHandler( _GuiInterface_load );
		}


		private void _GuiInterface_load( )
		{
			_GuiInterface.setUrl( MyFormInfo.Url );
		}


		private void _GuiInterface_closed( IForm sender )
		{
			// Detaches the OK, cancel and close handlers that initialise attached, so the closed
			// form no longer drives this controller.
			_GuiInterface.okClicked -= new ClickEventHandler( _GuiInterface_okClicked );
			_GuiInterface.cancelClicked -= new ClickEventHandler( _GuiInterface_cancelClicked );
			_GuiInterface.closed -= new ClosedEventHandler( _GuiInterface_closed );
		}
		private void _GuiInterface_cancelClicked( )
		{
			_GuiInterface.Close( );
		}

		private void _GuiInterface_okClicked( )
		{
			_GuiInterface.SetMessage( GUIMessageCode.Checking, GUIKnightRiderType.Centre );

			//Check if proxy works with given proxy logon settings
			NetworkCredential credentials = new NetworkCredential( _GuiInterface.getUserName( ), _GuiInterface.GetPassword( ) );
			// Only WrongCredentials counts as rejection: Works and Failed both take the else
			// branch and accept the credentials.
			if( ProxyManager.proxyWorks( MyFormInfo.Proxy, MyFormInfo.Url, credentials ) == ConnectionStatusOverProxy.WrongCredentials )
			{
				_GuiInterface.SetMessage( LogCode.ProxyError, GUIKnightRiderType.Off );
			}
			else
			{
				_GuiInterface.setCredentials( credentials );
				// The flag is raised only here. Cancelling or closing leaves it false, as
				// initialise set it.
				Settings.AskProxyCredentials = true;

				_GuiInterface.ClearMessage( );
				_GuiInterface.Close( );
			}
		}
	}
}

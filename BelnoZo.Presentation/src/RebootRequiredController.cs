/*
 * Offers a reboot or a quit when a restart is needed. _blnHandled records whether the reboot call
 * returned without an exception. Closing the form while it is still false calls
 * GUIManager.exit(false). Reboot is virtual around Utilities.Reboot.DoReboot, so a subclass can
 * replace the actual reboot.
 */
using ErrorHandling;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using DaldeNor;
using System;
using Utilities;

namespace BelnoZo.Presentation
{

	public class RebootRequiredController : BaseController<IRebootRequired, RebootRequiredFormInfo>
	{

		/// <summary>
		/// Set to true only after Reboot returns normally; quitting or a failed reboot leaves it
		/// false.
		/// </summary>
		private bool _blnHandled;

		public RebootRequiredController( IRebootRequired pGuiInterface )
			: base( pGuiInterface ) { }

		public RebootRequiredController( IRebootRequired pGuiInterface, RebootRequiredFormInfo pFormInfo )
			: base( pGuiInterface, pFormInfo ) { }

		protected override void initialise( )
		{
			_GuiInterface.rebootClicked += new ClickEventHandler( GuiInterface_rebootClicked );
			_GuiInterface.quitClicked += new ClickEventHandler( GuiInterface_quitClicked );
			_GuiInterface.closed += new ClosedEventHandler( _GuiInterface_closed );
		}
		private void _GuiInterface_closed( IForm sender )
		{
			// Quit closes the form with the flag false, so that path ends in
			// GUIManager.exit(false).
			if( !_blnHandled )
			{
				GUIManager.exit( false );
			}

			_GuiInterface.rebootClicked -= new ClickEventHandler( GuiInterface_rebootClicked );
			_GuiInterface.quitClicked -= new ClickEventHandler( GuiInterface_quitClicked );
			_GuiInterface.closed -= new ClosedEventHandler( _GuiInterface_closed );
		}


		private void GuiInterface_quitClicked( )
		{
			_GuiInterface.Close( );
		}

		private void GuiInterface_rebootClicked( )
		{
			try
			{
				Reboot( );
				_blnHandled = true;
			}
			catch( Exception ex )
			{
				Singleton<ErrorReportManager>.Instance.Report( LogCode.RebootProcessFailed, "Reboot failed!", ex );

				_GuiInterface.SetMessage( LogCode.RebootProcessFailed, GUIKnightRiderType.Off );
			}

			// Runs after both a successful and a failed reboot. In the failure case, the error has
			// already been reported and shown first.
			ExitApplication( false );
		}

		protected virtual void Reboot( )
		{
			Utilities.Reboot.DoReboot( );
		}
	}
}

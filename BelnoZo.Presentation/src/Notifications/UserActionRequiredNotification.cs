/*
 * Describes a fixed sync-error notification that waits for the user. Its URL is always empty and
 * its setters ignore assigned values. Clicking it shows the sync-problem handler form instead of
 * opening a browser.
 */
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Notifications
{
    public class UserActionRequiredNotification : BaseNotification
	{
		public override GUIMessageCode Title
		{
			get { return GUIMessageCode.NDK_MSG_ERROR; }
			set { }
		}
		
		public override GUIMessageCode Text
		{
			get
			{
				return GUIMessageCode.NDK_SYNC_ERROR_WINDOW_NOTIFICATION;
			}
			set { }
		}
		
		public override bool Wait
		{
			get { return true; }
			set { }
		}
		
		public override string Url
		{
			get { return ""; }
			set { }
		}
		
		/// <summary>
		/// Each click passes a new form-info object to GUIManager.show, so the form is requested
		/// afresh every time.
		/// </summary>
		public override void onClick()
		{			
			GUIManager.show(new SyncProblemHandlerFormInfo());
		}
	}
}

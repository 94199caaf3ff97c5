/*
 * Describes a fixed virus-detection error notification that waits for the user and has no URL. It
 * is tied to the workspace given at construction. Clicking it opens that workspace's quarantine
 * directory through the browser helper.
 */
using BelnoZo.Business;
using BelnoZo.Presentation.Interfaces;
using Utilities;

namespace BelnoZo.Presentation.Notifications
{
	public class VirusDetectedNotification : BaseNotification
	{
		private Workspace _objWorkspace;
		/// <summary>
		/// The workspace may be null. In that case the notification still shows, but clicking it
		/// does nothing.
		/// </summary>
		public VirusDetectedNotification(Workspace pWs)
		{
			_objWorkspace = pWs;
		}

		public override GUIMessageCode Title
		{
			get { return GUIMessageCode.NDK_MSG_ERROR; }
			set { }
		}

		public override GUIMessageCode Text
		{
			get
			{
				return GUIMessageCode.NDK_SYNC_NOTIFICATION_DETECT_VIRUS;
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
		/// The quarantine path is read at click time, not at construction, so it reflects the
		/// workspace's value when the user clicks.
		/// </summary>
		public override void onClick()
		{
			if (_objWorkspace != null)
			{
				Browser.go(_objWorkspace.QuarantineDir);
			}
		}
	}
}

/*
 * Describes a fixed error notification whose title, text and wait flag are constants. The URL is
 * read from the business settings on each access. Every setter is empty, so assigned values are
 * ignored. Clicking the notification opens the configured URL, but only if it is non-empty.
 */
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Notifications
{
	public class ShellExtentionInitFailedNotification : BaseNotification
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
				return GUIMessageCode.NDK_MSG_ACTIVATE_MESSAGE_QUEUE;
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
			// Read on each access, so a change to the setting shows up the next time the
			// notification is read or clicked.
			get { return Business.Settings.ActivateMessageQueueFAQUrl; }
			set { }
		}
		
		public override void onClick()
		{	
			// If the setting is null or empty, the click does nothing at all.
			if(!string.IsNullOrEmpty(Url))
			{
				Utilities.Browser.go(Url);
			}
		}		
	}
}

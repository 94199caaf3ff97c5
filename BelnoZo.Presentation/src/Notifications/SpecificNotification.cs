/*
 * Holds a notification whose title, text, URL and wait flag are set by the caller. Clicking opens
 * the URL in a browser when one is set. NotifyFinished raises finished with this instance.
 */
using BelnoZo.Presentation.Interfaces;
using Utilities;

namespace BelnoZo.Presentation.Notifications
{
	public class SpecificNotification:ISpecificNotification
	{

		public event genericEventHandler<ISpecificNotification> finished;
		private string _strTitle;
		private string _strMessage;
		/// <summary>
		/// Starts empty rather than null, so onClick does nothing until a URL is assigned. Title
		/// and Text stay null until they are set.
		/// </summary>
		private string _strUrl = "";
		private bool _blnWait;

		public string Url
		{
			get
			{
				return _strUrl;
			}
			set
			{
				_strUrl = value;
			}
		}

		public bool Wait
		{
			get
			{
				return _blnWait;
			}
			set
			{
				_blnWait = value;
			}
		}

		public string Title
		{
			get
			{
				return _strTitle;
			}
			set
			{
				_strTitle = value;
			}
		}

		public string Text
		{
			get
			{
				return _strMessage;
			}
			set
			{
				_strMessage = value;
			}
		}

		public void onClick()
		{
			if (!string.IsNullOrEmpty(Url))
			{
				Browser.go(Url);
			}
		}

		/// <summary>
		/// Passes this instance to the finished event, so subscribers can tell which notification
		/// ended. With no subscribers, the call does nothing.
		/// </summary>
		public void NotifyFinished()
		{
			if (finished != null)
				finished(this);
		}		
	}
}

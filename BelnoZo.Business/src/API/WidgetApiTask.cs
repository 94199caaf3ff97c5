/*
 * Builds the argument set for a request that asks the server for a widget link to one path in a
 * workspace, and logs the outcome when the response arrives. All arguments are fixed in the
 * constructor: the path is normalised, optional texts are added or omitted, and flags become fixed
 * strings. No array arguments are sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace BelnoZo.Business.API
{
	public class WidgetApiTask : BaseCtrllerApiTask<GetWidgetApiResponse>
	{
		#region Fields
		private Dictionary<String, String> _dicStringArguments;
		private Dictionary<String, List<String>> _dicArrayArguments;
		private Account _objAccount;

		private Guid _gidRequestId = Guid.Empty;
		#endregion

		public WidgetApiTask(Account pAcc, Workspace pWs, string pPath, string pWebsite,
			string pTitle, string pView, int pWidth, int pHeight, bool pShowDate, bool pShowSize,
			bool pAllowChanges)
		{
			_objAccount = pAcc;
			_dicStringArguments = new Dictionary<string, string>();
			_dicArrayArguments = new Dictionary<string, List<string>>();
			_dicStringArguments["Task"] = "GetWidgetLink";
			_dicStringArguments["Username"] = pAcc.ServerUserName;
			_dicStringArguments["Password"] = pAcc.Password;
			_dicStringArguments["LocationID"] = Settings.LocationID.ToString();
			_dicStringArguments["ClientVersion"] = Settings.ClientVersion.ToString();
			_dicStringArguments["FileserverName"] = pWs.Name;
			// Converts the local separator to '/' and ensures a leading slash, e.g. on Windows
			// "Docs\Report.pdf" becomes "/Docs/Report.pdf"; a path already starting with '/' is
			// kept as is.
			pPath = pPath.Replace(Path.DirectorySeparatorChar, '/');
			if (!pPath.StartsWith("/"))
			{
				pPath = "/" + pPath;
			}
			_dicStringArguments["Path"] = pPath;
			// WebsiteUrl is always sent, as an empty string when none is given, whereas Subject
			// and DefaultView below are left out entirely when empty.
			if (!String.IsNullOrEmpty(pWebsite))
			{
				_dicStringArguments["WebsiteUrl"] = pWebsite;
			}
			else
			{
				_dicStringArguments["WebsiteUrl"] = "";
			}
			if (!String.IsNullOrEmpty(pTitle))
			{
				_dicStringArguments["Subject"] = pTitle;
			}
			if (pAllowChanges)
				_dicStringArguments["Access"] = "ReadWrite";
			else
				_dicStringArguments["Access"] = "ReadOnly";
			if (!String.IsNullOrEmpty(pView))
			{
				_dicStringArguments["DefaultView"] = pView;
			}

			// Column flags are sent as the lowercase literals "true" and "false", unlike the
			// capitalised "True" and "False" that Boolean.ToString would give.
			if (pShowDate)
				_dicStringArguments["LastModifiedColumn"] = "true";
			else
				_dicStringArguments["LastModifiedColumn"] = "false";
			if (pShowSize)
				_dicStringArguments["SizeColumn"] = "true";
			else
				_dicStringArguments["SizeColumn"] = "false";
			_dicStringArguments["Width"] = pWidth.ToString();
			_dicStringArguments["Height"] = pHeight.ToString();
		}

		#region Properties
		public Guid RequestId
		{
			get { return _gidRequestId; }
			set { _gidRequestId = value; }
		}

		public override Dictionary<string, string> StringArguments
		{
			get { return _dicStringArguments; }
		}

		public override Dictionary<string, List<string>> ArrayArguments
		{
			get { return _dicArrayArguments; }
		}

		#endregion
		
		#region implementation of abstract methods
		/// <summary>
		/// Only logs; the task stores no result, and Status and Message are written, at debug
		/// level, only on failure.
		/// </summary>
		public override void runHandler(GetWidgetApiResponse pResponse)
		{
			if (pResponse.Success)
			{
				log.Info("GetWidget Api Task completed successfully!");
			}
			else
			{
				log.Info("GetWidget Api Task was not successful.");
				log.Debug("Status: " + pResponse.Status + " Message: " + pResponse.Message);
			}
		}
		#endregion


		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(WidgetApiTask).Name);
	}
}

/*
 * Downloads the version- and language-specific Getting Started document as soon as the form loads,
 * and opens it when the download finishes. A single WebClient is created in initialise, and its
 * completion handler closes the form and opens the file, or falls back to offline text and deletes
 * the partial file. Cancel stops a running download first and closes the form only on a second
 * click. The view button opens a locally installed document, or the web help if no local file is
 * configured.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Net;
using System.Resources;

using Utilities;
using Utilities.ErrorReporting;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.FormInfo;
using BelnoZo.Business;

namespace BelnoZo.Presentation
{
	public class DownloadGettingStartedController : BaseController<IDownloadGettingStarted, DownloadGettingStartedFormInfo>
	{
		/// <summary>
		/// Created once in initialise, so each form instance runs one download; its completion
		/// handler is removed in _GuiInterface_closed.
		/// </summary>
		private WebClient _webClient;
		/// <summary>
		/// Local target path, set in DownloadGettingStarted and read by the completion handler to
		/// open or delete the file.
		/// </summary>
		private string _strFile;

		public DownloadGettingStartedController(IDownloadGettingStarted pGuiInterface):base(pGuiInterface)
		{}
		
		public DownloadGettingStartedController(IDownloadGettingStarted pGuiInterface, DownloadGettingStartedFormInfo pFormInfo):base(pGuiInterface, pFormInfo)
		{}
		
		/// <summary>
		/// Intialise the controller, adding specific event handlers as necessary. 
		/// </summary>
		protected override void initialise() 
		{
			_GuiInterface.viewClicked += new ClickEventHandler(btnView_Click);
			_GuiInterface.cancelClicked += new ClickEventHandler(btnCancel_Click);
			_GuiInterface.linkGettingStartedClicked += new ClickEventHandler(lnkGettingStarted_Click);
			
			_GuiInterface.load += new LoadEventHandler(_GuiInterface_load);
			_GuiInterface.closed += new ClosedEventHandler(_GuiInterface_closed);
			
			_webClient = new WebClient();
			_webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(_webClient_DownloadFileCompleted);
		}

		void _GuiInterface_closed(IForm sender)
		{
			_GuiInterface.viewClicked -= new ClickEventHandler(btnView_Click);
			_GuiInterface.cancelClicked -= new ClickEventHandler(btnCancel_Click);
			_GuiInterface.linkGettingStartedClicked -= new ClickEventHandler(lnkGettingStarted_Click);
			
			_GuiInterface.load -= new LoadEventHandler(_GuiInterface_load);
			_GuiInterface.closed -= new ClosedEventHandler(_GuiInterface_closed);

			_webClient.DownloadFileCompleted -= new AsyncCompletedEventHandler(_webClient_DownloadFileCompleted);			
		}
		
		void _GuiInterface_load()
		{
			ShowOnlineText();
			DownloadGettingStarted();
		}
		
		void btnView_Click()
		{
			switch (CurrentEnvironment.Platform)
			{
				case OSPlatform.MacOSX:
					// On Mac the configured PDF is opened with the "open" command, with the path
					// wrapped in single quotes. Without a configured PDF, the web help URL is
					// opened instead.
					if (String.IsNullOrEmpty(Settings.GettingStartedPdfLocation))
						Browser.go(Settings.WebHelpUrl);
					else
					{
						Process mac = new Process();
						mac.StartInfo.FileName = "open";
						mac.StartInfo.Arguments = "'" + Settings.GettingStartedPdfLocation + "'";
						mac.Start();
					}
					break;
				case OSPlatform.Windows:
				default:
					if (String.IsNullOrEmpty(Settings.GettingStartedChmFile))
						Browser.go(Settings.WebHelpUrl);
					else
						Process.Start(Settings.ProgFilesDir + Path.DirectorySeparatorChar + Settings.GettingStartedChmFile);
					break;
			}
		}
		
		void btnCancel_Click()
		{
			// While a download runs, cancel only stops it. Completion then reports Cancelled,
			// shows offline text and deletes the partial file, and the form closes on the next
			// click.
			if (_webClient.IsBusy)
				_webClient.CancelAsync();
			else
				this._GuiInterface.Close();
		}
		
		void lnkGettingStarted_Click()
		{
			BrowseTo(Settings.WebHelpUrl);
		}
		
		private void DownloadGettingStarted()
		{
			_webClient.Proxy = ProxyManager.getProxy(Settings.DownloadGettingStartedUrl, true, Settings.ProxyAutodetection);
			// For a BrandingID of X and language en, this gives "X_GettingStarted_en.{0}", whose
			// extension is filled in per platform below.
			string strDownloadFile = Settings.BrandingID + "_GettingStarted_" + _FormInfo.Language + ".{0}";

			// For version 2.1.345 this gives the base URL without a trailing slash, followed by
			// "/2.1.345/".
			string strDownloadPath = Settings.DownloadGettingStartedUrl.TrimEnd(new Char[] {'/'}) + '/' + _FormInfo.Version.Major + '.' + _FormInfo.Version.Minor + '.' + _FormInfo.Version.Build + '/';
			
			// For version 2.1.345 this gives GettingStartedDir without its trailing separator,
			// then the separator, "2.1.345" and the separator again.
			string strFilePath = String.Format("{0}{1}{2}.{3}.{4}{1}", Settings.GettingStartedDir.TrimEnd(new char[] {Path.DirectorySeparatorChar}), Path.DirectorySeparatorChar, _FormInfo.Version.Major, _FormInfo.Version.Minor, _FormInfo.Version.Build);
			if (!Directory.Exists(strFilePath))
				Directory.CreateDirectory(strFilePath);

			// On platforms other than MacOSX and Windows no download is started, and _strFile
			// stays empty.
			_strFile = "";
			switch (CurrentEnvironment.Platform)
			{
				case OSPlatform.MacOSX:
					strDownloadFile = String.Format(strDownloadFile, "pdf");
					strDownloadPath += strDownloadFile;
					_strFile = strFilePath + strDownloadFile;
					_webClient.DownloadFileAsync(new Uri(strDownloadPath), _strFile);
					break;
				case OSPlatform.Windows:
					strDownloadFile = String.Format(strDownloadFile, "chm");
					strDownloadPath += strDownloadFile;
					_strFile = strFilePath + strDownloadFile;
					_webClient.DownloadFileAsync(new Uri(strDownloadPath), _strFile);
					break;
			}
		}
		
		private void _webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Cancelled and failed downloads both leave the form open with offline text, and both
			// delete any partly written file; only a failure is reported.
			if (e.Cancelled)
			{
				ShowOfflineText();
				if(File.Exists(_strFile))
				{
					File.Delete(_strFile);
				}
			}
			else if (e.Error != null)
			{
				ErrorReporter.report(LogCode.FailedToDownloadGettingStarted, "Failed to download the Getting Started", e.Error);
				ShowOfflineText();
				if(File.Exists(_strFile))
				{
					File.Delete(_strFile);
				}
			}
			else
			{
				// The form is closed before the file is opened; on Mac the file is opened only if
				// it exists.
				_GuiInterface.ClearMessage();
				_GuiInterface.Close();
				
				switch (CurrentEnvironment.Platform)
				{
					case OSPlatform.MacOSX:
						if (File.Exists(_strFile))
						{
							Process mac = new Process();
							mac.StartInfo.FileName = "open";
							mac.StartInfo.Arguments = "'" + _strFile + "'";
							mac.Start();
						}
						break;
					case OSPlatform.Windows:
						// On Windows the file is opened through its shell association.
						Process.Start(_strFile);
						break;
				}
			}
		}
		
		private void ShowOnlineText()
		{
			_GuiInterface.setOnlineText();
		}

		private void ShowOfflineText()
		{
			_GuiInterface.setOfflineText();
		}
	}
}

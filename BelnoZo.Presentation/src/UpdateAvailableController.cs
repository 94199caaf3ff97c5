/*
 * Offers the user a newer client version and installs it. initialise wires up the view's events
 * and shows the days remaining from the form info's DeadLine. A download builds an installer file
 * name from the app name and ForceVersion, saves the file from AutoUpdateUrl into UpdatesDir and
 * launches it. On Apple the disk image is mounted and the app opened; on Windows the executable is
 * started. The application then exits. A user close brings the logon form back. On the final
 * close, a passed deadline with a newer forced version exits the application when no account is
 * logged on; otherwise the logon form is shown if any account is logged off.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

using DaldeNor;

using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using Utilities;

using ErrorHandling;

namespace BelnoZo.Presentation {
    /// <summary>
    /// Controller. Handles interaction between the view (the update available form) and the business layer,
    /// through the GUI interface and the BaseController, respectively. Per MVC design..
    /// 
    /// Defines a form (<see cref="UpdateAvailableController "/> controller) for handling application update.
    /// </summary>
    public class UpdateAvailableController : BaseController<IUpdateAvailable, UpdateAvailableFormInfo> {

        public UpdateAvailableController(IUpdateAvailable pGuiInterface) : base(pGuiInterface) { }
        public UpdateAvailableController(IUpdateAvailable pGuiInterface, UpdateAvailableFormInfo pFormInfo) : base(pGuiInterface, pFormInfo) { }

        override protected void initialise() {
            _GuiInterface.closedWithReason += _GuiInterface_closedWithReason;
            _GuiInterface.escapePressed += _GuiInterface_escapePressed;
            _GuiInterface.downloadClicked += btnDownload_Click;
            _GuiInterface.continueClicked += btnCancel_Click;
            _GuiInterface.whatsNewClicked += _GuiInterface_whatsNewClicked;
            _GuiInterface.closed += _GuiInterface_closed;
            // The remaining days are set while wiring up, so they are visible as soon as the form
            // appears.
            _GuiInterface.setDaysRemaining(MyFormInfo.DeadLine);
        }

        private void _GuiInterface_escapePressed() {
            // Pressing Escape is handled exactly like a user close.
            _GuiInterface_closedWithReason(CloseReason.UserClosing);
        }
        private void _GuiInterface_closedWithReason(CloseReason pValue) {
            if (pValue == CloseReason.UserClosing) {
                // show the login window again on closing the dialog
                this.Show(new LogonFormInfo());
            }
        }

        private void _GuiInterface_closed(IForm sender)
        {
            _GuiInterface.closedWithReason -= _GuiInterface_closedWithReason;
            _GuiInterface.escapePressed -= _GuiInterface_escapePressed;
            _GuiInterface.downloadClicked -= btnDownload_Click;
            _GuiInterface.continueClicked -= btnCancel_Click;
            _GuiInterface.whatsNewClicked -= _GuiInterface_whatsNewClicked;
            _GuiInterface.closed -= _GuiInterface_closed;

            // a passed deadline for a newer forced version blocks further use
            if (MyFormInfo.DeadLine.HasValue)
            {
                // Example: DeadLine -1 and ForceVersion 2.0 against a running client 1.9 block
                // further use. With DeadLine 0, or with equal versions, control falls through to
                // the logon check.
                if (MyFormInfo.DeadLine < 0 && MyFormInfo.ForceVersion > BelnoZo.Business.Settings.ClientVersion)
                {
                    // If an account is still logged on, the app keeps running but no logon form is
                    // offered.
                    if (AccountFactory.getLoggedOnAccounts().Count == 0)
                    {
                        GUIManager.exit(false);
                    }
                    return;
                }
            }

            // Otherwise the logon form is shown whenever at least one account is logged off.
            if (AccountFactory.getLoggedOffAccounts().Count > 0)
            {
                GUIManager.show(new LogonFormInfo());
            }
        }

        private void _GuiInterface_whatsNewClicked()
        {
            BrowseTo(BelnoZo.Business.Settings.WhatsNewURL);
        }

        private void btnDownload_Click() {
            DownloadUpdate();
        }
        private void btnCancel_Click() {
            _GuiInterface.Close();
        }

        private void DownloadUpdate() {
            _GuiInterface.SetMessage(GUIMessageCode.DownloadingAutoUpdate, GUIKnightRiderType.Show);
            var webClient = new WebClient();

            webClient.Proxy = Utilities.ProxyManager.getProxy(Business.Settings.AutoUpdateUrl, true, Business.Settings.ProxyAutodetection);

            // With AppName "Foo" and version 2.3.4 this gives "Foo-2.3.4.{0}". Any '|' becomes a
            // space, and the "{0}" is appended after the Replace so that it stays as the
            // placeholder for the extension.
            string fileName = $"{Branding.BrandSettings.AppName}-{ MyFormInfo.ForceVersion.Major}.{ MyFormInfo.ForceVersion.Minor}.{ MyFormInfo.ForceVersion.Build}.".Replace('|', ' ') + "{0}";

            string filePath;

            var platform = CurrentEnvironment.Platform;

            try
            {
                // Platforms other than Apple and Windows download nothing but still reach the exit
                // below.
                if (platform == OSPlatform.Apple)
                {
                    fileName = string.Format(fileName, "dmg");
                    filePath = string.Format($"{Business.Settings.UpdatesDir}/" + fileName);

                    // On Apple, an existing image with the same name is deleted before the new
                    // download.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }

					webClient.DownloadFile(Business.Settings.AutoUpdateUrl, filePath);
                    // If the file is missing after the download, an IOException is thrown and the
                    // catch below reports the failure.
                    if (File.Exists(filePath))
                    {
                        openMacInstaller(filePath);
                    }
                    else
                    {
                        throw new IOException($"Downloaded file {filePath} not found.");
                    }
                }

                else if (platform == OSPlatform.Windows)
                {
                    fileName = string.Format(fileName, "exe");
                    filePath = string.Format($"{Business.Settings.UpdatesDir}/" + fileName);

                    webClient.DownloadFile(Business.Settings.AutoUpdateUrl, filePath);

                    if (File.Exists(filePath))
                    {
                        Process.Start(filePath);
                    }
                    else
                    {
                        throw new IOException($"Downloaded file {filePath} not found.");
                    }
                }

                // The application exits only after the installer has been started without an
                // exception.
                _GuiInterface.ClearMessage();
                GUIManager.exit(false);
            }
            catch (System.Exception e)
            {
                // Any failure is reported, and a stop message is shown while the form stays open
                // so the user can try again.
                Singleton<ErrorReportManager>.Instance.Report(LogCode.GenericAutoUpdateDownloadFailure, "Failed to download the update ", e);
                _GuiInterface.SetMessage(ErrorHandling.LogCode.GenericAutoUpdateDownloadFailure, GUIKnightRiderType.Stop);
            }
        }

        private void openMacInstaller(string pDMGPath)
        {
            // hdiutil attach mounts the disk image, and WaitForExit blocks the calling thread
            // until the command finishes.
            Process hdiutilStart = Process.Start("hdiutil", "attach \"" + pDMGPath + "\"");

            // wait for the installation media to be attached
            hdiutilStart.Exited += (sender, e) => { };
            hdiutilStart.WaitForExit();

            // two seconds should be enough for the system to mount the .dmg as a volume
            Thread.Sleep(2000);

            // The mounted volume and the app bundle are both looked up under the app name. If the
            // bundle is not found, the method returns without opening anything.
            string appPath = $"/Volumes/{Branding.BrandSettings.AppName}/{Branding.BrandSettings.AppName}.app";

            if (Directory.Exists(appPath))
            {
                Process.Start(new ProcessStartInfo("open", "\"" + appPath + "\""));
            }
        }
    }
}

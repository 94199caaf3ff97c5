using System;
using System.Collections.Generic;
using System.IO;
using BelnoZo.Branding.Properties;
using Dornevio.DashboardApi;
using Dornevio.OfficeAddin.WPFPresentation;
using Dornevio.OfficeAddin.WPFPresentation.Forms;
using WinForms = System.Windows.Forms;

namespace Dornevio.OfficeAddin.Business
{
    /// <summary>
    /// What the add-in asks of the running client through the dashboard API: its file servers, and a link
    /// (PrideRia) to a file copied into one of them. Requests run while a busy dialog keeps Outlook's window alive.
    /// </summary>
    public static class PrideRiaLinks
    {
        static PrideRiaLinks()
        {
            // The client listens on the window its SendMessageHandler and DashboardApi use.
            DashboardApiTask.Initialize(string.Format("{0}.WndMsgForm", Branding.AppWndHandle).Replace(" ", ""));
        }

        /// <summary>The client's file servers, or null (after telling the user) when it gave none.</summary>
        public static List<Fileserver> GetFileservers()
        {
            IDashboardApiResponse response = Send(new GetActiveFileserversDashboardApiRequest(), LocalizedStrings.BusyView_lblLoading);
            if (!response.Success)
            {
                ShowError(ErrorText(response));
                return null;
            }
            List<Fileserver> fileservers = ((GetActiveFileserversDashboardApiResponse)response).Fileservers;
            if (fileservers.Count == 0)
            {
                ShowError(LocalizedStrings.ApiError_FileserverListEmpty);
                return null;
            }
            return fileservers;
        }

        /// <summary>
        /// Copies a file into the destination folder of the chosen file server (save writes it to the path given) and
        /// returns its path below the file server's root, or null (after telling the user) when it could not.
        /// </summary>
        public static string CopyToFileserver(List<Fileserver> fileservers, OptionsModel model, string fileName, Action<string> save)
        {
            Fileserver fileserver = fileservers.Find(fs => fs.Name == model.FileServerName);
            if (fileserver == null || fileserver.ReadOnly)
            {
                ShowError(LocalizedStrings.PrideRiaOptionsView_NoWriteableFS);
                return null;
            }
            string relativePath = Path.Combine(model.DestinationFolderPath ?? "", fileName);
            string target = Path.Combine(fileserver.Path, relativePath);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                save(target);
                return relativePath;
            }
            catch (Exception e)
            {
                log4net.LogManager.GetLogger(typeof(PrideRiaLinks)).Error("Copying " + fileName + " to " + target + " failed", e);
                ShowError(string.Format(LocalizedStrings.ErrorWhileCopying, fileName, fileserver.Label));
                return null;
            }
        }

        /// <summary>The link to a file of the file server with the model's link settings, or null (after telling the user).</summary>
        public static string GetLink(OptionsModel model, string relativePath, string subject)
        {
            GetPrideRiaDashboardApiRequest request = new GetPrideRiaDashboardApiRequest(model.FileServerName, relativePath,
                model.IsLinkExpires ? model.ExpiryDays : -1,
                model.IsRestrictNumberOfDownloads ? model.MaxDownloadsAllowed : -1,
                model.IsNotifiedOnAccess,
                model.IsPasswordProtected ? (model.Password ?? "") : "",
                subject ?? "", "");
            IDashboardApiResponse response = Send(request, LocalizedStrings.BusyMessage_GettingPrideRia);
            if (!response.Success)
            {
                ShowError(ErrorText(response));
                return null;
            }
            return ((GetPrideRiaDashboardApiResponse)response).PrideRia;
        }

        /// <summary>
        /// The link settings for files to link: the stored ones, asked for again when the user wants that always or
        /// when the stored destination is not a writable file server; the password is asked for each time. Null when
        /// the user cancels.
        /// </summary>
        public static OptionsModel GetLinkOptions(List<Fileserver> fileservers, bool multipleFiles, string singleFileName)
        {
            OptionsModel model = AddinSettings.Load();
            bool ask = model.IsAskSettingsAlways || !fileservers.Exists(fs => fs.Name == model.FileServerName && !fs.ReadOnly);
            while (true)
            {
                if (ask)
                {
                    PrideRiaOptionsController options = new PrideRiaOptionsController();
                    if (!options.GetPrideRiaOptions(fileservers, true, multipleFiles, singleFileName, model.FileServerName, model.FileServerLabel,
                        model.DestinationFolderPath, model.ExpiryDays, model.IsLinkExpires, model.IsNotifiedOnAccess,
                        model.IsPasswordProtected, model.IsRestrictNumberOfDownloads, model.MaxDownloadsAllowed))
                        return null;
                    OptionsModel chosen = options.GetModel();
                    chosen.Option = model.Option;
                    chosen.MinFileSize = model.MinFileSize;
                    AddinSettings.Save(chosen);
                    model = chosen;
                }
                if (!model.IsPasswordProtected)
                    return model;
                PasswordController password = new PasswordController();
                if (password.GetPassword())
                {
                    model.Password = password.Password;
                    return model;
                }
                if (!password.IsOptionsClicked)
                    return null;
                ask = true;
            }
        }

        /// <summary>The text to show for a failed request.</summary>
        public static string ErrorText(IDashboardApiResponse response)
        {
            switch ((ApiStatusCode)response.Status)
            {
                case ApiStatusCode.ApiError_ServiceUnavailable:
                    return LocalizedStrings.ApiError_ServiceUnavailable;
                case ApiStatusCode.ApiError_TimedOut:
                    return LocalizedStrings.ApiError_TimedOut;
                default:
                    return string.IsNullOrEmpty(response.Message) ? LocalizedStrings.ApiError_DefaultMessage : response.Message;
            }
        }

        public static void ShowError(string message)
        {
            LocalMsgBox.Show(message, Branding.AppDisplayName, WinForms.MessageBoxButtons.OK, WinForms.MessageBoxIcon.Error);
        }

        /// <summary>
        /// Sends a request from a worker while a busy dialog pumps this thread's messages, which is where the reply
        /// window of the request receives the answer. Closing the dialog first counts as a time-out.
        /// </summary>
        private static IDashboardApiResponse Send(IDashboardApiRequest request, string busyMessage)
        {
            IDashboardApiResponse result = null;
            BusyView busy = null;
            busy = new BusyView(new Action(() =>
            {
                DashboardApiTask task = new DashboardApiTask();
                task.ResponseReceived += (sender, response) =>
                {
                    result = response;
                    if (!busy.IsClosed)
                        busy.CloseIt(true);
                };
                task.sendRequestAsync(request);
            }));
            busy.BusyMessage = busyMessage;
            busy.ShowDialog();
            return result ?? new BaseDashboardApiResponse((int)ApiStatusCode.ApiError_TimedOut, LocalizedStrings.ApiError_TimedOut, request.RequestId);
        }
    }
}

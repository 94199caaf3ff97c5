/*
 * Opens a fresh PrideRiaOptionsView on each GetPrideRiaOptions call and seeds it with the caller's
 * file servers, destination and link settings, held in one OptionsModel that lives as long as the
 * controller. The view edits that same instance, so GetModel afterwards returns the values the
 * dialog left. LinkOptionSave copies the event's model fields back onto the field. Option,
 * MinFileSize and Password carry over between calls because GetPrideRiaOptions does not reset
 * them.
 */
using Dornevio.DashboardApi;
using System.Collections.Generic;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    public class PrideRiaOptionsController
    {
        /// <summary>
        /// Created once per controller and handed to each dialog by reference. Every
        /// GetPrideRiaOptions call overwrites most of its fields first.
        /// </summary>
        private OptionsModel model = new OptionsModel();
        private IPrideRiaOptionsView prideRiaOptionsView;

        public bool GetPrideRiaOptions(List<Fileserver> fileServers, bool getDestinationPath, bool multipleFilesSelected, string singleFileName, string fsPath, string fsLabel, string destPath, int expireDays, bool expires, bool notified, bool protect, bool restrict, int maxdownloads)
        {
            prideRiaOptionsView = new PrideRiaOptionsView();
            prideRiaOptionsView.LinkOptionSave += new LinkOptionSaveEventHandler(prideRiaOptionsView_LinkOptionSave);

            model.Fileservers = fileServers;
            model.FileServerLabel = fsLabel;
            // fsPath becomes FileServerName, which the view matches against Fileserver.Name before
            // it accepts a destination.
            model.FileServerName = fsPath;
            model.DestinationFolderPath = destPath;
            model.ExpiryDays = expireDays;
            // Forced on for every showing, whatever value was stored before; the user can still
            // clear it in the dialog.
            model.IsAskSettingsAlways = true;
            model.IsLinkExpires = expires;
            model.IsNotifiedOnAccess = notified;
            model.IsPasswordProtected = protect;
            model.IsRestrictNumberOfDownloads = restrict;
            model.MaxDownloadsAllowed = maxdownloads;

            // Blocks until the dialog closes and returns true only when OK passed its checks.
            return prideRiaOptionsView.GetPrideRiaOptions(model, getDestinationPath, multipleFilesSelected, singleFileName);
        }

        /// <summary>
        /// Copies the saved fields onto the controller's model. With the current view, e.Model is
        /// that same instance, so the model already holds these values. Fileservers, Option and
        /// MinFileSize are not copied.
        /// </summary>
        void prideRiaOptionsView_LinkOptionSave(object source, LinkOptionSaveEventArgs e)
        {
            model.FileServerLabel = e.Model.FileServerLabel;
            model.FileServerName = e.Model.FileServerName;
            model.DestinationFolderPath = e.Model.DestinationFolderPath;
            model.ExpiryDays = e.Model.ExpiryDays;
            model.IsLinkExpires = e.Model.IsLinkExpires;
            model.IsNotifiedOnAccess = e.Model.IsNotifiedOnAccess;
            model.IsPasswordProtected = e.Model.IsPasswordProtected;
            model.IsRestrictNumberOfDownloads = e.Model.IsRestrictNumberOfDownloads;
            model.MaxDownloadsAllowed = e.Model.MaxDownloadsAllowed;
            model.Password = e.Model.Password;
            model.IsAskSettingsAlways = e.Model.IsAskSettingsAlways;
        }

        /// <summary>
        /// Returns the shared instance itself, so changes made by a caller carry into later calls
        /// for any field that GetPrideRiaOptions does not reset.
        /// </summary>
        public OptionsModel GetModel()
        {
            return model;
        }
    }
}

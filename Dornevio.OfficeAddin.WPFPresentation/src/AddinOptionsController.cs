/*
 * Loads stored settings into one OptionsModel, opens the options dialog on it, and hands that same
 * model back through GetModel. ShowOptionsDialog copies its arguments into the model, gives the
 * view the server list, then blocks in ShowOptions. The view writes edits into that model and
 * raises AddinOptionSave, and the handler copies the event's values into the model. After each
 * dialog a new view is created and subscribed, because a closed WPF window cannot be shown again.
 */
using System.Collections.Generic;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    /// <summary>
    /// Owns one model for its lifetime and a fresh options view for each dialog; the view edits the model it is given,
    /// and saved values are copied back into it by the save handler.
    /// </summary>
    public class AddinOptionsController
    {
        IAddinOptionsView view;
        OptionsModel model;

        public AddinOptionsController()
        {
            view = new AddinOptionsView();
            model = new OptionsModel();


            // The handler must be attached before any dialog runs; otherwise OK raises the event
            // with no listener and nothing is copied.
            view.AddinOptionSave += new AddinOptionSaveEventHandler(view_AddinOptionSave);
        }

        void view_AddinOptionSave(object source, AddinOptionSaveEventArgs e)
        {
            model.FileServerLabel = e.Model.FileServerLabel;
            model.FileServerName = e.Model.FileServerName;
            model.MinFileSize = e.Model.MinFileSize;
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


        public bool ShowOptionsDialog(List<Dornevio.DashboardApi.Fileserver> fileServers, ReplaceOption option,
            int minFileSize, string fsName,
            string fsLabel, string destPath,
            int expireDays,
            bool expires, bool notified,
            bool protect, bool restrict,
            int maxdownloads, bool askSettingsAlways)
        {
            model.Option = option;
            model.FileServerLabel = fsLabel;
            model.MinFileSize = minFileSize;
            model.FileServerName = fsName;
            model.DestinationFolderPath = destPath;
            model.ExpiryDays = expireDays;
            model.IsLinkExpires = expires;
            model.IsNotifiedOnAccess = notified;
            model.IsPasswordProtected = protect;
            model.IsRestrictNumberOfDownloads = restrict;
            model.MaxDownloadsAllowed = maxdownloads;
            model.IsAskSettingsAlways = askSettingsAlways;
            // This is set before showing so that the Change button can pass the list on to the
            // destination dialog.
            view.Fileservers = fileServers;
            bool result = view.ShowOptions(model);
            // This replaces the closed view with a fresh subscribed one, since calling ShowDialog
            // on a closed window throws.
            view = new AddinOptionsView();
            view.AddinOptionSave += new AddinOptionSaveEventHandler(view_AddinOptionSave);
            return result;
        }

        /// <summary>
        /// Returns the live instance, not a copy, so later dialogs change what earlier callers
        /// hold.
        /// </summary>
        public OptionsModel GetModel()
        {
            return model;
        }
    }
}

/*
 * Handles the ribbon's Options and Insert buttons. Options fetches the client's file servers,
 * shows the options dialog prefilled from the stored settings, and saves the dialog's result only
 * when it is confirmed. Insert takes the active mail window and lets the user pick files. It gets
 * link settings once for all of them, copies each file to the chosen file server, asks for each
 * link and types the links into the mail. Both stop quietly where a helper returns null, because
 * the helper has already told the user or the user cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dornevio.DashboardApi;
using Dornevio.OfficeAddin.WPFPresentation;
using Dornevio.PrideRia2007;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;
using WinForms = System.Windows.Forms;

namespace Dornevio.OfficeAddin.Business
{
    /// <summary>
    /// The ribbon's two jobs (written from DornevioRibbon, which builds it with itself): Options edits the stored
    /// add-in options; Insert copies files the user picks into a file server and writes links to them into the mail
    /// being composed.
    /// </summary>
    public class DornevioRibbonManager
    {
        public DornevioRibbonManager(IInsertLinkHelper ribbon)
        {
            // The ribbon's events hold these handlers, so the manager stays reachable as long as
            // the ribbon does.
            ribbon.InsertClicked += Ribbon_InsertClicked;
            ribbon.OptionsClicked += Ribbon_OptionsClicked;
        }

        private void Ribbon_OptionsClicked(object sender, EventArgs e)
        {
            try
            {
                // Null means the client gave no file servers and the user has already been told.
                // The dialog needs the list to offer a destination.
                List<Fileserver> fileservers = PrideRiaLinks.GetFileservers();
                if (fileservers == null)
                    return;
                OptionsModel model = AddinSettings.Load();
                AddinOptionsController options = new AddinOptionsController();
                if (options.ShowOptionsDialog(fileservers, model.Option, model.MinFileSize, model.FileServerName, model.FileServerLabel,
                    model.DestinationFolderPath, model.ExpiryDays, model.IsLinkExpires, model.IsNotifiedOnAccess,
                    model.IsPasswordProtected, model.IsRestrictNumberOfDownloads, model.MaxDownloadsAllowed, model.IsAskSettingsAlways))
                    AddinSettings.Save(options.GetModel());
            }
            catch (Exception ex)
            {
                // Errors here are only logged and not shown to the user, unlike Insert.
                log4net.LogManager.GetLogger(typeof(DornevioRibbonManager)).Error("Error in the options dialog", ex);
            }
        }

        private void Ribbon_InsertClicked(object sender, EventArgs e)
        {
            try
            {
                Outlook.Inspector inspector = Globals.DornevioPrideRia.Application.ActiveInspector();
                // No open window, or a window whose item is not a MailItem, ends with a message.
                Outlook.MailItem mail = inspector == null ? null : inspector.CurrentItem as Outlook.MailItem;
                if (mail == null)
                {
                    PrideRiaLinks.ShowError(LocalizedStrings.InsertPrideRia_NotMailItem);
                    return;
                }
                WinForms.OpenFileDialog dialog = new WinForms.OpenFileDialog();
                dialog.Multiselect = true;
                if (dialog.ShowDialog() != WinForms.DialogResult.OK)
                    return;
                List<Fileserver> fileservers = PrideRiaLinks.GetFileservers();
                if (fileservers == null)
                    return;
                // The count decides the multipleFiles flag: two picked files give true. FileName
                // is the first picked file.
                OptionsModel model = PrideRiaLinks.GetLinkOptions(fileservers, dialog.FileNames.Length > 1, Path.GetFileName(dialog.FileName));
                if (model == null)
                    return;

                List<string> links = new List<string>();
                foreach (string file in dialog.FileNames)
                {
                    // File.Copy overwrites a file of the same name. A file that fails to copy or
                    // to get a link yields null, which has already been reported, and is skipped
                    // so the other files still get their links.
                    string relativePath = PrideRiaLinks.CopyToFileserver(fileservers, model, Path.GetFileName(file), target => File.Copy(file, target, true));
                    string link = relativePath == null ? null : PrideRiaLinks.GetLink(model, relativePath, mail.Subject);
                    if (link != null)
                        links.Add(link);
                }
                // Links are joined with \r, Word's paragraph mark, and typed at the cursor in the
                // mail's Word editor; two links become linkA\rlinkB\r. When no file got a link,
                // nothing is typed.
                if (links.Count > 0)
                    ((Word.Document)inspector.WordEditor).Application.Selection.TypeText(string.Join("\r", links) + "\r");
            }
            catch (Exception ex)
            {
                log4net.LogManager.GetLogger(typeof(DornevioRibbonManager)).Error("Error inserting links", ex);
                PrideRiaLinks.ShowError(LocalizedStrings.ErrorOnInsert);
            }
        }
    }
}

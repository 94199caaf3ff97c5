using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Dornevio.DashboardApi;
using Dornevio.OfficeAddin.WPFPresentation;
using Dornevio.PrideRia2007;
using Word = Microsoft.Office.Interop.Word;

namespace Dornevio.OfficeAddin.Business
{
    /// <summary>
    /// Replaces attachments of a mail by links (written from MailItemEventHandler, which builds it with itself): the
    /// stored replace rule decides, the file goes into the chosen file server, its link is written into the mail and
    /// the attachment is taken out again once Outlook has added it.
    /// </summary>
    public class MailItemManager
    {
        private readonly IReplaceAttachmentHelper helper;

        public MailItemManager(IReplaceAttachmentHelper helper)
        {
            this.helper = helper;
        }

        public void mailItem_BeforeAttachmentAdd(object attachment)
        {
            OptionsModel rule = AddinSettings.Load();
            if (!ShouldReplace(rule, helper.GetFileSize(attachment)))
                return;
            List<Fileserver> fileservers = PrideRiaLinks.GetFileservers();
            if (fileservers == null)
                return;
            string fileName = helper.GetFileName(attachment);
            OptionsModel model = PrideRiaLinks.GetLinkOptions(fileservers, false, fileName);
            if (model == null)
                return;
            string relativePath = PrideRiaLinks.CopyToFileserver(fileservers, model, fileName, target => helper.SaveAsFile(attachment, target));
            string link = relativePath == null ? null : PrideRiaLinks.GetLink(model, relativePath, "");
            if (link == null)
                return;
            ((Word.Document)Globals.DornevioPrideRia.Application.ActiveInspector().WordEditor).Application.Selection.TypeText(link + "\r");
            // Outlook adds the attachment after this event returns; it is removed on the next turn of the message loop.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    ((XAttachment)attachment).Attachment.Delete();
                }
                catch (Exception e)
                {
                    log4net.LogManager.GetLogger(typeof(MailItemManager)).Error("Error removing a replaced attachment", e);
                    PrideRiaLinks.ShowError(LocalizedStrings.ErrorOnRemovingAttachment);
                }
            }));
        }

        /// <summary>
        /// The replace rule: never, always, above a size in MB, or ask (an answer not to be asked again becomes the
        /// stored rule).
        /// </summary>
        public static bool ShouldReplace(OptionsModel rule, long size)
        {
            switch (rule.Option)
            {
                case ReplaceOption.Never:
                    return false;
                case ReplaceOption.Always:
                    return true;
                case ReplaceOption.ForSize:
                    return size > rule.MinFileSize * 1024L * 1024L;
            }
            ReplaceConfirmationController confirmation = new ReplaceConfirmationController();
            bool replace = confirmation.GetConfirmation(false, rule.MinFileSize);
            if (!confirmation.AlwaysAsk)
            {
                rule.Option = confirmation.RestrictFileSize ? ReplaceOption.ForSize : replace ? ReplaceOption.Always : ReplaceOption.Never;
                rule.MinFileSize = confirmation.FileSize;
                AddinSettings.Save(rule);
            }
            return replace && (!confirmation.RestrictFileSize || size > confirmation.FileSize * 1024L * 1024L);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Mso = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;
using log4net;
using Dornevio.OfficeAddin.Business;

namespace Dornevio.PrideRia2007 {
    /// <summary>
    /// Pairs an Outlook attachment with the Word inline shape that shows it in the body, once that
    /// shape is found.
    /// </summary>
    public class XAttachment {

        public Word.InlineShape InlineShape { get; set; }

        /// <summary>
        /// The display name is captured at construction and cannot change afterwards.
        /// </summary>
        public string DisplayName { get; private set; }

        public Outlook.Attachment Attachment { get; set; }

        public XAttachment(Outlook.Attachment attachment, string displayName) {
            this.Attachment = attachment;
            this.DisplayName = displayName;
        }

    }

    public class MailItemEventHandler : IReplaceAttachmentHelper {

        Outlook.MailItem mailItem;

        MailItemManager manager;

        Word.Document wordEditor;

        XAttachment lastAttachment = null;

        /// <summary>
        /// Shapes already matched to an attachment, so each inline shape is assigned to one
        /// attachment at most.
        /// </summary>
        List<Word.InlineShape> existingShapes = new List<Word.InlineShape>();
        
        public MailItemEventHandler(Outlook.MailItem item) {
            mailItem = item;
            manager = new MailItemManager(this);
        }

        #region Event handlers


        /// <summary>
        /// The Word editor is fetched once and cached; on failure the error is logged and null is
        /// returned, and the next call tries again.
        /// </summary>
        private Word.Document GetWordEditor() {
            try {
                if (wordEditor == null) {
                    Outlook.Inspector inspector = mailItem.GetInspector;
                    wordEditor = (Word.Document)inspector.WordEditor;
                }
            } catch (Exception e) {
                ILog logger = LogManager.GetLogger(typeof(MailItemEventHandler));
                logger.Error("Error in GetWordEditor", e);
            }
            return wordEditor;
        }

       public void mailItem_BeforeAttachmentAdd(Outlook.Attachment attachment, ref bool Cancel) {
            try {
                // Only file attachments are tracked, and only when a Word editor is available.
                if (GetWordEditor() != null && attachment.Type == Outlook.OlAttachmentType.olFile) {
                    // The shape for an attachment appears only after it has been added, so the
                    // previous attachment's shape is resolved when the next one arrives, before
                    // the new one replaces it. The shapes already in the body are claimed here
                    // too, so none of them is taken for the new one.
                    SetPreviousAttachmentShape();

                    XAttachment xAttachment = new XAttachment(attachment, attachment.DisplayName);
                    manager.mailItem_BeforeAttachmentAdd(xAttachment);
                    lastAttachment = xAttachment;
                }

            } catch (Exception e) {
                // Errors are logged and swallowed, so Cancel stays untouched and the attachment is
                // still added.
                ILog logger = LogManager.GetLogger(typeof(MailItemEventHandler));
                logger.Error("Error in BeforeAttachmentAdd", e);
            }
        }
        #endregion

        private void SetPreviousAttachmentShape() {
            // Inline attachment shapes are looked up only for rich text bodies.
            if (IsRtfDocument()) {
                // Word collections are 1-based, so the loop runs from 1 through Count.
                for (int i = 1; i <= wordEditor.InlineShapes.Count; i++) {
                    Word.InlineShape shape = wordEditor.InlineShapes[i];
                    if (shape.OLEFormat != null && shape.OLEFormat.ClassType == "Outlook.FileAttach" && !existingShapes.Contains(shape)) {
                        existingShapes.Add(shape);
                        // Every unclaimed file shape is claimed; the first one, new since the
                        // previous attachment arrived, becomes that attachment's shape.
                        if (lastAttachment != null && lastAttachment.InlineShape == null)
                            lastAttachment.InlineShape = shape;
                    }
                }
            }
        }

		#region IReplaceAttachmentHelper implementation

		/// <summary>
		/// The object passed in must be an XAttachment; any other type throws InvalidCastException.
		/// </summary>
		public string GetFileName(object attachment) {
            return ((XAttachment)attachment).DisplayName;
        }

        public long GetFileSize(object attachment) {
            return ((XAttachment)attachment).Attachment.Size;
        }

        public void SaveAsFile(object attachment, string destPath) {
            ((XAttachment)attachment).Attachment.SaveAsFile(destPath);
        }

        public bool IsRtfDocument() {
            return (mailItem.BodyFormat == Outlook.OlBodyFormat.olFormatRichText);
        }

        #endregion
    }
}

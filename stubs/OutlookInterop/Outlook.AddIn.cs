// Stand-in for Microsoft.Office.Interop.Outlook (Outlook's COM interop assembly, not served by any registry): the
// members the Outlook add-in (073) calls on the Outlook it runs in. Like Outlook.cs, each type wraps the COM object
// Outlook hands out and calls it late-bound; events are joined through the COM object's connection point.
using System;

namespace Microsoft.Office.Interop.Outlook
{
    public partial class Application
    {
        /// <summary>The running Outlook that loaded the add-in (the host passes its Application object).</summary>
        public Application(object pCom) { com = pCom; }

        public Inspector ActiveInspector()
        {
            object inspector = com.ActiveInspector();
            return inspector == null ? null : new Inspector(inspector);
        }

        public Inspectors Inspectors => new Inspectors(com.Inspectors);
    }

    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);

    public class Inspectors
    {
        readonly dynamic com;
        InspectorsEvents_NewInspectorEventHandler handlers;

        internal Inspectors(object pCom) { com = pCom; }

        /// <summary>Raised when Outlook opens a window on an item (a new mail to compose, for example).</summary>
        public event InspectorsEvents_NewInspectorEventHandler NewInspector
        {
            add
            {
                if (handlers == null)
                    com.NewInspector += new Action<object>(inspector => handlers?.Invoke(new Inspector(inspector)));
                handlers += value;
            }
            remove { handlers -= value; }
        }
    }

    public class Inspector
    {
        readonly dynamic com;

        internal Inspector(object pCom) { com = pCom; }

        /// <summary>The item shown: a MailItem for a mail, otherwise Outlook's own object.</summary>
        public object CurrentItem => ItemWrapper.Wrap(com.CurrentItem);

        /// <summary>The Word document that edits the body (Outlook 2007 and later edit mail with Word).</summary>
        public object WordEditor => new Microsoft.Office.Interop.Word.Document(com.WordEditor);
    }

    /// <summary>Explorer windows of Outlook (named by the add-in's generated form-region collection).</summary>
    public class Explorer
    {
        readonly dynamic com;

        internal Explorer(object pCom) { com = pCom; }
    }

    internal static class ItemWrapper
    {
        const int olMail = 43; // OlObjectClass of a mail item

        internal static object Wrap(object pItem)
        {
            if (pItem == null) return null;
            return ((dynamic)pItem).Class == olMail ? new MailItem(pItem) : pItem;
        }
    }

    public enum OlAttachmentType { olFile = 1 } // a file attached by value (olByValue)

    public enum OlBodyFormat { olFormatRichText = 3 }

    public delegate void ItemEvents_10_BeforeAttachmentAddEventHandler(Attachment Attachment, ref bool Cancel);

    public class MailItem
    {
        readonly dynamic com;
        ItemEvents_10_BeforeAttachmentAddEventHandler handlers;

        internal MailItem(object pCom) { com = pCom; }

        public Inspector GetInspector => new Inspector(com.GetInspector);
        public OlBodyFormat BodyFormat => (OlBodyFormat)(int)com.BodyFormat;
        public string Subject => com.Subject;

        delegate void BeforeAttachmentAddSink(object attachment, ref bool cancel);

        /// <summary>Raised before an attachment is added to the item; setting Cancel keeps it out.</summary>
        public event ItemEvents_10_BeforeAttachmentAddEventHandler BeforeAttachmentAdd
        {
            add
            {
                if (handlers == null)
                    com.BeforeAttachmentAdd += new BeforeAttachmentAddSink((object attachment, ref bool cancel) => handlers?.Invoke(new Attachment(attachment), ref cancel));
                handlers += value;
            }
            remove { handlers -= value; }
        }
    }

    public class Attachment
    {
        readonly dynamic com;

        internal Attachment(object pCom) { com = pCom; }

        public OlAttachmentType Type => (OlAttachmentType)(int)com.Type;
        public string DisplayName => com.DisplayName;
        public int Size => com.Size;
        public void SaveAsFile(string Path) => com.SaveAsFile(Path);
        public void Delete() => com.Delete();
    }
}

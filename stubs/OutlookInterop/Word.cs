// Stand-in for Microsoft.Office.Interop.Word (Word's COM interop assembly, not served by any registry): the members of
// the Word document that edits an Outlook mail which the Outlook add-in (073) calls. It lives in this assembly because
// Outlook's Inspector.WordEditor hands the document out. Each type wraps Word's COM object and calls it late-bound.
namespace Microsoft.Office.Interop.Word
{
    public class Document
    {
        readonly dynamic com;

        internal Document(object pCom) { com = pCom; }

        public InlineShapes InlineShapes => new InlineShapes(com.InlineShapes);
        public Application Application => new Application(com.Application);
    }

    public class Application
    {
        readonly dynamic com;

        internal Application(object pCom) { com = pCom; }

        /// <summary>The cursor or the marked text in the active document.</summary>
        public Selection Selection => new Selection(com.Selection);
    }

    public class Selection
    {
        readonly dynamic com;

        internal Selection(object pCom) { com = pCom; }

        public void TypeText(string Text) => com.TypeText(Text);
    }

    public class InlineShapes
    {
        readonly dynamic com;

        internal InlineShapes(object pCom) { com = pCom; }

        public int Count => com.Count;

        /// <summary>1-based, as in Word; the same shape always gives an equal wrapper.</summary>
        public InlineShape this[int Index] => new InlineShape(com.Item(Index));
    }

    public class InlineShape
    {
        readonly object com;

        internal InlineShape(object pCom) { com = pCom; }

        /// <summary>The OLE object the shape shows, or null for a picture.</summary>
        public OLEFormat OLEFormat
        {
            get
            {
                try { return new OLEFormat(((dynamic)com).OLEFormat); }
                catch (System.Runtime.InteropServices.COMException) { return null; }
            }
        }

        public override bool Equals(object obj) => obj is InlineShape other && Equals(com, other.com);
        public override int GetHashCode() => com.GetHashCode();
    }

    public class OLEFormat
    {
        readonly dynamic com;

        internal OLEFormat(object pCom) { com = pCom; }

        public string ClassType => com.ClassType;
    }
}

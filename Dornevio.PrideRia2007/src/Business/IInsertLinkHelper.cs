using System;

namespace Dornevio.OfficeAddin.Business
{
    // Written from their callers: DornevioRibbon raises these; DornevioRibbonManager handles them.
    public delegate void InsertLinkClickedHandler(object sender, EventArgs e);

    public delegate void OptionsClickedHandler(object sender, EventArgs e);

    /// <summary>
    /// The ribbon as the ribbon manager sees it: the two buttons it reacts to.
    /// </summary>
    public interface IInsertLinkHelper
    {
        event InsertLinkClickedHandler InsertClicked;
        event OptionsClickedHandler OptionsClicked;
    }
}

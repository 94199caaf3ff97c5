// Stand-in for Microsoft.Office.Core (office.dll, the Office core interop) and stdole: the ribbon interfaces through
// which Office asks an add-in for its ribbon and calls its ribbon callbacks, and the OLE picture a ribbon image is.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    /// <summary>Implemented by an add-in that brings its own ribbon markup.</summary>
    [ComVisible(true)]
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>The loaded ribbon, handed to the onLoad callback.</summary>
    public interface IRibbonUI
    {
    }

    /// <summary>The ribbon control a callback is called for.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
    }
}

namespace stdole
{
    /// <summary>OLE Automation picture (IPictureDisp), as AxHost.GetIPictureDispFromPicture makes it.</summary>
    [ComImport, Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPictureDisp
    {
    }
}

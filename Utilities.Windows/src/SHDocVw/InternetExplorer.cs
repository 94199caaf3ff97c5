// The Internet Explorer / shell window COM types of the SHDocVw type library that FileManager and Browser use and the
// embedded copies in SHLogonDialog.cs lack (the tree has no Interop.SHDocVw, and no type library can be imported here).
namespace SHDocVw
{
    using System.Collections;
    using System.Runtime.InteropServices;

    [Guid("EAB22AC1-30C1-11CF-A7EB-0000C05BAE0B"), ComImport, TypeIdentifier]
    public interface IWebBrowser
    {
    }

    /// <summary>An Internet Explorer or Explorer window: the IWebBrowser2 of the InternetExplorer coclass.</summary>
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface InternetExplorer : IWebBrowser2
    {
    }

    /// <summary>The open shell windows (IShellWindows); enumerating gives their InternetExplorer objects.</summary>
    [Guid("85CB6900-4D95-11CF-960C-0080C7F4EE85"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(ShellWindowsClass))]
    public interface ShellWindows : IEnumerable
    {
        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }

    [Guid("9BA05972-F6A8-11CF-A442-00A0C90A8F39"), ComImport, ClassInterface(ClassInterfaceType.None)]
    public class ShellWindowsClass
    {
    }
}

/*
 * Declares COM interop views of browser automation interfaces that are called through IDispatch,
 * so each member is reached by its dispatch ID rather than by vtable order. IWebBrowser2 adds
 * navigation, the window handle, visibility and the current URL to IWebBrowserApp, which in turn
 * extends IWebBrowser. TypeIdentifier marks them as embedded type-equivalent copies, matched to
 * the real COM types by their Guid.
 */
namespace SHDocVw
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), ComImport, TypeIdentifier, DefaultMember("Name"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebBrowser2 : IWebBrowserApp
    {
        /// <summary>
        /// The four optional arguments are marshalled by reference as VARIANT structs, so callers
        /// pass boxed values held in object variables.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(104)]
        void Navigate([In, MarshalAs(UnmanagedType.BStr)] string URL, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Flags, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object TargetFrameName, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object PostData, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Headers);

        [DispId(0)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] get; }

        [DispId(-515)]
        int HWND { [MethodImpl(MethodImplOptions.InternalCall), DispId(-515)] get; }

        [DispId(0x192)]
        bool Visible { 
            [DispId(0x192), MethodImpl(MethodImplOptions.InternalCall)]
            get; 
            [DispId(0x192), MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set; 
        }

        [DispId(0xd3)]
        string LocationURL { [return: MarshalAs(UnmanagedType.BStr)] [DispId(0xd3), MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    [Guid("0002DF05-0000-0000-C000-000000000046"), ComImport, TypeIdentifier, DefaultMember("Name")]
    public interface IWebBrowserApp : IWebBrowser
    {
        /// <summary>
        /// Redeclares Name with dispatch ID 0, the same ID IWebBrowser2 uses, so both interfaces
        /// expose it as the default member.
        /// </summary>
        [DispId(0)]
        string Name { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] get; }
    }
}

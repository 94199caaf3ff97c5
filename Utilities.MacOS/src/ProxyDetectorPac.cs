using System;
using System.Net;
using System.Runtime.InteropServices;
using Foundation;
using ObjCRuntime;

namespace Utilities.MacOS
{
    /// <summary>
    /// The part of ProxyDetector missing from the tree, written from its caller: fetching the proxy auto-config script.
    /// </summary>
    internal partial class ProxyDetector
    {
        /// <summary>
        /// The text of the PAC script at the given URL (http, https or file), fetched without a proxy, since it is
        /// what tells which proxy to use.
        /// </summary>
        private string getAutoConfigurationFile(string pac)
        {
            using (var client = new WebClient { Proxy = null })
            {
                return client.DownloadString(pac);
            }
        }
    }

    /// <summary>
    /// Written from its users (ProxyDetector's SystemConfiguration imports): marshals an Objective-C object id to and
    /// from its managed NSObject of type T.
    /// </summary>
    public class IdMarshaler<T> : ICustomMarshaler where T : NSObject
    {
        static readonly IdMarshaler<T> instance = new IdMarshaler<T>();

        public static ICustomMarshaler GetInstance(string cookie) => instance;

        public object MarshalNativeToManaged(IntPtr pNativeData) => Runtime.GetNSObject<T>(pNativeData);

        public IntPtr MarshalManagedToNative(object managedObj) => (managedObj as NSObject)?.Handle ?? IntPtr.Zero;

        public void CleanUpNativeData(IntPtr pNativeData)
        {
        }

        public void CleanUpManagedData(object managedObj)
        {
        }

        public int GetNativeDataSize() => IntPtr.Size;
    }
}

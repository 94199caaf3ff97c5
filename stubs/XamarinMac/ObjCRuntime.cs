// Stand-in for ObjCRuntime of Xamarin.Mac (not served by any registry): Runtime.GetNSObject, Selector, Class,
// and ArgumentSemantic, as the macOS parts call them. Handles are numbers this stand-in
// hands out to its own objects (there is no Objective-C runtime here); GetNSObject finds the object behind one.
using System;
using System.Collections.Generic;
using Foundation;

namespace ObjCRuntime
{
    public static class Runtime
    {
        static readonly Dictionary<IntPtr, WeakReference> objects = new Dictionary<IntPtr, WeakReference>();
        static long lastHandle;

        internal static IntPtr Register(object obj)
        {
            lock (objects)
            {
                var handle = new IntPtr(++lastHandle);
                objects[handle] = new WeakReference(obj);
                return handle;
            }
        }

        /// <summary>The object behind a handle this stand-in handed out; null for IntPtr.Zero or an unknown handle.</summary>
        public static T GetNSObject<T>(IntPtr handle) where T : NSObject
        {
            lock (objects)
                return objects.TryGetValue(handle, out var obj) ? obj.Target as T : null;
        }

        public static NSObject GetNSObject(IntPtr handle) => GetNSObject<NSObject>(handle);
    }

    /// <summary>An Objective-C selector, known here by its name.</summary>
    public class Selector
    {
        public Selector(string name) { Name = name; }
        public string Name { get; }
        public override bool Equals(object obj) => obj is Selector s && s.Name == Name;
        public override int GetHashCode() => Name.GetHashCode();
    }

    public class Class
    {
        public Class(string name) { Name = name; }
        public Class(Type type) { Name = type.Name; }
        public string Name { get; }
    }

    public enum ArgumentSemantic { None = -1, Assign = 0, Copy = 3, Retain = 1, Weak = 5, Strong = Retain, UnsafeUnretained = Assign }
}

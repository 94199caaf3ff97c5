// Stand-in for AppKit of Xamarin.Mac (not served by any registry): the application, windows, views, controls, menus,
// images and colours the macOS parts call. There is no Cocoa here: views and controls keep the values set on them
// (frames, titles, states, items), and what needs the window server (running the application, loading nibs,
// showing windows and alerts) is refused with PlatformNotSupportedException.
using System;
using System.IO;
using Foundation;

namespace AppKit
{
    public class NSImage : NSObject
    {
        public NSImage() { }
        public NSImage(string fileName) { FileName = fileName; }
        public NSImage(NSData data) { Data = data; }
        public string FileName { get; }
        public NSData Data { get; }

        public static NSImage FromStream(Stream stream) => new NSImage(NSData.FromStream(stream));
    }

    [Flags]
    public enum NSWorkspaceIconCreationOptions : ulong
    {
        NSExcludeQuickDrawElementsIconCreationOption = 1 << 1,
        NSExclude10_4ElementsIconCreationOption = 1 << 2,
        ExcludeQuickDrawElementsIconCreationOption = NSExcludeQuickDrawElementsIconCreationOption,
    }

    public class NSWorkspace : NSObject
    {
        public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();

        /// <summary>Custom Finder icons are a macOS feature; no file manager here reads them.</summary>
        public bool SetIconforFile(NSImage image, string fullPath, NSWorkspaceIconCreationOptions options) =>
            throw new PlatformNotSupportedException("Setting a file icon needs the macOS Finder.");

        public bool OpenUrl(NSUrl url)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url.AbsoluteString) { UseShellExecute = true });
            return true;
        }

        public bool OpenFile(string fullPath)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fullPath) { UseShellExecute = true });
            return true;
        }
    }
}

// Stand-in for CoreServices (FSEvents) and CoreFoundation.CFUrl of Xamarin.Mac (not served by any registry).
// FSEventStream watches its paths with System.IO.FileSystemWatcher and, like FSEvents, hands the events over in
// batches, once per latency, on the run loop it is scheduled on. There is no FSEvents daemon here: IgnoreSelf has no
// effect (changes made by this process are reported too), and a rename reports both the old and the new path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Foundation;

namespace CoreServices
{
    [Flags]
    public enum FSEventStreamCreateFlags : uint
    {
        None = 0, UseCFTypes = 1, NoDefer = 2, WatchRoot = 4, IgnoreSelf = 8, FileEvents = 16, MarkSelf = 32,
    }

    [Flags]
    public enum FSEventStreamEventFlags : uint
    {
        None = 0, MustScanSubDirs = 1, UserDropped = 2, KernelDropped = 4, EventIdsWrapped = 8, HistoryDone = 16,
        RootChanged = 32, Mount = 64, Unmount = 128, ItemCreated = 256, ItemRemoved = 512, ItemInodeMetaMod = 1024,
        ItemRenamed = 2048, ItemModified = 4096, ItemFinderInfoMod = 8192, ItemChangeOwner = 16384, ItemXattrMod = 32768,
        ItemIsFile = 65536, ItemIsDir = 131072, ItemIsSymlink = 262144, OwnEvent = 524288, ItemIsHardlink = 1048576,
        ItemIsLastHardlink = 2097152, ItemCloned = 4194304,
        ItemAttributeModified = ItemInodeMetaMod,
    }

    public struct FSEvent
    {
        public ulong Id { get; internal set; }
        public string Path { get; internal set; }
        public FSEventStreamEventFlags Flags { get; internal set; }
        public override string ToString() => Path + " " + Flags;
    }

    public class FSEventStreamEventsArgs : EventArgs
    {
        public FSEventStreamEventsArgs(FSEvent[] events) { Events = events; }
        public FSEvent[] Events { get; }
    }

    public class FSEventStream : IDisposable
    {
        readonly string[] paths;
        readonly TimeSpan latency;
        readonly List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();
        readonly List<FSEvent> pending = new List<FSEvent>();
        readonly System.Timers.Timer timer;
        NSRunLoop runLoop;
        ulong lastId;

        public event EventHandler<FSEventStreamEventsArgs> Events;

        /// <summary>
        /// The flags are ignored: events always name single items, as with FileEvents set, whereas
        /// real FSEvents without that flag reports only the changed directory.
        /// </summary>
        public FSEventStream(string[] pathsToWatch, TimeSpan latency, FSEventStreamCreateFlags flags)
        {
            paths = pathsToWatch;
            this.latency = latency;
            timer = new System.Timers.Timer(Math.Max(1, latency.TotalMilliseconds)) { AutoReset = false };
            timer.Elapsed += (s, e) => Deliver();
        }

        public void ScheduleWithRunLoop(NSRunLoop runLoop) => this.runLoop = runLoop;

        public bool Start()
        {
            foreach (var path in paths)
            {
                var w = new FileSystemWatcher(path) { IncludeSubdirectories = true, NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.Attributes };
                w.Created += (s, e) => Add(e.FullPath, FSEventStreamEventFlags.ItemCreated);
                w.Deleted += (s, e) => Add(e.FullPath, FSEventStreamEventFlags.ItemRemoved);
                w.Changed += (s, e) => Add(e.FullPath, FSEventStreamEventFlags.ItemModified);
                w.Renamed += (s, e) => { Add(e.OldFullPath, FSEventStreamEventFlags.ItemRenamed); Add(e.FullPath, FSEventStreamEventFlags.ItemRenamed); };
                w.EnableRaisingEvents = true;
                watchers.Add(w);
            }
            return true;
        }

        void Add(string path, FSEventStreamEventFlags flags)
        {
            // Checked when the change is seen, so a removed directory, no longer on disk, is
            // marked ItemIsFile, where FSEvents marks it ItemIsDir.
            flags |= Directory.Exists(path) ? FSEventStreamEventFlags.ItemIsDir : FSEventStreamEventFlags.ItemIsFile;
            // Ids count up from 1 for each stream, unlike FSEvents, whose event ids are shared
            // across the whole system.
            lock (pending) pending.Add(new FSEvent { Id = ++lastId, Path = path, Flags = flags });
            timer.Start();
        }

        /// <summary>Hands the queued events over on the scheduled run loop (or at once when none is scheduled).</summary>
        void Deliver()
        {
            FSEvent[] events;
            lock (pending)
            {
                events = pending.ToArray();
                pending.Clear();
            }
            if (events.Length == 0) return;
            Action raise = () => Events?.Invoke(this, new FSEventStreamEventsArgs(events));
            if (runLoop != null) runLoop.Post(raise); else raise();
        }

        /// <summary>Hands the queued events over now, on the calling thread.</summary>
        public void FlushSync()
        {
            FSEvent[] events;
            lock (pending)
            {
                events = pending.ToArray();
                pending.Clear();
            }
            if (events.Length > 0) Events?.Invoke(this, new FSEventStreamEventsArgs(events));
        }

        public void Stop()
        {
            foreach (var w in watchers) w.Dispose();
            watchers.Clear();
        }

        public void Dispose()
        {
            Stop();
            timer.Dispose();
        }
    }
}

namespace CoreFoundation
{
    public class CFUrl : IDisposable
    {
        CFUrl(Uri uri) { Uri = uri; Handle = ObjCRuntime.Runtime.Register(this); }
        public IntPtr Handle { get; }
        public Uri Uri { get; }
        public string AbsoluteString => Uri.AbsoluteUri;
        public string Path => Uri.LocalPath;

        /// <summary>Null when the string is no URL, as in Core Foundation.</summary>
        public static CFUrl FromUrlString(string url, CFUrl baseurl)
        {
            Uri uri;
            return (baseurl == null ? Uri.TryCreate(url, UriKind.Absolute, out uri) : Uri.TryCreate(baseurl.Uri, url, out uri)) ? new CFUrl(uri) : null;
        }

        public static CFUrl FromFile(string filename) => new CFUrl(new Uri(System.IO.Path.GetFullPath(filename)));

        /// <summary>
        /// Releases nothing here, whereas the real CFUrl releases its Core Foundation object.
        /// </summary>
        public void Dispose() { }
    }
}

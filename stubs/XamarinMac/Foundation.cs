// Stand-in for Foundation of Xamarin.Mac (not served by any registry): NSObject and the Foundation classes, structs
// and attributes the macOS parts call. Value types (strings, numbers, arrays, dictionaries, dates) hold their values
// in .NET; NSDictionary.FromFile reads XML property lists; NSBundle finds the app bundle around the running program;
// NSRunLoop and NSThread run on .NET threads; notification centers deliver to observers in this process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ObjCRuntime;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute() { }
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, bool isWrapper) { Name = name; IsWrapper = isWrapper; }
        public string Name { get; set; }
        public bool IsWrapper { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string selector) { Selector = selector; }
        public ExportAttribute(string selector, ArgumentSemantic semantic) { Selector = selector; ArgumentSemantic = semantic; }
        public string Selector { get; set; }
        public ArgumentSemantic ArgumentSemantic { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ActionAttribute : ExportAttribute
    {
        public ActionAttribute() { }
        public ActionAttribute(string selector) : base(selector) { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OutletAttribute : ExportAttribute
    {
        public OutletAttribute() { }
        public OutletAttribute(string name) : base(name) { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ConnectAttribute : ExportAttribute
    {
        public ConnectAttribute() { }
        public ConnectAttribute(string name) : base(name) { }
    }

    public class NSObjectFlag
    {
        public static readonly NSObjectFlag Empty = null;
    }

    /// <summary>
    /// Base of every stand-in object. The handle is a number this stand-in hands out (Runtime.GetNSObject finds the
    /// object again); key-value observing keeps nothing native, so Will/DidChangeValue only mark the change.
    /// </summary>
    public class NSObject : IDisposable, IEquatable<NSObject>
    {
        static SynchronizationContext mainContext;

        public NSObject() { Handle = Runtime.Register(this); }
        public NSObject(IntPtr handle) { Handle = handle == IntPtr.Zero ? Runtime.Register(this) : handle; }
        public NSObject(IntPtr handle, bool alloced) : this(handle) { }
        protected NSObject(NSObjectFlag x) : this() { }

        public IntPtr Handle { get; private set; }
        public virtual string Description => ToString();

        public virtual void AwakeFromNib() { }

        public virtual void WillChangeValue(string forKey) { }
        public virtual void DidChangeValue(string forKey) { }

        /// <summary>Reads the property exported under the key, as an NSObject.</summary>
        public virtual NSObject ValueForKey(NSString key)
        {
            // A key matching no exported selector and no property name gives null here, while
            // Cocoa's key-value coding raises an undefined-key exception.
            var prop = GetType().GetProperties().FirstOrDefault(p => p.GetCustomAttributes(typeof(ExportAttribute), true)
                .Cast<ExportAttribute>().Any(a => a.Selector == (string)key) || p.Name == (string)key);
            return prop == null ? null : FromObject(prop.GetValue(this));
        }

        public virtual void SetValueForKey(NSObject value, NSString key)
        {
            // Only the .NET property name is looked up here, not an exported selector. An unknown
            // key does nothing, where Cocoa raises, and the value is set as the NSObject given,
            // with no conversion to the property's type.
            var prop = GetType().GetProperty((string)key);
            if (prop != null) prop.SetValue(this, value);
        }

        /// <summary>Runs the action on the thread that first used the main thread members (the UI thread), else now.</summary>
        public void InvokeOnMainThread(Action action)
        {
            var ctx = mainContext;
            // Until SetMainContext has run, the action runs at once on the calling thread,
            // whichever it is, where Xamarin always uses the main thread.
            if (ctx == null || SynchronizationContext.Current == ctx) action();
            else ctx.Send(_ => action(), null);
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            var ctx = mainContext;
            if (ctx == null) ThreadPool.QueueUserWorkItem(_ => action());
            else ctx.Post(_ => action(), null);
        }

        /// <summary>Calls the method exported under the selector name, with the argument, on the main thread once the delay (seconds) has passed.</summary>
        public virtual void PerformSelector(Selector sel, NSObject obj, double delay)
        {
            // The call lands on the main thread here, while Cocoa's delayed perform uses the run
            // loop of the calling thread.
            System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(Math.Max(0, delay))).ContinueWith(_ => BeginInvokeOnMainThread(() => CallSelector(sel, obj)));
        }

        public void PerformSelector(Selector sel, NSObject arg, bool waitUntilDone)
        {
            if (waitUntilDone) InvokeOnMainThread(() => CallSelector(sel, arg));
            else BeginInvokeOnMainThread(() => CallSelector(sel, arg));
        }

        public void PerformSelectorOnMainThread(Selector sel, NSObject arg, bool waitUntilDone) => PerformSelector(sel, arg, waitUntilDone);

        void CallSelector(Selector sel, NSObject arg)
        {
            var method = GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttributes(typeof(ExportAttribute), true).Cast<ExportAttribute>().Any(a => a.Selector == sel.Name));
            if (method == null) throw new MissingMethodException(GetType().Name, sel.Name);
            method.Invoke(this, method.GetParameters().Length == 0 ? null : new object[] { arg });
        }

        /// <summary>
        /// This is always true here, while Cocoa answers true only for selectors the object
        /// implements. A call to a selector with no exported method throws MissingMethodException
        /// in CallSelector.
        /// </summary>
        public virtual bool RespondsToSelector(Selector sel) => true;

        /// <summary>Calls the exported method on the given thread's turn: here the main thread's, as the callers ask.</summary>
        public void PerformSelector(Selector sel, NSThread onThread, NSObject arg, bool waitUntilDone) => PerformSelector(sel, arg, waitUntilDone);

        public NSObject Self => this;
        public virtual bool IsEqual(NSObject anObject) => Equals(anObject);
        /// <summary>
        /// No reference counts exist here: retain and release do nothing, and objects live as long
        /// as .NET references them.
        /// </summary>
        public void DangerousRetain() { }
        public void DangerousRelease() { }

        /// <summary>
        /// Both are a shallow member copy, unlike Foundation's copies. The result keeps the class,
        /// so Copy of a mutable array stays mutable. It also keeps the same Handle and shares
        /// reference fields, such as an array's item list, with the original.
        /// </summary>
        public NSObject MutableCopy() => (NSObject)MemberwiseClone();
        public NSObject Copy() => (NSObject)MemberwiseClone();
        public void Release() { }
        public NSObject Retain() => this;

        /// <summary>Wraps a .NET value: strings as NSString, numbers and booleans as NSNumber, NSObjects as they are.</summary>
        public static NSObject FromObject(object obj)
        {
            switch (obj)
            {
                case null: return null;
                case NSObject o: return o;
                case string s: return new NSString(s);
                case bool b: return NSNumber.FromBoolean(b);
                case IConvertible c when obj.GetType().IsPrimitive: return new NSNumber(c.ToDouble(CultureInfo.InvariantCulture), obj is float || obj is double);
                default: throw new ArgumentException("No NSObject form for " + obj.GetType());
            }
        }

        internal static void SetMainContext(SynchronizationContext ctx) => mainContext = ctx;

        public virtual bool Equals(NSObject other) => ReferenceEquals(this, other);
        public override bool Equals(object obj) => obj is NSObject o && Equals(o);
        public override int GetHashCode() => Handle.GetHashCode();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public class NSString : NSObject
    {
        readonly string value;

        public NSString() : this("") { }
        public NSString(string str) { value = str ?? throw new ArgumentNullException(nameof(str)); }
        public NSString(IntPtr handle) : base(handle) { value = ""; }

        public static readonly NSString Empty = new NSString("");
        public nint Length => value.Length;

        public static implicit operator string(NSString str) => str?.value;
        public static explicit operator NSString(string str) => str == null ? null : new NSString(str);

        public static NSString LocalizedFormat(string format, params object[] args) => new NSString(string.Format(format, args));
        public static string LocalizedFormat(NSString format, params object[] args) => string.Format(format, args);

        public override bool Equals(NSObject other) => other is NSString s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value;
    }

    public class NSMutableString : NSString
    {
        internal Action<string> changed;
        public NSMutableString(string str) : base(str) { }
        /// <summary>
        /// The string's own text is left as it was here. Only the changed callback, which
        /// NSMutableAttributedString.MutableString sets, receives the new text.
        /// </summary>
        public void SetString(NSString aString) => changed?.Invoke(aString);
    }

    public class NSNumber : NSObject
    {
        readonly double value;
        readonly bool isFloat;

        public NSNumber(double value, bool isFloat) { this.value = value; this.isFloat = isFloat; }
        public NSNumber(int value) : this(value, false) { }
        public NSNumber(bool value) : this(value ? 1 : 0, false) { }

        public static NSNumber FromBoolean(bool value) => new NSNumber(value);
        public static NSNumber FromInt32(int value) => new NSNumber(value);
        public static NSNumber FromFloat(float value) => new NSNumber(value, true);
        public static NSNumber FromDouble(double value) => new NSNumber(value, true);

        public bool BoolValue => value != 0;
        public int Int32Value => (int)value;
        public long Int64Value => (long)value;
        public nint NIntValue => (nint)(long)value;
        public float FloatValue => (float)value;
        public double DoubleValue => value;

        public static implicit operator NSNumber(int value) => new NSNumber(value);
        public static implicit operator NSNumber(bool value) => new NSNumber(value);
        public static implicit operator NSNumber(float value) => FromFloat(value);
        public static implicit operator NSNumber(double value) => FromDouble(value);

        public override bool Equals(NSObject other) => other is NSNumber n && n.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => isFloat ? value.ToString(CultureInfo.InvariantCulture) : ((long)value).ToString(CultureInfo.InvariantCulture);
    }

    public class NSValue : NSObject
    {
        public CoreGraphics.CGRect CGRectValue { get; private set; }
        public static NSValue FromCGRect(CoreGraphics.CGRect rect) => new NSValue { CGRectValue = rect };
    }

    public class NSData : NSObject
    {
        byte[] bytes;
        public static NSData FromArray(byte[] buffer) => new NSData { bytes = (byte[])buffer.Clone() };
        public static NSData FromStream(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return new NSData { bytes = ms.ToArray() };
        }
        public nuint Length => (nuint)bytes.Length;
        public byte[] ToArray() => (byte[])bytes.Clone();
    }

    public class NSArray : NSObject, IEnumerable<NSObject>
    {
        protected readonly List<NSObject> items = new List<NSObject>();

        public NSArray() { }
        public NSArray(IntPtr handle) : base(handle) { }

        public nuint Count => (nuint)items.Count;

        public T GetItem<T>(nuint index) where T : class => items[(int)index] as T;

        public static NSArray FromObjects(params object[] items)
        {
            var array = new NSArray();
            array.items.AddRange(items.Select(FromObject));
            return array;
        }

        public static NSArray FromNSObjects(params NSObject[] items) => FromObjects(items);

        public static T[] FromArray<T>(NSArray weakArray) where T : NSObject => weakArray?.items.Select(i => i as T).ToArray();

        public IEnumerator<NSObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NSMutableArray : NSArray
    {
        public NSMutableArray() { }
        public NSMutableArray(IntPtr handle) : base(handle) { }

        public void Add(NSObject obj) => items.Add(obj);
        public void Insert(NSObject obj, nint index) => items.Insert((int)index, obj);
        public void RemoveObject(nint index) => items.RemoveAt((int)index);
        public void RemoveAllObjects() => items.Clear();
        public void AddObjects(params NSObject[] objs) => items.AddRange(objs);
        public void ReplaceObject(nint index, NSObject withObject) => items[(int)index] = withObject;
    }

    /// <summary>A key-to-object map; FromFile reads an XML property list.</summary>
    public class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
    {
        protected readonly Dictionary<NSObject, NSObject> entries = new Dictionary<NSObject, NSObject>();

        public NSDictionary() { }
        public NSDictionary(IntPtr handle) : base(handle) { }

        public nuint Count => (nuint)entries.Count;
        public NSObject[] Keys => entries.Keys.ToArray();
        public NSObject[] Values => entries.Values.ToArray();

        public virtual NSObject this[NSObject key]
        {
            get => entries.TryGetValue(key, out var v) ? v : null;
            set => entries[key] = value;
        }

        public virtual NSObject this[NSString key]
        {
            get => this[(NSObject)key];
            set => this[(NSObject)key] = value;
        }

        public virtual NSObject this[string key]
        {
            get => this[new NSString(key)];
            set => this[new NSString(key)] = value;
        }

        public bool ContainsKey(NSObject key) => entries.ContainsKey(key);
        public NSObject ObjectForKey(NSObject key) => this[key];
        public override NSObject ValueForKey(NSString key) => this[key];

        public static NSDictionary FromObjectAndKey(NSObject obj, NSObject key)
        {
            var d = new NSDictionary();
            d.entries[key] = obj;
            return d;
        }

        public static NSDictionary FromObjectsAndKeys(object[] objects, object[] keys) => Fill(new NSDictionary(), objects, keys);

        protected static T Fill<T>(T dict, object[] objects, object[] keys) where T : NSDictionary
        {
            if (objects.Length != keys.Length) throw new ArgumentException("objects and keys differ in length");
            for (int i = 0; i < keys.Length; i++) dict.entries[FromObject(keys[i])] = FromObject(objects[i]);
            return dict;
        }

        /// <summary>The dictionary at the root of an XML property list file; null when the file is missing or no plist.</summary>
        public static NSDictionary FromFile(string path)
        {
            try
            {
                // Only XML property lists are read here. A binary plist, which Foundation also
                // reads, fails to parse and gives null, and a dictionary that is read comes back
                // mutable.
                var root = XDocument.Load(path).Root?.Elements().FirstOrDefault();
                return root?.Name == "dict" ? (NSDictionary)FromPlist(root) : null;
            }
            catch (Exception e) when (e is IOException || e is System.Xml.XmlException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }

        static NSObject FromPlist(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "dict":
                    var d = new NSMutableDictionary();
                    var children = e.Elements().ToList();
                    for (int i = 0; i + 1 < children.Count; i += 2) d.entries[new NSString(children[i].Value)] = FromPlist(children[i + 1]);
                    return d;
                case "array":
                    var a = new NSMutableArray();
                    foreach (var c in e.Elements()) a.Add(FromPlist(c));
                    return a;
                case "integer": return new NSNumber(long.Parse(e.Value, CultureInfo.InvariantCulture), false);
                case "real": return new NSNumber(double.Parse(e.Value, CultureInfo.InvariantCulture), true);
                case "true": return NSNumber.FromBoolean(true);
                case "false": return NSNumber.FromBoolean(false);
                // Any other element, such as date or data, becomes an NSString of its text here,
                // where Foundation gives NSDate or NSData.
                default: return new NSString(e.Value);
            }
        }

        public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator() => entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NSMutableDictionary : NSDictionary
    {
        public NSMutableDictionary() { }
        public NSMutableDictionary(IntPtr handle) : base(handle) { }

        public static new NSMutableDictionary FromObjectsAndKeys(object[] objects, object[] keys) => Fill(new NSMutableDictionary(), objects, keys);
        public static new NSMutableDictionary FromObjectAndKey(NSObject obj, NSObject key)
        {
            var d = new NSMutableDictionary();
            d[key] = obj;
            return d;
        }

        public void Add(NSObject key, NSObject value) => entries[key] = value;
        public void SetValueForKey(NSObject value, NSObject key) => entries[key] = value;
        public void Remove(NSObject key) => entries.Remove(key);
    }

    public class NSIndexSet : NSObject
    {
        protected readonly SortedSet<nuint> indexes = new SortedSet<nuint>();
        public NSIndexSet() { }
        public NSIndexSet(nint index) { indexes.Add((nuint)index); }
        public NSIndexSet(nuint index) { indexes.Add(index); }
        public static NSIndexSet FromIndex(nint index) => new NSIndexSet(index);
        public nuint Count => (nuint)indexes.Count;
        /// <summary>The lowest index, or NSRange.NotFound when the set is empty.</summary>
        public nuint FirstIndex => indexes.Count == 0 ? (nuint)NSRange.NotFound : indexes.Min;
        public nuint LastIndex => indexes.Count == 0 ? (nuint)NSRange.NotFound : indexes.Max;
        public bool Contains(nuint index) => indexes.Contains(index);
        public nuint[] ToArray() => indexes.ToArray();
        /// <summary>The next index above the given one, or NSRange.NotFound.</summary>
        public nuint IndexGreaterThan(nuint index) => indexes.Where(i => i > index).DefaultIfEmpty((nuint)NSRange.NotFound).First();
    }

    public class NSMutableIndexSet : NSIndexSet
    {
        public NSMutableIndexSet() { }
        public NSMutableIndexSet(nint index) : base(index) { }
        public NSMutableIndexSet(NSIndexSet other) { foreach (var i in other.ToArray()) indexes.Add(i); }
        public void Add(nuint index) => indexes.Add(index);
        public void Remove(nuint index) => indexes.Remove(index);
        public void Clear() => indexes.Clear();
    }

    public class NSIndexPath : NSObject
    {
        public nint[] Indexes { get; private set; } = new nint[0];
        public static NSIndexPath FromIndex(nuint index) => new NSIndexPath { Indexes = new[] { (nint)index } };
        public nint Item => Indexes.Length > 0 ? Indexes[Indexes.Length - 1] : 0;
    }

    public struct NSRange
    {
        public const long NotFound = long.MaxValue;
        public nint Location;
        public nint Length;
        public NSRange(nint start, nint len) { Location = start; Length = len; }
        public NSRange(int start, int len) { Location = start; Length = len; }
    }

    public class NSDate : NSObject
    {
        public DateTime Value { get; private set; }
        public static NSDate Now => new NSDate { Value = DateTime.UtcNow };
        public static NSDate FromTimeIntervalSinceNow(double secs) => new NSDate { Value = DateTime.UtcNow.AddSeconds(secs) };
        public static explicit operator DateTime(NSDate d) => d.Value;
        public static explicit operator NSDate(DateTime dt) => new NSDate { Value = dt.ToUniversalTime() };
    }

    public class NSLocale : NSObject
    {
        /// <summary>The user's languages, most preferred first: the current UI culture, then its neutral parent.</summary>
        public static string[] PreferredLanguages
        {
            get
            {
                var c = CultureInfo.CurrentUICulture;
                // The list is built from .NET's CurrentUICulture, not the user's macOS language
                // list. Culture fr-CA gives fr-CA then fr, and the invariant culture, whose Name
                // is empty, gives en alone.
                return string.IsNullOrEmpty(c.Name) ? new[] { "en" } : new[] { c.Name, c.TwoLetterISOLanguageName }.Distinct().ToArray();
            }
        }
    }

    public class NSCoder : NSObject
    {
        public NSCoder() { }
        public NSCoder(IntPtr handle) : base(handle) { }
    }

    public class NSAttributedString : NSObject
    {
        public NSAttributedString() : this("") { }
        public NSAttributedString(string str) { Value = str; }
        public NSAttributedString(string str, NSDictionary attributes) { Value = str; Attributes = attributes; }
        public NSAttributedString(string str, NSStringAttributes attributes) { Value = str; Attributes = attributes?.Dictionary; }
        public string Value { get; protected set; }
        public NSDictionary Attributes { get; }
        public nint Length => Value.Length;
        public override string ToString() => Value;
    }

    public class NSMutableAttributedString : NSAttributedString
    {
        readonly List<(NSRange range, NSDictionary attributes)> runs = new List<(NSRange, NSDictionary)>();
        public NSMutableAttributedString() : base("") { }
        public NSMutableAttributedString(string str) : base(str) { }
        public NSMutableString MutableString => new NSMutableString(Value) { changed = s => { Value = s; runs.Clear(); } };
        /// <summary>
        /// Attribute runs keep their old ranges after a replacement here, while Foundation shifts
        /// later attributes by the change in length.
        /// </summary>
        public void Replace(NSRange range, string newValue) => Value = Value.Substring(0, (int)range.Location) + newValue + Value.Substring((int)(range.Location + range.Length));
        public NSMutableAttributedString(string str, NSDictionary attributes) : base(str, attributes) { }
        public NSMutableAttributedString(NSAttributedString str) : base(str.Value, str.Attributes) { }
        public void BeginEditing() { }
        public void EndEditing() { }
        public void Append(NSAttributedString str) => Value += str.Value;
        /// <summary>
        /// Runs are only recorded, in a list nothing here reads. Attributes still returns the
        /// constructor's dictionary, and Append drops the appended string's attributes.
        /// SetAttributes adds a run where Foundation replaces the range's attributes.
        /// </summary>
        public void AddAttribute(NSString attributeName, NSObject value, NSRange range) => runs.Add((range, NSDictionary.FromObjectAndKey(value, attributeName)));
        public void AddAttributes(NSDictionary attrs, NSRange range) => runs.Add((range, attrs));
        public void SetAttributes(NSDictionary attrs, NSRange range) => runs.Add((range, attrs));
    }

    public class NSStringAttributes
    {
        public NSDictionary Dictionary { get; } = new NSMutableDictionary();
    }

    public static class NSStringAttributeKey
    {
        public static readonly NSString Font = new NSString("NSFont");
        public static readonly NSString ForegroundColor = new NSString("NSColor");
        public static readonly NSString Link = new NSString("NSLink");
        public static readonly NSString UnderlineStyle = new NSString("NSUnderline");
        public static readonly NSString ParagraphStyle = new NSString("NSParagraphStyle");
    }

    /// <summary>The app bundle around the running program (X.app/Contents/MonoBundle or MacOS), else its folder.</summary>
    public class NSBundle : NSObject
    {
        public static NSBundle MainBundle { get; } = new NSBundle();

        NSBundle()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            var contents = Directory.GetParent(dir);
            if (contents?.Name == "Contents" && contents.Parent != null && contents.Parent.Name.EndsWith(".app"))
            {
                BundlePath = contents.Parent.FullName;
                ResourcePath = System.IO.Path.Combine(contents.FullName, "Resources");
            }
            else
            {
                BundlePath = ResourcePath = dir;
            }
        }

        public string BundlePath { get; }
        public string ResourcePath { get; }

        public string PathForResource(string name, string ofType)
        {
            var path = System.IO.Path.Combine(ResourcePath, string.IsNullOrEmpty(ofType) ? name : name + "." + ofType);
            return File.Exists(path) ? path : null;
        }

        public NSDictionary InfoDictionary => NSDictionary.FromFile(System.IO.Path.Combine(BundlePath, "Contents", "Info.plist")) ?? new NSDictionary();

        public NSObject ObjectForInfoDictionary(string key) => InfoDictionary[key];

        /// <summary>Nib files are compiled Interface Builder documents; there is no Cocoa here to load one.</summary>
        public static bool LoadNib(string nibName, NSObject owner) =>
            throw new PlatformNotSupportedException("Loading the nib '" + nibName + "' needs Cocoa (macOS).");

        public NSArray LoadNib(string nibName, NSObject owner, NSDictionary options) =>
            throw new PlatformNotSupportedException("Loading the nib '" + nibName + "' needs Cocoa (macOS).");

        /// <summary>
        /// No strings table is read here. The value is returned, or the key when the value is null
        /// or empty, where Foundation first looks the key up in the table.
        /// </summary>
        public string LocalizedString(string key, string value, string table) => string.IsNullOrEmpty(value) ? key : value;
    }

    /// <summary>A thread's run loop: actions posted to it run when its thread calls RunUntil.</summary>
    public class NSRunLoop : NSObject
    {
        [ThreadStatic] static NSRunLoop current;
        readonly System.Collections.Concurrent.BlockingCollection<Action> queue = new System.Collections.Concurrent.BlockingCollection<Action>();

        public static NSRunLoop Current => current ?? (current = new NSRunLoop());
        /// <summary>
        /// Main is an instance of its own, not the Current of any thread, so actions posted to it
        /// run only when some thread calls Main.RunUntil.
        /// </summary>
        public static NSRunLoop Main { get; } = new NSRunLoop();

        public void Post(Action action) => queue.Add(action);

        /// <summary>Runs posted actions until the date has passed.</summary>
        public void RunUntil(NSDate date)
        {
            for (var left = date.Value - DateTime.UtcNow; left > TimeSpan.Zero; left = date.Value - DateTime.UtcNow)
                if (queue.TryTake(out var action, left)) action();
        }
    }

    public class NSThread : NSObject
    {
        [ThreadStatic] static NSThread current;
        readonly Thread thread;
        static NSThread mainThread;

        NSThread(Thread thread) { this.thread = thread; }

        public static NSThread Current => current ?? (current = new NSThread(Thread.CurrentThread));
        /// <summary>
        /// The first thread to read MainThread, directly or through IsMain or IsMainThread, is
        /// taken as the main thread here. That need not be the process's main thread.
        /// </summary>
        public static NSThread MainThread => mainThread ?? (mainThread = Current);
        public static bool IsMain => Current == MainThread;
        public bool IsMainThread => this == MainThread;

        public string Name
        {
            get => thread.Name;
            set { if (thread.Name == null) thread.Name = value; }
        }

        public static void Start(Action action) => new Thread(() => action()) { IsBackground = true }.Start();
        public static void SleepFor(double seconds) => Thread.Sleep(TimeSpan.FromSeconds(seconds));
    }

    public class NSAutoreleasePool : NSObject
    {
    }

    public class NSNotification : NSObject
    {
        public NSNotification(string name, NSObject obj, NSDictionary userInfo) { Name = name; Object = obj; UserInfo = userInfo; }
        public string Name { get; }
        public NSObject Object { get; }
        public NSDictionary UserInfo { get; }
    }

    /// <summary>Delivers posted notifications to the observers of that name in this process.</summary>
    public class NSNotificationCenter : NSObject
    {
        readonly List<(string name, Action<NSNotification> handler, NSObject token)> observers = new List<(string, Action<NSNotification>, NSObject)>();

        public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter();

        public NSObject AddObserver(NSString aName, Action<NSNotification> notify, NSObject fromObject = null)
        {
            var token = new NSObject();
            // fromObject is ignored here, so posts from any sender reach the handler. A null name
            // matches only posts named null, where Foundation delivers every notification to a
            // nil-name observer.
            lock (observers) observers.Add((aName, notify, token));
            return token;
        }

        public void RemoveObserver(NSObject observer)
        {
            lock (observers) observers.RemoveAll(o => o.token == observer);
        }

        public void PostNotificationName(string aName, NSObject anObject) => Post(new NSNotification(aName, anObject, null));

        public void PostNotificationName(string aName, string anObject) => Post(new NSNotification(aName, anObject == null ? null : new NSString(anObject), null));

        public void PostNotificationName(string aName, NSObject anObject, NSDictionary aUserInfo) => Post(new NSNotification(aName, anObject, aUserInfo));

        void Post(NSNotification n)
        {
            List<Action<NSNotification>> handlers;
            lock (observers) handlers = observers.Where(o => o.name == n.Name).Select(o => o.handler).ToList();
            foreach (var h in handlers) h(n);
        }
    }

    public class NSDistributedNotificationCenter : NSNotificationCenter
    {
        /// <summary>
        /// Its observers are kept apart from those of NSNotificationCenter.DefaultCenter and are
        /// reached only from this process, where the distributed center also delivers across
        /// processes.
        /// </summary>
        public static new NSDistributedNotificationCenter DefaultCenter { get; } = new NSDistributedNotificationCenter();
    }

    public class NSFileAttributes
    {
        public bool? Immutable { get; set; }
        public ulong? Size { get; set; }
        public DateTime? ModificationDate { get; set; }
    }

    /// <summary>
    /// File attributes through System.IO. The macOS immutable flag (uchg) has no counterpart a user may set here; the
    /// nearest is the read-only attribute, which stands for it.
    /// </summary>
    public class NSFileManager : NSObject
    {
        public static NSFileManager DefaultManager { get; } = new NSFileManager();

        public NSFileAttributes GetAttributes(string path)
        {
            var info = new FileInfo(path);
            if (!info.Exists && !Directory.Exists(path)) return null;
            var attrs = File.GetAttributes(path);
            return new NSFileAttributes
            {
                Immutable = attrs.HasFlag(FileAttributes.ReadOnly),
                Size = info.Exists ? (ulong)info.Length : 0,
                ModificationDate = File.GetLastWriteTimeUtc(path),
            };
        }

        public bool SetAttributes(NSFileAttributes attributes, string path)
        {
            if (!File.Exists(path) && !Directory.Exists(path)) return false;
            if (attributes.Immutable.HasValue)
            {
                var attrs = File.GetAttributes(path);
                File.SetAttributes(path, attributes.Immutable.Value ? attrs | FileAttributes.ReadOnly : attrs & ~FileAttributes.ReadOnly);
            }
            if (attributes.ModificationDate.HasValue) File.SetLastWriteTimeUtc(path, attributes.ModificationDate.Value);
            return true;
        }
    }
}

namespace Foundation
{
    public class NSUrl : NSObject
    {
        public NSUrl(string urlString) { Uri = new Uri(urlString); }
        public Uri Uri { get; }
        public string AbsoluteString => Uri.AbsoluteUri;
        public string Path => Uri.LocalPath;
        public static NSUrl FromFilename(string path) => new NSUrl(new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri);
        public override string ToString() => AbsoluteString;
    }
}

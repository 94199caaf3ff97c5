// Stand-in for LogicNP EZShellExtensions (not served): the extension base classes, their attributes and their
// registration, which writes the shell's registry entries for an extension class (HKEY_CLASSES_ROOT handlers,
// the overlay identifiers under HKEY_LOCAL_MACHINE).
using System;
using System.Linq;
using Microsoft.Win32;

namespace LogicNP.EZShellExtensions
{
    /// <summary>A shell class a context menu is registered for: "*" (all files), "Folder", "Drive" or an extension.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TargetExtensionAttribute : Attribute
    {
        public TargetExtensionAttribute(string extension, bool isShellClass)
        {
            Extension = extension;
            IsShellClass = isShellClass;
        }

        public string Extension { get; }
        public bool IsShellClass { get; }
    }

    /// <summary>The registry key name an overlay is registered under (Explorer uses them in name order).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegistryKeyNameAttribute : Attribute
    {
        public RegistryKeyNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>Writes and removes "key\name = {CLSID}" entries for an extension class.</summary>
    internal static class Registration
    {
        internal static void Register(RegistryKey root, string key, Type type)
        {
            using (var k = root.CreateSubKey(key + "\\" + Name(type)))
                k.SetValue(null, type.GUID.ToString("B").ToUpperInvariant());
        }

        internal static void Unregister(RegistryKey root, string key, Type type)
        {
            root.DeleteSubKeyTree(key + "\\" + Name(type), false);
        }

        internal static string[] Targets(Type type)
        {
            return type.GetCustomAttributes(typeof(TargetExtensionAttribute), false)
                .Cast<TargetExtensionAttribute>().Select(t => t.Extension).ToArray();
        }

        private static string Name(Type type)
        {
            var named = (RegistryKeyNameAttribute)Attribute.GetCustomAttribute(type, typeof(RegistryKeyNameAttribute));
            return named?.Name ?? type.FullName;
        }
    }

    /// <summary>Context menu for the items named by TargetExtension.</summary>
    public abstract class ContextMenuExtension
    {
        /// <summary>The selected items; set by the shell before it asks for menu items.</summary>
        public string[] TargetFiles { get; private set; } = new string[0];

        protected virtual bool OnInitialize() => true;
        protected virtual void OnGetMenuItems(GetMenuitemsEventArgs e) { }
        protected virtual bool OnExecuteMenuItem(ExecuteItemEventArgs e) => false;

        public static void RegisterExtension(Type type)
        {
            foreach (var target in Registration.Targets(type))
                Registration.Register(Registry.ClassesRoot, target + "\\shellex\\ContextMenuHandlers", type);
        }

        public static void UnRegisterExtension(Type type)
        {
            foreach (var target in Registration.Targets(type))
                Registration.Unregister(Registry.ClassesRoot, target + "\\shellex\\ContextMenuHandlers", type);
        }
    }

    /// <summary>Context menu for a right-click on a folder's background.</summary>
    public abstract class DirBackgroundContextMenuExtension
    {
        private const string Key = "Directory\\Background\\shellex\\ContextMenuHandlers";

        protected virtual bool OnInitialize() => true;
        protected virtual void OnGetMenuItems(GetMenuitemsEventArgs e) { }
        protected virtual bool OnExecuteMenuItem(ExecuteItemEventArgs e) => false;

        public static void RegisterExtension(Type type) => Registration.Register(Registry.ClassesRoot, Key, type);

        public static void UnRegisterExtension(Type type) => Registration.Unregister(Registry.ClassesRoot, Key, type);
    }

    /// <summary>Icon overlay: the shell asks per item whether to draw it, and which icon.</summary>
    public abstract class OverlayIconExtension
    {
        private const string Key = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\ShellIconOverlayIdentifiers";

        /// <summary>The item the shell asks about; set by the shell before each question.</summary>
        public string TargetFile { get; private set; }

        protected abstract bool OnShouldDisplayOverlayIcon();
        protected abstract bool OnGetOverlayIconFileAndIndex(IconFileAndIndexEventArgs e);

        public static void RegisterExtension(Type type) => Registration.Register(Registry.LocalMachine, Key, type);

        public static void UnRegisterExtension(Type type) => Registration.Unregister(Registry.LocalMachine, Key, type);
    }
}

// Stand-in for SharpShell (not served): the attributes, enums and the Guid helper the shell extensions use.
using System;

namespace SharpShell.Attributes
{
    /// <summary>Kinds of shell item a context menu server is registered for.</summary>
    public enum AssociationType
    {
        AllFiles,
        Directory,
        Drive
    }

    /// <summary>Names the kinds of shell item a server is registered for.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class COMServerAssociationAttribute : Attribute
    {
        public COMServerAssociationAttribute(AssociationType associationType)
        {
            AssociationType = associationType;
        }

        public AssociationType AssociationType { get; }
    }

    /// <summary>Marks a static method (Type, RegistrationType) run after a server is registered.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CustomRegisterFunctionAttribute : Attribute
    {
    }

    /// <summary>Marks a static method (Type, RegistrationType) run before a server is unregistered.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CustomUnregisterFunctionAttribute : Attribute
    {
    }
}

namespace SharpShell.ServerRegistration
{
    /// <summary>Which registry view a server is being registered in.</summary>
    public enum RegistrationType
    {
        OS32Bit,
        OS64Bit
    }
}

namespace SharpShell.Extensions
{
    public static class GuidExtensions
    {
        /// <summary>The registry form of a CLSID: braces and upper case, e.g. {0A1B...}.</summary>
        public static string ToRegistryString(this Guid guid)
        {
            return guid.ToString("B").ToUpperInvariant();
        }
    }
}

namespace SharpShell.Interop
{
    /// <summary>Win32 file attribute flags Explorer passes with an item.</summary>
    [Flags]
    public enum FILE_ATTRIBUTE : uint
    {
        FILE_ATTRIBUTE_DIRECTORY = 0x10,
        FILE_ATTRIBUTE_NORMAL = 0x80
    }
}

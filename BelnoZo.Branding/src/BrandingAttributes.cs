/*
 * Declares assembly-level attributes that each carry one string setting, passed to a shared
 * abstract base that stores it in Value. Code reading them can tell the settings apart by
 * attribute type and get each string through the base.
 */
using System;

namespace BelnoZo.Branding
{
    /// <summary>
    /// Limiting the target to assemblies keeps the attribute off types and members, and by default
    /// it may appear only once per assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AppWndHandleAttribute : BrandAttribute
    {
        public AppWndHandleAttribute(string v) : base(v) { }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class AppExenameAttribute : BrandAttribute
    {
        public AppExenameAttribute(string v) : base(v) { }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class BrandingIDAttribute : BrandAttribute
    {
        public BrandingIDAttribute(string v) : base(v) { }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class BrandColorAttribute : BrandAttribute
    {
        public BrandColorAttribute(string v) : base(v) { }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class ServerHostnameAttribute : BrandAttribute
    {
        public ServerHostnameAttribute(string v) : base(v) { }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class WebAppNameAttribute : BrandAttribute
    {
        public WebAppNameAttribute(string v) : base(v) { }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class SSLTunnelExeNameAttribute : BrandAttribute
    {
        public SSLTunnelExeNameAttribute(string v) : base(v) { }
    }

    /// <summary>
    /// Being abstract, it cannot be applied directly; only the derived attributes are placed on an
    /// assembly.
    /// </summary>
    public abstract class BrandAttribute : Attribute
    {
        /// <summary>
        /// The private setter fixes the value at construction, so it is read-only afterward.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// With no argument the value becomes an empty string rather than null.
        /// </summary>
        public BrandAttribute() : this("") { }

        /// <summary>
        /// The value is stored as given, with no check for null or empty.
        /// </summary>
        public BrandAttribute(string value)
        {
            this.Value = value;
        }
    }
}

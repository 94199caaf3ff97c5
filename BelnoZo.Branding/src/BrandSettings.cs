using System;
using System.Collections.Generic;
using DaldeNor;
using Dornevio.Brand.Generic;
using System.Diagnostics.CodeAnalysis;

namespace BelnoZo.Branding
{
    [ExcludeFromCodeCoverage]
    public static class BrandSettings
    {
        /// <summary>
        /// Static constructor. Used to initialize the Settings object only once.
        /// </summary>
        static BrandSettings()
        {
            // The runtime runs this once, before the first member is used. If Initialize throws,
            // every later access to this class throws TypeInitializationException.
            Singleton<Settings>.Instance.Initialize();
        }

        /// <summary>
        /// Gets the application name 
        /// </summary>
        public static string AppName
        {
            // Every property reads the configuration on each call and keeps no copy here.
            get { return Singleton<Settings>.Instance.Config.general.appname; }
        }
        /// <summary>
        /// Gets the application bundle name 
        /// </summary>
        public static string AppBundleName
        {
            // The bundle name always equals AppName.
            get { return AppName; }
        }
        /// <summary>
        /// Gets the application display name
        /// </summary>
        public static string AppDisplayName
        {
            get { return Singleton<Settings>.Instance.Config.general.displayname; }
        }
        /// <summary>
        /// Gets the application executable name 
        /// </summary>
        public static string AppExeName
        {
            get { return Singleton<Settings>.Instance.Config.client.appexename; }
        }
        /// <summary>
        /// Gets the application shell extension display name 
        /// </summary>
        public static string AppShellExtDisplayName
        {
            // The shell extension shows the same name as the application display name.
            get { return AppDisplayName; }
        }
        /// <summary>
        /// Gets the application window handle name 
        /// </summary>
        public static string AppWndHandle
        {
            get { return Singleton<Settings>.Instance.Config.client.services.shell.handlename; }
        }
        /// <summary>
        /// Gets the application brand color 
        /// </summary>
        public static string BrandColor
        {
            get { return Singleton<Settings>.Instance.Config.theme.brandcolor; }
        }
        /// <summary>
        /// Gets the brand ID value 
        /// </summary>
        public static string BrandingID
        {
            get { return Singleton<Settings>.Instance.Config.general.id; }
        }
        /// <summary>
        /// Gets the computer policy registry path value 
        /// </summary>
        public static string PolicyRegPath
        {
            // The policy registry path is the display name, so changing the display name also
            // moves where policy is read from.
            get { return AppDisplayName; }
        }
        /// <summary>
        /// Gets the server hostname 
        /// </summary>
        public static string ServerHostname
        {
            get { return Singleton<Settings>.Instance.Config.client.serverhostname; }
        }
        /// <summary>
        /// Gets the ssl tunnel executable name 
        /// </summary>
        public static string SSLTunnelExeName
        {
            get { return Singleton<Settings>.Instance.Config.client.services.stunnel.stunnelname; }
        }
        /// <summary>
        /// Gets the vendor name 
        /// </summary>
        public static string Vendor
        {
            get { return Singleton<Settings>.Instance.Config.general.vendor; }
        }
        /// <summary>
        /// Gets the web application name 
        /// </summary>
        public static string WebAppName
        {
            get { return Singleton<Settings>.Instance.Config.general.webappname; }
        }

        public static List<Country> Countries
        {
            // Each read parses the countries string again and returns a new list, so changes a
            // caller makes to the list never reach other callers or the configuration.
            get { return new Countries(Singleton<Settings>.Instance.Config.client.CountriesString()).CountryData; }
        }
    }

    public class Country
    {
        public string CountryName { get; private set; }
        public readonly string HostName;

        public Country(string countryName, string hostname)
        {
            CountryName = countryName;
            HostName = hostname;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var c = obj as Country;
            if (c == null)
            {
                return false;
            }

            // Two countries are equal when their names match. The host name is ignored, so the
            // same name with different hosts counts as a duplicate in sets and lookups.
            return (c.CountryName == CountryName);
        }

        public override int GetHashCode()
        {
            // The hash uses only the name so it agrees with Equals. A country with a null name
            // cannot be hashed.
            return CountryName.GetHashCode();
        }
    }
}

/*
 * Reads the user's chosen UI language from the current user's registry, falling back to "en-US",
 * and uses it to pick a resource set for context-menu texts and one icon. Language reads the
 * registry once and caches the result. ResourceManager builds a CultureInfo from that language on
 * every access. On first use it tries a language-specific resource base name and falls back to the
 * neutral one. getString and the named properties all go through ResourceManager, so each lookup
 * refreshes the shared resourceCulture field before it is passed to GetString or GetObject.
 */
using System;
using System.Globalization;
using System.Resources;
using Microsoft.Win32;
using BelnoZo.Branding;

namespace ShellExtension.ContextMenu.Properties
{
    /// <summary>
    /// All members used here are static and share the cached fields below, so the choice of
    /// language and resources holds for the whole process.
    /// </summary>
    public class LocalizedStrings
    {
        //Memberstring
        private static System.Resources.ResourceManager objResourceMan;
        /// <summary>
        /// Rebuilt from Language on each ResourceManager access, so it is never null after the
        /// first access.
        /// </summary>
        private static System.Globalization.CultureInfo resourceCulture;

        //Contsructor
        internal LocalizedStrings()
        {

        }

        //Properties

       private static string strLanguage = null; 
       /// <summary>
       /// Only the first call reads the registry; strLanguage keeps that result, so a later change
       /// to the Language value is not picked up by further calls.
       /// </summary>
       public static string Language
       {
           get
           {
               // A cached non-empty value skips the registry read, and that includes a cached
               // "en-US" default.
               if (!string.IsNullOrEmpty(strLanguage))
               {
                   return strLanguage;
               }

               //delare the string
               string strLanguageReg = null;

               //set with the current language from registry
               if (string.IsNullOrEmpty(strLanguageReg))
               {
                   try
                   {
                       // The key is Software\ followed by the branding display name, with any
                       // non-breaking space (char 160) replaced by an ordinary space. If the key
                       // is missing, OpenSubKey returns null and the GetValue call throws. A value
                       // that is not a string makes the cast throw.
                       strLanguageReg = (string)Microsoft.Win32.Registry.CurrentUser.OpenSubKey(String.Format(@"Software\{0}", BrandSettings.AppDisplayName.Replace(Convert.ToChar(160), ' '))).GetValue("Language");
                   }
                   catch (Exception ex)
                   {
                       // Every failure above ends up here, which leads to the default below.
                       strLanguageReg = null;
                   }
               }

               //set the default language if no other language was found
               if (string.IsNullOrEmpty(strLanguageReg))
               {
                   // Used both when the value is absent and when it is an empty string; the
                   // default is then cached like a registry value.
                   strLanguageReg = "en-US";
               }

               //set the current language
               strLanguage = strLanguageReg;

               //return the result
               return strLanguageReg;
           }
       }

        /// <summary>
        /// Only while objResourceMan is null does it choose a base name. For Language "de-DE" it
        /// first tries ShellExtension.ContextMenu.Properties.Resources_de-DE and probes it with
        /// GetString("Invite"). If that lookup throws, typically MissingManifestResourceException
        /// when no such resources are embedded, it uses the neutral Resources base name instead.
        /// </summary>
        private static System.Resources.ResourceManager ResourceManager
        {
            // A registry name that the CultureInfo constructor does not recognise throws
            // CultureNotFoundException to the caller, since that constructor is outside the try.
            get
            {
                //Create the new Culture
                resourceCulture = new CultureInfo(Language);

                //set the resource manager
                if ((object.ReferenceEquals(objResourceMan, null)) || (object.ReferenceEquals(resourceCulture, null)))
                {
                    //create the localized resource manager
                    System.Resources.ResourceManager locResource = null;

                    //use the resource manager
                    try
                    {
                        //test if the localized resource is there -> localized files always has a underscore
                        locResource = new System.Resources.ResourceManager("ShellExtension.ContextMenu.Properties.Resources_" + Language, typeof(ShellExtension.ContextMenu.Properties.LocalizedStrings).Assembly);
                        //test the manager
                        string dummy = locResource.GetString("Invite", resourceCulture);

                    }
                    catch
                    {
                        //no file found -> use the default file
                        locResource = new System.Resources.ResourceManager("ShellExtension.ContextMenu.Properties.Resources", typeof(ShellExtension.ContextMenu.Properties.LocalizedStrings).Assembly);
                    }

                    //finally set the resource manager
                    objResourceMan = locResource;                        
                }
                // Once chosen, the same manager is returned on every later access; only
                // resourceCulture is refreshed.
                return objResourceMan;
            }
        }

        /// <summary>
        /// Generic lookup by key. C# evaluates ResourceManager before the resourceCulture argument,
        /// so the culture passed is the one just built from Language. It returns null for a key the
        /// chosen resources lack.
        /// </summary>
        public static string getString(string pKey)
        {
            return ResourceManager.GetString(pKey, resourceCulture);
        }

        //Menustrings
        internal static string AddFileserver
        {
            get
            {
                // Each menu property reads one string under a key equal to its own name through
                // the shared manager; the HelpString entries are looked up the same way.
                return ResourceManager.GetString("AddFileserver", resourceCulture);
            }
        }

        internal static string AddFileserverHelpString
        {
            get
            {
                return ResourceManager.GetString("AddFileserverHelpString", resourceCulture);
            }
        }

        internal static string Connect
        {
            get
            {
                return ResourceManager.GetString("Connect", resourceCulture);
            }
        }

        internal static string ConnectHelpString
        {
            get
            {
                return ResourceManager.GetString("ConnectHelpString", resourceCulture);
            }
        }

        internal static string Disconnect
        {
            get
            {
                return ResourceManager.GetString("Disconnect", resourceCulture);
            }
        }

        internal static string DisconnectHelpString
        {
            get
            {
                return ResourceManager.GetString("DisconnectHelpString", resourceCulture);
            }
        }

        internal static string GetLink
        {
            get
            {
                return ResourceManager.GetString("GetLink", resourceCulture);
            }
        }

        internal static string GetLinkHelpString
        {
            get
            {
                return ResourceManager.GetString("GetLinkHelpString", resourceCulture);
            }
        }

        internal static string Invite
        {
            get
            {
                // Invite is also the key ResourceManager probes to decide whether
                // language-specific resources exist, so a Resources_ file without it is passed
                // over for the neutral one.
                return ResourceManager.GetString("Invite", resourceCulture);
            }
        }

        internal static string InviteHelpString
        {
            get
            {
                return ResourceManager.GetString("InviteHelpString", resourceCulture);
            }
        }

        internal static string DorneVioTools
        {
            get
            {
                return ResourceManager.GetString("DorneVioTools", resourceCulture);
            }
        }

        internal static string DorneVioToolsHelpString
        {
            get
            {
                return ResourceManager.GetString("DorneVioToolsHelpString", resourceCulture);
            }
        }

        internal static string OpenDashboard
        {
            get
            {
                return ResourceManager.GetString("OpenDashboard", resourceCulture);
            }
        }

        internal static string OpenDashboardHelpString
        {
            get
            {
                return ResourceManager.GetString("OpenDashboardHelpString", resourceCulture);
            }
        }

        internal static string SendPrideRia
        {
            get
            {
                return ResourceManager.GetString("SendPrideRia", resourceCulture);
            }
        }

        internal static string SendPrideRiaHelpString
        {
            get
            {
                return ResourceManager.GetString("SendPrideRiaHelpString", resourceCulture);
            }
        }

        internal static string SendFolderLink
        {
            get
            {
                return ResourceManager.GetString("SendFolderLink", resourceCulture);
            }
        }

        internal static string SendFolderLinkHelpString
        {
            get
            {
                return ResourceManager.GetString("SendFolderLinkHelpString", resourceCulture);
            }
        }

        internal static string ShareWithClient
        {
            get
            {
                return ResourceManager.GetString("ShareWithClient", resourceCulture);
            }
        }

        internal static string ShareWithClientHelpString
        {
            get
            {
                return ResourceManager.GetString("ShareWithClientHelpString", resourceCulture);
            }
        }

        internal static string SyncNow
        {
            get
            {
                return ResourceManager.GetString("SyncNow", resourceCulture);
            }
        }

        internal static string SyncNowHelpString
        {
            get
            {
                return ResourceManager.GetString("SyncNowHelpString", resourceCulture);
            }
        }

        internal static System.Drawing.Icon Team
        {
            get
            {
                // GetObject returns the stored object, cast here to Icon. A missing entry gives
                // null, and an entry of another type makes the cast throw InvalidCastException.
                return ((System.Drawing.Icon)(ResourceManager.GetObject("Team", resourceCulture)));
            }
        }

        internal static string Upgrade
        {
            get
            {
                return ResourceManager.GetString("Upgrade", resourceCulture);
            }
        }

        internal static string UpgradeHelpString
        {
            get
            {
                // Like the other getters, this returns null rather than the key text when the
                // chosen resource set has no such entry.
                return ResourceManager.GetString("UpgradeHelpString", resourceCulture);
            }
        }
          
    }
}

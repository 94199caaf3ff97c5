/*
 * Returns localized UI text for a GUIMessageCode from the project's resources. When the current
 * thread's culture differs from Settings.Language, it switches the culture first.
 */
using System;
using System.Text;
using System.Resources;
using System.Threading;
using BelnoZo.Branding.Properties;

namespace BelnoZo.ShellExt
{
    class Localizer
    {
        static ResourceManager _objLocalizer;


        public static String GetText(GUIMessageCode objCode)
        {
            if (Settings.Language != Thread.CurrentThread.CurrentCulture.Name)
            {
                setCulture(Settings.Language);
            }

            if (_objLocalizer == null)
            {
                _objLocalizer = new ResourceManager(typeof(BelnoZo.ShellExt.Properties.Resources));
            }
            // The key is the enum member name, so GUIMessageCode.SyncNow looks up "SyncNow"; a
            // missing key gives empty text, never null.
            String strText = _objLocalizer.GetString(objCode.ToString());

            if (strText == null)
                strText = "";

            return strText;
        }

        public static void setCulture(String pCulture)
        {
            try
            {
                // An invalid culture name throws here and is swallowed, leaving the thread's
                // cultures as they were.
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(pCulture);
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(pCulture);
            }
            catch (Exception) { }
        }


    }

}

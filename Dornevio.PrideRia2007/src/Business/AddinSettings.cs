/*
 * Loads and saves the add-in's options as one XML file with an element per OptionsModel property,
 * except the password. A missing file, or one that fails to load, is logged and read as an empty
 * Options element, so every property takes its default. Save rewrites the whole file and creates
 * its folder first. Load reads back what Save writes, including the enum, which is stored by name.
 */
using System;
using System.IO;
using System.Xml.Linq;
using BelnoZo.Branding.Properties;
using Dornevio.OfficeAddin.WPFPresentation;

namespace Dornevio.OfficeAddin.Business
{
    /// <summary>
    /// The add-in's options (replace rule, destination, link settings), kept per user in an XML file under the
    /// application data folder. The link password is never stored.
    /// </summary>
    public static class AddinSettings
    {
        /// <summary>
        /// Uses the folder name Dornevio when the brand gives no application name. It is a public
        /// field that is not readonly, so it can be changed before Load or Save.
        /// </summary>
        public static string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Branding.AppName ?? "Dornevio", "OfficeAddin.xml");

        /// <summary>The stored options, or the defaults where the file or a value is missing or unreadable.</summary>
        public static OptionsModel Load()
        {
            XElement x = null;
            try
            {
                if (File.Exists(FilePath))
                    x = XElement.Load(FilePath);
            }
            catch (Exception e)
            {
                log4net.LogManager.GetLogger(typeof(AddinSettings)).Error("Unable to read the add-in options", e);
            }
            // With no file, x is an empty element: each lookup below finds nothing, the nullable
            // cast gives null and the default after ?? applies. For example, MinFileSize becomes 5
            // and ExpiryDays becomes 14.
            x = x ?? new XElement("Options");
            OptionsModel model = new OptionsModel();
            // A missing element gives a null string, which Enum.TryParse rejects, so the rule
            // falls back to AlwaysAsk.
            model.Option = Enum.TryParse((string)x.Element("Option"), out ReplaceOption option) ? option : ReplaceOption.AlwaysAsk;
            model.MinFileSize = (int?)x.Element("MinFileSize") ?? 5;
            model.FileServerName = (string)x.Element("FileServerName") ?? "";
            model.FileServerLabel = (string)x.Element("FileServerLabel") ?? "";
            model.DestinationFolderPath = (string)x.Element("DestinationFolderPath") ?? "";
            model.IsNotifiedOnAccess = (bool?)x.Element("IsNotifiedOnAccess") ?? false;
            model.IsLinkExpires = (bool?)x.Element("IsLinkExpires") ?? true;
            model.ExpiryDays = (int?)x.Element("ExpiryDays") ?? 14;
            model.IsRestrictNumberOfDownloads = (bool?)x.Element("IsRestrictNumberOfDownloads") ?? false;
            model.MaxDownloadsAllowed = (int?)x.Element("MaxDownloadsAllowed") ?? 10;
            model.IsPasswordProtected = (bool?)x.Element("IsPasswordProtected") ?? false;
            model.IsAskSettingsAlways = (bool?)x.Element("IsAskSettingsAlways") ?? true;
            // The password is never read from the file, because Save writes none. It is left empty
            // for the caller to ask for.
            model.Password = "";
            return model;
        }

        public static void Save(OptionsModel model)
        {
            XElement x = new XElement("Options",
                new XElement("Option", model.Option),
                new XElement("MinFileSize", model.MinFileSize),
                new XElement("FileServerName", model.FileServerName ?? ""),
                new XElement("FileServerLabel", model.FileServerLabel ?? ""),
                new XElement("DestinationFolderPath", model.DestinationFolderPath ?? ""),
                new XElement("IsNotifiedOnAccess", model.IsNotifiedOnAccess),
                new XElement("IsLinkExpires", model.IsLinkExpires),
                new XElement("ExpiryDays", model.ExpiryDays),
                new XElement("IsRestrictNumberOfDownloads", model.IsRestrictNumberOfDownloads),
                new XElement("MaxDownloadsAllowed", model.MaxDownloadsAllowed),
                new XElement("IsPasswordProtected", model.IsPasswordProtected),
                new XElement("IsAskSettingsAlways", model.IsAskSettingsAlways));
            // The application-data subfolder may not exist yet. CreateDirectory does nothing when
            // it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            x.Save(FilePath);
        }
    }
}

/*
 * Mutable settings shared between the link options controller and its dialog:
 * PrideRiaOptionsController fills one instance and PrideRiaOptionsView edits it in place. Neither
 * of those classes reads or writes Option or MinFileSize.
 */
using Dornevio.DashboardApi;
using System.Collections.Generic;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    public enum ReplaceOption { Always, Never, ForSize, AlwaysAsk };

    public class OptionsModel
    {
        public List<Fileserver> Fileservers { get; set; }
        public ReplaceOption Option { get; set; }
        public int MinFileSize { get; set; }

        /// <summary>
        /// FileServerName is matched against Fileserver.Name when the destination is checked.
        /// FileServerLabel is only displayed, as the label, a backslash and then
        /// DestinationFolderPath.
        /// </summary>
        public string FileServerName { get; set; }
        public string FileServerLabel { get; set; }
        public string DestinationFolderPath { get; set; }

        public bool IsNotifiedOnAccess { get; set; }
        public bool IsLinkExpires { get; set; }
        /// <summary>
        /// ExpiryDays and MaxDownloadsAllowed keep their numbers even while the matching flag is
        /// off; the dialog only disables their inputs.
        /// </summary>
        public int ExpiryDays { get; set; }
        public bool IsRestrictNumberOfDownloads { get; set; }
        public int MaxDownloadsAllowed { get; set; }
        public bool IsPasswordProtected { get; set; }
        /// <summary>
        /// Never set by PrideRiaOptionsView; it comes from the password prompt through other
        /// callers.
        /// </summary>
        public string Password { get; set; }

        public bool IsAskSettingsAlways { get; set; }
    }
}

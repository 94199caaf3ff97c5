using DeltaSync.DornevioFile;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;

namespace DeltaSync
{
    /// <summary>
    /// Configurations which determine if an BraberiaFile must go thru a DeltaSync process before migration.
    /// </summary>
    public class RSyncConfiguration : IRSyncConfiguration
    {
        /// <summary>
        /// The IFileSystem instance.
        /// </summary>
        private readonly IFileSystem _FileSystem;

        /// <summary>
        /// Is this the default RSyncConfiguration?
        /// </summary>
        public bool IsDefault { get; private set; } = false;

        /// <summary>
        /// Flag to enable/disable RSync.
        /// </summary>
        public bool IsRsyncEnabled { get; set; } = true;

        /// <summary>
        /// The minimum size of the target file for it to go thru an RSync (including signature, delta and chunking).
        /// </summary>
        public long MinFileSize { get; set; } = 0;

        /// <summary>
        /// The maximum size a signature or delta may have to be sent at once; anything bigger is sent in chunks.
        /// </summary>
        public int TransitionChunkSize { get; set; } = 10000000;

        /// <summary>
        /// The max percentage the delta can be in regards to the new file size.
        /// </summary>
        public double MaxDeltaChangePercentage { get; set; }

        /// <summary>
        /// The max percentage the size of the file can be changed in regards to the old file size.
        /// </summary>
        public double MaxFileChangePercentage { get; set; }

        /// <summary>
        /// List of file extensions on which RSync can be applied.
        /// </summary>
        public List<string> FileExtensionInclusions { get; set; } = new List<string>();

        public RSyncConfiguration()
        {
            this._FileSystem = new FileSystem();

            CreateInclusionList();
        }

        /// <summary>
        /// Fills the FileExtensionInclusions list with default file types that are supported in DeltaSync.
        /// </summary>
        public void CreateInclusionList()
        {
            // Entries are stored with a leading dot and in upper case, but matching ignores both.
            // Duplicate entries do no harm, since the first match returns.
            FileExtensionInclusions = new List<string>
            {
                ".1ST",
                ".602",
                "._DOC",
                "._DOCX",
                ".ABW",
                ".ACT",
                ".ADOC",
                ".AIM",
                ".ANS",
                ".APKG",
                ".APT",
                ".ASC",
                ".ASC",
                ".ASCII",
                ".ASE",
                ".ATY",
                ".AWP",
                ".AWT",
                ".AWW",
                ".BAD",
                ".BBS",
                ".BDP",
                ".BDR",
                ".BEAN",
                ".BIB",
                ".BIB",
                ".BIBTEX",
                ".BML",
                ".BNA",
                ".BOC",
                ".BRX",
                ".BTD",
                ".BZABW",
                ".CALCA",
                ".CHARSET",
                ".CHART",
                ".CHORD",
                ".CNM",
                ".COD",
                ".CRWL",
                ".CWS",
                ".CYI",
                ".DCA",
                ".DFTI",
                ".DGS",
                ".DIZ",
                ".DNE",
                ".DOC",
                ".DOC",
                ".DOCM",
                ".DOCX",
                ".DOCXML",
                ".DOCZ",
                ".DOX",
                ".DROPBOX",
                ".DSC",
                ".DVI",
                ".DWD",
                ".DX",
                ".DXB",
                ".DXP",
                ".EIO",
                ".EIT",
                ".EMF",
                ".EML",
                ".EMLX",
                ".EMULECOLLECTION",
                ".EPP",
                ".ERR",
                ".ERR",
                ".ETF",
                ".ETX",
                ".EUC",
                ".FADEIN.TEMPLATE",
                ".FAQ",
                ".FBL",
                ".FCF",
                ".FDF",
                ".FDR",
                ".FDS",
                ".FDT",
                ".FDX",
                ".FDXT",
                ".FFT",
                ".FGS",
                ".FLR",
                ".FODT",
                ".FOUNTAIN",
                ".FPT",
                ".FRT",
                ".FWD",
                ".FWDN",
                ".GMD",
                ".GPD",
                ".GPN",
                ".GSD",
                ".GTHR",
                ".GV",
                ".HBK",
                ".HHT",
                ".HS",
                ".HWP",
                ".HWP",
                ".HZ",
                ".IDX",
                ".IIL",
                ".IPF",
                ".IPSPOT",
                ".JARVIS",
                ".JIS",
                ".JNP",
                ".JOE",
                ".JP1",
                ".JRTF",
                ".JTD",
                ".KES",
                ".KLG",
                ".KLG",
                ".KNT",
                ".KON",
                ".KWD",
                ".LATEX",
                ".LBT",
                ".LIS",
                ".LNT",
                ".LOG",
                ".LP2",
                ".LST",
                ".LST",
                ".LTR",
                ".LTX",
                ".LUE",
                ".LUF",
                ".LWP",
                ".LXFML",
                ".LYT",
                ".LYX",
                ".MAN",
                ".MBOX",
                ".MCW",
                ".MD5.TXT",
                ".ME",
                ".MELL",
                ".MELLEL",
                ".MIN",
                ".MNT",
                ".MSG",
                ".MW",
                ".MWD",
                ".MWP",
                ".NB",
                ".NDOC",
                ".NFO",
                ".NGLOSS",
                ".NJX",
                ".NOTE",
                ".NOTES",
                ".NOW",
                ".NWCTXT",
                ".NWM",
                ".NWP",
                ".OCR",
                ".ODIF",
                ".ODM",
                ".ODO",
                ".ODT",
                ".OFL",
                ".OPEICO",
                ".OPENBSD",
                ".ORT",
                ".OTT",
                ".P7S",
                ".PAGES",
                ".PAGESTEF",
                ".PDPCMD",
                ".PFX",
                ".PJT",
                ".PLAIN",
                ".PLANTUML",
                ".PMO",
                ".PRT",
                ".PRT",
                ".PSW",
                ".PU",
                ".PVJ",
                ".PVM",
                ".PWD",
                ".PWDP",
                ".PWDPL",
                ".PWI",
                ".PWR",
                ".QDL",
                ".QPF",
                ".RAD",
                ".README",
                ".RFT",
                ".RIS",
                ".RPT",
                ".RST",
                ".RTD",
                ".RTF",
                ".RTFD",
                ".RTX",
                ".RUN",
                ".RVF",
                ".RZK",
                ".RZN",
                ".SAF",
                ".SAFETEXT",
                ".SAM",
                ".SAM",
                ".SAVE",
                ".SCC",
                ".SCM",
                ".SCRIV",
                ".SCRIVX",
                ".SCT",
                ".SCW",
                ".SDM",
                ".SDOC",
                ".SDW",
                ".SE",
                ".SESSION",
                ".SGM",
                ".SIG",
                ".SKCARD",
                ".SLA",
                ".SLA.GZ",
                ".SMF",
                ".SMS",
                ".SSA",
                ".STORY",
                ".STRINGS",
                ".STW",
                ".STY",
                ".SUBLIMEPROJECT",
                ".SUBLIMEWORKSPACE",
                ".SXG",
                ".SXW",
                ".TAB",
                ".TAB",
                ".TDF",
                ".TDF",
                ".TEMPLATE",
                ".TEX",
                ".TEXT",
                ".TEXTCLIPPING",
                ".THP",
                ".TLB",
                ".TM",
                ".TMD",
                ".TMDX",
                ".TMV",
                ".TMVX",
                ".TPC",
                ".TRELBY",
                ".TVJ",
                ".TXT",
                ".U3I",
                ".UNAUTH",
                ".UNX",
                ".UOF",
                ".UOT",
                ".UPD",
                ".UTF8",
                ".UTXT",
                ".VCT",
                ".VNT",
                ".VW",
                ".WBK",
                ".WEBDOC",
                ".WN",
                ".WP",
                ".WP4",
                ".WP5",
                ".WP6",
                ".WP7",
                ".WPA",
                ".WPD",
                ".WPD",
                ".WPD",
                ".WPL",
                ".WPS",
                ".WPS",
                ".WPT",
                ".WPT",
                ".WPW",
                ".WRI",
                ".WSD",
                ".WTT",
                ".WTX",
                ".XBDOC",
                ".XBPLATE",
                ".XDL",
                ".XDL",
                ".XWP",
                ".XWP",
                ".XWP",
                ".XY",
                ".XY3",
                ".XYP",
                ".XYW",
                ".ZABW",
                ".ZRTF",
                ".ZW",
                ".AEP",
                ".APNX",
                ".AVA",
                ".AZW",
                ".AZW1",
                ".AZW3",
                ".AZW4",
                ".BKK",
                ".BPNUEB",
                ".CBC",
                ".CEB",
                ".CEBX",
                ".DNL",
                ".EA",
                ".EAL",
                ".EBK",
                ".EDN",
                ".EPUB",
                ".ETD",
                ".FB2",
                ".FKB",
                ".HAN",
                ".HTML0",
                ".HTMLZ",
                ".HTXT",
                ".HTZ4",
                ".HTZ5",
                ".IBOOKS",
                ".KFX",
                ".KOOB",
                ".LIT",
                ".LRF",
                ".LRS",
                ".LRX",
                ".MART",
                ".MBP",
                ".MOBI",
                ".NCX",
                ".NVA",
                ".OEB",
                ".OEBZIP",
                ".OPF",
                ".ORB",
                ".PEF",
                ".PHL",
                ".PML",
                ".PMLZ",
                ".POBI",
                ".PRC",
                ".QMK",
                ".RZB",
                ".RZS",
                ".SNB",
                ".TCR",
                ".TK3",
                ".TPZ",
                ".TR",
                ".TR3",
                ".VBK",
                ".WEBZ",
                ".YBK",
                ".DOC",
                ".DOCX",
                ".LOG",
                ".MSG",
                ".ODT",
                ".PAGES",
                ".RTF",
                ".TEX",
                ".TXT",
                ".WPD",
                ".WPS"
            };
        }

        /// <summary>
        /// Constructor for FileSystem instance replacement (for testing).
        /// </summary>
        /// <param name="fileSystem">The IFileSystem instance.</param>
        public RSyncConfiguration(IFileSystem fileSystem)
        {
            // Only extension lookup goes through this IFileSystem. No file is opened here.
            this._FileSystem = fileSystem;

            CreateInclusionList();
        }

        /// <summary>
        /// Checks the BraberiaFile and the size of the file we are planning to replace (old file size) on the target,
        /// to determine whether we can apply the RSync or not.
        /// </summary>
        /// <param name="file">The BraberiaFile instance from Dornevio core.</param>
        /// <param name="oldFileSize">The size of the file we are planning to replace (old file size).</param>
        /// <returns>TRUE if we need to apply RSync, FALSE if we need to follow the standard migration process.</returns>
        public bool RequiresRsync(BraberiaFile file, long oldFileSize)
        {
            return RequiresRsync(file.GetPath(), file.Lenght, oldFileSize);
        }

        /// <summary>
        /// Checks the file path, the new file size and the size of the file we are planning to replace (old file size)
        /// to determine whether we can apply the RSync or not.
        /// </summary>
        /// <param name="filePath">The path of the new file.</param>
        /// <param name="newFileSize">The size of the braberia_file_migration_data (or not, during testing)</param>
        /// <param name="oldFileSize">The size of the file we are planning to replace (old file size)</param>
        /// <returns>TRUE if we need to apply RSync, FALSE if we need to follow the standard migration process.</returns>
        public bool RequiresRsync(string filePath, long newFileSize, long oldFileSize)
        {
            // The checks run cheapest first and return false as soon as one fails. The extension
            // scan runs last.
            if (this.IsRsyncEnabled == false)
                return false;

            // A MinFileSize of 0 turns off the minimum-size check.
            if (this.MinFileSize != 0 && newFileSize < this.MinFileSize)
                return false;

            // The size change is measured against the larger of the two sizes, so it is always
            // between 0 and 1. Example: old 1000, new 800 gives 200 / 1000 = 0.2.
            var larger = Math.Max(oldFileSize, newFileSize);
            var difference = Math.Abs(oldFileSize - newFileSize);

            // If both sizes are 0, this is 0/0, which gives NaN. NaN > x is false, so the
            // percentage check passes.
            double differencePercentage = (double)difference / larger;

            // MaxFileChangePercentage is compared as a fraction between 0 and 1, not as 0 to 100.
            // Its default of 0 rejects any change in size at all.
            if (differencePercentage > this.MaxFileChangePercentage)
                return false;

            var extension = this._FileSystem.Path.GetExtension(filePath);

            foreach (var fileExtension in FileExtensionInclusions)
            {
                // The comparison ignores leading dots and letter case, so ".docx" matches ".DOCX".
                // A path with no extension gives an empty string, and no entry matches it.
                var tfileExtension = fileExtension.TrimStart(new char[] { '.' });
                var tfileExtension2 = extension.TrimStart(new char[] { '.' });

                // ToLower uses the current culture, so the result can differ under a culture with
                // its own casing rules, such as Turkish.
                if (tfileExtension.ToLower() == tfileExtension2.ToLower())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the size of the file we are planning to replace (old file size) and the BraberiaFileDelta instance,
        /// to determine whether we can apply the delta or not.
        /// </summary>
        /// <param name="fileSize">The size of our old file.</param>
        /// <param name="delta">The BraberiaFileDelta instance from Dornevio DeltaSync core.</param>
        /// <returns>TRUE if we need to apply the delta, FALSE if we need to use chunks.</returns>
        public bool RequiresRsync(long fileSize, BraberiaFileDelta delta)
        {
            if (this.IsRsyncEnabled == false)
                return false;

            // no need to apply delta because there are no changes
            if (delta.Size == 0)
                return false;

            // The delta size is divided by the old file size. Example: a 300-byte delta on a
            // 1000-byte file gives 0.3. A fileSize of 0 gives Infinity, so this returns false
            // unless the limit is itself Infinity.
            double differencePercentage = (double)delta.Size / fileSize;
            // The default MaxDeltaChangePercentage of 0 rejects every non-empty delta until a
            // limit is set.
            if (differencePercentage > this.MaxDeltaChangePercentage)
                return false;

            return true;
        }

        /// <summary>
        /// Checks whether the BraberiaFileSignature size is bigger than TransitionChunkSize.
        /// We need to check this to know whether we can send the whole signature at once (TransitionChunkSize is bigger), or
        /// we need to create the zip, divide it in chunks from TransitionChunkSize and send that.
        /// </summary>
        /// <param name="signature">The BraberiaFileSignature instance we want to transition.</param>
        /// <returns>TRUE if signature.Size > TransitionChunkSize, otherwise FALSE.</returns>
        public bool NeedsChunking(BraberiaFileSignature signature)
        {
            // Returns true only when the size is strictly greater. A signature of exactly
            // TransitionChunkSize bytes is sent in one piece.
            return signature.Size > this.TransitionChunkSize;
        }

        /// <summary>
        /// Checks whether the BraberiaFileDelta size is bigger than TransitionChunkSize.
        /// We need to check this to know whether we can send the whole delta at once (TransitionChunkSize is bigger), or
        /// we need to create the zip, divide it in chunks from TransitionChunkSize and send that.
        /// </summary>
        /// <param name="delta">The BraberiaFileDelta instance we want to transition.</param>
        /// <returns>TRUE if delta.Size > TransitionChunkSize, otherwise FALSE.</returns>
        public bool NeedsChunking(BraberiaFileDelta delta)
        {
            return delta.Size > this.TransitionChunkSize;
        }

        /// <summary>
        /// Creates the default RSyncConfiguration instance.
        /// </summary>
        /// <returns>The default RSyncConfiguration.</returns>
        public static RSyncConfiguration GetDefault()
        {
            // IsDefault can only be set here, because its setter is private.
            return new RSyncConfiguration() { IsDefault = true };
        }
    }
}

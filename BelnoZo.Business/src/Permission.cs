/*
 * Wraps a string dictionary holding one account's permission on one workspace path, with typed
 * properties that parse the stored text on every read and write its string form back on set.
 * AccessType, the four Allow flags and Status catch any exception while reading, report it as
 * handled along with the raw stored text, and return a fixed default instead. The path is kept
 * twice, as raw text under Path and as a rootless path object that answers RelativePath and
 * PathKey. ToEntity and Equals both read through these getters, so the same defaults and reports
 * apply there.
 */
using System;
using System.Collections.Generic;
using ErrorHandling;
using IO.Path;
using LogCode = ErrorHandling.LogCode;

namespace BelnoZo.Business
{
    public class Permission : Utilities.Business
    {
        /// <summary>
        /// Parsed form of the Path entry, assigned only by the RelativePath setter; the constructor
        /// runs that setter, so RelativePath and PathKey can rely on it.
        /// </summary>
        private IPath path;

        /// <summary>
        /// Used only to quote the stored value in error reports; any exception from the lookup
        /// gives null, which string concatenation prints as an empty quoted value.
        /// </summary>
        private string RawValue(string key)
        {
            try
            {
                return Data[key];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public Permission(Dictionary<string, string> pData) : base(pData)
        {
            // Marks the object as built from stored data; Equals compares this flag, so it differs
            // from an otherwise identical object that had it cleared.
            FromDatabase = true;
            // Goes through the setter rather than only reading, so the path object exists before
            // any getter needs it and Path is rewritten with the same text.
            RelativePath = Data["Path"];
        }

        public Guid AccountID
        {
            // No fallback here: a malformed GUID string makes the Guid constructor throw to the
            // caller.
            get { return new Guid(Data["AccountID"].ToString()); }
            set { Data["AccountID"] = value.ToString(); }
        }

        public Guid WorkspaceID
        {
            get { return new Guid(Data["WorkspaceID"].ToString()); }
            set { Data["WorkspaceID"] = value.ToString(); }
        }

        public string RelativePath
        {
            get { return path.Relative; }
            set
            {
                // Built with an empty root, so the object carries only the relative form; the
                // getter returns the path object's Relative value, not the raw stored text.
                path = GlobalPathFactory.GetRootless().CreateFromRelativePath("", value);
                Data["Path"] = value;
            }
        }

        public string PathKey
        {
            get { return path.Key; }
        }

        public WorkspaceAccessType AccessType
        {
            get
            {
                try
                {
                    // This Enum.Parse overload is case-sensitive, so a stored "ReadWrite" parses
                    // while "readwrite" lands in the catch.
                    return (WorkspaceAccessType)Enum.Parse(typeof(WorkspaceAccessType), Data["AccessType"]);
                }
                catch (Exception ex)
                {
                    DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.EXCEPTION_HANDLED, "An exception occurred when getting the AccessType value for a user. Handled by returning ReadWrite!"
                        + Environment.NewLine
                        + " The AccessType value in the database was: \"" + RawValue("AccessType") + "\"", ex);
                    // Any failure, including a missing or empty entry, ends as ReadWrite.
                    return WorkspaceAccessType.ReadWrite;
                }
            }
            set { Data["AccessType"] = value.ToString(); }
        }

        public bool AllowInvite
        {
            get
            {
                try
                {
                    // bool.Parse accepts True or False in any letter case with surrounding spaces;
                    // values such as "1" or "yes" throw and read as false.
                    return bool.Parse(Data["AllowInvite"]);
                }
                catch (Exception ex)
                {
                    DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.EXCEPTION_HANDLED, "An exception occurred when getting the AllowInvite value for a user. Handled by returning False!"
                        + Environment.NewLine
                        + " The AllowInvite value in the database was: \"" + RawValue("AllowInvite") + "\"", ex);
                    return false;
                }
            }
            set { Data["AllowInvite"] = value.ToString(); }
        }

        public bool AllowFolderLink
        {
            get
            {
                try
                {
                    return bool.Parse(Data["AllowFolderLink"]);
                }
                catch (Exception ex)
                {
                    DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.EXCEPTION_HANDLED, "An exception occurred when getting the AllowFolderLink value for a user. Handled by returning False!"
                        + Environment.NewLine
                        + " The AllowFolderLink value in the database was: \"" + RawValue("AllowFolderLink") + "\"", ex);
                    return false;
                }
            }
            set { Data["AllowFolderLink"] = value.ToString(); }
        }

        public bool AllowWidget
        {
            get
            {
                try
                {
                    return bool.Parse(Data["AllowWidget"]);
                }
                catch (Exception ex)
                {
                    DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.EXCEPTION_HANDLED, "An exception occurred when getting the AllowWidget value for a user. Handled by returning False!"
                        + Environment.NewLine
                        + " The AllowWidget value in the database was: \"" + RawValue("AllowWidget") + "\"", ex);
                    return false;
                }
            }
            set { Data["AllowWidget"] = value.ToString(); }
        }

        public bool AllowEmail2Folder
        {
            get
            {
                try
                {
                    return bool.Parse(Data["AllowEmail2Folder"]);
                }
                catch (Exception ex)
                {
                    DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.EXCEPTION_HANDLED, "An exception occurred when getting the AllowEmail2Folder value for a user. Handled by returning False!"
                        + Environment.NewLine
                        + " The AllowEmail2Folder value in the database was: \"" + RawValue("AllowEmail2Folder") + "\"", ex);
                    return false;
                }
            }
            set { Data["AllowEmail2Folder"] = value.ToString(); }
        }

        public string Status
        {
            get
            {
                try
                {
                    return Data["Status"];
                }
                catch (Exception ex)
                {
                    // Writes "None" into the dictionary before reporting, so the report quotes
                    // None rather than the value that failed, and the stored entry is replaced.
                    Data["Status"] = "None";
                    DaldeNor.Singleton<ErrorReportManager>.Instance.Report(LogCode.EXCEPTION_HANDLED, "An exception occurred when getting the Status value for a user. Handled by returning False!"
                        + Environment.NewLine
                        + " The Status value in the database was: \"" + Data["Status"] + "\"", ex);
                    return "None";
                }
            }
            set { Data["Status"] = value; }
        }

        public DB.Client.Entity.Permission ToEntity()
        {
            // Each field passes through its getter, so defaults are persisted: a stored
            // AllowWidget of "yes" is written out as "False", an unparsable AccessType as
            // "ReadWrite".
            return new DB.Client.Entity.Permission
            {
                AccountID = this.AccountID.ToString(),
                WorkspaceID = this.WorkspaceID.ToString(),
                Path = this.RelativePath,
                AllowWidget = this.AllowWidget.ToString(),
                AllowFolderLink = this.AllowFolderLink.ToString(),
                AllowInvite = this.AllowInvite.ToString(),
                AllowEmail2Folder = this.AllowEmail2Folder.ToString(),
                Status = this.Status,
                AccessType = this.AccessType.ToString()
            };
        }
        public bool FromDatabase { get; set; }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Permission p = obj as Permission;
            // Casting to object forces a reference null check that no equality operator overload
            // can intercept.
            if ((object)p == null)
            {
                return false;
            }

            // Hands off to the typed overload, which holds the field-by-field comparison.
            return Equals(p);
        }

        /// <summary>
        /// Compares every property through its getter, so fallbacks count: two permissions storing
        /// "yes" and "no" for AllowInvite both read false and match, and each such read may file an
        /// error report.
        /// </summary>
        public bool Equals(Permission p)
        {
            // If parameter is null return false:
            if ((object)p == null)
            {
                return false;
            }

            if (p.AccessType != AccessType)
            {
                return false;
            }
            if (p.AccountID != AccountID)
            {
                return false;
            }
            if (p.AllowEmail2Folder != AllowEmail2Folder)
            {
                return false;
            }
            if (p.AllowFolderLink != AllowFolderLink)
            {
                return false;
            }
            if (p.AllowInvite != AllowInvite)
            {
                return false;
            }
            if (p.AllowWidget != AllowWidget)
            {
                return false;
            }
            if (p.FromDatabase != FromDatabase)
            {
                return false;
            }
            // ID comes from the base class, not from this file's properties.
            if (p.ID != ID)
            {
                return false;
            }
            if (p.RelativePath != RelativePath)
            {
                return false;
            }
            if (p.Status != Status)
            {
                return false;
            }
            if (p.WorkspaceID != WorkspaceID)
            {
                return false;
            }

            return true;
        }
    }
}

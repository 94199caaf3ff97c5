/*
 * Wraps one user's string dictionary from the base business object and exposes it as typed
 * properties. Text properties return the stored strings directly. Flag, access-type and
 * workspace-id properties parse them, report any failure through ErrorReporter and fall back to a
 * fixed default. Setters store ToString forms that the matching getters can parse back.
 */
using System;
using System.Collections.Generic;
using Utilities;
using Utilities.ErrorReporting;

namespace BelnoZo.Business
{
    /// <summary>
    /// Business object of a workspace user
    /// </summary>
    public class User : global::Utilities.Business
    {
        /// <summary>
        /// The dictionary goes to the base class, whose Data store every property below reads and
        /// writes.
        /// </summary>
        public User(Dictionary<String, String> dictData)
            : base(dictData)
        {
        }
        #region Properties

        /// <summary>
        /// Allows get/set access to AccountName property
        /// </summary>
        public new String AccountName
        {
            // The property is declared new and hides the base class's AccountName, so code holding
            // the object as the base type reaches the base member instead.
            get
            {
                return Data["AccountName"].ToString();
            }
            set
            {
                Data["AccountName"] = value;
            }
        }
        /// <summary>
        /// Allows get/set access to Name property
        /// </summary>
        public String Name
        {
            // Unlike the parsed properties, the text getters have no try/catch, so any failure of
            // the lookup reaches the caller.
            get
            {
                return Data["Name"].ToString();
            }
            set
            {
                Data["Name"] = value;
            }
        }
        /// <summary>
        /// Allows get/set access to Email property
        /// </summary>
        public String Email
        {
            get
            {
                return Data["Email"].ToString();
            }
            set
            {
                Data["Email"] = value;
            }
        }
        /// <summary>
        /// Allows get/set access to Status property
        /// </summary>
        public String Status
        {
            get
            {
                return Data["Status"].ToString();
            }
            set
            {
                Data["Status"] = value;
            }
        }
        /// <summary>
        /// Allows get/set access to AllowInvite property
        /// </summary>
        public Boolean AllowInvite
        {
            get
            {
                try
                {
                    // Boolean.Parse accepts "True" or "false" in any case, with surrounding
                    // whitespace. "1", "yes", an empty string or null throw, and the getter then
                    // reports the error and returns false.
                    return Boolean.Parse(Data["AllowInvite"]);
                }
                catch (Exception ex)
                {
                    ErrorReporter.report(LogCode.GeneralException, "An exception occurred when getting the AllowInvite value for a user. Handled by returning False!" +
                        Environment.NewLine + " The AllowInvite value in the database was: \"" + (Data.TryGetValue("AllowInvite", out var strValue) ? strValue : null) + "\"", ex);
                    return false;
                }
            }
            set
            {
                // Stores "True" or "False", which Boolean.Parse reads back unchanged.
                Data["AllowInvite"] = value.ToString();
            }
        }
        /// <summary>
        /// Allows get/set access to AllowFolderLink property
        /// </summary>
        public Boolean AllowFolderLink
        {
            get
            {
                try
                {
                    // Same parsing and false fallback as AllowInvite.
                    return Boolean.Parse(Data["AllowFolderLink"]);
                }
                catch (Exception ex)
                {
                    ErrorReporter.report(LogCode.GeneralException, "An exception occurred when getting the AllowFolderLink value for a user. Handled by returning False!" +
                        Environment.NewLine + " The AllowFolderLink value in the database was: \"" + (Data.TryGetValue("AllowFolderLink", out var strValue) ? strValue : null) + "\"", ex);
                    return false;
                }
            }
            set
            {
                Data["AllowFolderLink"] = value.ToString();
            }
        }
        /// <summary>
        /// Allows get/set access to AllowWidget property
        /// </summary>
        public Boolean AllowWidget
        {
            get
            {
                try
                {
                    return Boolean.Parse(Data["AllowWidget"]);
                }
                catch (Exception ex)
                {
                    ErrorReporter.report(LogCode.GeneralException, "An exception occurred when getting the AllowWidget value for a user. Handled by returning False!" +
                        Environment.NewLine + " The AllowWidget value in the database was: \"" + (Data.TryGetValue("AllowWidget", out var strValue) ? strValue : null) + "\"", ex);
                    return false;
                }
            }
            set
            {
                Data["AllowWidget"] = value.ToString();
            }
        }
        /// <summary>
        /// Allows get/set access to AllowEmail2Folder property
        /// </summary>
        public Boolean AllowEmail2Folder
        {
            get
            {
                try
                {
                    // Parsed like the other flags, but an unreadable value falls back to true, so
                    // a bad entry reads as allowed.
                    return Boolean.Parse(Data["AllowEmail2Folder"]);
                }
                catch (Exception ex)
                {
                    ErrorReporter.report(LogCode.GeneralException, "An exception occurred when getting the AllowEmail2Folder value for a user. Handled by returning True!" +
                        Environment.NewLine + " The AllowEmail2Folder value in the database was: \"" + (Data.TryGetValue("AllowEmail2Folder", out var strValue) ? strValue : null) + "\"", ex);
                    return true;
                }
            }
            set
            {
                Data["AllowEmail2Folder"] = value.ToString();
            }
        }
        /// <summary>
        /// Allows get/set access to WorkspaceAccessType property
        /// </summary>
        public WorkspaceAccessType AccessType
        {
            get
            {
                try
                {
                    // Enum.Parse is case-sensitive here, so "readwrite" fails, while a numeric
                    // string such as "7" parses even if no member has that value. Any failure
                    // returns ReadWrite.
                    return (WorkspaceAccessType)Enum.Parse(typeof(WorkspaceAccessType), Data["AccessType"]);
                }
                catch (Exception ex)
                {
                    ErrorReporter.report(LogCode.GeneralException, "An exception occurred when getting the AccessType value for a user. Handled by returning ReadWrite!" +
                        Environment.NewLine + " The AccessType value in the database was: \"" + (Data.TryGetValue("AccessType", out var strValue) ? strValue : null) + "\"", ex);
                    return WorkspaceAccessType.ReadWrite;
                }
            }
            set
            {
                // Stores the member name, e.g. "ReadWrite", which is the form the getter parses
                // back.
                Data["AccessType"] = value.ToString();
            }
        }
        /// <summary>
        /// Allows get/set access to WorkspaceID property
        /// </summary>
        public Guid WorkspaceID
        {
            get
            {
                try
                {
                    // The Guid constructor accepts the usual formats, with or without hyphens or
                    // braces; anything else throws.
                    return new Guid(Data["WorkspaceID"].ToString());
                }
                catch (Exception ex)
                {
                    ErrorReporter.report(LogCode.GeneralException, "An exception occurred when getting the WorkspaceID for a user. Handled by returning a new GUID, which means the user is skipped!" +
                        Environment.NewLine + " The WorkspaceID in the database was: \"" + Data["WorkspaceID"].ToString() + "\"", ex);
                    // Guid.NewGuid gives a different value on every call, so a bad entry reads
                    // differently each time and in practice matches no real workspace id.
                    return Guid.NewGuid();
                }
            }
            set
            {
                // Guid.ToString uses the hyphenated 32-digit form, which the getter parses back.
                Data["WorkspaceID"] = value.ToString();
            }
        }
        #endregion

        #region Methods
        public override string ToString()
        {
            // Falls back to Email when Name is null or empty, even if Email is empty too.
            if (!String.IsNullOrEmpty(Name))
                return Name;
            else
                return Email;
        }
        #endregion

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(User));
    }
}

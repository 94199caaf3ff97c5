/*
 * Serializable permission record with public fields; a default instance has AccessType PreviewOnly
 * (0) and every flag false.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ClientAPI.Response.Object
{

    [Serializable]
    [ExcludeFromCodeCoverage]
    public struct Permission
    {
        public string Email;
        public string RelativePath;
        public bool AllowInvite;
        public AccessType AccessType;
        public bool AllowFolderLink;
        public bool AllowWidget;
        public bool AllowEmail2Folder;
        /// <summary>
        /// A plain string, not the Status enum.
        /// </summary>
        public string Status;
    }
}

/*
 * Converts a successful listing reply into FileInfo objects, one for each child element of the
 * root's FileInfos element, whatever that child is named. Each field is read through GetSafeValue,
 * so a missing child yields null. The flags and the size are set only when their text parses;
 * otherwise they stay null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BelnoZo.Business.API.ApiResponses
{
    public class LSApiResponse : BaseApiResponse
    {
        public List<FileInfo> FileInfos { get; internal set; }

        public LSApiResponse(int pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }

        public LSApiResponse(string pXml) : base(pXml)
        {
            if (Success)
            {
                // A reply whose root lacks FileInfos throws NullReferenceException here. FileInfos
                // stays null on unsuccessful replies.
                FileInfos = new List<FileInfo>(
                    XDocument.Parse(pXml).Root.Element("FileInfos").Elements().Select(ToFileInfo));
            }
        }

        /// <summary>
        /// Returns the child's text, or null when the child is missing and reading Value throws.
        /// The catch takes every exception.
        /// </summary>
        private string GetSafeValue(XElement elem, string name)
        {
            try
            {
                return elem.Element(name).Value;
            }
            catch
            {
                return null;
            }
        }

        private FileInfo ToFileInfo(XElement elementFileInfo)
        {
            var fileInfoItem = new FileInfo();
            fileInfoItem.Name = GetSafeValue(elementFileInfo, "Name");
            fileInfoItem.Path = GetSafeValue(elementFileInfo, "Path");
            bool isFolder;
            // bool.TryParse accepts "true" or "False" in any letter case but not "1". A missing
            // value passes null, which fails and leaves the nullable unset. The same local is
            // reused for each flag below.
            if (bool.TryParse(GetSafeValue(elementFileInfo, "IsFolder"), out isFolder))
            {
                fileInfoItem.IsFolder = isFolder;
            }
            fileInfoItem.LastModifiedDstamp = GetSafeValue(elementFileInfo, "LastModifiedDstamp");
            long size;
            // Example: "2048" sets Size to 2048, while "2 KB" or a missing element leaves Size
            // null.
            if (long.TryParse(GetSafeValue(elementFileInfo, "Size"), out size))
            {
                fileInfoItem.Size = size;
            }
            fileInfoItem.Type = GetSafeValue(elementFileInfo, "Type");
            if (bool.TryParse(GetSafeValue(elementFileInfo, "HasNotifications"), out isFolder))
            {
                fileInfoItem.HasNotifications = isFolder;
            }
            if (bool.TryParse(GetSafeValue(elementFileInfo, "HasPreview"), out isFolder))
            {
                fileInfoItem.HasPreview = isFolder;
            }
            if (bool.TryParse(GetSafeValue(elementFileInfo, "IsEditable"), out isFolder))
            {
                fileInfoItem.IsEditable = isFolder;
            }

            return fileInfoItem;
        }
    }

    /// <summary>
    /// This project's own type, not System.IO.FileInfo. Its internal setters let only this assembly
    /// fill it.
    /// </summary>
    public class FileInfo
    {
        public string Name { get; internal set; }
        public string Path { get; internal set; }
        public bool? IsFolder { get; internal set; }
        public string LastModifiedDstamp { get; internal set; }
        public long? Size { get; internal set; }
        public string Type { get; internal set; }
        public bool? HasNotifications { get; internal set; }
        public bool? HasPreview { get; internal set; }
        public bool? IsEditable { get; internal set; }
    }
}

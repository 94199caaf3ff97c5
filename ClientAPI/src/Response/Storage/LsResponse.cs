/*
 * Builds a directory listing from a successful storage reply, one entry for each
 * FileInfos/FileInfo node. The constructor loops over the nodes and hands each one to GetFileInfo.
 * GetFileInfo checks the entry's fields and parses them into the FileInfo model, throwing on the
 * first invalid one.
 */
using System.Collections.Generic;
using System.Xml;
using FluentAssertions;
using FileInfo = ClientAPI.Response.Storage.Model.FileInfo;

namespace ClientAPI.Response.Storage
{
    /// <summary>
    /// Directory listing from FileInfos/FileInfo nodes; a bad entry throws and aborts the whole
    /// list.
    /// </summary>
    public class LsResponse : Response
    {
        public List<Model.IFileInfo> FileInfos { get; } = new List<Model.IFileInfo>();

        /// <summary>
        /// Failure replies keep FileInfos empty.
        /// </summary>
        public LsResponse(Status pStatus, string pMessage) : base(pStatus, pMessage) { }

        public LsResponse(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage)
        {
            var fileInfoNodes = pXml.SelectNodes("FileInfos/FileInfo");
            if (fileInfoNodes == null) return;
            foreach (XmlNode item in fileInfoNodes)
            {
                FileInfos.Add(GetFileInfo(item));
            }
        }

        /// <summary>
        /// Name, IsFolder and LastModifiedDstamp are required; Size is required only for files.
        /// </summary>
        private Model.IFileInfo GetFileInfo(XmlNode item)
        {
            var name = item.SelectSingleNode("Name")
                ?.InnerText;
            // Throws an assertion exception when Name is null or empty.
            name.Should().NotBeEmpty("because FileInfo name cannot be empty");

            // A missing IsFolder element gives null text, which TryParse rejects, so the error
            // names the entry.
            if (!bool.TryParse(item.SelectSingleNode("IsFolder")?.InnerText, out bool isFolder))
            {
                throw new System.Exception("Invalid isFolder value for " + name);
            }

            // Folders always report size 0.
            long size = 0;
            if (!isFolder)
            {
                if (!long.TryParse(item.SelectSingleNode("Size")?.InnerText, out size))
                {
                    throw new System.Exception("Invalid Size value for " + name);
                }
            }

            // The stamp is stored as the raw parsed long, with no conversion to a date.
            if (!long.TryParse(item.SelectSingleNode("LastModifiedDstamp")?.InnerText, out long lastModificationUnixDstamp))
            {
                throw new System.Exception("Invalid LastModifiedDstamp value for " + name);
            }
            // Path is optional: a missing element yields null, and "/docs/a/" becomes "docs/a".
            return new FileInfo
            {
                Name = name,
                Path = item.SelectSingleNode("Path")?.InnerText.Trim('/'),
                IsFolder = isFolder,
                Size = size,
                LastModificationUnixDstamp = lastModificationUnixDstamp
            };
        }
    }
}

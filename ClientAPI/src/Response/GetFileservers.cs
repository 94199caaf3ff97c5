/*
 * Reads each Fileservers/Fileserver element of a successful reply into the Fileservers list, using
 * the same parsing and defaults as GetFileserverInfoResponse. The XML constructor also picks up an
 * optional Token through TokenResponse, while the two-argument constructor, used for failures,
 * throws NotLoggedOnException on Status.NotLoggedIn. A missing element or a bad URL makes the
 * constructor throw, which ResponseFactory reports as Status.Exception.
 */
using ClientAPI.Response.Object;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ClientAPI.Response
{
    public class GetFileservers : TokenResponse
    {
        public List<Fileserver> Fileservers = new List<Fileserver>();

        public GetFileservers(Status pStatus, string pMessage) : base(pStatus, pMessage) { }

        public GetFileservers(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage, pXml)
        {
            foreach (XmlNode fileserverNode in pXml.SelectNodes("Fileservers/Fileserver"))
            {
                // SelectSingleNode returns null for an absent element, so each of these reads
                // needs the element to be present.
                var name = fileserverNode.SelectSingleNode("Name").InnerText;
                var label = fileserverNode.SelectSingleNode("Label").InnerText;
                // Host only: a URL with a port or a path still yields just the host name.
                var address = new Uri(fileserverNode.SelectSingleNode("StorageApiUrl").InnerText).Host;
                var installStatus = fileserverNode.SelectSingleNode("InstallStatus").InnerText;
                var quota = fileserverNode.SelectSingleNode("Quota").InnerText;
                var warningLevel = fileserverNode.SelectSingleNode("QuotaWarningLevel").InnerText;
                var sendUserList = fileserverNode.SelectSingleNode("SendUserList").InnerText;
                var ownerEmail = fileserverNode.SelectSingleNode("OwnerEmail").InnerText;
                var openEmail2Folder = fileserverNode.SelectSingleNode("OpenEmail2Folder").InnerText;
                var storageApiUrlString = fileserverNode.SelectSingleNode("StorageApiUrl").InnerText;
                var storageApiUrl = new Uri(storageApiUrlString);
                var webDAVUrlString = fileserverNode.SelectSingleNode("WebDAVUrl").InnerText;
                var webDAVUrl = new Uri(webDAVUrlString);

                // Unparsable numbers keep 1024 for quota and 512 for the warning level; a value
                // such as 2048 replaces the default.
                var quotaNumber = 1024;
                if (int.TryParse(quota, out int resultInt))
                    quotaNumber = resultInt;

                var warningNumber = 512;
                if (int.TryParse(warningLevel, out resultInt))
                    warningNumber = resultInt;

                var sendUserListBool = true;
                if (bool.TryParse(sendUserList, out bool resultBool))
                    sendUserListBool = resultBool;

                var openEmail2FolderBool = true;
                if (bool.TryParse(openEmail2Folder, out resultBool))
                    openEmail2FolderBool = resultBool;

                Fileservers.Add(new Fileserver(label, name, address, quotaNumber, warningNumber, installStatus, sendUserListBool, ownerEmail, openEmail2FolderBool, storageApiUrl, webDAVUrl));
            }
        }
    }
}

/*
 * Parses a successful reply's Fileservers/Fileserver elements into Fileserver objects, on top of
 * the token reading done by TokenResponse. ResponseFactory calls the XML constructor only for
 * Status.Success; other statuses use the two-argument constructor and leave the list empty. A
 * missing child element or an unparsable URL throws, and ResponseFactory then reports the whole
 * reply as a Status.Exception response.
 */
using ClientAPI.Response.Object;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ClientAPI.Response
{
    public class GetFileserverInfoResponse : TokenResponse
    {
        public List<Fileserver> Fileservers = new List<Fileserver>();

        public GetFileserverInfoResponse(Status pStatus, string pMessage) : base(pStatus, pMessage) { }

        public GetFileserverInfoResponse(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage, pXml)
        {
            foreach (XmlNode fileserverNode in pXml.SelectNodes("Fileservers/Fileserver"))
            {
                var name = fileserverNode.SelectSingleNode("Name").InnerText;
                var label = fileserverNode.SelectSingleNode("Label").InnerText;
                // Keeps only the host of StorageApiUrl, without scheme, port or path; Fileserver
                // stores it as StorageNode and uses it for equality.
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

                // Quota falls back to 1024 and the warning level to 512 when the text is not a
                // whole number; for example, an empty Quota element gives 1024.
                var quotaNumber = 1024;
                if (int.TryParse(quota, out int resultInt))
                    quotaNumber = resultInt;

                var warningNumber = 512;
                if (int.TryParse(warningLevel, out resultInt))
                    warningNumber = resultInt;

                // Both flags default to true unless the text parses as true or false, which
                // bool.TryParse accepts in any letter case.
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

/*
 * Reads the sync problem notification choice from a successful reply's
 * Settings/SyncProblemNotification text; other statuses and the two-argument constructor leave the
 * property at the enum's default.
 */
using Logging;
using System;
using System.Xml;
using ClientAPI.Syncing.Enums;

namespace ClientAPI.Response
{
    public class GetLocationSubscribeSettings : TokenResponse {
        public SyncProblemNotification NotificationType { get; private set; }

        public GetLocationSubscribeSettings(Status pStatus, string pMessage) : base(pStatus, pMessage) {
        }

        public GetLocationSubscribeSettings(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage, pXml) {
            if (pStatus == Status.Success) {
                // On success the node must exist: a missing one throws a NullReferenceException
                // out of the constructor.
                var notificationtypeInnerText = pXml.SelectSingleNode("Settings/SyncProblemNotification").InnerText;
                if (!String.IsNullOrEmpty(notificationtypeInnerText)) {
                    // Enum.Parse is case-sensitive here and throws on a name that is not a member,
                    // while empty text keeps the default.
                    NotificationType = (SyncProblemNotification)Enum.Parse(typeof(SyncProblemNotification), notificationtypeInnerText);
                }
            }
        }
    }
}

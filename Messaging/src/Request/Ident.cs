/*
 * Builds an identification request from a ClientInfo, copying its ID, version, type and name but
 * not its message format.
 */
using Messaging.Client;
using Messaging.Enum;
using System;

namespace Messaging.Request
{
    public class Ident : RequestMessage
    {
        public string LocationID { get; set; }

        public Version LocationVersion { get; set; }

        public LocationType LocationType { get; set; }

        public string LocationName { get; set; }

        public Ident(ClientInfo pClientInfo)
        {
            // With a null ClientInfo the request is still created, and all four properties keep
            // their default values.
            if (pClientInfo != null)
            {
                LocationID = pClientInfo.LocationID;
                LocationVersion = pClientInfo.Version;
                LocationType = pClientInfo.Type;
                LocationName = pClientInfo.LocationName;
            }
        }
    }
}

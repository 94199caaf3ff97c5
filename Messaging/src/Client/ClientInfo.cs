/*
 * Holds the identity a connected location reports (ID, version, type and name) plus its message
 * format. The constructor sets all five values, and afterwards only MessageFormat can be changed
 * from outside.
 */
using Messaging.Enum;
using System;

namespace Messaging.Client
{
    public class ClientInfo
    {
        public string LocationID { get; private set; }

        public Version Version { get; private set; }

        public LocationType Type { get; private set; }

        public string LocationName { get; private set; }

        public MessageFormat MessageFormat { get; set; }

        public ClientInfo(
            string pLocationID,
            Version pVersion,
            LocationType pType,
            string pLocationName,
            MessageFormat pFormat)
        {
            LocationID = pLocationID;
            Version = pVersion;
            Type = pType;
            LocationName = pLocationName;
            MessageFormat = pFormat;
        }
    }
}

/*
 * Abstract base for sync responses. Subclasses can construct one with no arguments through the
 * protected constructor, or with an ID and a status, optionally also passing a dictionary from
 * paths to response codes.
 */
using Messaging.Enum;
using System;
using System.Collections.Generic;

namespace Messaging.Response
{
    public abstract class SyncResponseMessage : ResponseMessage
    {
        protected SyncResponseMessage() : base()
        {
        }

        public SyncResponseMessage(Guid id, ResponseCode pStatus, Dictionary<string, ResponseCode> pProblemPaths) : base(id, pStatus)
        {

        }

        public SyncResponseMessage(Guid id, ResponseCode pStatus) : base(id, pStatus)
        {

        }
    }
}

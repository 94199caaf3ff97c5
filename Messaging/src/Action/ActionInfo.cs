/*
 * Describes an action by the types of its request, its response and the action class itself.
 * Equality compares the three types by their full names, and a reference match returns at once.
 * ToString names all three, for log lines.
 */
using System;

namespace Messaging.Action
{
    internal class ActionInfo : IEquatable<ActionInfo>
    {
        public Type RequestType { get; private set; }

        public Type ResponseType { get; private set; }

        public Type ActionType { get; private set; }

        public ActionInfo(Type pRequestType, Type pResponseType, Type pActionType)
        {
            RequestType = pRequestType;
            ResponseType = pResponseType;
            ActionType = pActionType;
        }

        /// <summary>
        /// Equality goes by FullName, not Type identity, so equally named types from different
        /// assemblies count as equal.
        /// </summary>
        public bool Equals(ActionInfo pActionInfo)
        {
            if (this == pActionInfo)
            {
                return true;
            }
            return (RequestType.FullName.Equals(pActionInfo.RequestType.FullName)
                && ResponseType.FullName.Equals(pActionInfo.ResponseType.FullName)
                && ActionType.FullName.Equals(pActionInfo.ActionType.FullName));
        }

        public override string ToString()
        {
            return string.Format("Request[{0}] - Response[{1}] - Action[{2}]",
                                 RequestType,
                                 ResponseType,
                                 ActionType);
        }
    }
}

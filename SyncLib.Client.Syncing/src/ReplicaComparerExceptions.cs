/*
 * Exceptions raised by replica comparison; a handler for ReplicaComparerException also catches the
 * cancelled variant. Each constructor fixes its own message text rather than taking one from the
 * caller, except the one accepting both message and inner exception.
 */
using System;

namespace SyncLib.Client.Syncing
{
    /// <summary>
    /// Base compare exception
    /// </summary>
    public class ReplicaComparerException : Exception
    {
        public ReplicaComparerException()
            : base( "ReplicaComparer Exception" )
        {

        }

        public ReplicaComparerException( Exception inner )
            : base( "ReplicaComparer Exception", inner )
        {

        }

        public ReplicaComparerException( string message, Exception inner )
            : base( message, inner )
        {

        }
    }

    /// <summary>
    /// Compare cancelled exception
    /// </summary>
    public class CancelledReplicaComparerException : ReplicaComparerException
    {
        /// <summary>
        /// Chains to the base parameterless constructor, so its message is the generic comparer
        /// text, not the cancellation text.
        /// </summary>
        public CancelledReplicaComparerException()
        {

        }

        public CancelledReplicaComparerException( Exception inner )
            : base( "ReplicaComparer cancelled ", inner )
        {

        }
    }
}

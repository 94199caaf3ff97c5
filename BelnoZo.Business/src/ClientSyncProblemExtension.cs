/*
 * Converts a client sync problem into the messaging SyncProblem type, sending the error as its
 * string form and the path as its relative text.
 */
using Client.Problems.Sync;
using Problems.Sync;
using SyncProblem = Sync.Messaging.Objects.SyncProblem;

namespace BelnoZo.Business
{
    public static class ClientSyncProblemExtension
    {
        /// <summary>
        /// Transforms an IClientSyncProblem into a messaging SyncProblem.
        /// </summary>
        /// <returns>SyncProblem</returns>
        public static Sync.Messaging.Objects.SyncProblem GetMessagingSyncProblem(this IClientSyncProblem problem)
        {
            return new Sync.Messaging.Objects.SyncProblem(problem.SyncError.ToString(), problem.Path.Relative);
        }
    }
}

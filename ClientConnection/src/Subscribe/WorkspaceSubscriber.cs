/*
 * Subscribes a workspace by sending one WorkspaceUpdated request per path over the sync client and
 * checking every response's status, while Resubscribe and Unsubscribe return false without
 * contacting the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Connection.Workspace.Subscribe;
using Messaging.Client;
using Messaging.Response;
using Sync.Messaging.Messages.Events.Subscribe;

namespace ClientConnection.Subscribe
{
    public class WorkspaceSubscriber : Connection.Workspace.Subscribe.WorkspaceSubscriber
    {
        public override bool Resubscribe(ISyncClient connection)
        {
            return false;
        }

        public override bool Subscribe(ISyncClient connection)
        {
            var success = true;

            try
            {
                var taskList = new List<Task<IResponseMessage>>();

                foreach (var path in Paths)
                {
                    var task = connection.Request<IResponseMessage>(new WorkspaceUpdated(WorkspaceName, path));
                    taskList.Add(task);
                    var taskArray = Task.WhenAll(taskList);
                    // Blocks until every request sent so far completes, and a faulted request
                    // makes Wait throw into the catch below.
                    taskArray.Wait();

                    // Earlier responses are rechecked on each pass, so with three paths where the
                    // second fails, the third is still sent and false is returned.
                    if (taskArray.Result.Any(t => t.Status != Messaging.Enum.ResponseCode.Success))
                    {
                        // accumulate a failure but continue attempting to subscribe to everything
                        success = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(@"Subscribe for vault " + WorkspaceName + @" failed with exception: " + ex.Message);
                return false;
            }

            // With no paths, nothing is sent and true is returned.
            return success;
        }

        public override bool Unsubscribe(ISyncClient connection)
        {
            return false;
        }
    }
}

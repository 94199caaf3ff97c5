/*
 * Workspace subscriber whose subscribe, resubscribe and unsubscribe do nothing and return false
 * for any connection, so callers see each step as not done.
 */
using Messaging.Client;

namespace BelnoZo.Presentation.Subscribe
{
  public class WorkspaceSubscriber : Connection.Workspace.Subscribe.WorkspaceSubscriber
  {
    public override bool Resubscribe(ISyncClient connection)
    {
      return false;
    }

    public override bool Subscribe(ISyncClient connection)
    {
      return false;
    }

    public override bool Unsubscribe(ISyncClient connection)
    {
      return false;
    }
  }
}

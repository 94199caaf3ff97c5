// The message kind interfaces of the messaging core, written from their users (083 message bases and actions,
// 039, 065): each kind of incoming message that an action handles.
namespace Messaging.Request
{
    /// <summary>A message the other side sent for this side to handle (every message that is not a response).</summary>
    public interface IRequestMessage : IMessage
    {
    }
}

namespace Messaging.Notification
{
    /// <summary>A request that gets no reply.</summary>
    public interface INotificationMessage : Request.IRequestMessage
    {
    }
}

namespace Messaging.Event
{
    public interface IEventMessage : Request.IRequestMessage
    {
    }
}

namespace Messaging.Subscribe
{
    public interface ISubscribeMessage : Request.IRequestMessage
    {
    }
}

namespace Messaging.UnSubscribe
{
    public interface IUnSubscribeMessage : Request.IRequestMessage
    {
    }
}

namespace Messaging.Action
{
    /// <summary>Handler of one incoming message type; MessageProvider finds the implementations.</summary>
    public interface IAction
    {
    }
}

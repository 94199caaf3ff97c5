/*
 * Contract for a pipe task bound to one response type T, which must derive from
 * BasePipeMsgResponse.
 */
using log4net;
using BelnoZo.Business.Pipe.PipeMsgs.Response;

namespace BelnoZo.Business.Pipe.PipeTasks {
    public interface IBasePipeTask<T> where T: BasePipeMsgResponse {
        void Handle(BasePipeMsgResponse pResponse);
        event BasePipeTask<T>.PipeMsgHandledEventHandler OnPipeMsgHandled;
        void RunHandler(T pResponse);
        void SendAsync();
    }
}

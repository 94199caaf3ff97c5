/*
 * Pipe task over CheckAccountConfirmedPipeMsgResponse that also exposes a read-only Account.
 */
using BelnoZo.Business.Pipe.PipeMsgs.Response;

namespace BelnoZo.Business.Pipe.PipeTasks
{
    public interface ICheckAccountConfirmedPipeTask : IBasePipeTask<CheckAccountConfirmedPipeMsgResponse>
    {
        Account Account { get; }
        
    }
}

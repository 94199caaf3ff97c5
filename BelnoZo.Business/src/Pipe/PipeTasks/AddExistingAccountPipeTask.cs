/*
 * Wraps the add-existing-account message in a task; its handler does nothing, so the response
 * reaches callers only through OnPipeMsgHandled.
 */
using Utilities;
using BelnoZo.Data;
using BelnoZo.Business.Pipe.PipeMsgs.Response;

namespace BelnoZo.Business.Pipe.PipeTasks
{
    public class AddExistingAccountPipeTask : BasePipeTask<AddExistingAccountPipeMsgResponse>
    {        
        public AddExistingAccountPipeTask(string pEmail, string pPassword)
        {
			// The argument order differs from this constructor's: password comes first, then
			// location ID, then email, with the computer description from Settings last.
			PipeMsg = new BelnoZo.Business.Pipe.PipeMsgs.Send.AddExistingAccountPipeMsg(pPassword, Settings.LocationID.ToString(), pEmail, Settings.ComputerDescription.ToString());
        }
        
        public override void RunHandler(AddExistingAccountPipeMsgResponse pResponse)
        {
        }

    }
}

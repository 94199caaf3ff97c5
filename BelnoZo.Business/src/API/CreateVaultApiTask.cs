/*
 * Asks the controller, as a logged-on account, to create a file server labelled with the given
 * vault name under the task name "CreateFileserver"; the response handler does nothing with the
 * result.
 */
using Logging;

using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API
{
    public class CreateVaultApiTask : BaseCtrllerLoggedOnApiTask<CreateVaultApiResponse>
    {
        public override void runHandler(CreateVaultApiResponse pResponse)
        {
        }

        public CreateVaultApiTask(Account pAccount, string strVaultName) : base(pAccount)
        {
            StringArguments["Task"] = "CreateFileserver";
            StringArguments["FileserverLabel"] = strVaultName;
        }

        private static readonly ILog log = LogManager.GetClassLogger(typeof(CreateVaultApiTask));
    }
}

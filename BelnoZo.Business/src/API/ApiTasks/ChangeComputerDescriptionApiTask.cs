/*
 * Asks the server to update the computer description for a logged-on account and only logs the
 * outcome. The constructor fills in the request arguments. runHandler receives the parsed response
 * and logs success at Info level, or failure with its status and message at Debug level.
 */
using System;
using Logging;
using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API.ApiTasks
{
    public class ChangeComputerDescriptionApiTask : BaseCtrllerLoggedOnApiTask<ChangeComputerDescriptionApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof (ChangeComputerDescriptionApiTask).Name);

        public override void runHandler(ChangeComputerDescriptionApiResponse pResponse)
        {
            if(pResponse.Success)
            {
                log.Info("ChangeComputerDescription Api Task completed successfully!");
            }
            else
            {
                log.Info("ChangeComputerDescription Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status.ToString() + " Message: " + pResponse.Message);
            }
        }

        public ChangeComputerDescriptionApiTask(Account pAccount,   String pComputerDescription) : base(pAccount)
        {
            StringArguments["Task"] = "UpdateComputerDescription";
            // The account's password is sent in the request arguments together with the new
            // description.
            StringArguments["Password"] = pAccount.Password;
            StringArguments["Description"] = pComputerDescription;
        }


    }
}

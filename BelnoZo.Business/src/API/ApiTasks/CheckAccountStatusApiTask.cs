using System;
using Accounts;
using Logging;
using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API.ApiTasks
{
    
    /**
     * Api Tasks must only contain ONE method; runHandler(). 
     * The Api Engine will Parse the response from ther server
     * and push it to the runHandler() for post processing, like
     * saving data to the database, or updating views.
     * 
     * The generic ApiResponse is of BaseApiResponse type. This
     * base class can be ignored and the specialized class should be used.
     **/
    public class CheckAccountStatusApiTask : BaseCtrllerApiTask<CheckAccountStatusApiResponse>
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof (CheckAccountStatusApiTask).Name);

        /// <summary>
        /// Brings the locally stored account's authentication method in line with the server's. The
        /// account is written only when the method differs.
        /// </summary>
        public override void runHandler(CheckAccountStatusApiResponse pResponse)
        {
            if(pResponse.Success)
            {
                log.Info("CheckAccountStatus Api Task completed successfully!");
                // An email that has no local account is ignored.
                Account account = AccountFactory.getInstance().getByEmail(pResponse.Email);
                if (account != null)
                {
                    if (account.AuthMethod != pResponse.AuthMethod)
                    {
                        account.AuthMethod = pResponse.AuthMethod;
                        // The SAML type only has meaning under SAML2, so any other method resets
                        // it to Simple.
                        if(pResponse.AuthMethod != AuthMethod.SAML2)
                        {
                            account.SamlType = SamlType.Simple;
                        }
                        AccountFactory.getInstance().Update(account);
                    }
                }
            }
            else
            {
                log.Info("CheckAccountStatus Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status.ToString() + " Message: " + pResponse.Message);
            }
        }
        public CheckAccountStatusApiTask()
        {
            // Initialize the API task with the correct AccountController API task
            StringArguments["Task"] = "CheckAccountStatus";
        }

        /// <summary>
        /// Chains to the parameterless constructor so that the Task argument is always set before
        /// Email.
        /// </summary>
        public CheckAccountStatusApiTask(String pEmail) : this()
        {
            StringArguments["Email"] = pEmail;
        }
    }
}

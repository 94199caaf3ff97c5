/*
 * Builds an unauthenticated controller request that registers a new account, filling all request
 * arguments in the constructor so the task can be sent as soon as it is built; its handler only
 * logs the outcome. The two shorter constructors chain into the full one, and the shortest sets
 * extended info on and confirmation skipping off.
 */
using System;

using BelnoZo.Business.API.ApiResponses;

using Logging;

namespace BelnoZo.Business.API
{
    public class CreateAccountApiTask : BaseCtrllerApiTask<CreateAccountApiResponse>
    {
        private string _strPassword = string.Empty;
        private const string _strAccountInfoTag = "AccountInfo";

        /// <summary>
        /// Success is logged at Info. A failure is also logged at Info, while the server's status
        /// and message go to Debug, so those details appear only when Debug logging is on.
        /// </summary>
        public override void runHandler(CreateAccountApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                log.Info("CreateAccount Api Task completed successfully!");
            }
            else
            {
                log.Info("CreateAccount Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status + " Message: " + pResponse.Message);
            }
        }

        public CreateAccountApiTask(string pEmail, string pPassword, string pFirstName, string pLastName)
            : this(pEmail, pPassword, pFirstName, pLastName, true, false)
        {
        }

        public CreateAccountApiTask(string pEmail, string pPassword, string pFirstName, string pLastName, bool pExtendedInfo, bool pSkipConfirm)
            : this(pEmail, pPassword, pFirstName, pLastName, pExtendedInfo, null, null, null, null, pSkipConfirm)
        {
        }

        /// <summary>
        /// Booleans go out as "True" or "False" through bool.ToString. Brand, language, computer
        /// description and location are read from Settings, and the language is lowercased, so "EN"
        /// is sent as "en".
        /// </summary>
        public CreateAccountApiTask(string pEmail, string pPassword, string pFirstName, string pLastName, bool pExtendedInfo,
            string pBrand, string pLanguage, string pComputerDescription, string pLocationID, bool pSkipConfirm)
        {
            StringArguments["Task"] = "CreateAccount";
            StringArguments["Email"] = pEmail;
            StringArguments["Password"] = pPassword;
            _strPassword = pPassword;
            StringArguments["FirstName"] = pFirstName;
            StringArguments["LastName"] = pLastName;
            StringArguments["ExtendedInfo"] = pExtendedInfo.ToString();
            StringArguments["SkipConfirm"] = pSkipConfirm.ToString();
            StringArguments["Brand"] = Settings.BrandingID;
            StringArguments["Language"] = Settings.Language.ToLower();
            StringArguments["ComputerDescription"] = Settings.ComputerDescription;
            StringArguments["LocationID"] = Settings.LocationID.ToString();
        }

        private static readonly ILog log = LogManager.GetClassLogger(typeof(CreateAccountApiTask).Name);
    }
}

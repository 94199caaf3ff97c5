/*
 * Fetches the account's theme from the controller and copies header colour, link colour and header
 * image onto the account, saving it only when something changed.
 */
using BelnoZo.Business.API.ApiResponses;

using Logging;

namespace BelnoZo.Business.API
{
    public class GetThemeApiTask : BaseCtrllerApiTask<GetThemeApiResponse>
    {
        /// <summary>
        /// Reads the account's token, so the account must be non-null here; the account is also
        /// kept for the handler.
        /// </summary>
        public GetThemeApiTask(Account pAccount)
        {
            _objAccount = pAccount;
            StringArguments["Task"] = "GetTheme";
            StringArguments["Token"] = pAccount.Token;
            StringArguments["LocationID"] = Settings.LocationID.ToString();
            StringArguments["ClientVersion"] = Settings.ClientVersion.ToString();
        }

        public Account Account
        {
            get { return _objAccount; }
            set { _objAccount = value; }
        }

        public override void runHandler(GetThemeApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                // With no account set, nothing is applied and no success line is logged.
                if (_objAccount != null)
                {
                    bool blnChanged = false;
                    // A value is taken only when the server sends a non-empty value that differs
                    // from the stored one, so an empty HeaderColor keeps the local colour. Link
                    // colour and header image use the same test.
                    if (!string.IsNullOrEmpty(pResponse.HeaderColor) && !pResponse.HeaderColor.Equals(_objAccount.HeaderColor))
                    {
                        _objAccount.HeaderColor = pResponse.HeaderColor;
                        blnChanged = true;
                    }
                    if (!string.IsNullOrEmpty(pResponse.LinkColor) && !pResponse.LinkColor.Equals(_objAccount.LinkColor))
                    {
                        _objAccount.LinkColor = pResponse.LinkColor;
                        blnChanged = true;
                    }
                    if (!string.IsNullOrEmpty(pResponse.HeaderImage) && !pResponse.HeaderImage.Equals(_objAccount.HeaderImage))
                    {
                        _objAccount.HeaderImage = pResponse.HeaderImage;
                        blnChanged = true;
                    }
                    // One save covers up to three changes, and the save is skipped when the theme
                    // already matches.
                    if (blnChanged)
                        AccountFactory.getInstance().Update(_objAccount);
                    log.Info("GetTheme Api Task completed successfully!");
                }
            }
            else
            {
                log.Info("GetTheme Api Task was not successfull.");
                log.Debug("Status: " + pResponse.Status + " Message: " + pResponse.Message);
            }
        }

        private static readonly ILog log = LogManager.GetClassLogger(typeof(GetThemeApiTask).Name);
    }
}

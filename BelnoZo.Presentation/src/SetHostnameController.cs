/*
 * Drives a server-selection form that checks a chosen host before saving it. A typed hostname is
 * checked directly, unless it is the brand's own server and the brand lists countries. In that
 * case the form switches to country selection and uses the chosen country's host instead. Each
 * check is an asynchronous service-status request. On success the host is saved to Settings, the
 * form info's continue action runs and the form closes. On failure an error is shown. _hostname is
 * shared by the click handlers and the response handler. Closing the form without a successful
 * check exits the application.
 */
using BelnoZo.Business.API;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Presentation.FormInfo;
using System.Diagnostics.Contracts;
using BelnoZo.Branding;
using BelnoZo.Business;
using Shell;
using BelnoZo.Upgrade;
using Unity;
using Connection;
using ClientAPI;
using static BelnoZo.Business.API.GetServiceStatusApiResponse;

namespace BelnoZo.Presentation
{
    public class SetHostnameController : BaseController<ISetHostname, SetHostnameFormInfo>
    {
        private string _hostname; //hostname of the selected server
        private bool _succes; //if true we can close the form and check the status, if false we close the app

        public SetHostnameController(ISetHostname pGuiInterface)
            : base(pGuiInterface)
        {
        }

        public SetHostnameController(ISetHostname pGuiInterface, SetHostnameFormInfo pFormInfo)
            : base(pGuiInterface, pFormInfo)
        {
        }

        protected override void initialise()
        {
            _GuiInterface.SetHostnameClicked += _GuiInterface_SetHostnameClicked;
            _GuiInterface.SetCounrtryClicked += _GuiInterface_SetCountryClicked;
            _GuiInterface.closed += _GuiInterface_closed;
            _GuiInterface.load += _GuiInterface_load;
        }

        private void _GuiInterface_load()
        {
            _GuiInterface.SetValidationStatus(GUIValidationStatus.Valid);
            _GuiInterface.SetAvailableCountries(BrandSettings.Countries);
            // The form is prefilled only when the form info carries the brand's own server and
            // countries exist. Setting _hostname here lets a later country click pass the check in
            // _GuiInterface_SetCountryClicked.
            if (!string.IsNullOrEmpty(MyFormInfo.BaseHostName)
                && MyFormInfo.BaseHostName == BrandSettings.ServerHostname
                && BrandSettings.Countries.Count > 0)
            {
                _GuiInterface.EnableCountrySelection(true);
                _GuiInterface.SetDefaultHostName(MyFormInfo.BaseHostName);
                _hostname = MyFormInfo.BaseHostName;
            }
        }

        private void _GuiInterface_closed(IForm sender)
        {
            // Detaches the four handlers that initialise attached.
            _GuiInterface.SetHostnameClicked -= _GuiInterface_SetHostnameClicked;
            _GuiInterface.SetCounrtryClicked -= _GuiInterface_SetCountryClicked;
            _GuiInterface.closed -= _GuiInterface_closed;
            _GuiInterface.load -= _GuiInterface_load;
            // _succes is set only just before Close on the success path, so any other close, such
            // as the user dismissing the form, calls GUIManager.exit(false).
            if (!_succes)
                GUIManager.exit(false);
        }

        private void _GuiInterface_SetHostnameClicked(object sender, HostnameEvenArgs hostname)
        {
            // The typed value replaces _hostname before any check. For the brand's server with
            // countries, no request is sent and the user must pick a country.
            _hostname = hostname.Hostname;
            if (_hostname == BrandSettings.ServerHostname && BrandSettings.Countries.Count > 0)
            {
                _GuiInterface.EnableCountrySelection(true);
                return;
            }

            _GuiInterface.EnableCountrySelection(false);
            _GuiInterface.SetMessage(GUIMessageCode.CheckingConnection);
            _GuiInterface.SetValidationStatus(GUIValidationStatus.Checking);

          
            // The hostname and "ctrller" fill the placeholders of Settings.ApiUrlFormat; the
            // country path passes the same two.
            IApiTask<GetServiceStatusApiResponse> getServiceStatusTask = ApiTaskFactory.getInstance().CreateGetServiceStatusApiTask(string.Format(Settings.ApiUrlFormat, _hostname, "ctrller"));
            // The handler is attached before sendAsync so the response cannot arrive unhandled.
            getServiceStatusTask.OnApiMsgHandled += GetServiceStatusTask_OnApiMsgHandled;
            getServiceStatusTask.sendAsync();
        }

        private void _GuiInterface_SetCountryClicked(object sender, CountryEvenArgs countryArgs)
        {
            // A country is accepted only while _hostname is still the brand's server. Example:
            // picking country A sets _hostname to A's host, so a second country click takes the
            // else branch and disables selection, unless A's host equals the brand server.
            if (_hostname == BrandSettings.ServerHostname && BrandSettings.Countries.Count > 0)
            {
                // A null country changes nothing, neither the message nor the status.
                if (countryArgs.Country != null)
                {
                    _hostname = countryArgs.Country.HostName;
                    _GuiInterface.SetMessage(GUIMessageCode.CheckingConnection);
                    _GuiInterface.SetValidationStatus(GUIValidationStatus.Checking);
                    var getServiceStatusTask = ApiTaskFactory.getInstance().CreateGetServiceStatusApiTask(string.Format(Settings.ApiUrlFormat, _hostname, "ctrller"));
                    getServiceStatusTask.OnApiMsgHandled += GetServiceStatusTask_OnApiMsgHandled;
                    getServiceStatusTask.sendAsync();
                }
            }
            else
            {
                _GuiInterface.EnableCountrySelection(false);
            }
        }


        private void GetServiceStatusTask_OnApiMsgHandled(object sender, ApiMsgHandledEventArgs<GetServiceStatusApiResponse> e)
        {
            ((IApiTask<GetServiceStatusApiResponse>)sender).OnApiMsgHandled -= GetServiceStatusTask_OnApiMsgHandled;
            _GuiInterface.ClearMessage();

            if (e.Response.Success)
            {
                // Even when the check succeeds, the brand's own server with countries only
                // re-enables country selection and saves nothing.
                if (_hostname == BrandSettings.ServerHostname && BrandSettings.Countries.Count > 0)
                {
                    _GuiInterface.EnableCountrySelection(true);
                    return;
                }

                _GuiInterface.EnableCountrySelection(false);
                _GuiInterface.SetValidationStatus(GUIValidationStatus.Valid);
                Settings.ForceSetServerHostname(_hostname);
                MyFormInfo.ContinueAction();
                // The flag is set before Close so the closed handler does not exit the
                // application.
                _succes = true;
                _GuiInterface.Close();
            }
            else
            {
                // _hostname keeps the host that failed. After a failed country check, a further
                // country click therefore disables selection instead of sending a new request.
                _GuiInterface.SetMessage(GUIMessageCode.Error, GUIKnightRiderType.Normal, BelnoZo.Presentation.Interfaces.Properties.LocalizedStrings.NoConnection);
                _GuiInterface.SetValidationStatus(GUIValidationStatus.Invalid);
            }

        }
    }
}

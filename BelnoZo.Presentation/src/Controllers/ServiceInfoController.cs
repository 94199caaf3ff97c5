/*
 * Drives the service-info form. initialise hooks the form's load, close and OK events. On load the
 * form text is built from the form type held in MyFormInfo and the brand display name. OK closes
 * the form, and closing removes all three handlers so the form's events no longer reference this
 * controller.
 */
using System;
using ErrorHandling;
using Logging;

using BelnoZo.Presentation.FormInfo;
using BelnoZo.Presentation.Interfaces;
using BelnoZo.Branding;

namespace BelnoZo.Presentation.Controllers
{
    public class ServiceInfoController : BaseController<IServiceInfo, ServiceInfoFormInfo>
    {
        public ServiceInfoController(IServiceInfo pGuiInterface) : base(pGuiInterface)
        {
            
        }
        public ServiceInfoController(IServiceInfo pGuiInterface, ServiceInfoFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
        {
        }

        private static readonly ILog log = LogManager.GetClassLogger(typeof(LockItemController));

        protected override void initialise()
        {
            _GuiInterface.load += new LoadEventHandler(OnGuiInterfaceLoaded);
            _GuiInterface.closed += new ClosedEventHandler(OnGuiInterfaceClosed);

            _GuiInterface.OkClicked += new ClickEventHandler(OnOkClicked);
        }

        private void OnGuiInterfaceLoaded()
        {
            try
            {
                // Both ServiceInfoFormType values the enum declares are handled: one message says
                // the client will close to start the installer, the other says it shuts down
                // because the service is running.
                switch (MyFormInfo.ServicInfoFormType) 
                { 
                    case ServiceInfoFormInfo.ServiceInfoFormType.StartInstaller:
                        _GuiInterface.SetText(BrandSettings.AppDisplayName + " Client will close to start the " + BrandSettings.AppDisplayName +" service installer");
                        break;
                    case ServiceInfoFormInfo.ServiceInfoFormType.ServiceRunning:
                        _GuiInterface.SetText(BrandSettings.AppDisplayName+ " Client will shut down. "+ BrandSettings.AppDisplayName +" Service is running ");
                        break;
                }
            }
            catch (Exception e)
            {
                // Any exception while building the text is shown on the form as a coded message
                // and logged at debug level, so it does not escape the load handler.
                _GuiInterface.SetMessage((LogCode)5010, GUIKnightRiderType.OneWay);
                log.Debug("Error initializing service info form", e);
            }
        }

        private void OnGuiInterfaceClosed(IForm form)
        {
            // Removal works with new delegate instances because delegates compare equal when they
            // share the same target and method.
            _GuiInterface.load -= new LoadEventHandler(OnGuiInterfaceLoaded);
            _GuiInterface.closed -= new ClosedEventHandler(OnGuiInterfaceClosed);

            _GuiInterface.OkClicked -= new ClickEventHandler(OnOkClicked);
        }

        private void OnOkClicked()
        {
            _GuiInterface.Close();
        }
    }
}

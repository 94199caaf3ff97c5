/*
 * Carries which of two service messages the service-info form shows.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class ServiceInfoFormInfo : FormInfo
    {
        public enum ServiceInfoFormType { StartInstaller, ServiceRunning}
        public ServiceInfoFormType ServicInfoFormType { get;private set; }

        public ServiceInfoFormInfo(ServiceInfoFormType formType):base(DorneVioForm.ServiceInfo) 
        {
            ServicInfoFormType = formType;
        }

        /// <summary>
        /// The form type is ignored, so a StartInstaller info equals a ServiceRunning info.
        /// </summary>
        public override bool ContentEquals(FormInfo pInfo)
        {
            if ((pInfo as ServiceInfoFormInfo) == null)
                return false;
            return true;
        }
    }
}

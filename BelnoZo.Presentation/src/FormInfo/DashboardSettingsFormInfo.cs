/*
 * Describes the DashboardSettings form; it holds no data, so ContentEquals only tests whether the
 * other descriptor is a DashboardSettingsFormInfo.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class DashboardSettingsFormInfo : FormInfo
    {
        public DashboardSettingsFormInfo() : base(DorneVioForm.DashboardSettings)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            if (!(pInfo is DashboardSettingsFormInfo))
                return false;
            return true;
        }
    }
}

/*
 * Describes the Dashboard form; having no data, it matches any DashboardFormInfo and rejects other
 * types and null.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class DashboardFormInfo : FormInfo
    {
        public DashboardFormInfo() : base(DorneVioForm.Dashboard)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            if (!(pInfo is DashboardFormInfo))
                return false;
            return true;
        }
    }
}

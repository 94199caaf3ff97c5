/*
 * Builds an ExcelSyncHelperClosedWithoutSaving request whose one FullPath parameter is the given
 * path. A null path throws when ToString is called on it.
 */
namespace Dornevio.DashboardApi
{
    public class ExcelSyncHelperClosedWithoutSavingDashboardApiRequest : BaseDashboardApiRequest
    {
        public ExcelSyncHelperClosedWithoutSavingDashboardApiRequest(string pFullPath)
            : base("ExcelSyncHelperClosedWithoutSaving")
        {
            setParamater("FullPath", pFullPath.ToString());
        }
    }
}

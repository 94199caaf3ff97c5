/*
 * GetActiveFileservers request with no parameters. Its reply lists the fileservers.
 */
namespace Dornevio.DashboardApi
{
    public class GetActiveFileserversDashboardApiRequest : BaseDashboardApiRequest
    {
        public GetActiveFileserversDashboardApiRequest() : base("GetActiveFileservers")
        {
        }
    }
}

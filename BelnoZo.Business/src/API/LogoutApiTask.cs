/*
 * Sends the Logout controller task with the given token and takes no action on the response, since
 * runHandler is empty.
 */
using System.Threading.Tasks;

namespace BelnoZo.Business.API
{
    public class LogoutApiTask : BaseCtrllerApiTask<BaseApiResponse>
    {
        public LogoutApiTask(string pToken)
        {
            StringArguments["Task"] = "Logout";
            StringArguments["Token"] = pToken;
        }

        override public void runHandler(BaseApiResponse pResponse)
        {
        }
    }
}

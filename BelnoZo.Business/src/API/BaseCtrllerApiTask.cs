/*
 * Pins controller tasks to Settings.ControllerApiUrl; the empty setter drops any redirect URL that
 * the base handle tries to store.
 */
using Logging;

namespace BelnoZo.Business.API
{
    public abstract class BaseCtrllerApiTask<T> : BaseApiTask<T> where T : BaseApiResponse
    {
        private static readonly ILog log = LogManager.GetClassLogger(typeof(BaseCtrllerApiTask<T>));

        protected override string ApiUrl
        {
            get { return Settings.ControllerApiUrl;}
            set{}
        }

        protected BaseCtrllerApiTask() { }
    }
}

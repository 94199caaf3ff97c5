/*
 * Base class that keeps an injected IRequestFactory in a protected field for subclasses.
 */
namespace ClientAPI
{
    public class BaseApi
    {
        protected IRequestFactory requestFactory;

        public BaseApi(IRequestFactory requestFactory)
        {
            this.requestFactory = requestFactory;
        }
    }
}

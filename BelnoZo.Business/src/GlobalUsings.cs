// Names that both DaldeNor and Utilities declare (Utilities' are DaldeNor's under the older namespace) and that files
// importing both namespaces use unqualified.
global using UnixTimeStamp = DaldeNor.UnixTimeStamp;
global using Wildcard = DaldeNor.Wildcard;

namespace BelnoZo.Business
{
    /// <summary>
    /// DaldeNor's singleton under the layer's namespace, so that files importing both DaldeNor and Utilities (which
    /// each name it) find one: the same instance per type.
    /// </summary>
    internal class Singleton<T> : DaldeNor.Singleton<T> where T : class
    {
        protected Singleton()
        {
        }
    }
}

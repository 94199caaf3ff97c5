namespace Utilities
{
    /// <summary>
    /// Written from its callers (PluginFactory, Utilities.Singleton&lt;T&gt;.Instance): the singleton base
    /// of namespace Utilities is DaldeNor's, so both names give one instance per type.
    /// </summary>
    public class Singleton<T> : DaldeNor.Singleton<T> where T : class
    {
        protected Singleton()
        {
        }
    }
}

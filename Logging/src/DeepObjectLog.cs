using System.Linq;
using System.Reflection;

namespace Logging
{
    /// <summary>
    /// Written from its caller (007 EventHandlerExecutor, which logs the event a handler failed on): the state of
    /// an object as one line, its type name and every readable public property as Name=Value.
    /// </summary>
    public static class DeepObjectLog
    {
        public static string GetObjectState(object obj)
        {
            if (obj == null)
                return "null";
            var values = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p =>
                {
                    try { return p.Name + "=" + (p.GetValue(obj) ?? "null"); }
                    catch (TargetInvocationException) { return p.Name + "=?"; }
                });
            return obj.GetType().Name + " { " + string.Join(", ", values) + " }";
        }
    }
}

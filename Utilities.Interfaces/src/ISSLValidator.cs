/*
 * Contract with a single init call to set up certificate validation.
 */
namespace Utilities.Interfaces
{
    public interface ISSLValidator
    {
        void init();
    }
}

/*
 * Contract with one operation that performs a reboot.
 */
namespace Utilities.Interfaces
{
    public interface IReboot
    {
        void DoReboot();
    }

}

/*
 * Forwards a reboot request to the IReboot instance supplied by ConcreteFactory.
 */
namespace Utilities
{
    using Interfaces;

    public class Reboot : UtilitiesAbstractFactory< IReboot >
    {
        public static void DoReboot()
        {
            ConcreteFactory.DoReboot();
        }
    }
}

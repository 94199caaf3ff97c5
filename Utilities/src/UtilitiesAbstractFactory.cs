namespace Utilities
{
    /// <summary>
    /// Base of the static facades (Browser, Drive, Reboot, ...): ConcreteFactory is the platform plugin
    /// that Utils.UtilitiesPluginFactory (092) loads for the interface I.
    /// </summary>
    public class UtilitiesAbstractFactory<I> : global::Utils.UtilitiesAbstractFactory<I>
    {
    }
}

namespace Utilities.Interfaces
{
    /// <summary>
    /// Written from its implementer (054 Utilities.MacOS.CurrentEnvironment): the platform's view of the machine.
    /// </summary>
    public interface ICurrentEnvironment
    {
        bool isPartOfActiveDirectoryDomain { get; }
    }
}

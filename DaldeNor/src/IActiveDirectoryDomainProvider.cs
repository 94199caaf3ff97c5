/*
 * Supplies CurrentEnvironment with whether this machine has joined an Active Directory domain.
 */
namespace DaldeNor
{
    public interface IActiveDirectoryDomainProvider
    {
        bool IsPartOfActiveDirectoryDomain { get; }
    }
}

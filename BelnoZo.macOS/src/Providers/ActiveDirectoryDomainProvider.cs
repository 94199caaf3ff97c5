/*
 * Answers the domain-membership question with a constant: the property always returns false.
 */
using DaldeNor;

namespace BelnoZo.Providers
{
    public class ActiveDirectoryDomainProvider : IActiveDirectoryDomainProvider
    {
        public bool IsPartOfActiveDirectoryDomain
        {
            get
            {
                return (false);
            }
        }


    }
}

/*
 * Implements ICurrentEnvironment for macOS, reporting no Active Directory domain membership.
 */
#region usings

using Utilities.Interfaces;

#endregion

namespace Utilities.MacOS
{
    internal class CurrentEnvironment : ICurrentEnvironment
    {
        /// <summary>
        /// Hardcoded false; no domain lookup happens.
        /// </summary>
        public bool isPartOfActiveDirectoryDomain =>
            false;
    }
}

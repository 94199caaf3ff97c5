/*
 * Reports whether the machine is joined to an Active Directory domain. It asks Netapi32's
 * NetGetJoinInformation first and, if that call fails or the status is unknown, falls back to
 * System.DirectoryServices.
 */
using DaldeNor;
using System;
using System.Runtime.InteropServices;

namespace BelnoZo.Providers
{
    public class ActiveDirectoryDomainProvider : IActiveDirectoryDomainProvider
    {
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int NetGetJoinInformation(string server, out IntPtr domain, out NetJoinStatus status);

        [DllImport("Netapi32.dll")]
        public static extern int NetApiBufferFree(IntPtr Buffer);

        public enum NetJoinStatus
        {
            NetSetupUnknownStatus = 0,
            NetSetupUnjoined,
            NetSetupWorkgroupName,
            NetSetupDomainName
        }

        private static bool isDomainCheckCached;
        private static bool isPartOfActiveDirectoryDomain;

        public bool IsPartOfActiveDirectoryDomain
        {
            get
            {
                NetJoinStatus status = NetJoinStatus.NetSetupUnknownStatus;
                IntPtr pDomain = IntPtr.Zero;
                // A result of zero means success; the returned name buffer is freed in every case
                // because only the status is used.
                int result = NetGetJoinInformation(null, out pDomain, out status);
                if (pDomain != IntPtr.Zero)
                {
                    NetApiBufferFree(pDomain);
                }
                // Only NetSetupDomainName gives true, while a workgroup or unjoined status gives
                // false; the answer is also stored in the static fields.
                if (result == 0 && status != NetJoinStatus.NetSetupUnknownStatus)
                {
                    isPartOfActiveDirectoryDomain = status == NetJoinStatus.NetSetupDomainName;
                    isDomainCheckCached = true;
                    return isPartOfActiveDirectoryDomain;
                }

                try
                {
                    // GetComputerDomain throws when no domain is found, and the catch turns that
                    // into false.
                    string domainName = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain().Name;
                    return !String.IsNullOrEmpty(domainName);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}

/*
 * Turns a VirtualDriveImportOptions value into a concrete IvDrive; each drive type lives in its
 * own namespace, and every one receives the injected filesystem. Mac-only and Windows-only types
 * are rejected with ArgumentException on the wrong platform. Auto is resolved by autoDetect and
 * then passed through create a second time. On Windows, Settings.DriveTypeMappings can steer the
 * Auto choice: the first mapping whose pattern list holds a bare "*" names the default type.
 */
using Client.Workspace.Enums;
using IO.Filesystem;
using System;
using System.Linq;

namespace BelnoZo.Business.VirtualDrive
{
    public class vDriveFactory
    {
        /// <summary>
        /// Private, so the class is used only through its static methods.
        /// </summary>
        private vDriveFactory() { }

        /// <summary>
        /// Creates a new vDrive object of the type specified in pType.
        /// </summary>
        /// <param name="pType">Virtual Driver type</param>
        /// <returns>IvirtualDrive</returns>
        public static IvDrive create(VirtualDriveImportOptions pType, IFilesystem filesystem)
        {
            switch (pType)
            {
                case VirtualDriveImportOptions.Auto:
                    // autoDetect never returns Auto, so this recursion goes only one level deep.
                    return create(autoDetect(), filesystem);
                case VirtualDriveImportOptions.Directory:
                    return new Directory.vDrive(filesystem);
                case VirtualDriveImportOptions.EncFS:
                    if (DaldeNor.CurrentEnvironment.Platform != DaldeNor.OSPlatform.Mac)
                    {
                        throw new ArgumentException("EncFS is only supported on the MacOS platform.");
                    }
                    return new EncFS.vDrive(filesystem);
                case VirtualDriveImportOptions.SolFS:
                    if (DaldeNor.CurrentEnvironment.Platform != DaldeNor.OSPlatform.Windows)
                    {
                        throw new ArgumentException("SolFS is only supported on the Windows platform, did you mean 'SolFSForMac'?.");
                    }
                    // SolFS is the only type here that also takes Settings.MountForAllUsers.
                    return new SolFSV5.vDrive(Settings.MountForAllUsers, filesystem);
                case VirtualDriveImportOptions.WebDAV:
                    return new WebDAV.vDrive(filesystem);
                case VirtualDriveImportOptions.SolFSForMac:
                    if (DaldeNor.CurrentEnvironment.Platform != DaldeNor.OSPlatform.Mac)
                    {
                        throw new ArgumentException("SolFSForMac is only supported on the Mac platform, did you mean 'SolFS'?.");
                    }
                    return new SolFSForMac.vDrive(filesystem);
                case VirtualDriveImportOptions.SparseImageDrive:
                    if (DaldeNor.CurrentEnvironment.Platform != DaldeNor.OSPlatform.Mac)
                    {
                        throw new ArgumentException("Sparce for mac is only supported on the Mac platform, did you mean 'SolFS'?.");
                    }
                    return new SparseForMac.vDrive(filesystem);
                default:
                    // Reached by any enum value that has no case above.
                    throw new ArgumentException(string.Format("The Type argument [{0}] is not supported in this version of the Dashboard software", pType.ToString()));
            }
        }

        public static VirtualDriveImportOptions autoDetect()
        {
            switch (DaldeNor.CurrentEnvironment.Platform)
            {
                case DaldeNor.OSPlatform.Mac: return VirtualDriveImportOptions.SparseImageDrive;
                case DaldeNor.OSPlatform.Windows: return GetDefaultVDriveType();
                // Any platform other than Mac or Windows throws NotSupportedException, which also
                // escapes create when Auto is requested.
                default: throw new NotSupportedException(string.Format("There is no vDrive type for the {0} platform", DaldeNor.CurrentEnvironment.Platform));
            }
        }


        private static VirtualDriveImportOptions GetDefaultVDriveType()
        {
            VirtualDriveImportOptions t = VirtualDriveImportOptions.SolFS;
            // Contains compares whole list entries, so a mapping such as "Directory" → ["*"]
            // qualifies while ["Dat*"] does not. When several mappings qualify, the first in
            // enumeration order wins.
            string vDriveType = Business.Settings.DriveTypeMappings.Where(m => m.Value.Contains("*")).Select(m => m.Key).FirstOrDefault();

            if (!string.IsNullOrEmpty(vDriveType) && !string.IsNullOrWhiteSpace(vDriveType))
            {
                // TryParse resets t to its default on failure, so SolFS is reassigned explicitly;
                // an empty or missing key keeps the initial SolFS. Example: a "*" mapping keyed
                // "WebDAV" yields WebDAV, while one keyed "Foo" yields SolFS.
                if (!Enum.TryParse<VirtualDriveImportOptions>(vDriveType, out t))
                {
                    return t = VirtualDriveImportOptions.SolFS;
                }
            }
            return t;
        }
    }

}

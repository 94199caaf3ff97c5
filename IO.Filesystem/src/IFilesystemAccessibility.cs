using IO.Path;
using System.Collections.Generic;

namespace IO.Filesystem
{
    /// <summary>
    /// Read-only and delete-protection control over paths and the whole drive.
    /// </summary>
    public interface IFilesystemAccessibility
    {
        /// <summary>
        /// Sets the access for the specified paths.
        /// </summary>
        /// <param name="pPathAccessInfo">Provide the paths, which you want to change.</param>
        void SetAccessToPath(PathAccessInfo pPathAccessInfo);

        /// <summary>
        /// Sets the access for the specified paths.
        /// </summary>
        /// <param name="pPathAccessInfos">Provide the paths, list, which you want to change.</param>
        void SetAccessToPaths(IEnumerable<PathAccessInfo> pPathAccessInfos);

        /// <summary>
        /// Resets the access for the specified path to default.
        /// </summary>
        /// <param name="path">The IPath object containing the path to reset access for.</param>
        void ResetAccessToPath(IPath path);

        /// <summary>
        /// Leaves the whole drive's read-only mode, the counterpart of StartReadOnlyDrive.
        /// </summary>
        void ExitReadOnlyDrive();
        void StartReadOnlyDrive();

        /// <summary>
        /// Setzt den Schutz vor zufälligem löschen für den angegebenen Pfad.
        /// </summary>
        /// <param name="path">Der Pfad, bei dem das löschen verhindert bzw. wieder ermöglicht wird</param>
        /// <param name="on">true = delete protection on; false = delete protection off</param>
        void SetDeleteProtection(IPath path, bool on);
    }
}

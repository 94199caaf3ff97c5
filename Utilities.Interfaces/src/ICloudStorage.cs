/*
 * Contract for registering a local folder as cloud storage under a workspace ID, with its display
 * text, image and web links, and for removing it again.
 */
using System;

namespace Utilities.Interfaces
{
    public interface ICloudStorage
    {
        void RegisterDriveAsCloudStorage(String WorkspaceID,
                                         String DisplayName,
                                         String Description,
                                         String ImageUrl,
                                         String LearnMoreURL,
                                         String ManageURL,
                                         String LocalFolderRoot,
                                         String assemblyLocation);


        /// <summary>
        /// Removal takes only the workspace ID, so registration and removal must use the same ID.
        /// </summary>
        void RemoveDriveAsCloudStorage(String WorkspaceID);
    }
}

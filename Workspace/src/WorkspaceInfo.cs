/*
 * Describes a remote workspace's label, name, storage node, folder-sync flag, storage URL and
 * WebDAV URL. Its constructors and setters are internal, so code outside this assembly can read
 * the values but obtains instances only indirectly, such as through WorkSpaceInfoBuilder.
 */
using System;

namespace Workspace
{
    public class WorkspaceInfo
    {
        public string Label
        {
            get;
            internal set;
        }

        public string Name
        {
            get;
            internal set;
        }

        public string StorageNode
        {
            get;
            internal set;
        }

        public bool IsFolderSync
        {
            get;
            internal set;
        }

        public Uri StorageApiUrl
        {
            get;
            internal set;
        }

        public Uri WebDAVUrl
        {
            get;
            internal set;
        }

        /// <summary>
        /// Used by the builder's object initializer.
        /// </summary>
        internal WorkspaceInfo(){}

        /// <summary>
        /// Leaves both URLs null.
        /// </summary>
        internal WorkspaceInfo(
            string label,
            string name,
            string storageNode,
            bool isFolderSync)
        {
            Label = label;
            Name = name;
            StorageNode = storageNode;
            IsFolderSync = isFolderSync;
        }

        /// <summary>
        /// The text leaves out both URLs.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                    "Workspace: [label:{0}], [Name:{1}], [StorageNode:{2}], [IsFolderSync:{3}]",
                    Label, 
                    Name, 
                    StorageNode,
                    IsFolderSync);
        }
    }
}

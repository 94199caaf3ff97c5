/*
 * Collects the fields of a WorkspaceInfo through chained setters and produces it with Build. Each
 * setter assigns one field and returns the same builder, so calls can be strung together, as the
 * info controller does. The label and storage node start as placeholder text and the folder-sync
 * flag starts as false.
 */
using System;
using ClientAPI.Response.Object;
using DaldeNor;
using Vault;

namespace Workspace.Info
{
    public class WorkSpaceInfoBuilder
    {
        public String Name { get; private set; }
        bool isFolderSync;
        /// <summary>
        /// Both URLs stay null in the built info unless their setters run.
        /// </summary>
        Uri storageApiUrl { get; set; }
        Uri webDAVUrl { get; set; }

        public String label = "Not set by WorkSpace builder";
        string storageNode = "Not set by WorkSpace builder";

        public WorkSpaceInfoBuilder (String name)
        {
            Name = name;
        }

        public WorkSpaceInfoBuilder SetName (string name)
        {
            Name = name;
            return this;
        }

        public WorkSpaceInfoBuilder SetLabel (string label)
        {
            this.label = label;
            return this;
        }

        public WorkSpaceInfoBuilder SetStorageNode (string storageNode)
        {
            this.storageNode = storageNode;
            return this;
        }

        public WorkSpaceInfoBuilder SetIsFolderSync (bool isFolderSync)
        {
            this.isFolderSync = isFolderSync;
            return this;
        }

        public WorkSpaceInfoBuilder SetStorageUrl (Uri url)
        {
            this.storageApiUrl = url;
            return this;
        }

        public WorkSpaceInfoBuilder SetWedBavUrl (Uri url)
        {
            this.webDAVUrl = url;
            return this;
        }

        /// <summary>
        /// Each call creates a new WorkspaceInfo from the current values, so later setter calls do
        /// not alter infos that were already built.
        /// </summary>
        public WorkspaceInfo Build ()
        {
            return new WorkspaceInfo () {
                Name = Name,
                Label = label,
                StorageNode = this.storageNode,
                IsFolderSync = this.isFolderSync,
                StorageApiUrl = this.storageApiUrl,
                WebDAVUrl = this.webDAVUrl
            };
        }
    }
}

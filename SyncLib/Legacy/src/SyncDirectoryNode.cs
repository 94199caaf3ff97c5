/*
 * Directory node with in-memory flags whose path is built from a root and a relative path; setting
 * the flags changes only this object.
 */
using IO;
using System;

namespace SyncLib
{
    public class SyncDirectoryNode : DirectoryNode, ILocalDirectoryNode
        {
        public SyncDirectoryNode(IRootNode pRoot, String pRelativePath) : base(pRoot, pRelativePath)
            {
            this.SetPathFromRelativePath(pRoot.Path, pRelativePath);
            }

        public override bool ReadOnly { get; set; }
        public override bool Hidden { get; set; }
        }
    }

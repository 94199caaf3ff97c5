/*
 * Directory node backed by a live file-system entry, so Hidden and ReadOnly are read from and
 * written to the directory's attributes. A node is built for the root directory itself, around an
 * existing entry, or by reopening the directory named by another node's absolute path. Two static
 * helpers turn directory listings into node lists.
 */
using IO;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.IO;
using System.IO.Abstractions;
using SyncLib.Utils.Ioc;
using Unity;
using Unity.Resolution;

namespace SyncLib
{

    public class LocalDirectoryNode : DirectoryNode, ILocalDirectoryNode
        {
        private IDirectoryInfo Info { get; set; }

        /// <summary>
        /// Node for the root directory itself: the relative path is empty and the entry is opened
        /// from the root's path.
        /// </summary>
        public LocalDirectoryNode(IRootNode pRoot, IFileSystem fs) : base(pRoot, "")
            {
            Info = fs.DirectoryInfo.FromDirectoryName(pRoot.Path);
            }

        public LocalDirectoryNode(IRootNode pRoot, IDirectoryInfo pInfo) : base(pRoot, pInfo)
            {
            Info = pInfo;
            }

        /// <summary>
        /// Rebuilds a local node from any node by opening its absolute path through the given file
        /// system.
        /// </summary>
        public LocalDirectoryNode(INodeInfo nodeInfo, IRootNode pRoot, IFileSystem fs) : base(pRoot, nodeInfo.Path.Relative)
            {
            Info = fs.DirectoryInfo.FromDirectoryName(nodeInfo.Path.Absolute);
            }

        public override bool Hidden
            {
            get => Info.Attributes.HasFlag(FileAttributes.Hidden);
            set
                {
                // Attributes are written only when the flag actually changes, and only the Hidden
                // bit is added or masked out, so the other attribute bits are kept.
                if (value)
                    {
                    if (!Info.Attributes.HasFlag(FileAttributes.Hidden))
                        {
                        Info.Attributes = Info.Attributes | FileAttributes.Hidden;
                        }
                    else { return; }
                    }
                else
                    {
                    if (Info.Attributes.HasFlag(FileAttributes.Hidden))
                        {
                        Info.Attributes = Info.Attributes & ~FileAttributes.Hidden;
                        }
                    }
                }
            }

        public override bool ReadOnly
            {
            get => Info.Attributes.HasFlag(FileAttributes.ReadOnly);
            set
                {
                // Same pattern as Hidden: nothing is written when the flag already has the
                // requested value, and only the ReadOnly bit changes.
                if (value)
                    {
                    if (!Info.Attributes.HasFlag(FileAttributes.ReadOnly))
                        {
                        Info.Attributes = Info.Attributes | FileAttributes.ReadOnly;
                        }
                    else { return; }
                    }
                else
                    {
                    if (Info.Attributes.HasFlag(FileAttributes.ReadOnly))
                        {
                        Info.Attributes = Info.Attributes & ~FileAttributes.ReadOnly;
                        }
                    }
                }
            }

        public Boolean Equals(IRootNode p)
            {
            return base.Equals(p);
            }
        /// <summary>
        /// Wraps each entry in order; an empty array gives an empty list.
        /// </summary>
        public static List<IDirectoryNode> GetDirectoryNodes(RootNode pRoot, IDirectoryInfo[] pDirectories)
            {
            List<IDirectoryNode> fileList = new List<IDirectoryNode>();
            foreach (IDirectoryInfo entry in pDirectories)
                {
                fileList.Add(new LocalDirectoryNode(pRoot, entry));
                }

            return fileList;
            }

        public static List<IFileNode> GetFileNodes(RootNode pRoot, IFileInfo[] pFileInfos)
            {
            List<IFileNode> fileList = new List<IFileNode>();
            foreach (IFileInfo entry in pFileInfos)
                {
                // The concrete file node type is whatever the container registered under the name
                // node_info. The overrides hand it this root and this entry as its IRootNode and
                // IFileInfo constructor arguments.
                var nodeInfo = SynclibContainer.Get().Resolve<ILocalFileNode>("node_info", new ResolverOverride[]
                    {
                    new DependencyOverride(typeof(IRootNode), pRoot),
                    new DependencyOverride(typeof(IFileInfo), entry)
                    });
                fileList.Add(nodeInfo);
                }

            return fileList;
            }
        }
    }

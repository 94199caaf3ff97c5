/*
 * File node backed by a live file. Size, attributes and times are read from the cached file entry;
 * setters write to the file at the node's absolute path, then refresh the entry so the next read
 * sees the change. Out-of-range dates are repaired on the file itself, both at construction and
 * when the last-write time is read. The hash is only stored here, never computed.
 */
using System;
using System.Diagnostics.Contracts;
using System.IO;
using System.IO.Abstractions;
using IO;
using Logging;
using SyncLib.Utilities;
using IO.Path;

namespace SyncLib
{
    public abstract class LocalFileNode : FileNode, ILocalFileNode
    {
        private static ILog log = LogManager.GetClassLogger(typeof(LocalFileNode));


        public IFileInfo Info {
            get;
            set;
        }

        /// <summary>
        /// File system used by the setters; it is the real disk unless the third constructor
        /// supplies one.
        /// </summary>
        private IFileSystem fileSystem = new FileSystem();

        private string _hash;
        public LocalFileNode(IRootNode pRoot) : base(pRoot, "")
        { }
        /// <summary>
        /// FixDate runs first, so the file's timestamps may already have changed on disk before the
        /// node exists.
        /// </summary>
        public LocalFileNode(IRootNode pRoot, IFileInfo pInfo) : base(pRoot, pInfo)
        {
            FixDate(pInfo);
            this.Info = pInfo;
        }
        public LocalFileNode(INodeInfo nodeInfo, IRootNode pRoot, IFileSystem fs) : base(pRoot, nodeInfo.Path.Relative)
        {
            this.fileSystem = fs;
            this.Info = fileSystem.FileInfo.FromFileName(nodeInfo.Path.Absolute);
        }
        public override int CreationTimeUtc
            {
            // Unix seconds. Example: a creation time of 1970-01-01 00:01:40 UTC reads as 100.
            get => (int)new DateTimeOffset(Info.CreationTimeUtc).ToUnixTimeSeconds();
            set
                {
                fileSystem.File.SetCreationTimeUtc(this.Path.Absolute, DateTimeOffset.FromUnixTimeSeconds(value).DateTime);
                Info?.Refresh();
                }
            }

        public override bool Hidden
            {
            get => Info.Attributes.HasFlag(FileAttributes.Hidden);
            set
                {
                // Attributes are read fresh from disk rather than from the cached entry, so only
                // the Hidden bit changes and the other bits stay as they currently are.
                FileAttributes attributes = fileSystem.File.GetAttributes(this.Path.Absolute);
                if (value)
                    {
                    fileSystem.File.SetAttributes(this.Path.Absolute, attributes | FileAttributes.Hidden);
                    }
                else
                    {
                    fileSystem.File.SetAttributes(this.Path.Absolute, attributes & ~FileAttributes.Hidden);
                    }
                Info?.Refresh();
                }
            }

        public override int LastWriteTimeUtc
            {
            // Reading can write to the file. A local last-write time before 1980-01-01 is replaced
            // by the creation time when that is later than 1980-01-01; otherwise both times are
            // set to now. A failed repair is logged as a warning, and the stored value is still
            // returned.
            get
                {
                if (Info.Exists)
                    {
                    var lastWriteTime = Info.LastWriteTime;
                    if (Info.LastWriteTime < new DateTime(1980, 1, 1))
                        {
                        try
                            {
                            var creationTime = Info.CreationTime;
                            if (Info.CreationTime > new DateTime(1980, 1, 1))
                                {
                                Info.LastWriteTime = Info.CreationTime;
                                }
                            else
                                {
                                Info.LastWriteTime = DateTime.Now;
                                Info.CreationTime = DateTime.Now;
                                }
                            }
                        catch (Exception e)
                            {
                            log.Warn("Failed getting last update dstamp: " + e.Message);
                            }
                        }
                    }
                return (int)SyncLib.Utilities.UnixTimeStamp.DateTimeToUnixTime(Info.LastWriteTimeUtc);
                }
            set
                {
                File.SetLastWriteTimeUtc(this.Path.Absolute, SyncLib.Utilities.UnixTimeStamp.UnixTimeToDateTime(value));
                Info?.Refresh();
                }
            }

        public override string Hash
            {
            get => _hash;
            set => _hash = value;
            }

        public override long Size
            {
            get => this.Info.Length;
            set { }
            }

        /// <summary>
        /// Creation time outside the range from 1980-01-01 to now becomes now. A last-write time
        /// outside that range becomes the creation time, read after that first step. Errors are
        /// ignored so a failed write doesn't stop construction. Example: created 1975 and modified
        /// 2099 gives both times equal to the current time.
        /// </summary>
        private void FixDate(IFileInfo pInfo)
            {
            if (pInfo.Exists)
                {
                var ctime = pInfo.CreationTime;
                if (pInfo.CreationTime < new DateTime(1980, 1, 1) || pInfo.CreationTime > DateTime.Now)
                    {
                    try
                        {
                        pInfo.CreationTime = DateTime.Now;
                        }
                    catch (Exception)
                        {
                        }
                    }
                var mtime = pInfo.LastWriteTime;
                if (pInfo.LastWriteTime < new DateTime(1980, 1, 1) || pInfo.LastWriteTime > DateTime.Now)
                    {
                    try
                        {
                        pInfo.LastWriteTime = pInfo.CreationTime;
                        }
                    catch (Exception)
                        {
                        }
                    }
                }
            }
        }
    }

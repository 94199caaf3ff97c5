/*
 * Maps files and directories under a workspace root to sync nodes through an injected IFileSystem
 * and IPathFactory. Lookups build LocalDirectoryNode or ClientLocalFileNode objects tied to the
 * shared root, testing for a directory before a file, so a path that is a directory becomes a
 * directory node. On Linux and macOS, the private FileExists and DirectoryExists fall back to a
 * case-insensitive match inside the parent folder. GetChildNodeEvents walks a directory tree
 * recursively and turns each entry into a NodeEvent copied from the triggering event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using DeltaSync.DornevioFile;
using IO;
using IO.Path;
using Logging;
using Messaging.Enum;
using Sync.Messaging.Enum;
using Sync.Node;
using Sync.Replica;
using Sync.Utilities;
using SyncLib.Client.Node;
using SyncLib.Client.Replica;
using SyncLib.DB;
using SyncLib.DB.UnitOfWork;
using IPath = IO.Path.IPath;

namespace SyncLib.FileSystem
{
  public class FilesystemActionsNew : IFileSystemActionsNew
  {
    private static readonly ILog log = LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Shared by every node built here. Its Path also serves as the workspace prefix trimmed in
    /// GetChildNodeEvents.
    /// </summary>
    private readonly IRootNode root;
    private readonly IPathFactory pathFactory;


    public IFileSystem Filesystem { get; private set; }

    public FilesystemActionsNew(IRootNode root, IFileSystem filesystem, IPathFactory pathFactory)
    {
      this.Filesystem = filesystem;
      this.pathFactory = pathFactory;
      this.root = root;
    }

    /// <summary>
    /// Checks if node has a corrosponding dir / file on the filesystem
    /// </summary>
    public bool NodeExists(INodeInfo node)
    {
      // The absolute path is rebuilt from the node's relative path through the path factory, so
      // the check resolves against the factory's result rather than the node's own Path.Absolute.
      IPath path = this.pathFactory.CreateFromRelativePath(node.Path.Relative);
      // Any type other than Directory is checked as a file, so a directory with the same name does
      // not count.
      if (node.Type != NodeType.Directory)
      {
        return this.Filesystem.File.Exists(path.Absolute);
      }
      return this.Filesystem.Directory.Exists(path.Absolute);
    }

    /// <summary>
    /// Checks if path has a corrosponding dir / file on the filesystem
    /// </summary>
    public bool NodeExists(IPath path)
    {
      return this.Filesystem.File.Exists(path.Absolute) || this.Filesystem.Directory.Exists(path.Absolute);
    }

    /// <summary>
    /// Tries to create node on the path.
    /// If file or Directory does not exist node is null
    /// </summary>
    public bool TryGetNode(IPath path, out INodeInfo node)
    {
      if (this.DirectoryExists(path))
      {
        node = new LocalDirectoryNode(root, this.Filesystem.DirectoryInfo.FromDirectoryName(path.Absolute));
        return true;
      }
      if (this.FileExists(path))
      {
        node = new ClientLocalFileNode(root, this.Filesystem.FileInfo.FromFileName(path.Absolute));
        return true;
      }
      node = null;
      return false;
    }

    /// <summary>
    /// Retrives Nodes of the filesystem in the path and returns their corrosponding INodes
    /// </summary>
    /// <returns>List of INodes in this folder</returns>
    public List<INodeInfo> GetChildNodes(IPath path)
    {
      // Files are listed before directories, and the result keeps that order.
      List<string> stringList = new List<string>(this.Filesystem.Directory.GetFiles(path.Absolute));
      stringList.AddRange(new List<string>(this.Filesystem.Directory.GetDirectories(path.Absolute)));
      List<INodeInfo> nodeInfoList = new List<INodeInfo>();
      foreach (string path1 in stringList)
      {
        IPath path2 = this.pathFactory.CreateFromAbsolutePath(path1);
        INodeInfo nodeInfo;
        if (this.DirectoryExists(path2))
        {
          nodeInfo = new LocalDirectoryNode(root, this.Filesystem.DirectoryInfo.FromDirectoryName(path2.Absolute));
        }
        else
        {
          // An entry that is neither a directory nor a file when rechecked, such as one removed
          // after the listing, is skipped instead of causing a failure.
          if (!this.FileExists(path2))
            continue;
          nodeInfo = new ClientLocalFileNode(root, this.Filesystem.FileInfo.FromFileName(path2.Absolute));
        }
        nodeInfoList.Add(nodeInfo);
      }
      return nodeInfoList;
    }

    bool FileExists(IPath path)
    {
      // On Linux, with /w/Foo.txt on disk and a path of /w/foo.txt, the exact check fails. The
      // parent /w is then enumerated, and /w/Foo.txt matches when case is ignored.
      if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) || RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
      {
        if (Filesystem.File.Exists(path.Absolute))
          return true;
        // A path with no parent has no folder to enumerate, so it is reported as missing.
        if (path.Parent == null)
          return false;
        return Filesystem.Directory.EnumerateFiles(path.Parent.Absolute, "*", SearchOption.TopDirectoryOnly)
          .Any(f => string.Equals(f, path.Absolute, StringComparison.OrdinalIgnoreCase));
      }
      return this.Filesystem.File.Exists(path.Absolute);
    }

    bool DirectoryExists(IPath path)
    {
      if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) || RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
      {
        if (Filesystem.Directory.Exists(path.Absolute))
          return true;
        if (path.Parent == null)
          return false;
        // Same fallback as FileExists, but it matches only subdirectory entries of the parent.
        return Filesystem.Directory.EnumerateDirectories(path.Parent.Absolute, "*", SearchOption.TopDirectoryOnly)
          .Any(f => string.Equals(f, path.Absolute, StringComparison.OrdinalIgnoreCase));
      }
      return Filesystem.Directory.Exists(path.Absolute);
    }

    public List<INodeEvent> GetChildNodeEvents(INodeEvent nodeEvent)
    {
      var res = new List<INodeEvent>();
      try
      {
        // Directories come first, and each is followed at once by its own descendants through the
        // recursive call. The list is therefore depth-first, with a folder's files placed after
        // all of its subtrees.
        foreach (var dir in this.Filesystem.Directory.GetDirectories(nodeEvent.Node.Path.Absolute))
        {
          var relativeWorkspace = dir.Substring(this.Filesystem.Path.GetPathRoot(dir).Length);
          relativeWorkspace = relativeWorkspace.TrimStart('/', '\\');
          var workspace = root.Path.TrimStart('/', '\\');
          if (relativeWorkspace.StartsWith(workspace, StringComparison.Ordinal))
          {
            relativeWorkspace = relativeWorkspace.Replace(workspace, "");
          }
          relativeWorkspace = relativeWorkspace.TrimStart('/', '\\');
          INodeInfo n = new LocalDirectoryNode(root, this.Filesystem.DirectoryInfo.FromDirectoryName(pathFactory.CreateFromAbsolutePath(dir).Absolute));

          if (n != null)
          {
            // Child events inherit the parent's event type, rename-candidate flag and skip flag.
            var e = new NodeEvent(n, nodeEvent.EventType, SyncPathType.Directory, nodeEvent.IsRenameCandidate, nodeEvent.SkipEventCreation);
            res.Add(e);
            res.AddRange(GetChildNodeEvents(e));
          }
        }

        foreach (var file in this.Filesystem.Directory.GetFiles(nodeEvent.Node.Path.Absolute))
        {
          var relativeWorkspace = file.Substring(this.Filesystem.Path.GetPathRoot(file).Length);
          relativeWorkspace = relativeWorkspace.TrimStart('/', '\\');
          var workspace = root.Path.TrimStart('/', '\\');
          if (relativeWorkspace.StartsWith(workspace, StringComparison.Ordinal))
          {
            relativeWorkspace = relativeWorkspace.Replace(workspace, "");
          }
          relativeWorkspace = relativeWorkspace.TrimStart('/', '\\');
          INodeInfo n = new ClientLocalFileNode(root, this.Filesystem.FileInfo.FromFileName(file));

          if (n != null)
          {
            // File events are tagged SyncPathType.File.
            var e = new NodeEvent(n, nodeEvent.EventType, SyncPathType.File, nodeEvent.IsRenameCandidate, nodeEvent.SkipEventCreation);
            res.Add(e);
          }
        }
        return res;
      }
      catch (Exception ex)
      {
        // A failure ends the walk at this level, but events collected before it are still
        // returned. A nested call handles its own failure the same way, so the outer walk
        // continues past it.
        log.Debug("FindNodeEventChildrenOnFilesystem Failed", ex);
      }
      return res;
    }
  }
}

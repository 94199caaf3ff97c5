/*
 * Adapts a FileSystemHelper to IFileSystemActions on the client side of sync. The constructor
 * builds one helper over the real disk through System.IO.Abstractions, with a
 * ClientAsyncFileWriterFactory fed by the given progress provider so file writes can report
 * progress. Most members pass their arguments and out values to that helper unchanged, so lookups,
 * hashing, deletes, transfers and rsync-style signatures and deltas behave exactly as the helper
 * defines them. SyncRequest is the exception that answers on its own, and the CreateParentsForNode
 * overloads wrap their callback before passing it on.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Reflection;
using System.Threading.Tasks;
using DeltaSync.DornevioFile;
using IO;
using IO.Path;
using Logging;
using Messaging.Enum;
using DaldeNor;
using Sync.Replica;
using Sync.Messaging.Enum;
using Sync.Utilities;
using SyncLib.Client.Replica;
using IPath = IO.Path.IPath;

namespace SyncLib.FileSystem
{
  public class ClientFileSystemActions : IFileSystemActions
  {
    private static readonly ILog Log = LogManager.GetClassLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private readonly FileSystemHelper _fileSystemHelper;

    /// <summary>
    /// The replica goes to the helper. The helper is never exposed, so all state these members
    /// touch lives in that single instance.
    /// </summary>
    public ClientFileSystemActions(ILocalReplica pLocalReplica, IProgressProvider progressProvider)
    {
      _fileSystemHelper = new FileSystemHelper(pLocalReplica, new System.IO.Abstractions.FileSystem(), new ClientAsyncFileWriterFactory(progressProvider));
    }

    /// <summary>
    /// Approves any request without consulting the helper or the workspace name, returning true
    /// with an empty message.
    /// </summary>
    public Tuple<bool, string> SyncRequest(string pWorkspaceName)
    {
      return new Tuple<bool, string>(true, "");
    }
    public bool TryGetNode(IPath pPath, out INodeInfo node)
    {
      return _fileSystemHelper.TryGetNode(pPath, out node);
    }

    public void GetNodes(List<IPath> pPaths, out List<INodeInfo> foundNodes, out Dictionary<IPath, ResponseCode> errorsOnNodePaths)
    {
      _fileSystemHelper.GetNodes(pPaths, out foundNodes, out errorsOnNodePaths);
    }

    public List<INodeInfo> GetChildNodes(IPath pPath)
    {
      return _fileSystemHelper.GetChildNodes(pPath);
    }

    public void Delete(IPath pPath, NodeType pNodeType)
    {
      _fileSystemHelper.Delete(pPath, pNodeType);
    }

    public async Task AddFile(IFileNode pNode, IRemoteReplica pRemoteReplica, TransferType transferType)
    {
      await _fileSystemHelper.AddFile(pNode, pRemoteReplica, transferType);
    }

    public async Task UpdateFile(IFileNode pNode, IRemoteReplica pRemoteReplica, TransferType transferType)
    {
      await _fileSystemHelper.UpdateFile(pNode, pRemoteReplica, transferType);
    }

    public async Task UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica)
    {
      await _fileSystemHelper.UpdateFileRsync(pNode, pRemoteReplica);
    }

    /// <summary>
    /// Same as the overload above, but also passes a delta supplied by the caller, such as one
    /// returned by GetFileDelta for a signature from GetFileSignature.
    /// </summary>
    public async Task UpdateFileRsync(IFileNode pNode, IRemoteReplica pRemoteReplica, BraberiaFileDelta delta)
    {
      await _fileSystemHelper.UpdateFileRsync(pNode, pRemoteReplica, delta);
    }

    public void AddDirectory(IDirectoryNode pNode)
    {
      _fileSystemHelper.AddDirectory(pNode);
    }

    public List<IFileNode> GetFiles(IPath pPath)
    {
      return _fileSystemHelper.GetFiles(pPath);
    }

    public List<IDirectoryNode> GetDirectories(IPath pPath)
    {
      return _fileSystemHelper.GetDirectories(pPath);
    }

    public IFileNode GetFileNode(IPath pPath)
    {
      return _fileSystemHelper.GetFileNode(pPath);
    }

    public string CalculateFileHash(IFileNode pNode, out bool maySave)
    {
      return _fileSystemHelper.CalculateFileHash(pNode, out maySave);
    }

    public bool FileResumeAllowed(IFileNode pFileNode, string pTempFileHash, long pTempFileSize, DateTime lastWriteTime)
    {
      return _fileSystemHelper.FileResumeAllowed(pFileNode, pTempFileHash, pTempFileSize, lastWriteTime);
    }

    public IDirectoryNode GetDirectoryNode(IPath pPath)
    {
      return _fileSystemHelper.GetDirectoryNode(pPath);
    }

    public void UpdateNode(INodeInfo pNode)
    {
      _fileSystemHelper.UpdateNode(pNode);
    }

    public byte[] GetFile(IFileNode pNode, long pStartByte, long pEndByte)
    {
      return _fileSystemHelper.GetFile(pNode, pStartByte, pEndByte);
    }

    public BraberiaFileSignature GetFileSignature(IPath pPath)
    {
      return _fileSystemHelper.GetFileSignature(pPath);
    }

    public BraberiaFileDelta GetFileDelta(IPath pPath, BraberiaFileSignature signature)
    {
      return _fileSystemHelper.GetFileDelta(pPath, signature);
    }

    public void SetSyncId(IIdentifiable uniqueId)
    {
      _fileSystemHelper.SetSyncId(uniqueId);
    }

    /// <summary>
    /// The callback is wrapped in a lambda, so the helper always receives a non-null delegate even
    /// when directoryCreatedAction is omitted. The null-conditional call then turns each
    /// notification into a no-op.
    /// </summary>
    public void CreateParentsForNode(IPath pPath, Action<IDirectoryNode, string> directoryCreatedAction = null)
    {
      _fileSystemHelper.CreateParentsForNode(pPath, (dir, path) =>
      {
        directoryCreatedAction?.Invoke(dir, path);
      });
    }

    /// <summary>
    /// Same wrapping as above, with pParentStartingPoint passed through as the directory the helper
    /// starts from.
    /// </summary>
    public void CreateParentsForNode(IPath pPath, IDirectoryNode pParentStartingPoint, Action<IDirectoryNode, string> directoryCreatedAction = null)
    {
      _fileSystemHelper.CreateParentsForNode(pPath, pParentStartingPoint, (dir, path) =>
      {
        directoryCreatedAction?.Invoke(dir, path);
      });
    }

    public bool NodeExists(INodeInfo pNode)
    {
      return _fileSystemHelper.NodeExists(pNode);
    }

    public bool NodeExists(IPath pPath)
    {
      return _fileSystemHelper.NodeExists(pPath);
    }

    public bool RenamedNodeExists(INodeInfo pNode)
    {
      return _fileSystemHelper.RenamedNodeExists(pNode);
    }

    public bool RenamedNodeExists(IPath pPath)
    {
      return _fileSystemHelper.RenamedNodeExists(pPath);
    }
  }
}

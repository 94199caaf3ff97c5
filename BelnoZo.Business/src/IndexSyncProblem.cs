/*
 * A sync problem of kind IndexError that carries the IndexData which failed, and prints it
 * together with the file path.
 */
using BelnoZo.Data;
using SyncLib.DB.Models;
using SyncLib.Shared.Index;

namespace BelnoZo.Business
{
    public class IndexSyncProblem : SyncProblem
    {
        public IndexSyncProblem(IndexData indexData, Workspace pWorkspace, Event pSyncPath) : base(pWorkspace, pSyncPath, Problems.Sync.SyncError.IndexError)
        {
            IndexErrorData = indexData;
        }

        public override string ToString()
        {
            // This produces text such as "path[RelativePath: a/b][Parent: a][IndexType:
            // ...][EventType: ...][NodeType: ...]". The constructor does not check indexData, so a
            // null here would throw.
            return (
                FilePath + "[RelativePath: " + IndexErrorData.RelativePath + "]" + "[Parent: " + IndexErrorData.Parent + "]" +
                "[IndexType: " + IndexErrorData.IndexType + "]" + "[EventType: " + IndexErrorData.EventType + "]" +
                "[NodeType: " + IndexErrorData.NodeType + "]");
        }

        public IndexData IndexErrorData { get; private set; }
    }
}

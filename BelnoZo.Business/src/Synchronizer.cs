using System.Collections.Generic;

namespace BelnoZo.Business
{
    /// <summary>
    /// Written from its callers (vDrive, WorkspaceFactory, 068 WorkspaceTask/SyncTask): the sync tool's state of a
    /// workspace, a row of the Synchronizer table: where its archive lives and the alias of the local root.
    /// </summary>
    public class Synchronizer : global::Utilities.Business
    {
        public Synchronizer(Dictionary<string, string> pData) : base(pData)
        {
        }

        public string WorkspaceArchiveDir
        {
            get => Data.TryGetValue("WorkspaceArchiveDir", out string v) ? v : null;
            set => Data["WorkspaceArchiveDir"] = value;
        }

        public string LocalRootAlias
        {
            get => Data.TryGetValue("LocalRootAlias", out string v) ? v : null;
            set => Data["LocalRootAlias"] = value;
        }
    }

    /// <summary>Written from its callers (SynchronizerFactory.getInstance, vDrive, 068).</summary>
    public interface ISynchronizerFactory : global::Utilities.ICachedFactory<Synchronizer>
    {
    }
}

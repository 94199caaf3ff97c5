using System;
using System.Collections.Generic;
using BelnoZo.Business.Syncing;

namespace BelnoZo.Business
{
    /// <summary>
    /// Written from its callers (ISyncPathFactory, SyncPathTable's columns, 068 SyncProblemTask): a path of a
    /// workspace waiting to be synced in one direction, a row of the local SyncPath table.
    /// </summary>
    public class SyncPath : global::Utilities.Business
    {
        public SyncPath(Dictionary<string, string> pData) : base(pData)
        {
        }

        private string get(string pKey) => Data.TryGetValue(pKey, out string v) ? v : null;

        public Guid WorkspaceID
        {
            get => Guid.TryParse(get("WorkspaceID"), out Guid g) ? g : Guid.Empty;
            set => Data["WorkspaceID"] = value.ToString();
        }

        /// <summary>The path, relative to the workspace root.</summary>
        public string FileName { get => get("FileName"); set => Data["FileName"] = value; }

        public SyncPathState Status
        {
            get => Enum.TryParse(get("Status"), out SyncPathState s) ? s : SyncPathState.ToSync;
            set => Data["Status"] = value.ToString();
        }

        public SyncDirection SyncDirection
        {
            get => Enum.TryParse(get("SyncDirection"), out SyncDirection d) ? d : SyncDirection.TwoWay;
            set => Data["SyncDirection"] = value.ToString();
        }

        public SyncPathType Type
        {
            get => Enum.TryParse(get("Type"), out SyncPathType t) ? t : SyncPathType.LocalChange;
            set => Data["Type"] = value.ToString();
        }

        public bool HighPriority
        {
            get => global::Utilities.Parser.toBool(get("HighPriority"));
            set => Data["HighPriority"] = value.ToString();
        }
    }
}

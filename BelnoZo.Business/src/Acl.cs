using System;
using System.Collections.Generic;
using Utilities;

namespace BelnoZo.Business
{
    /// <summary>
    /// Written from its callers (AclFactory, AccountFactory, 068): an account's access to a workspace, a row of
    /// the Acl table. The workspace key is stored encrypted with the OS credential (WorkspaceKeyEnc, in the column WorkspaceKey that AclTable queries).
    /// </summary>
    public class Acl : global::Utilities.Business
    {
        public Acl(Dictionary<string, string> pData) : base(pData)
        {
        }

        private Guid guid(string pKey) => Data.TryGetValue(pKey, out string v) && Guid.TryParse(v, out Guid g) ? g : Guid.Empty;

        public Guid AccountID { get => guid("AccountID"); set => Data["AccountID"] = value.ToString(); }
        public Guid WorkspaceID { get => guid("WorkspaceID"); set => Data["WorkspaceID"] = value.ToString(); }

        public AclState Status
        {
            get => Data.TryGetValue("Status", out string v) && Enum.TryParse(v, true, out AclState s) ? s : AclState.Active;
            set => Data["Status"] = value == AclState.Active ? nameof(AclState.Active) : value.ToString(); // Active has aliases; the table's default and the client layer (035) name it Active
        }

        public string WorkspaceKeyEnc
        {
            get => Data.TryGetValue("WorkspaceKey", out string v) ? v : null;
            set => Data["WorkspaceKey"] = value;
        }

        public string WorkspaceKey
        {
            get => string.IsNullOrEmpty(WorkspaceKeyEnc) ? WorkspaceKeyEnc : Crypter.decryptWithOSCredential(WorkspaceKeyEnc);
            set => WorkspaceKeyEnc = string.IsNullOrEmpty(value) ? value : Crypter.encryptWithOSCredential(value);
        }
    }
}

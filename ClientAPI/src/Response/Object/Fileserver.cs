/*
 * Immutable description of one file server, built from controller replies. Equals and GetHashCode
 * both cover only Label, Name and StorageNode, so entries that differ only in quota, flags or URLs
 * compare equal.
 */
using System;

namespace ClientAPI.Response.Object
{
    public class Fileserver : IEquatable<Fileserver>
    {
        public Fileserver(string pLabel, string pName, string pNode, int pQuota, int pQuotaWarningLevel, string pInstallStatus,
            bool pSendUserList, string pOwnerEmail, bool pOpenEmail2Folder,Uri SptorageApiUrl, Uri pWebDAVUrl)
        {
            Label = pLabel;
            Name = pName;
            StorageNode = pNode;
            Quota = pQuota;
            QuotaWarningLevel = pQuotaWarningLevel;
            InstallStatus = pInstallStatus;
            SendUserList = pSendUserList;
            OwnerEmail = pOwnerEmail;
            OpenEmail2Folder = pOpenEmail2Folder;
            StorageApiUrl = SptorageApiUrl;
            WebDAVUrl = pWebDAVUrl;
        }

        public string Label { get; }
        public string Name { get; }

        public string StorageNode { get; }
        public int Quota { get; }
        public int QuotaWarningLevel { get; }
        public string InstallStatus { get; }
        public bool SendUserList { get; }
        public string OwnerEmail { get; }
        public bool OpenEmail2Folder { get; }

        public Uri StorageApiUrl { get; }
        public Uri WebDAVUrl { get; }

        public bool Equals(Fileserver other)
        {
            // Null is unequal; the string comparisons are ordinal and case-sensitive, and they
            // throw if this instance's Label, Name or StorageNode is null.
            if (other == null) return false;
            if (ReferenceEquals(this, other)) //<=== Try comparing object reference
             return true;
            
            return  Label.Equals(other.Label)
                && Name.Equals(other.Name)
                && StorageNode.Equals(other.StorageNode);
        }

        public override int GetHashCode()
        {
            // Null and empty strings both hash as 0, so they collide.
            int hashName = string.IsNullOrEmpty(Name) ? 0 : Name.GetHashCode();
            int hashLabel = string.IsNullOrEmpty(Label) ? 0 : Label.GetHashCode();
            int hashStorage = string.IsNullOrEmpty(StorageNode) ? 0 : StorageNode.GetHashCode();

            // Starts from a fixed product, then folds in Name, Label and StorageNode in that
            // order, XOR-ing each and multiplying by 16777619 between them; with all three empty,
            // the result is that product multiplied by 16777619 twice more.
            return ((unchecked(216613626 * 16777619) ^ hashName) * 16777619 ^ hashLabel) * 16777619 ^ hashStorage;
        }
    }
}

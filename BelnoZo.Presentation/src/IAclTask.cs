/*
 * Declares ACL tasks: activating a workspace's ACLs with a key, and deleting a single ACL.
 */
using BelnoZo.Business;

namespace BelnoZo.Presentation
{
    public interface IAclTask
    {
        void ActivateAcls(Workspace pWorkspace, string pWorkspaceKey);

        void Delete(Acl pAcl);
    }
}

/*
 * Carries the account, workspace and preferred mount path for the request-password form.
 */
using BelnoZo.Business;
using Utilities;

namespace BelnoZo.Presentation.FormInfo
{
    public class RequestPasswordFormInfo : FormInfo
    {
        private Account _objAccount;
        private Workspace _objWorkspace;
        private string _strPreferredMountPath;

        public RequestPasswordFormInfo(Account pAccount, Workspace pWorkspace, string pPreferredMountPath) : base ( DorneVioForm.RequestPassword)
        {            
            _objWorkspace = pWorkspace;
            _objAccount = pAccount;
            _strPreferredMountPath = pPreferredMountPath;
        }

        public Account Account 
        {
            get { return _objAccount; }
        }

        public Workspace Workspace
        {
            get { return _objWorkspace; }
        }

        public string PreferredMountPath
        {
            get { return _strPreferredMountPath; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            RequestPasswordFormInfo info = pInfo as RequestPasswordFormInfo;

            if ( info == null )
            {
                return false;
            }

            // Two infos match only when both the workspace and the account are equal. The
            // workspace is checked first, so a null workspace on this side throws before the
            // account is looked at.
            if (!_objWorkspace.Equals(info._objWorkspace))
            {
                return false;
            }

            // The mount path is not compared, so the same account and workspace with mount paths
            // X: and Y: count as one form.
            return _objAccount.Equals(info._objAccount);
        }


    }
}

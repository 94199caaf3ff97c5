/*
 * Carries the workspace and an optional path, empty by default, for the invite-guest form.
 */
using BelnoZo.Business;

namespace BelnoZo.Presentation.FormInfo
{
    public class InviteNewGuestFormInfo : FormInfo
    {
        private Workspace _objWorkspace;

        public InviteNewGuestFormInfo(Workspace pWorkspace, string path = "") : base(DorneVioForm.InviteNewGuest)
        {
            _objWorkspace = pWorkspace;
            Path = path;
        }

        public string Path { get; private set; }

        public Workspace Workspace
        {
            get { return _objWorkspace; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            var info = pInfo as InviteNewGuestFormInfo;

            if (info == null)
            {
                return false;
            }

            // Path is not compared, so infos for the same workspace with paths "a" and "b" count
            // as equal. Only the workspace decides whether two infos describe the same form.
            return Workspace.Equals(info.Workspace);
        }
    }
}

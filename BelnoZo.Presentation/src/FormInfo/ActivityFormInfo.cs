/*
 * Describes the Activity form for one workspace; ContentEquals is true only for another
 * ActivityFormInfo whose workspace is Equal to this one, and this workspace must be non-null.
 */
using BelnoZo.Business;

namespace BelnoZo.Presentation.FormInfo
{
    public class ActivityFormInfo : FormInfo
    {
        private Workspace _objWorkspace;

        public ActivityFormInfo(Workspace pWorkspace) : base(DorneVioForm.Activity)
        {
            _objWorkspace = pWorkspace;
        }

        public Workspace Workspace
        {
            get { return _objWorkspace; }
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            var loInfo = pInfo as ActivityFormInfo;
            if (loInfo == null)
                return false;

            return _objWorkspace.Equals(loInfo._objWorkspace);
        }
    }
}

/*
 * Identifies the sync-problem-handler form, which carries no data: any two such infos are equal,
 * and other types are not.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class SyncProblemHandlerFormInfo : FormInfo
    {
        public SyncProblemHandlerFormInfo() : base(DorneVioForm.SyncProblemHandler)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            if ((pInfo as SyncProblemHandlerFormInfo) == null)
                return false;
            return true;
        }
    }
}

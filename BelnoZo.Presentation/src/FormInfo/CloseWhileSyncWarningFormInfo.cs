/*
 * Describes the CloseWhileSyncWarning form; it has no data, so ContentEquals only checks that the
 * other descriptor is the same type.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class CloseWhileSyncWarningFormInfo : FormInfo
    {
        public CloseWhileSyncWarningFormInfo() : base(DorneVioForm.CloseWhileSyncWarning)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            if (!(pInfo is CloseWhileSyncWarningFormInfo))
                return false;
            return true;
        }
    }
}

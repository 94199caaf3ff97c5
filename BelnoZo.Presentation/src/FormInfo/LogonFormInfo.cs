/*
 * Identifies the logon form, which carries no data: any two LogonFormInfo instances compare equal,
 * and any other type does not.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class LogonFormInfo : FormInfo
    {
        public LogonFormInfo() : base(DorneVioForm.Logon)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            if ( (pInfo as LogonFormInfo) == null )
                return false;
            return true;
        }
    }
}

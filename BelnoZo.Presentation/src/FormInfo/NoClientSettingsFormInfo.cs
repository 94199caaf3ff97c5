/*
 * Identifies the no-client-settings form, which carries no data: any two such infos are equal, and
 * other types are not.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class NoClientSettingsFormInfo : FormInfo
    {
        public NoClientSettingsFormInfo() : base(DorneVioForm.NoClientSettings)
        {
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            if ((pInfo as NoClientSettingsFormInfo) == null)
                return false;
            return true;
        }
    }
}

/*
 * Carries the file path for the unlock-item form, stored in Unicode normalization form C.
 */
using Utilities;

namespace BelnoZo.Presentation.FormInfo
{
    public class UnlockFormInfo : FormInfo
    {
        public string FilePath { get; private set; }

        public UnlockFormInfo(string pFilePath) : base ( DorneVioForm.UnlockItem)
        {
            // A null path throws here, because IsNormalized is called on it.
            FilePath = pFilePath.IsNormalized() ? pFilePath : pFilePath.Normalize();
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            // The path is ignored, so infos for two different files compare equal.
            if ((pInfo as UnlockFormInfo) == null)
                return false;
            return true;
        }
    }
}

/*
 * Carries the file path for the lock-item form, stored in Unicode normalization form C.
 */
using Utilities;

namespace BelnoZo.Presentation.FormInfo
{
    public class LockFormInfo : FormInfo
    {
        public string FilePath { get; private set; }

        public LockFormInfo(string pFilePath) : base ( DorneVioForm.LockItem)
        {
            // A null path throws here, because IsNormalized is called on it.
            FilePath = pFilePath.IsNormalized()? pFilePath : pFilePath.Normalize();
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            // The path is ignored, so infos for two different files compare equal.
            if ((pInfo as LockFormInfo) == null)
                return false;
            return true;
        }
    }
}

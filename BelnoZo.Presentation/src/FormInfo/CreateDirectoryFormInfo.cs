/*
 * Describes the CreateDirectory form for one path, set once in the constructor; ContentEquals
 * compares paths with ordinal string equality, so the path must be non-null.
 */
namespace BelnoZo.Presentation.FormInfo
{
    public class CreateDirectoryFormInfo : FormInfo
    {
        public string Path
        {
            get;
            private set;
        }

        public CreateDirectoryFormInfo(string path) : base(DorneVioForm.CreateDirectory)
        {
            Path = path;
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            var loInfo = pInfo as CreateDirectoryFormInfo;
            if (loInfo == null)
                return false;

            return Path.Equals(loInfo.Path);
        }
    }
}

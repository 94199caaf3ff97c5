/*
 * Describes the FolderLink form for one folder path, stored in Unicode Form C so that paths
 * differing only in how accented characters are composed compare equal.
 */
using System;

namespace BelnoZo.Presentation.FormInfo
{
    public class FolderLinkFormInfo : FormInfo
    {
        private string _strFolderPath;
        public string FolderPath { get { return _strFolderPath; } }
        public FolderLinkFormInfo(string pFolderPath) : base(DorneVioForm.FolderLink)
        {
            // Normalize is skipped when the path is already normalized; a null path throws here.
            _strFolderPath = pFolderPath.IsNormalized() ? pFolderPath : pFolderPath.Normalize();
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            var loInfo = pInfo as FolderLinkFormInfo;
            if (loInfo == null)
                return false;

            return FolderPath.Equals(loInfo.FolderPath);
        }
    }
}

/*
 * Describes the GetLink form for a path kept twice: normalized to Form C for comparison, and
 * exactly as passed in, exposed as NotNormalPath.
 */
using System;

namespace BelnoZo.Presentation.FormInfo
{
    public class GetLinkFormInfo : FormInfo
    {
        private string _strPath;
        private string _strNotNormal;

        public string Path { get { return _strPath; } }
        public string NotNormalPath { get { return _strNotNormal; } }

        public GetLinkFormInfo(string pPath) : base(DorneVioForm.GetLink)
        {
            _strPath = pPath.IsNormalized() ? pPath : pPath.Normalize();
            _strNotNormal = pPath;
        }
        public override bool ContentEquals(FormInfo pInfo)
        {
            var loInfo = pInfo as GetLinkFormInfo;
            if (loInfo == null)
                return false;

            // Only the normalized path is compared, so raw inputs that differ just in character
            // composition still match.
            return Path.Equals(loInfo.Path);
        }
    }
}

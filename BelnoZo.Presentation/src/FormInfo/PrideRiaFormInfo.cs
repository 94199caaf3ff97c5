/*
 * Describes the PrideRia form for one file path, normalized to Unicode Form C unless it already
 * is; ContentEquals compares these normalized paths ordinally, and a null path throws.
 */
using System;

namespace BelnoZo.Presentation.FormInfo
{
    public class PrideRiaFormInfo : FormInfo
    {
        private string _strFilePath;
        public string FilePath { get { return _strFilePath; } }
        public PrideRiaFormInfo(string pFilePath) : base(DorneVioForm.PrideRia)
        {
            _strFilePath = pFilePath.IsNormalized() ? pFilePath : pFilePath.Normalize();
        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            var loInfo = pInfo as PrideRiaFormInfo;
            if (loInfo == null)
                return false;

            return FilePath.Equals(loInfo.FilePath);
        }
    }
}

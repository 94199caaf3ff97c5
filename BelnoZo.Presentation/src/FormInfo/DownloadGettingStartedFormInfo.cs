/*
 * Records which version and language the getting-started download form should use. Two instances
 * match when both the version and the language are equal.
 */
using System;

namespace BelnoZo.Presentation.FormInfo
{
    public class DownloadGettingStartedFormInfo:FormInfo
    {
        private Version _version;
        private String _language;
        public DownloadGettingStartedFormInfo(Version pVersion, String pLanguage) : base(DorneVioForm.DownloadGettingStarted)
        {
            _version = pVersion;
            _language = pLanguage;
        }

        public String Language
        {
            get
            {
                return _language;
            }

        }

        public Version Version
        {
            get
            {
                return _version;
            }

        }

        public override bool ContentEquals(FormInfo pInfo)
        {
            DownloadGettingStartedFormInfo objInfo = pInfo as DownloadGettingStartedFormInfo;
            if (objInfo == null)
            {
                return false;
            }
            // Both checks use operators: System.Version's == compares the version numbers and
            // accepts null, and string == compares text, so null on either side is allowed.
            return _version == objInfo._version && _language == objInfo._language;
        }
    }
}

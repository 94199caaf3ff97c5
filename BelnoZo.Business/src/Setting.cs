using System;
using System.Collections.Generic;
using DaldeNor;
using ErrorHandling;
using Utilities;

namespace BelnoZo.Business
{
    /// <summary>
    /// Written from its callers (SettingFactory, Settings, 068): one named setting of the roaming Setting table.
    /// As LocalSetting does, the stored Value is the form encrypted with the OS credential; a value that can't
    /// be decrypted reads as null (callers then take their default).
    /// </summary>
    public class Setting : global::Utilities.Business
    {
        public Setting(Dictionary<string, string> pData) : base(pData)
        {
        }

        public string Name
        {
            get => Data.TryGetValue("Name", out string v) ? v : null;
            set => Data["Name"] = value;
        }

        public string Value
        {
            get
            {
                if (!Data.TryGetValue("Value", out string v) || v == null)
                    return null;
                try
                {
                    return Crypter.decryptWithOSCredential(v);
                }
                catch (Exception ex)
                {
                    Singleton<ErrorReportManager>.Instance.Report(ErrorCodes_Client.Data_Internal, String.Format("Failed to decrypt Setting Value for Key {0}", Name), ex);
                    return null;
                }
            }
            set => Data["Value"] = value == null ? null : Crypter.encryptWithOSCredential(value);
        }
    }
}

/*
 * Wraps a key-value dictionary as a named setting whose Value goes through
 * Crypter.encryptWithOSCredential when written and decryptWithOSCredential when read. Errors from
 * either call are reported to the shared ErrorReportManager and not thrown.
 */
using System;
using System.Collections.Generic;
using Utilities;
using ErrorHandling;
using DaldeNor;

namespace BelnoZo.Business
{
    public class LocalSetting : Utilities.Business
    {
        #region Constructors

        public LocalSetting(Dictionary<string, string> dictData) : base(dictData)
        { }

        #endregion

        #region Properties

        public string Name
        {
            get
            {
                string value = null;

                // Returns null when the "Name" key is absent.
                if (Data.ContainsKey("Name"))
                {
                    value = Data["Name"].ToString();
                }

                return value;
            }
            set
            {
                Data["Name"] = value;
            }
        }

        public string Value
        {
            get
            {
                string value = null;

                // A missing or null entry returns null without calling the decrypter.
                if ( Data.ContainsKey( "Value" ) && Data["Value"] != null )
                {
                    try
                    {
                        value = Crypter.decryptWithOSCredential( Data["Value"].ToString() );
                    }
                    catch ( Exception ex )
                    {
                        // After the report the getter returns null, so callers see the same result
                        // as for an absent value.
                        Singleton<ErrorReportManager>.Instance.Report( ErrorCodes_Client.Data_Internal, String.Format( "Failed to decrypt LocalSetting Value for Key {0}", Name ), ex );
                    }
                }
                
                return value;
            }
            set
            {
                try
                {
                    Data["Value"] = Crypter.encryptWithOSCredential( value );
                }
                catch ( Exception ex )
                {
                    // The assignment to Data is skipped when encryption throws, so any previously
                    // stored value stays in place.
                    Singleton<ErrorReportManager>.Instance.Report( ErrorCodes_Client.Data_Internal, String.Format( "Failed to encrypt LocalSetting Value for Key {0}", Name ), ex );
                }
            }
        }

        #endregion


    }
}

/*
 * Downloads the client settings for this brand and operating system, writes each one into the
 * local settings store, and records when that happened.
 */
using System;
using System.Collections.Generic;

using BelnoZo.Business.API.ApiResponses;

namespace BelnoZo.Business.API
{
    public class GetClientSettingsApiTask : BaseCtrllerApiTask<GetClientSettingsApiResponse>
    {
        public GetClientSettingsApiTask()
        {
        }

        protected override string ApiUrl { get { return "https://" + Settings.ServerHostname + "/api/controller/Client/Settings/" + Settings.BrandingID + "/" +
                                        Settings.ClientOperatingSystem; } set { } }

        public override void runHandler(GetClientSettingsApiResponse pResponse)
        {
            if (pResponse.Success)
            {
                //go through the settings and write them to the memory
                foreach (KeyValuePair<string, string> pair in pResponse.Settings)
                {
                    // A failure on one setting is swallowed so the remaining settings are still
                    // applied.
                    try
                    {
                        SettingFactory.getInstance().updateByName(pair.Key, pair.Value);
                    }
                    catch
                    { }
                }
                // The timestamp is set only on success, after the loop, even if some settings
                // failed.
                Settings.LastClientSettingsUpdateTimeStamp = DateTime.Now;
            }
        }
    }
}

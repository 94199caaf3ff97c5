/*
 * Builds the client settings request, which sends an OS code chosen from the platform and adds the
 * brand only when one is given.
 */
using DaldeNor;
using System;

namespace ClientAPI.Request
{
    public class GetClientSettings : ControllerRequest {

        public GetClientSettings(OSPlatform osPlatform, string brand) {

            string os = "";
            // Platforms other than MacOSX and Windows leave os empty, but the os parameter is
            // still sent.
            switch (osPlatform) {
                case OSPlatform.MacOSX:
                    os = "macosx";
                    break;
                case OSPlatform.Windows:
                    os = "mswin";
                    break;
            }

            Params.Add("os", os);

            if (!String.IsNullOrEmpty(brand))
            {
                Params.Add("Brand", brand);
            }
        }
    }
}

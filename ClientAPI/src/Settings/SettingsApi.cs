/*
 * Fetches client settings for the platform and brand given at construction. Each GetSettings call
 * builds the request, sends it through a new RequestFactory typed to the settings response, and
 * returns that response's own dictionary object; a response built without XML carries an empty
 * dictionary.
 */
using ClientAPI.Request;
using ClientAPI.Response;
using DaldeNor;
using System.Collections.Generic;

namespace ClientAPI.Settings
{
    public class SettingsApi : ISettingsApi
    {
        private readonly string brand;
        private readonly OSPlatform osPlatform;
        private readonly Logging.ILog applicationLog;

        public SettingsApi(Logging.ILog applicationLog, OSPlatform osPlatform, string brand) {
            this.brand = brand;
            this.osPlatform = osPlatform;
            this.applicationLog = applicationLog;
        }

        public Dictionary<string, string> GetSettings()
        {
            var request = new ClientAPI.Request.GetClientSettings(osPlatform, brand);
            var requestFactory = new RequestFactory();
            var response = requestFactory.Send<ClientAPI.Response.GetClientSettings>(request);
            return response.Settings;
        }
    }
}

/*
 * Reads a settings reply into a name-to-value dictionary, taking the Name and Value texts of each
 * Settings/Setting node. The two-argument constructor leaves the dictionary empty.
 */
using ClientAPI;
using Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ClientAPI.Response{
    public class GetClientSettings : Response
    {
        public Dictionary<string, string> Settings = new Dictionary<string, string>();
        private static ILog log = LogManager.GetClassLogger(typeof(GetClientSettings));

        public GetClientSettings(Status pStatus, string pMessage) : base(pStatus, pMessage)
        {
        }

        public GetClientSettings(Status pStatus, string pMessage, XmlNode pXml) : base(pStatus, pMessage)
        {


            string key, value;

            // Each Setting XML node contains information about a current setting
            foreach (XmlNode settingXml in pXml.SelectNodes("Settings/Setting"))
            {
                // A node missing Name or Value, or a name already added, throws here; the catch
                // logs the error and moves on to the next node, so the first value for a duplicate
                // name is the one kept.
                try {
                    key = settingXml.SelectSingleNode("Name").InnerText;
                    value = settingXml.SelectSingleNode("Value").InnerText;
                    Settings.Add(key, value);

                } catch (Exception) {
                    log?.Error("Failed getting some settings from GetClientSettings API");
                }
            }
        }
    }
}

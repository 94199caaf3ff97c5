/*
 * A pipe message that carries settings as name-value pairs, collected into the Settings
 * dictionary. Given a null node, the internal constructor builds a header-only message from its
 * arguments, with Task set to UpdateSetting and an empty dictionary.
 */
using Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace ClientAPI.Response.Pipe {
    public class UpdateSettings : PipeMessage {

        private static ILog log = LogManager.GetClassLogger(typeof(UpdateSettings));

        public Dictionary<string, string> Settings { get; internal set; } = new Dictionary<string, string>();

        private const string settingsTag = "Settings";
        private const string nameTag = "Name";
        private const string valueTag = "Value";

        internal UpdateSettings(String accountName, String password, Guid locationID, Version clientVersion, DateTime creationTimeStamp, XmlNode pipeMsg) : base(pipeMsg) {
            if (pipeMsg == null) {
                AccountName = accountName;
                Password = password;
                LocationID = locationID;
                ClientVersion = clientVersion;
                CreationTimeStamp = creationTimeStamp;
                AccountName = accountName;

                Task = PipeMessageType.UpdateSetting;
            }
        }

        public UpdateSettings(XmlNode pipeMsg) : base(pipeMsg) {
            
            // The outer catch handles a null node: the base skips it, SelectNodes then throws, and
            // the message ends up with no settings and one logged error.
            try {
                string key, value;

                // Each setting node contains a pair of Name and Value tags.
                foreach (XmlNode settingXml in pipeMsg.SelectNodes("Body/Settings")) {
                    // Each Body/Settings element is a single pair with Name and Value children,
                    // not a container of pairs. A pair missing either child, or repeating an
                    // earlier name, is logged and skipped, so the first value for a name is the
                    // one kept.
                    try {

                        key = settingXml.SelectSingleNode(nameTag).InnerText;
                        value = settingXml.SelectSingleNode(valueTag).InnerText;
                        Settings.Add(key, value);

                    } catch (Exception) {
                        log?.Error("Failed getting some settings from GetClientSettings API");
                    }
                }

            } catch (Exception) {
                log?.Error("Failed getting some settings from GetClientSettings API");
            }
        }
    }
}

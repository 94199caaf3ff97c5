/*
 * Received UpdateSettings message that turns each child of /PipeMsg/Body/Settings into a
 * Name-to-Value entry in Settings.
 */
using System.Collections.Generic;
using System.Xml;

namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class UpdateSettingsPipeMsg : BasePipeMsg
    {
        protected const string singleAccountModeTag = "SingleAccountMode";

        private Dictionary<string, string> _dicSettings = new Dictionary<string, string>();

        public UpdateSettingsPipeMsg(string xml)
            : base(xml)
        {
            this.Task = "UpdateSettings";

            var doc = new XmlDocument();
            doc.LoadXml(xml);
            // A message without Body/Settings leaves nodes null, and the loop then throws
            // NullReferenceException.
            var nodes = doc.SelectSingleNode("/PipeMsg/Body/Settings");
            foreach (XmlNode node in nodes.ChildNodes)
            {
                // Add throws ArgumentException on a repeated Name. A child without Name or Value
                // throws NullReferenceException. Neither is caught here.
                _dicSettings.Add(node.SelectSingleNode("Name").InnerText, node.SelectSingleNode("Value").InnerText);
            }
        }

        public Dictionary<string, string> Settings
        {
            get
            {
                return _dicSettings;
            }
        }
    }
}

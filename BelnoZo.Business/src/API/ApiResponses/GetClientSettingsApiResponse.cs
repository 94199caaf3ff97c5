/*
 * Builds the result of a client-settings request from the raw server reply, which may be XML or
 * JSON. The string constructor starts from a success status with an empty message. It then sends
 * the text to parseXml when the first non-whitespace character is '<', and to parseJson otherwise.
 * Both parsers overwrite Status and Message from the reply and fill Settings only when Success
 * holds afterwards. On any exception they report the raw reply and fall back to the request-failed
 * code with a helpdesk message.
 */
using ErrorHandling;
using DaldeNor;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.Json;

namespace BelnoZo.Business.API.ApiResponses
{
    public class GetClientSettingsApiResponse : BaseApiResponse
    {
        private const string _settingsTag = "Settings";
        private const string _settingTag = "Setting";
        private const string _nameTag = "Name";
        private const string _valueTag = "Value";

        /// <summary>
        /// Starts as an empty dictionary in both constructors. On the XML path, entries read before
        /// a later Setting fails stay in place. On the JSON path, the parsed dictionary is swapped
        /// in only on success.
        /// </summary>
        public Dictionary<string, string> Settings { get; private set; }

        public GetClientSettingsApiResponse(int pStatus, string pMessage)
            : base(pStatus, pMessage)
        {
            Settings = new Dictionary<string, string>();
        }

        // Parse either XML or JSON
        public GetClientSettingsApiResponse(string response)
            : base((int)ApiStatusCode.ApiSuccess, string.Empty)
        {
            Settings = new Dictionary<string, string>();

            // Null, empty or whitespace-only input skips both parsers and becomes a failed request
            // without calling the error reporter.
            if (string.IsNullOrWhiteSpace(response))
            {
                Status = (int)LogCode.API_GETCLIENTSETTINGS_REQUEST_FAILED;
                Message = "There is a problem on the server. Please try again, or contact the helpdesk.";
                return;
            }

            // Example: "  <Root>..." goes to parseXml, while "{...}" or any other leading
            // character goes to parseJson.
            if (response.TrimStart().StartsWith("<", StringComparison.Ordinal))
            {
                parseXml(response);
            }
            else
            {
                parseJson(response);
            }
        }

        private void parseXml(string response)
        {
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(response);
                var root = doc.SelectSingleNode(_strRootTag);
                Status = int.Parse(root.SelectSingleNode(_strStatusTag).InnerText);
                Message = root.SelectSingleNode(_strMessageTag).InnerText;
                // Settings are read only when the base Success check passes after Status and
                // Message have been taken from the reply.
                if (!Success) return;

                foreach (XmlNode setting in root.SelectNodes($"{_settingsTag}/{_settingTag}"))
                {
                    var name = setting.SelectSingleNode(_nameTag).InnerText;
                    var value = setting.SelectSingleNode(_valueTag).InnerText;
                    // The indexer is used rather than Add, so a repeated Name keeps its last Value
                    // instead of throwing.
                    Settings[name] = value;
                }
            }
            catch (Exception e)
            {
                Singleton<ErrorReportManager>.Instance.Report(
                    LogCode.API_GETCLIENTSETTINGS_CREATED_RESPONSE_FAILED,
                    "Creating a new GetClientSettingsApiResponse failed! Tried using Xml:" + response, e);
                Status = (int)LogCode.API_GETCLIENTSETTINGS_REQUEST_FAILED;
                Message = "There is a problem on the server. Please try again, or contact the helpdesk.";
            }
        }

        private void parseJson(string response)
        {
            try
            {
                var dto = ClientSettingsJsonResponse.Parse(response);
                Status = dto.Status;
                Message = dto.Message;
                if (Success)
                {
                    Settings = dto.Settings;
                }
            }
            catch (Exception e)
            {
                Singleton<ErrorReportManager>.Instance.Report(
                    LogCode.API_GETCLIENTSETTINGS_CREATED_RESPONSE_FAILED,
                    "Creating a new GetClientSettingsApiResponse failed! Tried using Json:" + response, e);
                Status = (int)LogCode.API_GETCLIENTSETTINGS_REQUEST_FAILED;
                Message = "There is a problem on the server. Please try again, or contact the helpdesk.";
            }
        }
    }
}

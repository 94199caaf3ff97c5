/*
 * Parses a JSON client-settings reply into a status, a message and a flat dictionary from name to
 * string. Parse reads status and message from a root object, then looks for the settings under
 * data.settings, then under data, and falls back to the root itself. A non-success status returns
 * before any settings are read. readSettings accepts either an array of name/value objects or a
 * plain object, and jsonValueToString turns every value into a string. Any exception is reported
 * and replaced by a fixed error response.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using ErrorHandling;
using DaldeNor;

namespace BelnoZo.Business.API.ApiResponses
{
    public class ClientSettingsJsonResponse
    {
        /// <summary>
        /// Example: {"data":{"settings":{"Timeout":30}}} has no status, so the status stays at the
        /// success default. The data object holds settings, which is an object, so
        /// Settings["Timeout"] becomes "30".
        /// </summary>
        public static ClientSettingsJsonResponse Parse(string response)
        {
            try
            {
                using var json = JsonDocument.Parse(response);
                JsonElement root = json.RootElement;
                // Defaults to the whole root, so a bare array, or an object without a data
                // property, is itself treated as the settings container.
                JsonElement dataElement = root;
                ClientSettingsJsonResponse jsonResponse = new ClientSettingsJsonResponse();

                if (root.ValueKind == JsonValueKind.Object)
                {
                    // A status that is missing or is not an Int32 leaves Status at its ApiSuccess
                    // default, so the settings of such a reply are still read.
                    if (root.TryGetProperty("status", out JsonElement statusElement) && statusElement.TryGetInt32(out int status))
                    {
                        jsonResponse.Status = status;
                    }

                    if (root.TryGetProperty("message", out JsonElement messageElement) &&
                        messageElement.ValueKind == JsonValueKind.String)
                    {
                        jsonResponse.Message = messageElement.GetString();
                    }

                    if (root.TryGetProperty("data", out JsonElement rootDataElement))
                    {
                        dataElement = rootDataElement;
                    }
                }

                // Error replies come back with Settings empty and only Status and Message filled.
                if (jsonResponse.Status != (int)ApiStatusCode.ApiSuccess)
                {
                    return jsonResponse;
                }

                JsonElement settingsElement = dataElement;
                if (dataElement.ValueKind == JsonValueKind.Object &&
                    dataElement.TryGetProperty("settings", out JsonElement nestedSettingsElement))
                {
                    settingsElement = nestedSettingsElement;
                }

                jsonResponse.readSettings(settingsElement);
                return jsonResponse;
            }
            catch (Exception exception)
            {
                // The raw response text goes into the report. The object returned carries status
                // 3802, the fixed message and an empty Settings dictionary.
                Singleton<ErrorReportManager>.Instance.Report(LogCode.ApiTasksException,
                    "Creating a new ClientSettingsJsonResponse failed! Tried using Json:" + response, exception);
                return new ClientSettingsJsonResponse
                {
                    Status = 3802,
                    Message = "There is a problem on the server. Please try again, or contact the helpdesk."
                };
            }
        }

        /// <summary>
        /// Array entries that aren't objects, or that lack a usable name or value, are skipped. A
        /// later entry with the same name overwrites an earlier one. A settings element of any
        /// other kind, such as a string or null, adds nothing.
        /// </summary>
        private void readSettings(JsonElement settings)
        {
            if (settings.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement setting in settings.EnumerateArray())
                {
                    if (setting.ValueKind != JsonValueKind.Object)
                    {
                        continue;
                    }

                    if (tryGetSettingName(setting, out string? name) &&
                        tryGetSettingValue(setting, out string? value))
                    {
                        Settings[name!] = value!;
                    }
                }

                return;
            }

            if (settings.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty setting in settings.EnumerateObject())
                {
                    Settings[setting.Name] = jsonValueToString(setting.Value);
                }
            }
        }

        /// <summary>
        /// Tries "name" before "Name". A string "name" decides the result on its own, so a blank
        /// "name" returns false without trying "Name". A "name" that isn't a string falls through
        /// to "Name".
        /// </summary>
        private static bool tryGetSettingName(JsonElement setting, out string? name)
        {
            name = null;

            if (setting.TryGetProperty("name", out JsonElement nameElement) && nameElement.ValueKind == JsonValueKind.String)
            {
                name = nameElement.GetString();
                return !string.IsNullOrWhiteSpace(name);
            }

            if (setting.TryGetProperty("Name", out nameElement) && nameElement.ValueKind == JsonValueKind.String)
            {
                name = nameElement.GetString();
                return !string.IsNullOrWhiteSpace(name);
            }

            return false;
        }

        /// <summary>
        /// Unlike the name, a value of any JSON kind is accepted. So {"name":"X","value":null}
        /// succeeds and stores an empty string.
        /// </summary>
        private static bool tryGetSettingValue(JsonElement setting, out string? value)
        {
            value = null;

            if (setting.TryGetProperty("value", out JsonElement valueElement))
            {
                value = jsonValueToString(valueElement);
                return true;
            }

            if (setting.TryGetProperty("Value", out valueElement))
            {
                value = jsonValueToString(valueElement);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Numbers keep their JSON text. Objects and arrays are kept as raw JSON, so [1,2] becomes
        /// the string "[1,2]".
        /// </summary>
        private static string jsonValueToString(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.String:
                    return value.GetString();
                case JsonValueKind.Number:
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return value.ToString();
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return string.Empty;
                default:
                    return value.GetRawText();
            }
        }

        /// <summary>
        /// Defaults to success, so a reply without a status field is handled as successful.
        /// </summary>
        public int Status { get; private set; } = (int)ApiStatusCode.ApiSuccess;

        public string Message { get; private set; } = string.Empty;

        /// <summary>
        /// Uses the default comparer, so the keys are case-sensitive.
        /// </summary>
        public Dictionary<string, string> Settings { get; private set; } = [];
    }
}

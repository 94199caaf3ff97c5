/*
 * Turns the server's client-version reply into two Version values and a day count until a
 * deadline. Parse reads the fields from a top-level "data" object when present, and otherwise from
 * the root. It hands that element to parseVersion and parseDeadlineInDays. Every failure falls
 * back to empty values, Version() (0.0) and a null deadline, so Parse always returns an object.
 */
using ErrorHandling;
using DaldeNor;
using System;
using System.Text.Json;

namespace BelnoZo.Presentation
{
    // example:
    // {"status":200,"message":"success","data":{"availableVersion":"18.0.5.417","forceVersion":"9.0.4.172","deadline":"1703203025"}}
    public class ClientVersionResponse
    {
        /// <summary>
        /// A parsed version response object that is built based on the server's
        /// client version response
        /// </summary>
        public Version ForceVersion { get; private set; } = new Version();
        public Version AvailableVersion { get; private set; } = new Version();
        /// <summary>
        /// Whole days from today's local date to the deadline's local date; negative once the
        /// deadline has passed, null when it is absent or unreadable.
        /// </summary>
        public int? DeadlineInDays { get; private set; }

        public static ClientVersionResponse Parse(string response)
        {
            try
            {
                // Empty or whitespace input yields the default object without reporting an error.
                if (string.IsNullOrWhiteSpace(response))
                {
                    return new ClientVersionResponse();
                }

                using (var json = JsonDocument.Parse(response))
                {
                    var root = json.RootElement;
                    var data = root;
                    // Without a "data" wrapper the root itself is searched, so a bare object
                    // holding availableVersion also parses.
                    if (root.ValueKind == JsonValueKind.Object &&
                        root.TryGetProperty("data", out var dataElement))
                    {
                        data = dataElement;
                    }

                    return new ClientVersionResponse
                    {
                        AvailableVersion = parseVersion(data, "availableVersion"),
                        ForceVersion = parseVersion(data, "forceVersion"),
                        DeadlineInDays = parseDeadlineInDays(data)
                    };
                }
            }
            catch (Exception e)
            {
                // Reached mainly when JsonDocument.Parse rejects malformed JSON, because both
                // helpers catch their own exceptions.
                Singleton<ErrorReportManager>.Instance.Report(
                    LogCode.PARSE_VERSION_RESPONSE,
                    "Failed to parse the update response", e);
                return new ClientVersionResponse();
            }
        }

        private static Version parseVersion(JsonElement data, string propertyName)
        {
            try
            {
                // A missing property, a non-object element, or a non-string value such as a JSON
                // number each give Version() rather than an error.
                if (data.ValueKind != JsonValueKind.Object ||
                    !data.TryGetProperty(propertyName, out var version) ||
                    version.ValueKind != JsonValueKind.String)
                {
                    return new Version();
                }

                var versionStr = version.GetString();
                // new Version(string) throws on text like "abc" or a single component such as
                // "18"; the catch below turns that into Version().
                return string.IsNullOrWhiteSpace(versionStr)
                    ? new Version()
                    : new Version(versionStr);
            }
            catch (Exception)
            {
                return new Version();
            }
        }

        private static int? parseDeadlineInDays(JsonElement data)
        {
            try
            {
                if (data.ValueKind != JsonValueKind.Object || !data.TryGetProperty("deadline", out var deadline))
                {
                    return null;
                }

                long seconds;
                // The deadline is Unix seconds and may come as a quoted string, as in the example
                // above, or as a JSON number; any other kind gives null.
                switch (deadline.ValueKind)
                {
                    case JsonValueKind.String:
                        if (!long.TryParse(deadline.GetString(), out seconds))
                        {
                            return null;
                        }

                        break;
                    case JsonValueKind.Number:
                        // TryGetInt64 fails for fractional numbers such as 1.5, which then give
                        // null.
                        if (!deadline.TryGetInt64(out seconds))
                        {
                            return null;
                        }

                        break;
                    default:
                        return null;
                }

                // Converts to the machine's local time and drops the time of day, so the result
                // counts calendar days, not hours left. FromUnixTimeSeconds throws for
                // out-of-range seconds, and the catch below reports that.
                var deadlineDate = DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime.Date;
                // Example: a deadline two local days after today gives 2, one later today gives 0,
                // and one yesterday gives -1.
                return deadlineDate.Subtract(DateTime.Today).Days;
            }
            catch (Exception e)
            {
                Singleton<ErrorReportManager>.Instance.Report(
                    LogCode.PARSE_VERSION_RESPONSE,
                    "Failed to get the upgrade deadline date", e);
                return null;
            }
        }
    }
}

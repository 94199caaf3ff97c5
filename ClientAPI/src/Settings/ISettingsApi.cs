/*
 * Returns settings as a dictionary that maps string keys to string values.
 */
namespace ClientAPI.Settings
{
    using System.Collections.Generic;

    public interface ISettingsApi
    {
        Dictionary<string, string> GetSettings();
    }
}

using Dornevio.Brand.Settings.Config.Branding.Config;
using Newtonsoft.Json;

namespace Dornevio.Brand.Settings
{
    /// <summary>
    /// Reads a brand configuration from its JSON text (JsonSettingsTemplate).
    /// </summary>
    public static class BrandInfo
    {
        public static BrandConfig GetBrandConfig(string json)
        {
            return JsonConvert.DeserializeObject<BrandConfig>(json);
        }
    }
}

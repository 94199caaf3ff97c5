/*
 * Checks the brand values read from the shipped configuration and resources, the parsing and
 * sorting of the country list, and that malformed brand JSON throws.
 */
using System.Linq;
using BelnoZo.Branding;
using Dornevio.Brand.Settings;
using Xunit;

namespace BelnoZo.Tests
{
    public class BrandingTests
    {
        [Fact]
        public void BrandSettingsReadTheShippedBrandConfiguration()
        {
            Assert.Equal("Dornevio", BrandSettings.AppName);
            Assert.Equal("BelnoZo", BrandSettings.AppExeName);
            Assert.Equal("DorneVio", BrandSettings.AppWndHandle);
            Assert.Equal("Dornevio.SAgent3", BrandSettings.SSLTunnelExeName);
            Assert.Equal(BrandSettings.AppDisplayName, BrandSettings.PolicyRegPath);
            Assert.Empty(BrandSettings.Countries);
        }

        [Fact]
        public void BrandingResourcesMatchTheBrandSettings()
        {
            Assert.Equal(BrandSettings.AppDisplayName, BelnoZo.Branding.Properties.Branding.AppDisplayName);
            Assert.Equal(BrandSettings.AppExeName, BelnoZo.Branding.Properties.Branding.AppExeName);
        }

        [Fact]
        public void CountriesFromTheConfigAreSortedAndMalformedEntriesSkipped()
        {
            var config = BrandInfo.GetBrandConfig(@"{""client"": {""Countries"": [
                {""name"": ""Norway"", ""hostname"": ""no.example""}, {""name"": ""Belgium"", ""hostname"": ""be.example""}]}}");
            var countries = new Countries(config.client.CountriesString()).CountryData;
            // The input lists Norway first, but the result is expected in name order.
            Assert.Equal(new[] { "Belgium", "Norway" }, countries.Select(c => c.CountryName));
            // Only the two-field entry "A,a.example" is expected to remain; "broken", "B,b,c" and
            // the empty tail are skipped.
            Assert.Single(new Countries("A,a.example;broken;B,b,c;").CountryData);
        }

        [Fact]
        public void MalformedBrandConfigurationIsRejected()
        {
            // The key is unquoted and the object is cut off. ThrowsAny also accepts any type
            // derived from JsonException.
            Assert.ThrowsAny<Newtonsoft.Json.JsonException>(() => BrandInfo.GetBrandConfig("{ general: "));
        }
    }
}

/*
 * Supplies the fixed JSON settings text for the brand: general names, theme colour, client
 * executable and service names, server host and per-platform values. The string is a literal, so
 * each call returns the same content.
 */
namespace SettingsConverter.Template
{
    class JsonSettingsTemplate
    {
        internal static string GetJsonSettingsString()
        {
            // In this verbatim string, doubled quotes stand for single quotes in the JSON, and the
            // Countries array is left empty.
            return @"{
    ""general"": {
        ""id"": ""BRABERIA"",
        ""appname"": ""Dornevio"",
        ""displayname"": ""Dornevio®"",
        ""vendor"": ""Dornevio BV"",
        ""webappname"": ""myDornevio""
    },
    ""theme"": {
        ""brandcolor"": ""#FFA0D04E""
    },
    ""client"": {
        ""appbundlename"": ""Dornevio"",
        ""appexename"": ""BelnoZo"",
        ""serverhostname"": ""secure.dornevio.example"",
        ""services"": {
            ""stunnel"": {
                ""stunnelname"": ""Dornevio.SAgent3""
            },
            ""shell"": {
                ""displayname"": ""Dornevio®"",
                ""handlename"": ""DorneVio""
            },
            ""solfsinstaller"": {
                ""appexename"": ""Dornevio.DiskDriverInstaller""
            }
        },
        ""win"": {
            ""policyregpath"": ""Dornevio®""
        },
        ""osx"": {
            ""dmgname"": ""Dornevio""
        },
		""Countries"": []	
    }
}";
        }

    }
}

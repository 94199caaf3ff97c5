using System.Collections.Generic;
using System.Linq;

namespace Dornevio.Brand.Settings.Config.Branding.Config
{
    /// <summary>
    /// Brand configuration as laid out in the JSON settings (lower-case keys, as BrandSettings reads them).
    /// </summary>
    public class BrandConfig
    {
        public General general { get; set; }
        public Theme theme { get; set; }
        public Client client { get; set; }
    }

    public class General
    {
        public string id { get; set; }
        public string appname { get; set; }
        public string displayname { get; set; }
        public string vendor { get; set; }
        public string webappname { get; set; }
    }

    public class Theme
    {
        public string brandcolor { get; set; }
    }

    public class Client
    {
        public string appexename { get; set; }
        public string serverhostname { get; set; }
        public Services services { get; set; }
        /// <summary>
        /// Starts empty so CountriesString returns "" when the JSON has no countries key.
        /// </summary>
        public List<Country> Countries { get; set; } = new List<Country>();

        /// <summary>
        /// The countries in the "name,host;name,host" form that BelnoZo.Branding.Countries parses.
        /// </summary>
        public string CountriesString()
        {
            // For example, two countries give "name1,host1;name2,host2". Neither names nor
            // hostnames are escaped, so they must not contain ',' or ';'.
            return string.Join(";", Countries.Select(c => c.name + "," + c.hostname));
        }
    }

    public class Country
    {
        public string name { get; set; }
        public string hostname { get; set; }
    }

    public class Services
    {
        public Stunnel stunnel { get; set; }
        public Shell shell { get; set; }
    }

    public class Stunnel
    {
        public string stunnelname { get; set; }
    }

    public class Shell
    {
        public string handlename { get; set; }
    }
}

/*
 * Holds the brand configuration built from the embedded JSON template; Config stays null until
 * Initialize hands the template text to BrandInfo.GetBrandConfig and stores the result.
 */
using DaldeNor;
using Dornevio.Brand;
using Dornevio.Brand.Settings.Config.Branding.Config;


namespace Dornevio.Brand.Generic
{
    public class Settings : Singleton<Settings>
    {
        #region Properties

        public BrandConfig Config { get; set; }

        #endregion

        #region Construction/Destruction

        protected Settings()
        {
        }

        #endregion

        #region Public functions

        public void Initialize()
        {
            // Each call reassigns Config from the same fixed template text.
            Config = Dornevio.Brand.Settings.BrandInfo.GetBrandConfig(SettingsConverter.Template.JsonSettingsTemplate.GetJsonSettingsString());
        }

        #endregion
    }
}

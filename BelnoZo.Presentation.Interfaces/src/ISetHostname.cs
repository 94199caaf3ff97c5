/*
 * Hostname setup view contract: the caller supplies country choices and can enable or disable
 * selection, and the view reports the chosen hostname and country through EventHandler events with
 * their own argument types. Vault-name validation comes from IValidateVaultName.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Branding;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation.Interfaces
{
    public interface ISetHostname : IValidateVaultName, IForm
    {
        void EnableCountrySelection(bool value);
        void SetAvailableCountries(List<Country> countries);

        /// <summary>
        /// Use this to set a default
        /// </summary>
        void SetDefaultHostName(string hostname);

        event EventHandler<HostnameEvenArgs> SetHostnameClicked;
        event EventHandler<CountryEvenArgs> SetCounrtryClicked;
    }
}

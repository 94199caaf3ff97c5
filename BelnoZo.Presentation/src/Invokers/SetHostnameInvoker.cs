/*
 * Forwards an ISetHostname GUI object. Hostname and country clicks travel up through MainSwitcher,
 * and the setter calls travel down through GuiSwitcher. Each click event carries a sender plus an
 * argument object, so those relays use the two-argument switcher, which queues both together. The
 * four setters share one shape: if GuiSwitcher reports a switch, the call is re-queued with its
 * argument; otherwise it goes straight to the wrapped object with the argument unchanged.
 */
using BelnoZo.Presentation.Interfaces;
using Threading;
using System;
using System.Collections.Generic;
using BelnoZo.Branding;

namespace BelnoZo.Presentation.Invokers
{
    public class SetHostnameInvoker : BaseFormInvoker<BelnoZo.Presentation.Interfaces.ISetHostname>, BelnoZo.Presentation.Interfaces.ISetHostname
    {

        public SetHostnameInvoker(BelnoZo.Presentation.Interfaces.ISetHostname pGuiInterface) : 
          base(pGuiInterface)
        {
            // Only the two click events are subscribed here. No closed handler is attached, so
            // these links remain as long as the wrapped object keeps them.
            this._objGuiInterface.SetHostnameClicked += new EventHandler<BelnoZo.Presentation.Interfaces.HostnameEvenArgs>(this._objGuiInterface_SetHostnameClicked);
            this._objGuiInterface.SetCounrtryClicked += new EventHandler<BelnoZo.Presentation.Interfaces.CountryEvenArgs>(this._objGuiInterface_SetCountryClicked);
        }

        public event EventHandler<BelnoZo.Presentation.Interfaces.HostnameEvenArgs> SetHostnameClicked;
        public event EventHandler<BelnoZo.Presentation.Interfaces.CountryEvenArgs> SetCounrtryClicked;
        
        public event EventHandler cancelClicked;
        
        private void _objGuiInterface_SetHostnameClicked(object sender, BelnoZo.Presentation.Interfaces.HostnameEvenArgs hostname)
        {
            TypeSafeAsyncThreadSwitcher<object, BelnoZo.Presentation.Interfaces.HostnameEvenArgs> threadSwitcher = new TypeSafeAsyncThreadSwitcher<object, BelnoZo.Presentation.Interfaces.HostnameEvenArgs>(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                // Sender and hostname are queued as a pair, so the later run receives the same two
                // values it would have received here.
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<object, BelnoZo.Presentation.Interfaces.HostnameEvenArgs>.func(this._objGuiInterface_SetHostnameClicked), sender, hostname);
            }
            else
            {
                // Subscribers receive this invoker as sender, not the GUI object that raised the
                // click. The hostname argument object is passed on as the same reference.
                if (this.SetHostnameClicked != null)
                    this.SetHostnameClicked(this, hostname);
            }
        }

        private void _objGuiInterface_SetCountryClicked(object sender, BelnoZo.Presentation.Interfaces.CountryEvenArgs country)
        {
            TypeSafeAsyncThreadSwitcher<object, BelnoZo.Presentation.Interfaces.CountryEvenArgs> threadSwitcher = new TypeSafeAsyncThreadSwitcher<object, BelnoZo.Presentation.Interfaces.CountryEvenArgs>(MainSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<object, BelnoZo.Presentation.Interfaces.CountryEvenArgs>.func(this._objGuiInterface_SetCountryClicked), sender, country);
            }
            else
            {
                // This follows the same rule as the hostname relay: the sender becomes this
                // invoker, and the country argument passes through as given.
                if (this.SetCounrtryClicked != null)
                    this.SetCounrtryClicked(this, country);
            }
        }

        public void SetDefaultHostName(string hostname)
        {
            // Hostname text goes to the GUI only on the GuiSwitcher side. A null or empty string
            // is forwarded as is, because nothing here checks it.
            TypeSafeAsyncThreadSwitcher<string> threadSwitcher = new TypeSafeAsyncThreadSwitcher<string>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<string>.func(this.SetDefaultHostName), hostname);
            }
            else
            {
                this._objGuiInterface.SetDefaultHostName(hostname);
            }
        }
        
        public void SetValidationStatus(GUIValidationStatus pValue)
        {
            TypeSafeAsyncThreadSwitcher<GUIValidationStatus> threadSwitcher = new TypeSafeAsyncThreadSwitcher<GUIValidationStatus>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<GUIValidationStatus>.func(this.SetValidationStatus), pValue);
            }
            else
            {
                this._objGuiInterface.SetValidationStatus(pValue);
            }
        }

        public void EnableCountrySelection(bool value)
        {
            TypeSafeAsyncThreadSwitcher<bool> threadSwitcher = new TypeSafeAsyncThreadSwitcher<bool>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<bool>.func(this.EnableCountrySelection), value);
            }
            else
            {
                this._objGuiInterface.EnableCountrySelection(value);
            }
        }

        public void SetAvailableCountries(List<Country> countries)
        {
            // The switcher's type argument is the full List<Country>, so its func delegate matches
            // SetAvailableCountries exactly and the queued call comes back here.
            TypeSafeAsyncThreadSwitcher<List<Country>> threadSwitcher = new TypeSafeAsyncThreadSwitcher<List<Country>>(GuiSwitcher);
            if (threadSwitcher.SwitchRequired)
            {
                threadSwitcher.runAsync(new TypeSafeAsyncThreadSwitcher<List<Country>>.func(this.SetAvailableCountries), countries);
            }
            else
            {
                this._objGuiInterface.SetAvailableCountries(countries);
            }
        }
    }
}

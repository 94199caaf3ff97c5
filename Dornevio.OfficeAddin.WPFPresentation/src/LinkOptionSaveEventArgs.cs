/*
 * Carries the OptionsModel with LinkOptionSave. PrideRiaOptionsView passes the instance it edited,
 * not a copy, so handlers read its current values.
 */
using System;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    public class LinkOptionSaveEventArgs : EventArgs
    {
        private OptionsModel model;
        public OptionsModel Model
        {
            get { return model; }
        }

        public LinkOptionSaveEventArgs(OptionsModel model)
        {
            this.model = model;
        }
    }
}

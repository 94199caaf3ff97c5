/*
 * Event arguments and delegate for AddinOptionSave on IAddinOptionsView. The arguments hand over
 * the OptionsModel reference itself, not a copy, so handlers see whatever state the sender left in
 * it.
 */
using System;
using BelnoZo.Branding.Properties;

namespace Dornevio.OfficeAddin.WPFPresentation
{
    public class AddinOptionSaveEventArgs : System.EventArgs
    {
        private OptionsModel model;
        public OptionsModel Model
        {
            get { return model; }
        }

        public AddinOptionSaveEventArgs(OptionsModel model)
        {
            this.model = model;
        }
    }

    public delegate void AddinOptionSaveEventHandler(object source, AddinOptionSaveEventArgs eventArgs);
}

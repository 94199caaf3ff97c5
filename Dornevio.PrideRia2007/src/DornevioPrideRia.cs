using System.Collections.Generic;
using Microsoft.Office.Tools.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Dornevio.PrideRia2007
{
    /// <summary>
    /// The Outlook add-in (written from the generated Globals, DornevioRibbon and MailItemEventHandler; the class did
    /// not come with the tree). Outlook hands it its Application; every mail window opened afterwards gets an
    /// attachment handler, and the ribbon comes from DornevioRibbon.
    /// </summary>
    public class DornevioPrideRia
    {
        private Outlook.Inspectors inspectors;

        internal Outlook.Application Application { get; private set; }

        public DornevioPrideRia(Outlook.Application application)
        {
            Application = application;
            Globals.DornevioPrideRia = this;
        }

        public void Startup()
        {
            inspectors = Application.Inspectors;
            inspectors.NewInspector += Inspectors_NewInspector;
        }

        public void Shutdown()
        {
            if (inspectors != null)
                inspectors.NewInspector -= Inspectors_NewInspector;
        }

        /// <summary>
        /// A mail window watches attachments being added; the mail's event keeps its handler alive.
        /// </summary>
        private void Inspectors_NewInspector(Outlook.Inspector inspector)
        {
            Outlook.MailItem mail = inspector.CurrentItem as Outlook.MailItem;
            if (mail == null)
                return;
            MailItemEventHandler handler = new MailItemEventHandler(mail);
            mail.BeforeAttachmentAdd += handler.mailItem_BeforeAttachmentAdd;
        }

        /// <summary>Office asks the add-in for its ribbon (markup and callbacks) through this.</summary>
        public Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new DornevioRibbon();
        }

        /// <summary>The add-in declares no form regions, so every window's collection is empty.</summary>
        internal IList<IFormRegion> GetFormRegions()
        {
            return new List<IFormRegion>();
        }

        internal T GetFormRegions<T>(object window) where T : FormRegionReadOnlyCollection, new()
        {
            return new T();
        }
    }
}

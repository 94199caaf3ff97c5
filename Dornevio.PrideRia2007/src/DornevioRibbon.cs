/*
 * Supplies Outlook's ribbon with its markup and display values, and turns two button clicks into
 * events. GetCustomUI picks one of two embedded XML resources by ribbon id, and Office then hands
 * the loaded ribbon to Ribbon_Load. Labels, tips and images come from the getter methods, which
 * read branding and localized strings. Clicks on the insert and options buttons raise
 * InsertClicked and OptionsClicked for whoever subscribed. Each instance builds its own
 * DornevioRibbonManager and passes itself to it.
 */
using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Dornevio.OfficeAddin.Business;
using BelnoZo.Branding.Properties;
using Dornevio.OfficeAddin.Presentation.Skin;
using Dornevio.OfficeAddin.WPFPresentation;

namespace Dornevio.PrideRia2007 {
    /// <summary>
    /// COM visibility lets Office call IRibbonExtensibility and the ribbon callbacks on this
    /// managed object.
    /// </summary>
    [ComVisible(true)]
    public class DornevioRibbon : IRibbonExtensibility, IInsertLinkHelper
    {
        /// <summary>
        /// Stays null until Office calls Ribbon_Load.
        /// </summary>
        private IRibbonUI ribbon;

        private DornevioRibbonManager ribbonManager;

        public DornevioRibbon()
        {
            ribbonManager = new DornevioRibbonManager(this);
        }

        #region IRibbonExtensibility Members

        /// <summary>
        /// Returns ribbon xml according to ribbon id
        /// </summary>
        /// <param name="ribbonID">id of ribbon</param>
        /// <returns>custom ui in xml format</returns>
        public string GetCustomUI(string ribbonID)
        {
            // resource id of RibbonX.xml              
            if (ribbonID.Equals("Microsoft.Outlook.Mail.Compose"))
            {
                // Only the mail compose ribbon id gets this markup.
                return GetResourceText("Dornevio.PrideRia2007.DornevioRibbon.xml");
            }
            // Every other ribbon id, such as a read inspector's, gets the add-ins markup instead.
            return GetResourceText("Dornevio.PrideRia2007.DornevioAddInsRibbon.xml");
        }

        #endregion


        /// <summary>
        /// Initialize ribbon object
        /// </summary>
        /// <param name="ribbonUI">retrieved ribbon</param>
        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            ribbon = ribbonUI;
        }

        #region Ribbon Callbacks

         public void btnInsertPrideRiaClicked(IRibbonControl control)
        {
            OnInsertLinkClicked(new EventArgs());
        }

         public void btnOptionsClicked(IRibbonControl control)
         {
             OnOptionsClicked(new EventArgs());
         }

        #endregion

        #region Helpers
        
        /// <summary>
        /// Load the XML markup from the embedded resource specified by resourceName.
        /// </summary>
        /// <param name="resourceName">resourceName must be fully qualified, 
        /// i.e. RangeXMLAddIn.Ribbon.xml.</param>
        /// <returns>ribbon xml string</returns>
        private static string GetResourceText(string resourceName)
        {
            // Resources are searched in this assembly only, so the XML files must be embedded
            // here.
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                // Names are compared ordinally ignoring case, so
                // "dornevio.prideria2007.dornevioribbon.xml" would match
                // "Dornevio.PrideRia2007.DornevioRibbon.xml".
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            // Reached when no resource name matches, so callers get null rather than an exception.
            return null;
        }

        #endregion

        #region IInsertLinkHelper Members

        public string GetGroupLabel(Object control)
        {
            return Branding.AppDisplayName;
        }

        public string GetPrideRiaButtonLabel(Object control)
        {
            return LocalizedStrings.OfficeRibbon_btnInsertPrideRiaLabel;
        }

        public string GetPrideRiaButtonTip(Object control)
        {
            return LocalizedStrings.OfficeRibbon_btnInsertPrideRiaTip;
        }

        public string GetPrideRiaSuperTip(Object control)
        {
            // The description string gets the application display name in its format placeholders.
            return String.Format(LocalizedStrings.OfficeRibbon_btnInsertDescription, Branding.AppDisplayName);
        }

        public string GetOptionsButtonLabel(Object control)
        {
            return LocalizedStrings.OfficeRibbon_btnOptionsLabel;
        }

        public string GetOptionsButtonTip(Object control)
        {
            return LocalizedStrings.OfficeRibbon_btnOptionsTip;
        }

        public stdole.IPictureDisp GetCustomImage(IRibbonControl control)
        {
            stdole.IPictureDisp disp = null;
            // The five ids share one picture; any other control id falls through and returns null.
            switch (control.Id)
            {
                case "btnInsertPrideRiaMessage":
                case "btnInsertPrideRia":
                case "btnOptions":
                case "btnOptionsMessage":
                case "btnOptionsAddIns":
                    // The ribbon takes images as IPictureDisp, so the bitmap resource is converted
                    // before it is returned.
                    disp = (stdole.IPictureDisp)ImageConverter.Convert(Resource.prideria);
                    break;
            }
            return disp;
        }

        #endregion

        

        #region IInsertLink Members

        public event InsertLinkClickedHandler InsertClicked;

        protected virtual void OnInsertLinkClicked(EventArgs args)
        {
            // With no subscriber the event is null, and invoking it would throw
            // NullReferenceException.
            if (this.InsertClicked != null)
            {
                this.InsertClicked(this, args);
            }
        }

        #endregion

        #region IOptions Members

        public event OptionsClickedHandler OptionsClicked;

        protected virtual void OnOptionsClicked(EventArgs args)
        {
            // Same guard as for InsertClicked: an unsubscribed event is null, so the click is
            // ignored.
            if (this.OptionsClicked != null)
            {
                this.OptionsClicked(this, args);
            }
        }

        #endregion
    }
}

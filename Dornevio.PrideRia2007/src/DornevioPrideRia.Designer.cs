namespace Dornevio.PrideRia2007 {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "9.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    sealed class Globals {
        
        private Globals() {
        }
        
        private static global::Dornevio.PrideRia2007.DornevioPrideRia _DornevioPrideRia;
        
        internal static global::Dornevio.PrideRia2007.DornevioPrideRia DornevioPrideRia {
            get {
                return _DornevioPrideRia;
            }
            set {
                if ((_DornevioPrideRia == null)) {
                    _DornevioPrideRia = value;
                }
                else {
                    throw new System.NotSupportedException();
                }
            }
        }
        
        private static ThisRibbonCollection _ThisRibbonCollection;
        
        internal static ThisRibbonCollection Ribbons {
            get {
                if ((_ThisRibbonCollection == null)) {
                    _ThisRibbonCollection = new ThisRibbonCollection();
                }
                return _ThisRibbonCollection;
            }
        }
        
        private static ThisFormRegionCollection _ThisFormRegionCollection;
        
        internal static ThisFormRegionCollection FormRegions {
            get {
                if ((_ThisFormRegionCollection == null)) {
                    _ThisFormRegionCollection = new ThisFormRegionCollection(Globals.DornevioPrideRia.GetFormRegions());
                }
                return _ThisFormRegionCollection;
            }
        }
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "9.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonReadOnlyCollection {
        
        internal ThisRibbonCollection this[global::Microsoft.Office.Interop.Outlook.Inspector inspector] {
            get {
                return this.GetRibbonContextCollection<ThisRibbonCollection>(inspector);
            }
        }
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class ThisFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionReadOnlyCollection {
        
        public ThisFormRegionCollection(System.Collections.Generic.IList<Microsoft.Office.Tools.Outlook.IFormRegion> list) : 
                base(list) {
        }
        
        internal WindowFormRegionCollection this[global::Microsoft.Office.Interop.Outlook.Explorer explorer] {
            get {
                return Globals.DornevioPrideRia.GetFormRegions<WindowFormRegionCollection>(explorer);
            }
        }
        
        internal WindowFormRegionCollection this[global::Microsoft.Office.Interop.Outlook.Inspector inspector] {
            get {
                return Globals.DornevioPrideRia.GetFormRegions<WindowFormRegionCollection>(inspector);
            }
        }
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class WindowFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionReadOnlyCollection {
    }
}

// Stand-in for the VSTO runtime (Microsoft.Office.Tools.Ribbon / Microsoft.Office.Tools.Outlook): the read-only
// collections an add-in's generated Globals class builds over its ribbons and form regions.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Office.Tools.Ribbon
{
    /// <summary>The ribbons of an add-in, each shown in one Outlook window (its context).</summary>
    public class RibbonReadOnlyCollection : ReadOnlyCollection<IRibbonExtension>
    {
        public RibbonReadOnlyCollection() : base(new List<IRibbonExtension>()) { }

        /// <summary>The ribbons of this collection shown in the given window.</summary>
        protected T GetRibbonContextCollection<T>(object context) where T : RibbonReadOnlyCollection, new()
        {
            T found = new T();
            foreach (IRibbonExtension ribbon in this.Where(r => Equals(r.Context, context)))
                found.Items.Add(ribbon);
            return found;
        }
    }

    public interface IRibbonExtension
    {
        object Context { get; }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    /// <summary>A form region an add-in shows in an Outlook window.</summary>
    public interface IFormRegion
    {
    }

    public class FormRegionReadOnlyCollection : ReadOnlyCollection<IFormRegion>
    {
        public FormRegionReadOnlyCollection() : base(new List<IFormRegion>()) { }

        public FormRegionReadOnlyCollection(IList<IFormRegion> list) : base(list) { }
    }
}

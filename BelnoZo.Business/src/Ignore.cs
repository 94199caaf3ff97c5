using System.Collections.Generic;

namespace BelnoZo.Business
{
    /// <summary>Written from its subclass (UserIgnore): an ignore rule kept as a row; Pattern is the rule's
    /// regular expression.</summary>
    public abstract class Ignore : global::Utilities.Business
    {
        protected Ignore(Dictionary<string, string> pData) : base(pData)
        {
        }

        public abstract string Pattern { get; set; }
    }
}

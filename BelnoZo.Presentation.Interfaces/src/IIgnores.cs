/*
 * Ignore-list view contract: quick ignores are loaded as a dictionary and added, deleted or
 * toggled through string-keyed events.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces

{
    public interface IIgnores : IForm
    {
        event ClickEventHandler okClicked;
        event ClickEventHandler cancelClicked;
        event genericEventHandler<string> addQuickIgnoreClicked;
        event genericEventHandler<string> deleteQuickIgnoreClicked;
        event genericEventHandler<string, bool> quickIgnoreStatusChanged;
        /// <summary>
        /// Each string key maps to a bool, matching the string and bool that
        /// quickIgnoreStatusChanged carries.
        /// </summary>
        void setQuickIgnores(Dictionary<string, bool> pValue);
        void setWorkspaceLabel(string pValue);
        void setInitialBrowsePath(string pValue);
        void setQuickIgnore(string pValue);
    }
}

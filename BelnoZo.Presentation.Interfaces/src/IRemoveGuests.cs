/*
 * Dialog contract for removing guests from a fileserver, which lists email addresses and returns
 * the selected ones.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces
{
    public interface IRemoveGuests : IForm
    {
        event ClickEventHandler removeClicked;
        event ClickEventHandler cancelClicked;

        void SetFileserverLabel(string pValue);
        void SetEmailAddresses(List<string> pValue);
        List<string> getSelectedEmailAddresses();
    }
}

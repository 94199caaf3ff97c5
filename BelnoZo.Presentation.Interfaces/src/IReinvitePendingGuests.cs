/*
 * Reinvite dialog contract, in which the presenter lists guest emails and sets a message, or a
 * default message built from a workspace label and a name.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces
{
    public interface IReinvitePendingGuests : IForm
    {
        event ClickEventHandler reinviteClicked;
        event ClickEventHandler cancelClicked;

        void SetMessage(string pValue);
        string GetMessage();
        void SetEmailAddresses(List<string> pValue);
        List<string> GetSelectedEmailAddresses();
        void SetDefaultMessage(string pWorkspaceLabel, string pName);
    }
}

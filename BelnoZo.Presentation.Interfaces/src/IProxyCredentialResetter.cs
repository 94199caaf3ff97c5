/*
 * Dialog contract that lists proxy credential usernames, with clear, clear-all and close events
 * and a getter for the selected username.
 */
using System.Collections.Generic;

namespace BelnoZo.Presentation.Interfaces
{
    public interface IProxyCredentialResetter : IForm
    {
        event ClickEventHandler clearClicked;
        event ClickEventHandler clearAllClicked;
        event ClickEventHandler closeClicked;

        void SetCredentials(List<string> pUserNames);
        string getSelectedUserName();
    }
}

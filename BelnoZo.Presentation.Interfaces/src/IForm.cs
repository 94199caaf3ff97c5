/*
 * Base contract the form interfaces extend: lifecycle events, status messages through five
 * SetMessage overloads, and show, close and right-to-left calls.
 */
using ErrorHandling;
using System;

namespace BelnoZo.Presentation.Interfaces
{
    /// <summary>
    /// Of the four delegates declared here only ClosedEventHandler passes the form that raised it;
    /// the other three carry nothing, so a handler shared by several forms can't tell them apart
    /// from its arguments.
    /// </summary>
    public delegate void ChangedEventHandler();
    public delegate void ClickEventHandler();
    public delegate void ClosedEventHandler(IForm sender);
    public delegate void ClosingEventHandler();

    public interface IForm
    {
        event LoadEventHandler load;
        event ClosingEventHandler closing;
        event ClosedEventHandler closed;
        event genericEventHandler escapePressed;
        event genericEventHandler<CloseReason> closedWithReason;
        void SetMessage( LogCode pCode, GUIKnightRiderType pType);
        void SetMessage(GUIMessageCode pCode, GUIKnightRiderType pType);
        void SetMessage(int pCode, GUIKnightRiderType pType, String pMessage);
        // The forms of 068's controllers are also told a message code alone, and a message code with literal text.
        void SetMessage(GUIMessageCode pCode);
        void SetMessage(GUIMessageCode pCode, GUIKnightRiderType pType, String pMessage);
        void ClearMessage();
        void Close();
        void Show();
        void activate();
        void showDialog();
        void setRighToLeft(bool RightToLeft);
        bool getClosed();
    }
}

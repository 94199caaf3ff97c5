/*
 * Connects a SAML browser view to static events that other code can subscribe to. initialise tells
 * the view whether the form info carries a password and attaches handlers to the view. It then
 * points the view at the form info's host. Each handler passes its value on to the matching static
 * event, but only when that event has subscribers.
 */
using BelnoZo.Presentation.FormInfo;
using System.Diagnostics.Contracts;
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation;
public class SamlBrowserController : BaseController<ISamlBrowser, SamlBrowserFormInfo>
{
    /// <summary>
    /// These events are static, so a subscriber hears from every controller instance and stays
    /// attached until it unsubscribes.
    /// </summary>
    public static event genericEventHandler<string> samlResponseReceived;
    public static event genericEventHandler<string> passwordReceived;
    /// <summary>
    /// Both the closing handler and the closed handler raise this event, so a subscriber can
    /// receive it from each of them.
    /// </summary>
    public static event ClosingEventHandler browserClosed;

    public SamlBrowserController(ISamlBrowser pGuiInterface) : base(pGuiInterface)
    {
    }

    public SamlBrowserController(ISamlBrowser pGuiInterface, SamlBrowserFormInfo pFormInfo) : base(pGuiInterface, pFormInfo)
    {
    }

    protected override void initialise()
    {
        if (!string.IsNullOrWhiteSpace(MyFormInfo.Password))
        {
            _GuiInterface.WeHaveAPassword(true);
        }

        _GuiInterface.load += _GuiInterface_load;
        _GuiInterface.samlResponseReceived += _GuiInterface_samlResponseReceived;
        _GuiInterface.passwordIntercepted += _GuiInterface_passwordIntercepted;
        _GuiInterface.closed += _GuiInterface_closed;
        _GuiInterface.closing += _GuiInterface_closing;
         
        // The subscriptions come before SetUri, so any event the view raises while navigating
        // already has a handler.
        _GuiInterface.SetUri((MyFormInfo.Host));
    }

    private void _GuiInterface_closing()
    {
        if (browserClosed != null) { browserClosed(); }
    }

    private void _GuiInterface_closed(IForm sender)
    {
        if (browserClosed != null) { browserClosed(); }
    }

    private void _GuiInterface_load()
    {
    }

    private void _GuiInterface_passwordIntercepted(string password)
    {
        if (passwordReceived != null) { passwordReceived(password); }
    }

    private void _GuiInterface_samlResponseReceived(string pSamlResponse)
    {
        if (samlResponseReceived != null) { samlResponseReceived(pSamlResponse); }
    }
}

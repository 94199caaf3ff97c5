/*
 * Declares the controller contract: a controller exposes its form data and its GUI object, and
 * raises a close event that passes the controller itself as sender.
 */
using BelnoZo.Presentation.Interfaces;

namespace BelnoZo.Presentation
{
    public delegate void ControllerClosedEventHandler(IController sender);

    public interface IController
    {
        event ControllerClosedEventHandler GuiInterfaceClosed;

        FormInfo.FormInfo FormInfo { get; }

        object GuiInterface { get; }
    }
}

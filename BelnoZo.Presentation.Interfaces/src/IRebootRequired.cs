/*
 * View contract offering reboot or quit as two parameterless clicks.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface IRebootRequired : IForm
    {
        event ClickEventHandler rebootClicked;
        event ClickEventHandler quitClicked;
    }
}

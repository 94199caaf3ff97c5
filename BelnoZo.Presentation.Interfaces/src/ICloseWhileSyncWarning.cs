/*
 * View contract offering exactly two choices, continue or exit, as click events.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface ICloseWhileSyncWarning : IForm
    {
        event ClickEventHandler continueClicked;
        event ClickEventHandler exitClicked;
    }
}

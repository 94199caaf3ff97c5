/*
 * Close-warning view whose only own event uses the closeWarningOkClicked delegate.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface ICloseWarning : IForm
    {
        event closeWarningOkClicked okClicked;
    }
}

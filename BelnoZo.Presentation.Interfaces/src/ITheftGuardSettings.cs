/*
 * Contract for a form that edits a theft guard description and shows its ID; okClicked passes a
 * string.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface ITheftGuardSettings : IForm
    {
        event genericEventHandler<string>  okClicked;
        event ClickEventHandler cancelClicked;

        string GetDescription();
        void SetDescription(string pValue);
        void SetTheftGuardID(string pValue);
    }
}

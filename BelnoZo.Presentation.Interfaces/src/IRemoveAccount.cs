/*
 * Remove-account view: takes an email address, raises OK or cancel.
 */
namespace BelnoZo.Presentation.Interfaces

{
    public interface IRemoveAccount : IForm
    {
        event ClickEventHandler okClicked;
        event ClickEventHandler cancelClicked;

        void SetEmailAddress(string pValue);
    }
}

/*
 * View contract with only two parameterless clicks: OK and opening proxy settings.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface INoClientSettings : IForm
    {
        event ClickEventHandler OkClicked;
        event ClickEventHandler OpenProxySettingsClicked;
    }
}

/*
 * Browser view contract: given a Uri, it reports a SAML response string and an intercepted
 * password string.
 */
namespace BelnoZo.Presentation.Interfaces
{
    public interface ISamlBrowser : IForm
    {
        event genericEventHandler<string> samlResponseReceived;

        event genericEventHandler<string> passwordIntercepted;

        void WeHaveAPassword(bool weHave);

        void SetUri(System.Uri pHost);
    }
}

/*
 * Logs an account on by decrypting the password, sending it with the email, and returning the auth
 * token from a successful reply. NotLoggedIn and AccountExpired become NotLoggedOnException
 * carrying the still-encrypted password. Other failures become plain ApiException.
 */
using System.Diagnostics.CodeAnalysis;
using ClientAPI.Exceptions;
using ClientAPI.Providers;
using ClientAPI.Request;
using ClientAPI.Response;

namespace ClientAPI.Logon
{
    public class LogonApi : BaseApi, ILogonApi
    {
        private readonly IEncryptionProvider encryptionProvider;

        public LogonApi(IEncryptionProvider encryptionProvider) : base(new RequestFactory())
        {
            this.encryptionProvider = encryptionProvider;
        }

        [ExcludeFromCodeCoverage]
        public LogonApi(IRequestFactory requestFactory, IEncryptionProvider encryptionProvider) : base(requestFactory)
        {
            this.encryptionProvider = encryptionProvider;
        }

        public string Logon(string email, string encryptedPassword)
        {
            try
            {
                // Decryption runs first, so a failure here throws before any request is sent.
                var password = encryptionProvider.Decrypt(encryptedPassword);

                var logon = new Request.Logon(email, password);

                var response = requestFactory.Send<Response.Logon>(logon);

                if (response.Status == Status.NotLoggedIn ||
                    response.Status == Status.AccountExpired)
                {
                    throw new NotLoggedOnException(response.Status, email, encryptedPassword);
                }

                if (response.Status != Status.Success)
                {
                    throw new ApiException(response.Status, $"Logon failed with status: {response.Status}");
                }

                return response.AuthToken;
            }
            catch (NotLoggedOnException exception)
            {
                // Any NotLoggedOnException from the try, including the one thrown above, is
                // rethrown wrapped in a new one carrying this call's email and encrypted password;
                // plain ApiException passes through.
                throw new NotLoggedOnException(exception.Status, email, encryptedPassword, exception);
            }
        }
    }
}

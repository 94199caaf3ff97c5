/*
 * Routes HTTPS certificate checks made through the process-wide ServicePointManager callback to
 * the inherited ValidateCertificate rule.
 */
using System.Security.Cryptography.X509Certificates;
using Utilities.Interfaces;

namespace Utilities.Windows
{
    public class SSLValidator : Utilities.SSLValidator, ISSLValidator
    {
        public void init()
        {
            System.Net.ServicePointManager.ServerCertificateValidationCallback = validateCertificate;
        }


        /// <summary>
        /// The chain argument is dropped, so only the sender, the certificate and the policy errors
        /// reach the base check.
        /// </summary>
        private static bool validateCertificate(object sender,
            X509Certificate remoteCert,
            X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return ValidateCertificate(sender, remoteCert, sslPolicyErrors);
        }
    }
}

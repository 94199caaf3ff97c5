/*
 * Installs itself as the process-wide legacy certificate policy, so HTTPS connections made through
 * ServicePointManager are accepted only when the platform reports no certificate problem.
 */
using System.Net;
using ShellExtension.Data;
using System.Security.Cryptography.X509Certificates;
using Logging;

namespace Utilities.MacOS
{
	public class SSLValidator : Utilities.SSLValidator, Interfaces.ISSLValidator, ICertificatePolicy
	{
		private static readonly ILog log = LogManager.GetClassLogger (typeof(SSLValidator));

		#region ISSLValidator implementation

		public void init ()
		{
			// Replaces any previously set policy for every later ServicePoint in the process, so
			// it must be called before requests are made for it to apply.
			ServicePointManager.CertificatePolicy = this;
		}

		//Check if the certificate is valid
		public bool CheckValidationResult(ServicePoint srvPoint, X509Certificate certificate,WebRequest request, int certificateProblem)
		{
			// Zero means no problem was found, and any nonzero code rejects the certificate.
			return certificateProblem == 0;
		}

		private enum CertificateProblem : long {
			CertEXPIRED = 0x800B0101,
			CertVALIDITYPERIODNESTING = 0x800B0102,
			CertROLE = 0x800B0103,
			CertPATHLENCONST = 0x800B0104,
			CertCRITICAL = 0x800B0105,
			CertPURPOSE = 0x800B0106,
			CertISSUERCHAINING = 0x800B0107,
			CertMALFORMED = 0x800B0108,
			CertUNTRUSTEDROOT = 0x800B0109,
			CertCHAINING = 0x800B010A,
			CertREVOKED = 0x800B010C,
			CertUNTRUSTEDTESTROOT = 0x800B010D,
			CertREVOCATION_FAILURE = 0x800B010E,
			CertCN_NO_MATCH = 0x800B010F,
			CertWRONG_USAGE = 0x800B0110,
			CertUNTRUSTEDCA = 0x800B0112
		}

		#endregion

	}
}

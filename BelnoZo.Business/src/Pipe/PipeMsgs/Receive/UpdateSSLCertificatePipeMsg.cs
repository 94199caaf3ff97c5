/*
 * Parses a certificate message: the constructor loads the XML with no resolver and stores the
 * /PipeMsg/Body/Certificate text through the escaping setter, and ToString writes that value back
 * as a Certificate element inside the body of the base output.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
	public class UpdateSSLCertificatePipeMsg : API.ApiResponses.PipeMsgs.BasePipeMsg
	{
		public string SSLCertificate
		{
			get
			{
				return Utilities.EscapeXml.unEscapeIllegalXml(certificateElement);
			}
			set
			{
				certificateElement = Utilities.EscapeXml.escapeIllegalXml(value);
			}
		}

		protected string certificateElement = "";

		protected const string certificateTag = "Certificate";

		public UpdateSSLCertificatePipeMsg(string xml) : base(xml)
		{
			Task = "UpdateSSLCertificate";
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			// If the Certificate element is missing, SelectSingleNode returns null and reading
			// InnerText throws.
			SSLCertificate = doc.SelectSingleNode(@"/PipeMsg/Body/Certificate").InnerText;
		}

		public override string ToString()
		{
			string result = base.ToString();
			result = result.Insert(result.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, "<Certificate>" + SSLCertificate + "</Certificate>");
			return result;
		}
	}
}

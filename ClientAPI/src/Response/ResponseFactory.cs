/*
 * Turns a reply's XML text into a response of type T by reading Response/Status and
 * Response/Message, then building T through reflection. Success replies reach T's XML constructor
 * with the Response node, and any other outcome uses the (Status, string) constructor.
 */
using System;
using System.Xml;

namespace ClientAPI.Response
{
    internal static class ResponseFactory
    {
        internal static T CreateFromXml<T>(string pXml) where T : IResponse
        {

            try
            {

                XmlNode xmlNode = null;
                string message;
                Status status;

                try
                {
                    var xmlDoc = new XmlDocument();
                    // With no resolver, LoadXml does not fetch external DTDs or entities that the
                    // reply refers to.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(pXml);

                    xmlNode = xmlDoc.SelectSingleNode("Response");
                    var statusString = xmlNode.SelectSingleNode("Status").InnerText;
                    message = xmlNode.SelectSingleNode("Message").InnerText;
                    // Enum.TryParse also accepts numeric text, so a numeric status string becomes
                    // that enum value even when it has no name.
                    if (!Enum.TryParse(statusString, out status))
                    {
                        status = Status.Exception;
                    }
                }
                catch (Exception ex)//Failed to parse statuc, assume it is an exception.
                {
                    status = Status.Exception;
                    message = ex.Message;
                }
                if (status != Status.Success)
                {
                    return (T)(IResponse)Activator.CreateInstance(typeof(T), status, message);
                }
                return (T)(IResponse)Activator.CreateInstance(typeof(T), status, message, xmlNode);
            }
            catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException is Exceptions.NotLoggedOnException)
            {
                throw ex.InnerException; // a NotLoggedIn reply reaches the caller as TokenResponse throws it
            }
            catch (Exception ex)
            {
                // Any other failure, including a constructor throwing inside reflection, becomes a
                // Status.Exception response that carries this exception's message.
                return (T)(IResponse)Activator.CreateInstance(typeof(T), Status.Exception, ex.Message);
            }


        }
    }
}

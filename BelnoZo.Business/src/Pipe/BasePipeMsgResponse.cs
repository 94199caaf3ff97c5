using System;
using System.Text;
using System.Xml;
using Utilities;
using Utilities.ErrorReporting;
using BelnoZo.Data;

namespace BelnoZo.Business.Pipe
{
    /// <summary>
    /// Represents a response to a BasePipeMsg sent.
    /// </summary>
    public abstract class BasePipeMsgResponse
    {
        #region Protected Members
        // These are themselves XML and will be set to be an XML mini document by the sending procedure
        private string _strCodeElement = "",
                       _strDescriptionElement = "",
                       _strCreationDstampElement = "",
                       _strTaskElement = "";

        /// <summary>
        /// These tag names are shared by every response subclass. Subclasses locate their insertion
        /// point by searching for _strBodyTag, so renaming it changes where body content is
        /// written.
        /// </summary>
        internal const string _strRootTag = "PipeMsgResponse",
                              _strHeaderTag = "Header",
                              _strBodyTag = "Body",
                              _strCodeTag = "Code",
                              _strDescriptionTag = "Description",
                              _strCreationDstampTag = "CreationTstamp",
                              _strTaskTag = "Task";
        #endregion

        #region Public Members
        /// <summary>
        /// Server-side Code indicating the result of the operation.
        /// 0 = Success
        /// </summary>
        public int Code
        {
            set
            {
                // The code is held as escaped text so that ToString can emit it like every other
                // header field.
                _strCodeElement = EscapeXml.escapeIllegalXml(value.ToString());
            }
            // The code is parsed on every read. Both constructors always assign Code, so a
            // constructed instance always has a number to parse.
            get { return int.Parse(EscapeXml.unEscapeIllegalXml(_strCodeElement)); }
        }

        /// <summary>
        /// Returns true if the response is a success message
        /// </summary>
        public bool Success
        {
            // Only code 0 counts as success. Every other value, including the creation-error code,
            // is a failure.
            get { return Code == 0; }
        }

        /// <summary>
        /// Message to display to the user
        /// </summary>
        public string Description
        {
            set
            {
                _strDescriptionElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(_strDescriptionElement); }
        }

        /// <summary>
        /// Time this response was generated for the request
        /// </summary>
        public string CreationDstamp
        {
            set
            {
                _strCreationDstampElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(_strCreationDstampElement); }
        }
        /// <summary>
        /// Task this response is related to
        /// </summary>
        public string Task
        {
            set
            {
                _strTaskElement = EscapeXml.escapeIllegalXml(value);
            }
            get { return EscapeXml.unEscapeIllegalXml(_strTaskElement); }
        }
        #endregion

        /// <summary>
        /// Constructor to create a new BasePipeMsgResponse from the given Xml
        /// </summary>
        /// <param name="pXml">XML to parse to create a new BasePipeMsgResponse</param>
        public BasePipeMsgResponse(string pXml)
        {
            // We need to do the best we can with whatever we've been given. If xml is malformed then we display an internal error to the user:

            try
            {
                // Any failure in loading or in the header lookups below lands in the catch. This
                // covers malformed XML, a missing Header node, a missing child element, or a Code
                // that is not an integer.
                XmlDocument oXmlDocument = new XmlDocument();
                // Turning off the resolver stops the document from loading external DTDs or
                // entities.
                oXmlDocument.XmlResolver = null;
                oXmlDocument.LoadXml(pXml);

                // The path is relative to the document, so the root element must be named
                // PipeMsgResponse for the header to be found.
                XmlNode oXmlHeader = oXmlDocument.SelectSingleNode(_strRootTag + "/" + _strHeaderTag);

                // If Code parses but a later element is missing, the fields already assigned keep
                // their parsed values before the catch overwrites Code, Description and
                // CreationDstamp.
                Code = int.Parse(oXmlHeader.SelectSingleNode(_strCodeTag).InnerText);
                Description = oXmlHeader.SelectSingleNode(_strDescriptionTag).InnerText;
                CreationDstamp = oXmlHeader.SelectSingleNode(_strCreationDstampTag).InnerText;
                Task = oXmlHeader.SelectSingleNode(_strTaskTag).InnerText;
            }
            catch (Exception ex)
            {
                // Set up internal error:
                ErrorReporter.report(LogCode.BP_RESPONSE_CREATION_ERROR, "Creating a new BasePipeMsgResponse failed! Tried using Xml:" + pXml, ex);
                // On failure the response reports the creation-error code, so Success is false.
                // Task keeps whatever was assigned before the exception, or stays empty.
                Code = (int)LogCode.BP_RESPONSE_CREATION_ERROR;
                Description = "There is a problem on the server. Please try again, or contact DorneVio support.";
                // The timestamp uses the local clock and current culture format, not a value from
                // the message.
                CreationDstamp = DateTime.Now.ToString();
            }
        }

        /// <summary>
        /// Constructor to create a new BasePipeMsgResponse without parsing XML
        /// </summary>
        /// <param name="pCode">Code to be returned by this response</param>
        /// <param name="pDescription">Description to be returned by this response</param>
        public BasePipeMsgResponse(int pCode, string pDescription)
        {
            // Task is not set here; subclasses or callers assign it if they need it.
            Code = pCode;
            Description = pDescription;
            CreationDstamp = DateTime.Now.ToString();
        }

        /// <summary>
        /// This always writes an empty Body element. Subclasses insert their content just after
        /// "&lt;Body&gt;" by searching for the tag name.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            // Build header

            builder.Append(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>");
            // Line breaks are placed between elements only; the parsers here ignore them.
            builder.Append(System.Environment.NewLine);
            builder.Append(@"<" + _strRootTag + ">");
            builder.Append(System.Environment.NewLine);
            builder.Append(@"<" + _strHeaderTag + ">");
            builder.Append(System.Environment.NewLine);
            builder.Append(@"<" + _strCodeTag + ">" + _strCodeElement + "</" + _strCodeTag + ">");
            builder.Append(System.Environment.NewLine);
            builder.Append(@"<" + _strDescriptionTag + ">" + _strDescriptionElement + "</" + _strDescriptionTag + ">");
            builder.Append(System.Environment.NewLine);
            builder.Append(@"<" + _strCreationDstampTag + ">" + _strCreationDstampElement + "</" + _strCreationDstampTag + ">");
            builder.Append(System.Environment.NewLine);
            builder.Append(@"<" + _strTaskTag + ">" + _strTaskElement + "</" + _strTaskTag + ">");
            builder.Append(System.Environment.NewLine);
            builder.Append(@"</" + _strHeaderTag + ">");
            builder.Append(System.Environment.NewLine);
            // The start and end tags are adjacent so that content inserted after "<Body>" lands
            // inside the element.
            builder.Append(@"<" + _strBodyTag + "></" + _strBodyTag + ">")
;
            builder.Append(System.Environment.NewLine);
            builder.Append(@"</" + _strRootTag + ">");
            return builder.ToString();
        }
    }
}

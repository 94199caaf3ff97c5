/*
 * Received UpdateAccountInfo message carrying eight contact fields in its body. The constructor
 * streams through every node after Body opens and copies each matching element's text through the
 * escaping setters. ToString writes all eight back into the Body in a fixed order, empty ones
 * included.
 */
using System;
using System.Xml;
using static Utilities.EscapeXml;

namespace BelnoZo.Business.API.ApiResponses.PipeMsgs
{
    public class UpdateAccountInfoPipeMsg : BasePipeMsg
    {
        protected const string emailTag = "Email";
        protected const string nameTag = "Name";
        protected const string addressTag = "Address";
        protected const string cityTag = "City";
        protected const string zipTag = "Zip";
        protected const string stateTag = "State";
        protected const string countryTag = "Country";
        protected const string telephoneTag = "Telephone";

        /// <summary>
        /// Each getter unescapes the stored text; each setter stores the escapeIllegalXml output.
        /// </summary>
        public string Email
        {
            get { return unEscapeIllegalXml(emailElement); }
            set { emailElement = escapeIllegalXml(value); }
        }

        public string Name
        {
            get { return unEscapeIllegalXml(nameElement); }
            set { nameElement = escapeIllegalXml(value); }
        }

        public string Address
        {
            get { return unEscapeIllegalXml(addressElement); }
            set { addressElement = escapeIllegalXml(value); }
        }

        public string City
        {
            get { return unEscapeIllegalXml(cityElement); }
            set { cityElement = escapeIllegalXml(value); }
        }

        public string Zip
        {
            get { return unEscapeIllegalXml(zipElement); }
            set { zipElement = escapeIllegalXml(value); }
        }

        public string State
        {
            get { return unEscapeIllegalXml(stateElement); }
            set { stateElement = escapeIllegalXml(value); }
        }

        public string Country
        {
            get { return unEscapeIllegalXml(countryElement); }
            set { countryElement = escapeIllegalXml(value); }
        }

        public string Telephone
        {
            get { return unEscapeIllegalXml(telephoneElement); }
            set { telephoneElement = escapeIllegalXml(value); }
        }

        /// <summary>
        /// All eight start empty, so ToString writes an empty element for any field the input
        /// lacked.
        /// </summary>
        protected string emailElement = "";
        protected string nameElement = "";
        protected string addressElement = "";
        protected string cityElement = "";
        protected string zipElement = "";
        protected string stateElement = "";
        protected string countryElement = "";
        protected string telephoneElement = "";

        public UpdateAccountInfoPipeMsg(String xml)
            : base(xml)
        {
            this.Task = "UpdateAccountInfo";

            // With XmlResolver set to null, external references in the text are not resolved.
            XmlTextReader reader = new XmlTextReader(xml, XmlNodeType.Document, null);
            reader.XmlResolver = null;

            reader.ReadToDescendant(_strBodyTag);

            // Elements match by name anywhere after Body opens, nested ones included, and a
            // repeated element overwrites the earlier value. After ReadString the reader sits on
            // the element's end tag, and the next Read moves past it.
            while (reader.Read())
            {
                // Email stands outside the else-if chain that starts at Name. Because a node has
                // one name, at most one branch runs per node.
                if (reader.Name == emailTag)
                {
                    this.Email = reader.ReadString();
                }
                if (reader.Name == nameTag)
                {
                    this.Name = reader.ReadString();
                }
                else if (reader.Name == addressTag)
                {
                    this.Address = reader.ReadString();
                }
                else if (reader.Name == cityTag)
                {
                    this.City = reader.ReadString();
                }
                else if (reader.Name == zipTag)
                {
                    this.Zip = reader.ReadString();
                }
                else if (reader.Name == stateTag)
                {
                    this.State = reader.ReadString();
                }
                else if (reader.Name == countryTag)
                {
                    this.Country = reader.ReadString();
                }
                else if (reader.Name == telephoneTag)
                {
                    this.Telephone = reader.ReadString();
                }
            }
        }

        public override string ToString()
        {
            string xml = base.ToString();
            // Fields go in already escaped. Example: Email "e" and City "c" with the rest empty
            // insert <Email>e</Email><Name></Name><Address></Address><City>c</City>, then the
            // remaining empty elements, ending with <Telephone></Telephone>.
            string newXml = xml.Insert(xml.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, "<Email>" + emailElement + "</Email>" +
                "<Name>" + nameElement + "</Name>" +
                "<Address>" + addressElement + "</Address>" +
                "<City>" + cityElement + "</City>" +
                "<Zip>" + zipElement + "</Zip>" +
                "<State>" + stateElement + "</State>" +
                "<Country>" + countryElement + "</Country>" +
                "<Telephone>" + telephoneElement + "</Telephone>");
            return newXml;
        }
    }
}

/*
 * Carries account contact details. It parses the shared header, sets Task to "UpdateAccountInfo",
 * then walks the XML with a forward-only reader from the Body start tag, filling eight escaped
 * fields by element name. ToString re-emits all eight elements inside Body, each from its stored
 * escaped field, so missing ones come out as empty elements. Each field starts as an empty string
 * and sits beside its tag constant, and each has a property whose setter escapes and whose getter
 * unescapes.
 */
using System;
using System.Xml;

namespace BelnoZo.Business.Pipe.PipeMsgs.Receive
{
    public class UpdateAccountInfoPipeMsg : BasePipeMsg
    {
        /// <summary>
        /// Fields hold the escaped text that ToString writes directly; the tag constants give the
        /// names the reader compares against.
        /// </summary>
        protected string emailElement = "";
        protected const string emailTag = "Email";

        protected string nameElement = "";
        protected const string nameTag = "Name";

        protected string addressElement = "";
        protected const string addressTag = "Address";

        protected string cityElement = "";
        protected const string cityTag = "City";

        protected string zipElement = "";
        protected const string zipTag = "Zip";

        protected string stateElement = "";
        protected const string stateTag = "State";

        protected string countryElement = "";
        protected const string countryTag = "Country";

        protected string telephoneElement = "";
        protected const string telephoneTag = "Telephone";

        public string Email
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(emailElement);
            }
            set
            {
                emailElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public string Name
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(nameElement);
            }
            set
            {
                nameElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public string Address
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(addressElement);
            }
            set
            {
                addressElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public string City
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(cityElement);
            }
            set
            {
                cityElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public string Zip
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(zipElement);
            }
            set
            {
                zipElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public string State
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(stateElement);
            }
            set
            {
                stateElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public string Country
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(countryElement);
            }
            set
            {
                countryElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public string Telephone
        {
            get
            {
                return Utilities.EscapeXml.unEscapeIllegalXml(telephoneElement);
            }
            set
            {
                telephoneElement = Utilities.EscapeXml.escapeIllegalXml(value);
            }
        }

        public UpdateAccountInfoPipeMsg(string xml)
            : base(xml)
        {
            this.Task = "UpdateAccountInfo";

            // A second parse of the same XML; XmlResolver is cleared so external resources are not
            // fetched.
            XmlTextReader objReader = new XmlTextReader(xml, XmlNodeType.Document, null);
            objReader.XmlResolver = null;
            // Nodes before Body are skipped, so the header's elements cannot match; after it, any
            // element with a listed name, at any depth, is read.
            objReader.ReadToDescendant(BasePipeMsg._strBodyTag);
            while (objReader.Read())
            {
                // Email is tested by its own if and the other seven tags through the else-if
                // chain; each match reads the element text and assigns it through the escaping
                // setter, so a repeated element keeps its last value and an absent one leaves the
                // field empty.
                if (objReader.Name == emailTag)
                {
                    Email = objReader.ReadString();
                }
                if (objReader.Name == nameTag)
                {
                    Name = objReader.ReadString();
                }
                else if (objReader.Name == addressTag)
                {
                    Address = objReader.ReadString();
                }
                else if (objReader.Name == cityTag)
                {
                    City = objReader.ReadString();
                }
                else if (objReader.Name == zipTag)
                {
                    Zip = objReader.ReadString();
                }
                else if (objReader.Name == stateTag)
                {
                    State = objReader.ReadString();
                }
                else if (objReader.Name == countryTag)
                {
                    Country = objReader.ReadString();
                }
                else if (objReader.Name == telephoneTag)
                {
                    Telephone = objReader.ReadString();
                }
            }
        }
        /// <summary>
        /// Inserts right after "&lt;Body&gt;" in the base output, in the fixed order Email, Name,
        /// Address, City, Zip, State, Country, Telephone; for example, with only City set, the body
        /// holds the escaped City text with empty Email, Name and Address elements before it and
        /// empty Zip, State, Country and Telephone after it.
        /// </summary>
        public override string ToString()
        {
            string s = base.ToString();

            s = s.Insert(s.IndexOf(BasePipeMsg._strBodyTag) + BasePipeMsg._strBodyTag.Length + 1, "<Email>" + emailElement + "</Email><Name>" + nameElement + "</Name><Address>" + addressElement + "</Address><City>" + cityElement + "</City><Zip>" + zipElement + "</Zip><State>" + stateElement + "</State><Country>" + countryElement + "</Country><Telephone>" + telephoneElement + "</Telephone>");

            return s;
        }
    }
}

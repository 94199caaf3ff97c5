/*
 * Builds the outgoing pipe message that asks for a new account together with one or more
 * workspaces, carrying sign-up details, analytics fields and a branding ID. The constructor pushes
 * each text value through a private property whose setter XML-escapes it into a backing field, so
 * the string fields hold escaped text. ToString asks the base message for its XML, writes the
 * escaped fields into a fixed sequence of elements, and splices that block into the base output
 * after the body tag. Workspaces arrive as a label-to-type dictionary and are expanded into one
 * NewWorkspace element per entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Utilities;

namespace BelnoZo.Business.Pipe.PipeMsgs.Send
{
    public class CreateNewAccountAndWorkspacePipeMsg : BasePipeMsg
    {
        /// <summary>
        /// Element names written by ToString; changing one changes the XML this message produces.
        /// </summary>
        private const string _strNewAccountTag       = "NewAccount";
        private const string _strEmailTag            = "Email";
        private const string _strNewPasswordTag      = "Password";
        private const string _strFirstNameTag        = "FirstName";
        private const string _strLastNameTag         = "LastName";
        private const string _strPhoneTag            = "Phone";
        private const string _strNewWorkspacesTag     = "NewWorkspaces";
        private const string _strNewWorkspaceTag      = "NewWorkspace";
        private const string _strWorkspaceLabelTag    = "Label";
        private const string _strWorkspaceTypeTag     = "Type";
        private const string _strLocationNameTag     = "LocationName";
        private const string _strGoogleAnalyticsTag  = "GoogleAnalytics";
        private const string _strGoogleAnalyticsCampaignTag = "Campaign";
        private const string _strGoogleAnalyticsSourceTag   = "Source";
        private const string _strGoogleAnalyticsTermTag     = "Term";
        private const string _strGoogleAnalyticsMediumTag   = "Medium";
        private const string _strGoogleAnalyticsContentTag  = "Content";
        private const string _strBrandingIDTag              = "BrandingID";

		/// <summary>
		/// Each backing field holds the XML-escaped form of its value as set through the matching
		/// property, and ToString writes these fields without escaping again, so assigning a field
		/// directly would bypass the escaping.
		/// </summary>
		private string _strEmailElement              = "";
		private string _strNewPasswordElement        = "";
		private string _strLocationNameElement       = "";
		private string _strFirstNameElement          = "";
		private string _strLastNameElement           = "";
		private string _strPhoneElement              = "";
		private string _strGoogleAnalyticsCampaignElement = "";
		private string _strGoogleAnalyticsSourceElement   = "";
		private string _strGoogleAnalyticsTermElement     = "";
		private string _strGoogleAnalyticsMediumElement   = "";
		private string _strGoogleAnalyticsContentElement  = "";
        private string _strBrandingIDElement         = "";
        
        /// <summary>
        /// Maps each workspace label to its type text; the label keys stay unescaped and are
        /// escaped only when ToString writes them, unlike the string fields above.
        /// </summary>
        private Dictionary<string, string> _lstWorkspaceElements = new Dictionary<string, string>();

        /// <summary>
        /// Every string property here follows one pattern: the setter escapes with
        /// EscapeXml.escapeIllegalXml before storing and the getter unescapes the stored text.
        /// </summary>
        private string Email
        {
            get { return EscapeXml.unEscapeIllegalXml(_strEmailElement); }
            set { _strEmailElement = EscapeXml.escapeIllegalXml(value); }
        }

        private string NewPassword
        {
            get { return EscapeXml.unEscapeIllegalXml(_strNewPasswordElement); }
            set { _strNewPasswordElement = EscapeXml.escapeIllegalXml(value); }
        }

        private string GoogleAnalyticsCampaign
        {
            get { return EscapeXml.unEscapeIllegalXml(_strGoogleAnalyticsCampaignElement); }
            set { _strGoogleAnalyticsCampaignElement = EscapeXml.escapeIllegalXml(value); }
        }

        private string GoogleAnalyticsSource
        {
            get { return EscapeXml.unEscapeIllegalXml(_strGoogleAnalyticsSourceElement); }
            set { _strGoogleAnalyticsSourceElement = EscapeXml.escapeIllegalXml(value); }
        }

        private string GoogleAnalyticsTerm
        {
            get { return EscapeXml.unEscapeIllegalXml(_strGoogleAnalyticsTermElement); }
            set { _strGoogleAnalyticsTermElement = EscapeXml.escapeIllegalXml(value); }
        }

        private string GoogleAnalyticsMedium
        {
            get { return EscapeXml.unEscapeIllegalXml(_strGoogleAnalyticsMediumElement); }
            set { _strGoogleAnalyticsMediumElement = EscapeXml.escapeIllegalXml(value); }
        }

        private string GoogleAnalyticsContent
        {
            get { return EscapeXml.unEscapeIllegalXml(_strGoogleAnalyticsContentElement); }
            set { _strGoogleAnalyticsContentElement = EscapeXml.escapeIllegalXml(value); }
        }
        
        private string LocationName
        {
            get { return EscapeXml.unEscapeIllegalXml(_strLocationNameElement); }
            set { _strLocationNameElement = EscapeXml.escapeIllegalXml(value); }
        }

        private string FirstName
        {
            get { return EscapeXml.unEscapeIllegalXml(_strFirstNameElement); }
            set { _strFirstNameElement = EscapeXml.escapeIllegalXml(value); }
        }

        private string LastName
        {
            get { return EscapeXml.unEscapeIllegalXml(_strLastNameElement); }
            set { _strLastNameElement = EscapeXml.escapeIllegalXml(value); }
        }

        private string Phone
        {
            get { return EscapeXml.unEscapeIllegalXml(_strPhoneElement); }
            set { _strPhoneElement = EscapeXml.escapeIllegalXml(value); }
        }

        private string BrandingID
        {
            get { return EscapeXml.unEscapeIllegalXml(_strBrandingIDElement); }
            set { _strBrandingIDElement = EscapeXml.escapeIllegalXml(value); }
        }

        /// <summary>
        /// Unlike the string properties, this stores and returns the dictionary itself rather than
        /// a copy, so changes the caller makes before ToString runs show up in the output.
        /// </summary>
        private Dictionary<string, string> NewWorkspaces
        {
            get { return _lstWorkspaceElements; }
            set { _lstWorkspaceElements = value; }
		}

        /// <summary>
        /// Passes empty strings for the first two base arguments, where messages for an existing
        /// account pass the account name and password, and the location ID as the third.
        /// </summary>
        public CreateNewAccountAndWorkspacePipeMsg(string pLocationID, string pEmail, string pNewPassword, string pLocationName, string pFirstName, string pLastName, string pPhone, Dictionary<string, string> pNewWorkspaces,
                                                    string pGoogleAnalyticsCampaign, string pGoogleAnalyticsSource, string pGoogleAnalyticsTerm, string pGoogleAnalyticsMedium, string pGoogleAnalyticsContent, string pBrandingID)
            : base("", "", pLocationID)
        {
            Email       = pEmail;
            NewPassword = pNewPassword;
            LocationName = pLocationName;
            FirstName   = pFirstName;
            LastName    = pLastName;
            Phone       = pPhone;
            NewWorkspaces = pNewWorkspaces;
            GoogleAnalyticsCampaign = pGoogleAnalyticsCampaign;
            GoogleAnalyticsContent  = pGoogleAnalyticsContent;
            GoogleAnalyticsMedium   = pGoogleAnalyticsMedium;
            GoogleAnalyticsSource   = pGoogleAnalyticsSource;
            GoogleAnalyticsTerm     = pGoogleAnalyticsTerm;
            BrandingID = pBrandingID;

            Task = "CreateNewAccountAndWorkspace";
        }

        /// <summary>
        /// Produces the base XML with this message's body content inserted; for example, one
        /// workspace {"Docs": "Team Fileserver"} yields
        /// &lt;NewWorkspaces&gt;&lt;NewWorkspace&gt;&lt;Label&gt;Docs&lt;/Label&gt;&lt;Type&gt;Team
        /// Fileserver&lt;/Type&gt;&lt;/NewWorkspace&gt;&lt;/NewWorkspaces&gt;.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strbldInsertContents = new StringBuilder();
            
            // Email and password are nested inside a NewAccount wrapper, while location name,
            // first name, last name and phone are written further down as siblings at body level.
            strbldInsertContents.Append(string.Format("<{0}>", _strNewAccountTag));
            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strEmailTag, _strEmailElement));
            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strNewPasswordTag, _strNewPasswordElement));
            strbldInsertContents.Append(string.Format("</{0}>", _strNewAccountTag));

            // An empty dictionary still writes the NewWorkspaces wrapper, just with no children.
            strbldInsertContents.Append(string.Format("<{0}>", _strNewWorkspacesTag));
            foreach (KeyValuePair<string, string> kvpItem in _lstWorkspaceElements)
            {
                strbldInsertContents.Append(string.Format("<{0}>", _strNewWorkspaceTag));

                // The key is escaped here because the dictionary holds raw labels; the type value
                // on the next line is written as stored.
                strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strWorkspaceLabelTag, EscapeXml.escapeIllegalXml(kvpItem.Key)));
                strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strWorkspaceTypeTag, kvpItem.Value));

                strbldInsertContents.Append(string.Format("</{0}>", _strNewWorkspaceTag));
            }
            strbldInsertContents.Append(string.Format("</{0}>", _strNewWorkspacesTag));

            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strLocationNameTag, _strLocationNameElement));

            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strFirstNameTag, _strFirstNameElement));

            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strLastNameTag, _strLastNameElement));

            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strPhoneTag, _strPhoneElement));

            // Only the analytics block and the BrandingID element are followed by
            // Environment.NewLine, so everything before them ends up on one line; each analytics
            // child is written even when its value is empty, giving an empty element.
            strbldInsertContents.Append(string.Format("<{0}>", _strGoogleAnalyticsTag));
            strbldInsertContents.Append(Environment.NewLine);
            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strGoogleAnalyticsCampaignTag, _strGoogleAnalyticsCampaignElement));
            strbldInsertContents.Append(Environment.NewLine);
            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strGoogleAnalyticsSourceTag, _strGoogleAnalyticsSourceElement));
            strbldInsertContents.Append(Environment.NewLine);
            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strGoogleAnalyticsTermTag, _strGoogleAnalyticsTermElement));
            strbldInsertContents.Append(Environment.NewLine);
            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strGoogleAnalyticsMediumTag, _strGoogleAnalyticsMediumElement));
            strbldInsertContents.Append(Environment.NewLine);
            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strGoogleAnalyticsContentTag, _strGoogleAnalyticsContentElement));
            strbldInsertContents.Append(Environment.NewLine);
            strbldInsertContents.Append(string.Format("</{0}>", _strGoogleAnalyticsTag));
            strbldInsertContents.Append(Environment.NewLine);

            strbldInsertContents.Append(string.Format("<{0}>{1}</{0}>", _strBrandingIDTag, _strBrandingIDElement));
            strbldInsertContents.Append(Environment.NewLine);

            // base.ToString() must contain _strBodyTag: the block goes in at its first occurrence,
            // advanced by the tag's length plus one character.
            string strReturnContents = base.ToString();
            strReturnContents = strReturnContents.Insert(strReturnContents.IndexOf(_strBodyTag) + _strBodyTag.Length + 1, strbldInsertContents.ToString());
            return strReturnContents;
        }
    }
}

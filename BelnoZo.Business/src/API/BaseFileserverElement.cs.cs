/*
 * Wraps one fileserver XML node in read-only objects. The base constructor reads seven required
 * child elements into fields. Each subclass runs that constructor first and then reads optional
 * extra children of its own. Required children that are missing or malformed make construction
 * throw. The optional values in the subclasses fall back to a default when they are absent or
 * cannot be parsed. The node itself stays reachable through MyXML, and a generic event-args type
 * carries an API response of any type to event handlers.
 */
using System;
using System.Xml;
using Utilities;

namespace BelnoZo.Business.API
{
    /// <summary>
    /// Base class for a
    /// Fileserver XML element
    /// </summary>
    public class BaseFileserverElement
    {
        #region declare xml tag routines
        protected const string _strNameTag = "Name";
        protected const string _strLabelTag = "Label";
        protected const string _strTypeTag = "Type";
        protected const string _strSendUserListTag = "SendUserList";
        protected const string _strOpenEmail2FolderTag = "OpenEmail2Folder";
        protected const string _strOwnerEmailTag = "OwnerEmail";
        protected const string _strStorageApiUrlTag = "StorageApiUrl";
        protected const string _strWebDAVUrlTag = "WebDAVUrl";
        protected const string _strAccountInfoTag = "AccountInfo";

        #endregion

        #region declare XML elements

        protected string _strNameElement;
        protected string _strLabelElement;
        protected bool _blnSendUserListElement;
        protected bool _blnOpenEmail2FolderElement;
        protected string _strOwnerEmailElement;
        protected string _strStorageApiUrlElement;
        protected string _strWebDAVUrlElement;
        #endregion

        #region declare properties

        /// <summary>
        /// The node passed to the constructor, kept so callers can still read children that have no
        /// typed accessor here.
        /// </summary>
        public System.Xml.XmlNode MyXML { get; private set; }



        #endregion

        #region declare constructor

        /// <summary>
        /// Every read needs its child to be present. SelectSingleNode returns null for a missing
        /// element, so .InnerText then throws a NullReferenceException. Nothing here catches it, so
        /// whoever constructs any of the subclasses sees it too. The string values pass through
        /// EscapeXml.unEscapeIllegalXml before they are stored.
        /// </summary>
        public BaseFileserverElement(System.Xml.XmlNode pNode)
        {
            MyXML = pNode;
            _strNameElement = EscapeXml.unEscapeIllegalXml(pNode.SelectSingleNode(_strNameTag).InnerText);
            _strLabelElement = EscapeXml.unEscapeIllegalXml(pNode.SelectSingleNode(_strLabelTag).InnerText);
            // bool.Parse accepts only True or False, in any case and with surrounding whitespace;
            // text such as 1 or yes throws a FormatException.
            _blnSendUserListElement = bool.Parse(pNode.SelectSingleNode(_strSendUserListTag).InnerText);
            _blnOpenEmail2FolderElement = bool.Parse(pNode.SelectSingleNode(_strOpenEmail2FolderTag).InnerText);
            _strOwnerEmailElement = EscapeXml.unEscapeIllegalXml(pNode.SelectSingleNode(_strOwnerEmailTag).InnerText);
            _strStorageApiUrlElement = EscapeXml.unEscapeIllegalXml(pNode.SelectSingleNode(_strStorageApiUrlTag).InnerText);
            _strWebDAVUrlElement = EscapeXml.unEscapeIllegalXml(pNode.SelectSingleNode(_strWebDAVUrlTag).InnerText);


        }
        #endregion

        #region XML accessors

        public string Name
        {
            get { return _strNameElement; }
        }

        public string Label
        {
            get { return _strLabelElement; }
        }

        public bool SendUserList
        {
            get { return _blnSendUserListElement; }
        }

        public bool OpenEmail2Folder
        {
            get { return _blnOpenEmail2FolderElement; }
        }

        public string OwnerEmail
        {
            get { return _strOwnerEmailElement; }
        }

        public string StorageApiUrl
        {
            get { return _strStorageApiUrlElement; }
        }

        public string WebDAVUrl
        {
            get { return _strWebDAVUrlElement; }
        }

        #endregion
    }

    /// <summary>
    /// Subclass for a
    /// Fileserver XML element
    /// which includes billing info
    /// </summary>
    public class BillingInfoFileserverElement : BaseFileserverElement
    {
        #region declare xml tag routines
        protected const string _strBillingInfoTag = "BillingInfo";
        protected const string _strIsPaidTag = "IsPaid";

        #endregion

        #region declare XML elements

        /// <summary>
        /// Stays null when there is no BillingInfo child, or when its IsPaid child is missing or is
        /// not a valid boolean. This lets callers tell unknown apart from false.
        /// </summary>
        protected Nullable<bool> _blnIsPaidElement;

        #endregion
        #region declare constructor

        public BillingInfoFileserverElement(System.Xml.XmlNode pNode) : base(pNode)
        {
            // Only this block is guarded, because errors from the base constructor have already
            // propagated before it runs. Any failure in here is swallowed and leaves IsPaid null.
            try
            {
                System.Xml.XmlNode nodeBillingInfo = pNode.SelectSingleNode(_strBillingInfoTag);
                if (nodeBillingInfo != null)
                {
                    _blnIsPaidElement = bool.Parse(nodeBillingInfo.SelectSingleNode(_strIsPaidTag).InnerText);
                   
                }
            }
            catch (Exception)
            {
                
                
            }


        }
        #endregion

        #region XML accessors

        public Nullable<bool> IsPaid
        {
            get { return _blnIsPaidElement; }
        }

        #endregion
    }

    /// <summary>
    /// Subclass for a
    /// Fileserver XML element
    /// which includes extended 
    /// folder info info
    /// </summary>
    public class ExtendedInfoFileserverElement : BillingInfoFileserverElement
    {
        #region declare xml tag routines
        protected const string _strSizeTag = "Size";

        #endregion

        #region declare XML elements
        /// <summary>
        /// -1 marks an unknown size. It remains when the Size child is missing, is empty, is not a
        /// number or lies beyond the long range, because long.Parse throws and the catch discards
        /// the error. For example, &lt;Size&gt;2048&lt;/Size&gt; gives 2048 and &lt;Size/&gt; gives
        /// -1.
        /// </summary>
        protected long _lngSizeElement = -1;

        #endregion
        #region declare constructor

        public ExtendedInfoFileserverElement(System.Xml.XmlNode pNode)
            : base(pNode)
        {
            try
            {
                System.Xml.XmlNode nodeSize = pNode.SelectSingleNode(_strSizeTag);
                if (nodeSize != null)
                {
                    string sSize = nodeSize.InnerText;
                    if (!String.IsNullOrEmpty(sSize))
                    {
                        _lngSizeElement = long.Parse(sSize);
                    }

                }
            }
            catch (Exception)
            {


            }


        }
        #endregion

        #region XML accessors

        public long Size
        {
            get { return _lngSizeElement; }
        }

        #endregion
    }

    /// <summary>
    /// Event arguments carrying a response object of type T, set once in the constructor and
    /// exposed read-only through Response.
    /// </summary>
    public class ApiMsgHandledEventArgs<T> : EventArgs
    {
        private T _objApiResponse;

        public ApiMsgHandledEventArgs(T pApiResponse)
        {
            _objApiResponse = pApiResponse;
        }

        public T Response
        {
            get
            {
                return _objApiResponse;
            }
        }
    }



}

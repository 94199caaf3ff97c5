/*
 * Holds a request's task name, a fresh random id and a table of key/value parameters, and writes
 * them as one flat XML string. Subclass constructors pass the task to the base constructor and add
 * parameters through setParamater. toXml then emits a Request element holding Task, RequestId and
 * one child element per parameter. The id is fixed for the object's life, so a reply can be
 * matched to its request by that id.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Text;

namespace Dornevio.DashboardApi
{
    public class BaseDashboardApiRequest : IDashboardApiRequest
    {
        #region Member Variables
        protected const string _cstrRequestIdTag = "RequestId";
        protected const string _cstrTaskTag = "Task";
        protected const string _cstrRootTag = "Request";

        protected string _strTask = string.Empty;
        /// <summary>
        /// Created once per object. DashboardApiTask keys its waiting replies and its listener on
        /// this value.
        /// </summary>
        protected Guid _gidRequestId = Guid.NewGuid();
        /// <summary>
        /// Setting an existing key overwrites its value. The order of parameter elements in toXml
        /// follows the dictionary's enumeration, which is not guaranteed.
        /// </summary>
        protected Dictionary<string, string> _dicParams = new Dictionary<string, string>();
        #endregion Member Variables

        #region Constructor(s)

        public BaseDashboardApiRequest(string strTask)
        {
            _strTask = strTask;
            if (string.IsNullOrEmpty(_strTask))
            {
                throw new ArgumentException("Invalid DashboardApiRequest Task Name.");
            }
        }

        #endregion Constructor(s)

        #region Properties
        public Guid RequestId
        {
            get
            {
                return _gidRequestId;
            }
        }

        public string Task
        {
            get
            {
                return _strTask;
            }
        }
        #endregion Properties

        #region Private Methods
        protected void setParamater(string pKey, string pValue)
        {
            if (string.IsNullOrEmpty(pKey))
            {
                throw new ArgumentException("Invalid Key for a DashboardApiRequest parameter.");
            }

            if (pValue == null)
            {
                throw new ArgumentException("Invalid Value for a DashboardApiRequest parameter.");
            }

            // toXml writes Task and RequestId itself, so accepting them as parameters would emit
            // duplicate elements.
            if (pKey.Equals(_cstrTaskTag) || pKey.Equals(_cstrRequestIdTag))
            {
                throw new ArgumentException("Invalid Key for a DashboardApiRequest parameter: Task and RequestId can not be set with addParameter()");
            }
            _dicParams[pKey] = pValue;
        }
        #endregion Private Methods

        #region Public Methods

        #region toXml (IRequest)
        /// <summary>
        /// returns a well-formatted XML string, given the parameters of this particular API request.
        /// </summary>
        /// <returns>a well-formattted XML string.</returns>
        public virtual string toXml()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("<{0}>", _cstrRootTag);

            builder.AppendFormat("<{0}>{1}</{0}>", _cstrTaskTag, _strTask);
            builder.AppendFormat("<{0}>{1}</{0}>", _cstrRequestIdTag, RequestId.ToString());

            foreach (string key in _dicParams.Keys)
            {
                // Only values are HTML-encoded, so "a<b" becomes "a&lt;b". Keys go in as element
                // names unchanged, so each key must already be a valid XML name.
                string pValue = HttpUtility.HtmlEncode(_dicParams[key]);
                builder.AppendFormat("<{0}>{1}</{0}>", key, pValue);
            }

            builder.AppendFormat("</{0}>", _cstrRootTag);

            return builder.ToString();
        }
        #endregion toXml
        #endregion Public Methods
    }
}

/*
 * A sync report response that, when successful, reads SecondsSinceLastUpdate from the root element
 * of the returned XML.
 */
using BelnoZo.Business.API;
using BelnoZo.Business;
using System;
using System.Xml;

namespace BelnoZo.Business.API
{
    public class SyncReportApiResponse : BaseApiResponse
    {

        protected const string _strSecondsSinceLastUpdateTag = "SecondsSinceLastUpdate";

        /// <summary>
        /// Stays 0 for a failed response and for one built from a status and message.
        /// </summary>
        protected double _dblSecondsSinceLastUpdateElement = 0;


        public double SecondsSinceLastUpdate
        {
            get { return _dblSecondsSinceLastUpdateElement; }
        }

        public  SyncReportApiResponse(int pStatus, String pMessage)
            : base( pStatus, pMessage) { }

        public SyncReportApiResponse(string pXml) : base(pXml)
        {
            if (Success)
            {
                XmlDocument tXml = new XmlDocument();
                tXml.LoadXml(pXml);
                XmlNode tRoot = tXml.SelectSingleNode(_strRootTag);
                // Double.Parse uses the current culture, so the decimal separator follows the
                // machine's settings; a missing element throws a NullReferenceException.
                _dblSecondsSinceLastUpdateElement = Double.Parse(tRoot.SelectSingleNode(_strSecondsSinceLastUpdateTag).InnerText);
            }
        }

       
    }
}

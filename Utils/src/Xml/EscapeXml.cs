using System;

namespace Utils.Xml
{
    /// <summary>
    /// Escapes/unescapes illegal characters.
    /// </summary>
    public static class EscapeXml
    {
        /// <summary>
        /// Encodes unacceptable characters.
        /// Example: "&" = "&amp;"
        /// </summary>
        /// <param name="pXml">Xml text.</param>
        /// <returns></returns>
        public static string escapeIllegalXml(string pXml)
        {
            if (pXml == null)
            {
                return string.Empty;
            }

            // The ampersand is replaced first; doing it later would double-escape the entities
            // just added.
            pXml = pXml.Replace("&", "&amp;");
            pXml = pXml.Replace("<", "&lt;");
            pXml = pXml.Replace(">", "&gt;");
            pXml = pXml.Replace("'", "&#039;");
            pXml = pXml.Replace("\"", "&quot;");
            return pXml;
        }

        /// <summary>
        /// Decodes encoded text into string.
        /// Example: "&amp;" = "&"
        /// </summary>
        /// <param name="pXml">Xml text.</param>
        /// <returns></returns>
        public static string unEscapeIllegalXml(string pXml)
        {
            if (pXml == null)
            {
                return string.Empty;
            }

            pXml = pXml.Replace("&lt;", "<");
            pXml = pXml.Replace("&gt;", ">");
            pXml = pXml.Replace("&#039;", "'");
            pXml = pXml.Replace("&apos;", "'");
            pXml = pXml.Replace("&quot;", "\"");
            // The ampersand is decoded last, so "&amp;lt;" becomes "&lt;" and not "<".
            pXml = pXml.Replace("&amp;", "&");
            return pXml;
        }
    }
}

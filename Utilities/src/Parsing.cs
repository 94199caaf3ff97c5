namespace Utilities
{
    /// <summary>Written from its callers (065 Settings): stored setting text to values.</summary>
    public static class Parser
    {
        /// <summary>"True"/"False" in any case, or "1"; anything else is false.</summary>
        public static bool toBool(string pValue)
        {
            bool result;
            return bool.TryParse(pValue, out result) ? result : pValue == "1";
        }
    }

    /// <summary>The XML escaping of Utils.Xml.EscapeXml (092), under the name the callers use.</summary>
    public static class EscapeXml
    {
        public static string escapeIllegalXml(string pXml) => global::Utils.Xml.EscapeXml.escapeIllegalXml(pXml);
        public static string unEscapeIllegalXml(string pXml) => global::Utils.Xml.EscapeXml.unEscapeIllegalXml(pXml);
    }
}

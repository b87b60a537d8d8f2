using System;

namespace BackupTray.Classes
{
    /// <summary>
    /// Reads one progress record of the backup engine, a single element such as
    /// &lt;item fname="C:\a.txt" totpers="45" bckstart="0" desc="" username="jdoe"/&gt;,
    /// into AttributeDetails.
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// Fills the five fields from the record; a field whose attribute is missing or empty is
        /// set to "". Text before the first '&lt;' is skipped, and anything that is not one
        /// self-closing element leaves the fields as they were.
        /// </summary>
        public void XMLParser(string strData, ref AttributeDetails attribute)
        {
            try
            {
                if (string.IsNullOrEmpty(strData))
                {
                    return;
                }
                string xmlContents = strData;
                int intXmlStartPos = xmlContents.IndexOf('<');
                if (intXmlStartPos > 0)
                {
                    xmlContents = xmlContents.Substring(intXmlStartPos);
                }
                xmlContents = xmlContents.Trim('\n', '\r', '\0');
                if (!(xmlContents.StartsWith("<") && xmlContents.EndsWith("/>")))
                {
                    return;
                }
                attribute.fDesc = GetAttributeValue("desc=\"", xmlContents);
                attribute.fName = GetAttributeValue("fname=\"", xmlContents);
                attribute.fTotpercentage = GetAttributeValue("totpers=\"", xmlContents);
                attribute.fBkupstart = GetAttributeValue("bckstart=\"", xmlContents);
                attribute.fUserName = GetAttributeValue("username=\"", xmlContents);
            }
            catch (Exception)
            {
            }
        }

        private static string GetAttributeValue(string strAttribName, string sTemp_str)
        {
            string value = IDComponent.Utility.Util.GetAttributeValue(strAttribName, sTemp_str);
            // Only the file name carries entity-encoded characters; "&amp;" goes first so that
            // "&amp;lt;" ends as "<".
            if (strAttribName == "fname=\"")
            {
                value = value.Replace("&amp;", "&").Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&gt;", ">").Replace("&lt;", "<");
            }
            return value;
        }
    }

    /// <summary>The fields of one progress record that the tray shows.</summary>
    public class AttributeDetails
    {
        public string fName = string.Empty;
        public string fBkupstart = string.Empty;
        public string fDesc = string.Empty;
        public string fTotpercentage = string.Empty;
        public string fUserName = string.Empty;
    }
}

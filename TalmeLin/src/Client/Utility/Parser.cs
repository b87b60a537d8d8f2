using System;
using IDComponent.Utility;

namespace Client.Utility
{
    /// <summary>
    /// One entry of the engine's list output (folder listing, search, versions).
    /// </summary>
    public class AttributeDetails
    {
        public string fName = string.Empty;
        public string frestype = string.Empty;
        public string fVersion = string.Empty;
        public string fSize = string.Empty;
        public string fMod_Time = string.Empty;
        public string fRefId = string.Empty;
    }

    /// <summary>
    /// Reads the engine's output lines, each a self-closing element such as
    /// &lt;item restype="F" fname="a.txt" size="12" mod_time="2024/01/02 10:00:00" file_ver="1" refid="7"/&gt;.
    /// </summary>
    public class Parser
    {
        /// <summary>Fills attribs from one line; attributes the line lacks become empty.</summary>
        public void XMLParser(GlobalOperation GlobalOp, string line, ref AttributeDetails attribs)
        {
            try
            {
                attribs.fName = XmlDecode(Util.GetAttributeValue("fname=\"", line));
                attribs.frestype = Util.GetAttributeValue("restype=\"", line);
                attribs.fVersion = Util.GetAttributeValue("file_ver=\"", line);
                attribs.fSize = Util.GetAttributeValue("size=\"", line);
                attribs.fMod_Time = Util.GetAttributeValue("mod_time=\"", line);
                attribs.fRefId = Util.GetAttributeValue("refid=\"", line);
            }
            catch (Exception ex)
            {
                new Util(GlobalOp.sLogPath, GlobalOp.sEXEPath).Write_Trace("Error in Parser.XMLParser: " + ex.Message);
            }
        }

        private static string XmlDecode(string sData)
        {
            return sData.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }
    }
}

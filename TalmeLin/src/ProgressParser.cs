/*
 * Turns one line of progress output, a single self-closing XML element with quoted attributes,
 * into an AttributeDetails record for display. GetAttributeDetailsFromXml checks the element's
 * shape. It then pulls each attribute by plain text search through GetAttributeValue, formats byte
 * counts with FormatSize and builds the display name with FormatFileName. FormatSize first passes
 * its text through ConvertToType, which uses IsNumber and IsDecimal to map anything it cannot read
 * to "0", so size fields never throw. Any failure in the main method, including an unreadable
 * total size, yields null rather than a partial record.
 */
#region"Direct Include Area" using...
using System;
using System.Globalization;
#endregion

namespace TalmeLin
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share nothing but their arguments.
    /// </summary>
    internal class ProgressParser
    {
        /*------------------------------------------------------------------------------------------------------+
        ' * PURPOSE      : Parse the progress file created while backup/restore process from xml             *
        ' *                format to name value pair.                                                     *
        ' * PARAMETERS   : String array rawData                                                                  *
        ' *                                                                                                      *
        ' *                                                                                                      *
        ' * RETURNS      : AttributeDetails                                                   *
        ' +------------------------------------------------------------------------------------------------------*/

        //AttributeDetails
        internal static AttributeDetails GetAttributeDetailsFromXml(string[] rawData, string type, System.Threading.SynchronizationContext Uicontext = null)
        {
            // Only rawData[1] is read; an array with fewer than two elements throws inside the try
            // and ends in null, as does an empty string. The element is accepted only when, after
            // the text before the first '<' is dropped and newline characters are trimmed, it
            // starts with '<' and ends with "/>"; otherwise the result is null. The type argument
            // is passed to FormatFileName as the process type.
            try
            {
                string xmlContents = rawData[1];

                if (xmlContents != "")
                {
                    AttributeDetails oAttributes = new AttributeDetails();
                    // IndexOf returns -1 when there is no '<', which leaves the text as it is and
                    // fails the StartsWith test below.
                    int intXmlStartPos = xmlContents.IndexOf('<');
                    if (intXmlStartPos > 0)
                    {
                        xmlContents = xmlContents.Substring(intXmlStartPos);
                    }
                    // Only '\n' is trimmed, so a trailing '\r' or space makes the EndsWith test
                    // fail and the method return null.
                    xmlContents = xmlContents.Trim('\n');
                    if (xmlContents.StartsWith("<") && xmlContents.EndsWith("/>"))
                    {
                        oAttributes.fDesc = GetAttributeValue("desc=\"", xmlContents);
                        // GetAttributeValue returns "" for a missing desc, so a line without desc
                        // takes the full progress branch, while a non-empty desc fills only the
                        // user and backup set names.
                        if (oAttributes.fDesc == "")
                        {
                            oAttributes.FileSize = FormatSize(GetAttributeValue("size=\"", xmlContents));
                            oAttributes.FileVersion = GetAttributeValue("file_ver=\"", xmlContents);
                            // cumsize is kept as raw text because it is needed again as a number
                            // for the remaining size below.
                            var cumsize = GetAttributeValue("cumsize=\"", xmlContents);
                            oAttributes.FileCompletedSize = FormatSize(cumsize);
                            oAttributes.FileTotalElapse = GetAttributeValue("telapse=\"", xmlContents);
                            oAttributes.FileTotalLeft = GetAttributeValue("tleft=\"", xmlContents);
                            oAttributes.FileTotalPercentage = GetAttributeValue("totpers=\"", xmlContents);
                            // long.Parse throws when totrfsize is missing or not a plain integer,
                            // so that case drops the whole record to null through the catch,
                            // unlike the size fields, which FormatSize reduces to zero.
                            oAttributes.FileTotalTransferRate = long.Parse(GetAttributeValue("totrfsize=\"", xmlContents));
                            oAttributes.FileTransferRate = FormatSize(GetAttributeValue("trfrate=\"", xmlContents));
                            oAttributes.fBkupstart = GetAttributeValue("bckstart=\"", xmlContents);
                            oAttributes.FileType = GetAttributeValue("type=\"", xmlContents);
                            oAttributes.IsEntireMachineBackupIncremental = GetAttributeValue("IsEntireMachineBackupIncremental=\"", xmlContents);
                            if (Uicontext != null)
                            {
                                // Send runs the delegate on the context's thread and waits for it,
                                // so FileName is set before the method goes on; only the
                                // display-name lookup is routed this way.
                                Uicontext.Send(x =>
                                {
                                    oAttributes.FileName = FormatFileName(GetAttributeValue("fname=\"", xmlContents), oAttributes.FileType, type);
                                }, null);
                            }
                            else
                            {
                                oAttributes.FileName = FormatFileName(GetAttributeValue("fname=\"", xmlContents), oAttributes.FileType, type);
                            }
                            oAttributes.fUserName = GetAttributeValue("username=\"", xmlContents);
                            oAttributes.fBackUpsetName = GetAttributeValue("bkpSetName=\"", xmlContents);
                            long tempFileCount;
                            // TryParse writes zero into tempFileCount when the attribute is
                            // missing or unreadable, so reusing the variable for the second count
                            // cannot carry over the first value.
                            long.TryParse(GetAttributeValue("backedupFilesCount=\"", xmlContents), out tempFileCount);
                            oAttributes.FileBackedupFilesCount = tempFileCount;
                            long.TryParse(GetAttributeValue("remainingFilesCount=\"", xmlContents), out tempFileCount);
                            oAttributes.FileRemainingFilesCount = tempFileCount;
                            // Remaining size is total minus completed bytes: totrfsize 5000 and
                            // cumsize 2000 give 3000, shown as "2.93 KB". A negative difference
                            // reaches FormatSize with a minus sign, which ConvertToType turns into
                            // "0", giving "0.00 B". An unreadable cumsize throws here and the
                            // record becomes null.
                            oAttributes.FileRemainingSize = FormatSize((oAttributes.FileTotalTransferRate - long.Parse(cumsize)).ToString());
                        }
                        else
                        {
                            oAttributes.fUserName = GetAttributeValue("username=\"", xmlContents);
                            oAttributes.fBackUpsetName = GetAttributeValue("bkpSetName=\"", xmlContents);
                        }
                        return oAttributes;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        //GetAttributeValue
        private static string GetAttributeValue(string strAttribName, string sTemp_str)
        {
            // Returns the text between the first occurrence of strAttribName, which includes its
            // opening quote, and the next double quote; for example size=" applied to size="2048"
            // gives "2048". A missing name, an empty value or a value with no closing quote
            // (IndexOf then returns -1) gives "", as does any exception. Only fname values go
            // through entity decoding.
            int iStartPos = 0;
            int iEndPos = 0;
            try
            {
                iStartPos = sTemp_str.IndexOf(strAttribName);
                if (iStartPos >= 0)
                {
                    iStartPos = iStartPos + strAttribName.Length;
                    iEndPos = sTemp_str.IndexOf("\"", iStartPos);
                    if (iEndPos > 0 && ((iEndPos - iStartPos) > 0)) {
                        if (strAttribName == "fname=\"")
                        {
                            return xmlCharConversion(sTemp_str.Substring(iStartPos, iEndPos - iStartPos).Replace("\"/>", ""), true);
                        }
                        else
                        {
                            return sTemp_str.Substring(iStartPos, iEndPos - iStartPos);
                        }
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
        //xmlCharConversion
        private static string xmlCharConversion(string sData, bool bToXML)
        {
            // With bToXML true it decodes the five predefined XML entities; with false it encodes
            // the same five characters. Other entities, such as numeric character references, pass
            // through unchanged.
            try
            {
                if (bToXML == true)
                {
                    // "&amp;" is decoded first, so text such as "&amp;lt;" decodes all the way to
                    // "<" rather than to "&lt;".
                    sData = sData.Replace("&amp;", "&");
                    sData = sData.Replace("&apos;", "'");
                    sData = sData.Replace("&quot;", "\"");
                    sData = sData.Replace("&gt;", ">");
                    sData = sData.Replace("&lt;", "<");
                }
                else if (bToXML == false)
                {
                    // '&' is encoded first so the ampersands added by the later replacements are
                    // not encoded again; "<" becomes "&lt;", not "&amp;lt;".
                    sData = sData.Replace("&", "&amp;");
                    sData = sData.Replace("'", "&apos;");
                    sData = sData.Replace("\"", "&quot;");
                    sData = sData.Replace(">", "&gt;");
                    sData = sData.Replace("<", "&lt;");
                }
                return sData;
            }
            catch
            {
                return sData;
            }
        }

        //FormatFileName
        private static string FormatFileName(string filename, string type, string processType)
        {
            // Only the exact text "backup" selects backup naming; any other process type, null
            // included, gets the "[OnlineRestore] " prefix. For backups, type "1" and "2" prepend
            // the localized full and incremental labels, and any other type returns the name
            // unchanged.
            if (processType == "backup")
            {
                switch (type)
                {
                    case "1":
                        return (IDComponent.Localization.LocalizationResourceManager.GetLocalizedMessage("MSG_FULLBKP") + filename);
                    case "2":
                        return (IDComponent.Localization.LocalizationResourceManager.GetLocalizedMessage("MSG_INCRMTLBKP") + filename);
                    default:
                        return filename;
                }
            }
            else
            {
                return ("[OnlineRestore] " + filename);
            }
        }


        /*------------------------------------------------------------------------------------------------------+
        ' * PURPOSE      : For formatting the bytes to KBs,MBs and GBs                                                       *
        ' *                                                                                                      *
        ' *                                                                                                      *
        '                                                                                                       *
        ' * PARAMETERS   : bytes                                                                                 *
        ' *                                                                                                      *
        ' *                                                                                                      *
        ' * RETURNS      : filesize                                                                              *
        ' +------------------------------------------------------------------------------------------------------*/
        private static string FormatSize(string bytes)
        {
            // Each unit step divides by 1024 and the result is printed with two decimals using the
            // current culture's separator: 1572864 bytes falls in the MB range and gives 1572864 /
            // 1024 / 1024 = "1.50 MB". Everything from 1073741824 up stays in GB, so 2199023255552
            // bytes shows as "2048.00 GB". Text that ConvertToType cannot read as a non-negative
            // number becomes 0, shown as "0.00 B".
            long L_bytes = long.Parse(ConvertToType("int64", bytes));

            string[] Size = { "B", "KB", "MB", "GB", "TB" };
            double len = 0;
            try
            {
                if (L_bytes < 1024 && L_bytes >= 0)
                {
                    return string.Format("{0:0.00} {1}", L_bytes, Size[0]);
                }
                else if (L_bytes >= 1024 && L_bytes < 1048576)
                {
                    len = L_bytes / 1024d;
                    return string.Format("{0:0.00} {1}", len, Size[1]);
                }
                else if (L_bytes >= 1048576 && L_bytes < 1073741824)
                {
                    len = L_bytes / 1024d;
                    len = len / 1024;
                    return string.Format("{0:0.00} {1}", len, Size[2]);

                }
                else if (L_bytes >= 1073741824)
                {
                    len = L_bytes / 1024d;
                    len = len / 1024;
                    len = len / 1024;
                    return string.Format("{0:0.00} {1}", len, Size[3]);
                }
                else
                {
                    return string.Format("{0:0.00} {1}", 0, Size[0]);
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static string ConvertToType(string tType, string strValue)
        {

            // Returns strValue converted to the requested type and back to text, or "0" for null,
            // blank, signed, non-numeric or out-of-range input; any conversion exception is also
            // caught as "0". Plain digit strings go through the first switch. Strings with one
            // decimal separator convert only for "double" and "int64", the latter rounding through
            // Convert.ToInt64, so "12.7" with '.' as the current separator gives "13".
            string strConvValue;
            try
            {
                // Null or empty becomes "0", so missing attributes format as zero bytes.
                if (string.IsNullOrEmpty(strValue))
                {
                    strValue = "0";

                }
                strValue = strValue.Trim();
                if (strValue != "")
                {
                    if (IsNumber(strValue))
                    {
                        switch (tType.ToLowerInvariant())
                        {
                            case "int16":
                                strConvValue = Convert.ToInt16(strValue).ToString();
                                break;
                            case "int32":
                                strConvValue = Convert.ToInt32(strValue).ToString();
                                break;
                            case "int64":
                                // A digit string beyond long.MaxValue throws OverflowException
                                // here, which the catch turns into "0".
                                strConvValue = Convert.ToInt64(strValue).ToString();
                                break;
                            case "byte":
                                strConvValue = Convert.ToByte(strValue).ToString();
                                break;
                            case "boolean":
                                strConvValue = Convert.ToBoolean(strValue).ToString();
                                break;
                            case "char":
                                strConvValue = Convert.ToChar(strValue).ToString();
                                break;
                            case "double":
                                strConvValue = Convert.ToDouble(strValue).ToString();
                                break;
                            default:
                                strConvValue = "0";
                                break;
                        }
                    }
                    else if (IsDecimal(strValue))
                    {
                        switch (tType.ToLower())
                        {

                            case "double":
                                strConvValue = Convert.ToDouble(strValue).ToString();
                                break;
                            case "int64":
                                strConvValue = Convert.ToInt64(Convert.ToDouble(strValue)).ToString();
                                break;
                            default:
                                strConvValue = "0";
                                break;
                        }

                    }
                    else
                    {
                        strConvValue = "0";
                    }
                }
                else
                {
                    strConvValue = "0";
                }
            }
            catch (Exception)
            {
                strConvValue = "0";
            }
            return strConvValue;
        }

        private static bool IsNumber(string strValue)
        {
            // True only for a non-empty string made entirely of ASCII digits '0' to '9'; a sign, a
            // space or any separator makes it false, so "-5" and "1,000" are rejected.
            try
            {
                if (!string.IsNullOrEmpty(strValue))
                {
                    for (int i = 0; i < strValue.Length; i++)
                    {
                        if (strValue[i] < '0' || strValue[i] > '9')
                            return false;
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool IsDecimal(string strValue)
        {
            int k = 0;
            // True when the string is non-empty, holds at most one current-culture decimal
            // separator and every other character is an ASCII digit; with '.' as separator "3.5"
            // passes and "3.5.1" fails. Digits alone also pass.
            try
            {
                if (!string.IsNullOrEmpty(strValue))
                {
                    int i;
                    char c;
                    for (i = 0; i < strValue.Length; i++)
                    {
                        c = strValue[i];
                        if (c.ToString() == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
                        {
                            k = k + 1;
                        }
                    }
                    if (k > 1)
                        return false;
                    else
                    {
                        for (int j = 0; j < strValue.Length; j++)
                        {
                            if ((strValue[j] < '0' || strValue[j] > '9'))
                            {
                                c = strValue[j];
                                if (c.ToString() != NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
                                {
                                    c = strValue[j];
                                    if (c.ToString() != NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }

                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Plain record filled by GetAttributeDetailsFromXml; strings start empty and numbers at zero,
    /// so fields the parser leaves unset read as "" or 0 rather than null.
    /// </summary>
    internal class AttributeDetails
    {
        internal string FileName = string.Empty;
        internal string BackupSetName = string.Empty;
        internal string FileSize = string.Empty;
        internal string frestype = string.Empty;
        internal string fMod_Time = string.Empty;
        internal string FileVersion = string.Empty;
        internal string fRefId = string.Empty;
        internal string FileType = string.Empty;
        internal string FileCompletedSize = string.Empty;
        internal string FileTransferRate = string.Empty;
        /// <summary>
        /// Holds the raw totrfsize byte count, not a rate; the parser subtracts the completed bytes
        /// from it to get FileRemainingSize.
        /// </summary>
        internal long FileTotalTransferRate;
        internal string FileTotalPercentage = string.Empty;
        internal string FileTotalElapse = string.Empty;
        internal string FileTotalLeft = string.Empty;
        internal string fBkupstart = string.Empty;
        internal string fDesc = string.Empty;
        internal string FileCount = string.Empty;
        internal long fTotalItems = 0;
        internal string FileTotalQuota = string.Empty;
        internal string FileUsedQuota = string.Empty;
        internal string fQuatoError = string.Empty;
        internal string fUserName = string.Empty;
        internal long fSyncFilesCount = 0;
        internal string FileBackupType = string.Empty;
        internal string fBackUpsetName = string.Empty;
        internal string FileRemainingSize = string.Empty;
        internal long fTotalFileCount = 0;
        public string IsEntireMachineBackupIncremental = "";
        internal long FileBackedupFilesCount = 0;
        internal long FileRemainingFilesCount = 0;
    }
}

/*
 * Turns a user's stored secret into the form written beside it. It reads a source file from the
 * user's IBCOMMON folder, decrypts it with Util.DecryptPwd, and writes the standard base64 of the
 * UTF-8 text to a target file in UTF-16. The operation picks the pair: "stringencodekey" reads the
 * file named by resource PvtKeyFile into ibwtempenctxt, and any other value reads <user>.txt into
 * ibwtemptxt.
 */
using System;
using System.IO;
using System.Text;
using IDComponent.AppResource;

namespace IDComponent.Utility
{
    /// <summary>
    /// Stores the account's password ("stringencodepswd", file ibwtemptxt) or private key
    /// ("stringencodekey", file ibwtempenctxt) in the encoded form the engine reads, in the
    /// user's IBCOMMON folder.
    /// </summary>
    public class EVSEncode
    {
        private string userName, operation;
        private Util objUtil;
        private int appId;
        private bool bRsync;

        public EVSEncode(string userName, string operation, Util objUtil, int appId, bool bRsync)
        {
            this.userName = userName;
            this.operation = operation;
            this.objUtil = objUtil;
            this.appId = appId;
            this.bRsync = bRsync;
        }

        public bool cont_EVSEncode()
        {
            try
            {
                string userDir = Util.GetLocalPath() + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\" + userName.Trim() + "\\";
                string source = operation == "stringencodekey" ? ResourceDictionary.Resources.GetResource("PvtKeyFile") : userName.Trim() + ".txt";
                string target = operation == "stringencodekey" ? "ibwtempenctxt" : "ibwtemptxt";
                // A missing source returns false, with nothing written and nothing traced.
                if (!File.Exists(userDir + source))
                    return false;
                // Text that DecryptPwd can't decrypt comes back empty, so the target is then
                // written empty and true is still returned.
                string plain = Util.DecryptPwd(File.ReadAllText(userDir + source, Encoding.Default));
                File.WriteAllText(userDir + target, Util.ConvertToBase64(plain), Encoding.Unicode);
                return true;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in EVSEncode.cont_EVSEncode: " + ex.Message);
                return false;
            }
        }
    }
}

// Replacement of the maker's framework (CALLAZA.Base): demo flag (CALLAZA_DEMO) and message texts (CALLAZA_Lang).
using System;
using System.Collections;
using System.IO;

namespace CALLAZA.Base
{
    public class CALLAZA_DEMO
    {
        public static bool CALLAZA_p_UseDemo { get; set; }
    }

    // Message texts: file <Messages folder><form>_<lng>.txt, one "key=text" a line ('#' comment, "\n" = new line).
    // Only the texts the code splits into a question and its buttons are shipped (Messages/CALLAZA_SAPFORM_SK.txt);
    // a missing file or key gives the key itself.
    public static class CALLAZA_Lang
    {
        private static string callaza_i_sDir = "";
        private static readonly Hashtable callaza_i_htCache = new Hashtable();

        public static string CALLAZA_p_MessagesLng { get; set; } = "SK";

        internal static void CALLAZA_m_Init(string sMessagesDir, string sLng)
        {
            lock (callaza_i_htCache) { callaza_i_sDir = sMessagesDir ?? ""; CALLAZA_p_MessagesLng = sLng; callaza_i_htCache.Clear(); }
        }

        public static string CALLAZA_m_GetErrMsgBusiness(string sFormName, string sKey) { return CALLAZA_m_Get(sFormName, sKey); }
        public static string CALLAZA_m_GetErrMsgForm(string sFormName, string sKey) { return CALLAZA_m_Get(sFormName, sKey); }
        public static string CALLAZA_m_GetErrMsgForm(string sAddOnCode, string sFormName, string sKey) { return CALLAZA_m_Get(sFormName, sKey); }

        private static string CALLAZA_m_Get(string sFormName, string sKey)
        {
            Hashtable ht;
            lock (callaza_i_htCache)
            {
                string sFile = callaza_i_sDir + sFormName + "_" + CALLAZA_p_MessagesLng + ".txt";
                ht = (Hashtable)callaza_i_htCache[sFile];
                if (ht == null)
                {
                    ht = new Hashtable();
                    if (callaza_i_sDir != "" && File.Exists(sFile))
                        foreach (string sLine in File.ReadAllLines(sFile))
                        {
                            int i = sLine.IndexOf('=');
                            if (i > 0 && !sLine.StartsWith("#")) ht[sLine.Substring(0, i).Trim()] = sLine.Substring(i + 1).Replace("\\n", "\n");
                        }
                    callaza_i_htCache[sFile] = ht;
                }
            }
            return (string)ht[sKey] ?? sKey;
        }
    }
}

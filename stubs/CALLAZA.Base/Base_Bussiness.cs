// Replacement of the maker's framework (CALLAZA.Base): base business class - SqlSource statements, SQL through the data API, conversions, admin info, users, crypting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.StoredProcs;

namespace CALLAZA.Base.Bussiness
{
    using Company = SAPbobsCOM.Company;
    using Application = SAPbouiCOM.Application;
    using DataTable = System.Data.DataTable;

    /// <summary>
    /// Reversible encoding of values the add-on stores (passwords): AES-256-CBC, key = SHA-256 of the key id,
    /// random IV in front, Base64. Decodes only its own output (anything else, and "", gives "").
    /// </summary>
    public class CALLAZA_GlobalCrypting
    {
        static byte[] Key(string keyId) { using (SHA256 sha = SHA256.Create()) return sha.ComputeHash(Encoding.UTF8.GetBytes("CALLAZA.Base.GlobalCrypting:" + keyId)); }

        public string CALLAZA_m_EncryptDataG(string sKeyId, string sText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key(sKeyId); aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(sText ?? "");
                using (ICryptoTransform enc = aes.CreateEncryptor())
                {
                    byte[] c = enc.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] all = new byte[16 + c.Length];
                    Buffer.BlockCopy(aes.IV, 0, all, 0, 16); Buffer.BlockCopy(c, 0, all, 16, c.Length);
                    return Convert.ToBase64String(all);
                }
            }
        }

        /// <summary>Decrypts a string made by CALLAZA_m_EncryptDataG; decodes nothing else (a resource Stream gives "").</summary>
        public string CALLAZA_m_DecryptDataG(string sKeyId, object oData)
        {
            string s = oData as string;
            try
            {
                byte[] all = Convert.FromBase64String((s ?? "").Trim());
                if (all.Length < 32) return "";
                using (Aes aes = Aes.Create())
                {
                    aes.Key = Key(sKeyId);
                    byte[] iv = new byte[16]; Buffer.BlockCopy(all, 0, iv, 0, 16); aes.IV = iv;
                    using (ICryptoTransform dec = aes.CreateDecryptor())
                        return Encoding.UTF8.GetString(dec.TransformFinalBlock(all, 16, all.Length - 16));
                }
            }
            catch (FormatException) { return ""; }
            catch (CryptographicException) { return ""; }
        }
    }

    public partial class CALLAZA_Bussiness
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly CALLAZA_AddOn callaza_i_AddOnBase;
        readonly CALLAZA_GlobalCrypting callaza_i_Crypting = new CALLAZA_GlobalCrypting();
        static readonly Dictionary<string, XmlDocument> callaza_i_SqlSources = new Dictionary<string, XmlDocument>();

        public CALLAZA_Bussiness(CALLAZA_AddOn clsAddOn) { callaza_i_AddOnBase = clsAddOn; }

        // The add-on releases host objects with Marshal.ReleaseComObject; the stand-ins are no COM objects (Mono refuses them).
        protected static class Marshal
        {
            public static int ReleaseComObject(object o) { return System.Runtime.InteropServices.Marshal.IsComObject(o) ? System.Runtime.InteropServices.Marshal.ReleaseComObject(o) : 0; }
        }

        public CALLAZA_GlobalCrypting CALLAZA_p_GlobalCrypting { get { return callaza_i_Crypting; } }
        public Application CALLAZA_p_SboApplication { get { return callaza_i_AddOnBase.CALLAZA_p_SboApplication; } }
        public Company CALLAZA_p_SboCompany { get { return callaza_i_AddOnBase.CALLAZA_p_SboCompany; } }

        #region SqlSource and SQL

        /// <summary>Text of &lt;Select id="n"&gt; of a SqlSource file; "" when the file or the statement is missing.</summary>
        public string CALLAZA_m_GetSelectFromXml(string sqlSourceFileName, int iSelect)
        {
            XmlDocument doc;
            lock (callaza_i_SqlSources)
            {
                if (!callaza_i_SqlSources.TryGetValue(sqlSourceFileName, out doc))
                {
                    doc = null;
                    if (File.Exists(sqlSourceFileName)) { doc = new XmlDocument(); doc.Load(sqlSourceFileName); }
                    callaza_i_SqlSources[sqlSourceFileName] = doc;
                }
            }
            if (doc == null) return "";
            XmlNode n = doc.SelectSingleNode("/SqlSource/Select[@id='" + iSelect + "']");
            return n == null ? "" : n.InnerText.Trim();
        }

        public DataTable CALLAZA_m_GetDataTable(string sSelect) { return CALLAZA_DI.Query(CALLAZA_p_SboCompany, sSelect); }

        public CALLAZA_DataSupply CALLAZA_m_GetDataSupply(string sSelect) { return new CALLAZA_DataSupply(CALLAZA_p_SboCompany, sSelect); }

        /// <summary>Runs a statement; the host's error is thrown.</summary>
        public void CALLAZA_m_ExecSQLCommand(string sCommand) { CALLAZA_DI.Exec(CALLAZA_p_SboCompany, sCommand); }

        /// <summary>Runs a statement; false with the host's error text on failure.</summary>
        public bool CALLAZA_m_ExecSQLCommand(string sCommand, out string sErrMsg)
        {
            sErrMsg = "";
            try { CALLAZA_DI.Exec(CALLAZA_p_SboCompany, sCommand); return true; }
            catch (Exception ex) { sErrMsg = ex.Message; return false; }
        }

        /// <summary>First column of the first row as text; "" when there is no row.</summary>
        public string CALLAZA_m_GetFirstValueFromRecord(string sSelect)
        {
            DataTable dt = CALLAZA_DI.Query(CALLAZA_p_SboCompany, sSelect);
            return dt.Rows.Count > 0 && dt.Columns.Count > 0 ? CALLAZA_DI.ToText(dt.Rows[0][0]) : "";
        }

        public void CALLAZA_m_ReleaseDataTable(DataTable dt) { if (dt != null) dt.Dispose(); }

        public CALLAZA_ResultSP CALLAZA_m_RunStoredProcedure(string sName, ArrayList alPar) { return CALLAZA_m_RunStoredProcedure(sName, alPar, true); }

        /// <summary>EXEC name 'p1', ... ; bTransaction: inside a DI transaction (false for procedures that must not run in one).</summary>
        public CALLAZA_ResultSP CALLAZA_m_RunStoredProcedure(string sName, ArrayList alParameters, bool bTransaction)
        {
            return new CALLAZA_StoredProc(callaza_i_AddOnBase, CALLAZA_p_SboCompany).CALLAZA_m_RunSP(sName, alParameters, bTransaction);
        }

        #endregion

        #region Admin info, settings, users, permissions

        // OADM columns for the admin-info codes the data API's AdminInfo does not carry (the framework's display formats).
        static readonly Dictionary<string, string> callaza_i_OADM = new Dictionary<string, string>
        {
            { "DecimalSeparator", "DecSep" }, { "DateSeparator", "DateSep" }, { "DateTemplate", "DateFormat" }
        };

        /// <summary>
        /// Company setting by AdminInfo property name (CompanyService.GetAdminInfo); Yes/No as "Y"/"N", enums as their number.
        /// Falls back to OADM for the codes in callaza_i_OADM; false when unknown.
        /// </summary>
        public virtual bool CALLAZA_m_GetAdminInfo(string callaza_a_sCode, ref string callaza_a_sValue)
        {
            try
            {
                SAPbobsCOM.AdminInfo ai = CALLAZA_p_SboCompany.GetCompanyService().GetAdminInfo();
                PropertyInfo p = typeof(SAPbobsCOM.AdminInfo).GetProperty(callaza_a_sCode);
                if (p != null)
                {
                    object v = p.GetValue(ai, null);
                    if (v is SAPbobsCOM.BoYesNoEnum) callaza_a_sValue = (SAPbobsCOM.BoYesNoEnum)v == SAPbobsCOM.BoYesNoEnum.tYES ? "Y" : "N";
                    else if (v is Enum) callaza_a_sValue = Convert.ToInt32(v).ToString(Inv);
                    else callaza_a_sValue = CALLAZA_DI.ToText(v);
                    return true;
                }
            }
            catch (Exception) { }
            string col;
            if (!callaza_i_OADM.TryGetValue(callaza_a_sCode, out col)) return false;
            try
            {
                DataTable dt = CALLAZA_DI.Query(CALLAZA_p_SboCompany, "SELECT TOP 1 " + col + " FROM OADM");
                if (dt.Rows.Count == 0) return false;
                callaza_a_sValue = CALLAZA_DI.ToText(dt.Rows[0][0]);
                return true;
            }
            catch (Exception) { return false; }
        }

        string AdminValue(string code, string dflt)
        {
            string v = "";
            return CALLAZA_m_GetAdminInfo(code, ref v) && v != "" ? v : dflt;
        }

        /// <summary>A field of the add-on's settings row [@&lt;PrefixNamespace&gt;&lt;AddOnPrefix&gt;NAS]; "" when missing.</summary>
        public string CALLAZA_m_GetNastavenia(string sField)
        {
            try
            {
                string table = "@" + callaza_i_AddOnBase.CALLAZA_p_PrefixNamespace + callaza_i_AddOnBase.CALLAZA_p_AddOnPrefix + "NAS";
                DataTable dt = CALLAZA_DI.Query(CALLAZA_p_SboCompany, "SELECT TOP 1 [" + sField + "] FROM [" + table + "] ORDER BY Code");
                return dt.Rows.Count > 0 ? CALLAZA_DI.ToText(dt.Rows[0][0]) : "";
            }
            catch (Exception) { return ""; }
        }

        /// <summary>
        /// Permission for a data-API object (BoObjectTypes name): granted when the host hands the object out
        /// (GetBusinessObject); otherwise false, with a message box when bMsg.
        /// </summary>
        public bool CALLAZA_m_ObjectPermission(string sObject, bool bMsg)
        {
            try
            {
                SAPbobsCOM.BoObjectTypes t = (SAPbobsCOM.BoObjectTypes)Enum.Parse(typeof(SAPbobsCOM.BoObjectTypes), sObject);
                return CALLAZA_p_SboCompany.GetBusinessObject(t) != null;
            }
            catch (Exception ex)
            {
                if (bMsg) callaza_i_AddOnBase.CALLAZA_m_MessageBox("CALLAZA_Bussiness", CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness("CALLAZA_Bussiness", "CALLAZA_m_ObjectPermission_01") + " " + sObject + ": " + ex.Message);
                return false;
            }
        }

        public void CALLAZA_m_GetUserName(object userSignature, out string sUserName)
        {
            sUserName = CALLAZA_m_GetFirstValueFromRecord("SELECT U_NAME FROM OUSR WHERE USERID=" + Convert.ToInt32(userSignature));
        }

        /// <summary>Keys eMail, MobilePhoneNumber, FaxNumber, UserCode, UserName from OUSR.</summary>
        public Hashtable CALLAZA_m_GetUserContact(object userSignature)
        {
            Hashtable ht = new Hashtable { { "eMail", "" }, { "MobilePhoneNumber", "" }, { "FaxNumber", "" }, { "UserCode", "" }, { "UserName", "" } };
            DataTable dt = CALLAZA_DI.Query(CALLAZA_p_SboCompany, "SELECT E_Mail, PortNum, Fax, USER_CODE, U_NAME FROM OUSR WHERE USERID=" + Convert.ToInt32(userSignature));
            if (dt.Rows.Count > 0)
            {
                string[] keys = { "eMail", "MobilePhoneNumber", "FaxNumber", "UserCode", "UserName" };
                for (int i = 0; i < keys.Length; i++) ht[keys[i]] = CALLAZA_DI.ToText(dt.Rows[0][i]).Trim();
            }
            return ht;
        }

        /// <summary>Fills FIRSTNAME, LASTNAME, OFFICETEL, MOBILE, EMAIL from the employee (OHEM) linked to the user.</summary>
        public void CALLAZA_m_GetEmployeeInfo(object userSignature, ref Hashtable htEmployeeInfo)
        {
            DataTable dt = CALLAZA_DI.Query(CALLAZA_p_SboCompany, "SELECT firstName, lastName, officeTel, mobile, email FROM OHEM WHERE userId=" + Convert.ToInt32(userSignature));
            if (dt.Rows.Count == 0) return;
            string[] keys = { "FIRSTNAME", "LASTNAME", "OFFICETEL", "MOBILE", "EMAIL" };
            for (int i = 0; i < keys.Length; i++) htEmployeeInfo[keys[i]] = CALLAZA_DI.ToText(dt.Rows[0][i]).Trim();
        }

        /// <summary>Currency codes of the company (OCRN).</summary>
        public ArrayList CALLAZA_m_GetCurrencies()
        {
            ArrayList al = new ArrayList();
            foreach (DataRow dr in CALLAZA_DI.Query(CALLAZA_p_SboCompany, "SELECT CurrCode FROM OCRN").Rows) al.Add(CALLAZA_DI.ToText(dr[0]).Trim());
            return al;
        }

        /// <summary>Attribute of the add-on's assembly: Company, Product, Title, Copyright, Description, Version.</summary>
        public string CALLAZA_m_GetAssemblyAttribute(string sName)
        {
            Assembly a = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            switch (sName)
            {
                case "Company": { var x = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(a, typeof(AssemblyCompanyAttribute)); return x == null ? "" : x.Company; }
                case "Product": { var x = (AssemblyProductAttribute)Attribute.GetCustomAttribute(a, typeof(AssemblyProductAttribute)); return x == null ? "" : x.Product; }
                case "Title": { var x = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(a, typeof(AssemblyTitleAttribute)); return x == null ? "" : x.Title; }
                case "Copyright": { var x = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(a, typeof(AssemblyCopyrightAttribute)); return x == null ? "" : x.Copyright; }
                case "Description": { var x = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(a, typeof(AssemblyDescriptionAttribute)); return x == null ? "" : x.Description; }
                case "Version": return a.GetName().Version.ToString();
            }
            return "";
        }

        public virtual void CALLAZA_m_ReadStandardMessages() { }

        #endregion

        #region Licence modules (table CALLAZA_p_TableMODUL: U_CALLAZA_CODE, U_CALLAZA_SCODE, U_CALLAZA_ENBL, U_CALLAZA_REG, U_CALLAZA_FREE)

        string ModulWhere(ArrayList al)
        {
            return " WHERE U_CALLAZA_CODE=" + CALLAZA_DI.Quote(al[0].ToString()) + " AND ISNULL(U_CALLAZA_SCODE,'')=" + CALLAZA_DI.Quote(al[1].ToString());
        }
        string ModulTable { get { return "[@" + callaza_i_AddOnBase.CALLAZA_p_TableMODUL.TrimStart('@') + "]"; } }

        /// <summary>al: code, subcode, enabled (Y/N or True/False).</summary>
        public void CALLAZA_m_ActiveModuls(ArrayList alModul)
        {
            string e = alModul[2].ToString();
            CALLAZA_m_ExecSQLCommand("UPDATE " + ModulTable + " SET U_CALLAZA_ENBL='" + (e == "Y" || e.ToUpper() == "TRUE" ? "Y" : "N") + "'" + ModulWhere(alModul));
        }

        /// <summary>al: code, subcode, registered flag from the licence.</summary>
        public void CALLAZA_m_RegistryModuls(ArrayList alModulLic)
        {
            CALLAZA_m_ExecSQLCommand("UPDATE " + ModulTable + " SET U_CALLAZA_REG=" + CALLAZA_DI.Quote(alModulLic[2].ToString()) + ModulWhere(alModulLic));
        }

        /// <summary>al: code, subcode, module free flag, submodule free flag; adds the module row when missing.</summary>
        public void CALLAZA_m_SetModuls(ArrayList al)
        {
            if (CALLAZA_m_GetFirstValueFromRecord("SELECT COUNT(*) FROM " + ModulTable + ModulWhere(al)) != "0") return;
            Record.CALLAZA_Record r = new Record.CALLAZA_Record(CALLAZA_p_SboCompany, ModulTable.Trim('[', ']'));
            r.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_CODE", al[0].ToString());
            r.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_SCODE", al[1].ToString());
            r.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_FREE", al[al.Count - 1].ToString());
            r.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_ENBL", "N");
            r.CALLAZA_m_SetUserFieldAndValue("U_CALLAZA_REG", "N");
            Record.CALLAZA_RecordResult res = r.CALLAZA_m_Add();
            if (res.CALLAZA_p_IsError) throw new Exception(res.CALLAZA_p_ErrorDescription);
        }

        /// <summary>Licences are never accepted by this replacement, so no stored licence exists to back up.</summary>
        public void CALLAZA_m_BackupOldLicence() { }

        #endregion

        #region Add-on overloads (the add-on's own class calls these shorter forms)

        /// <summary>Calls the add-on's own (longer) overload, passing its exception on unwrapped.</summary>
        object Invoke(MethodInfo m, object[] args)
        {
            try { return m.Invoke(this, args); }
            catch (TargetInvocationException ex) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); throw; }
        }

        /// <summary>Issuer name: the add-on's (bool, string owner) overload with an empty owner code, i.e. read for the signed-in user.</summary>
        public string CALLAZA_m_VratVystavitela(bool callaza_a_bAlwaysOUSR)
        {
            MethodInfo m = GetType().GetMethod("CALLAZA_m_VratVystavitela", new[] { typeof(bool), typeof(string) });
            if (m != null) return (string)Invoke(m, new object[] { callaza_a_bAlwaysOUSR, "" });
            string s; CALLAZA_m_GetUserName(CALLAZA_p_SboCompany.UserSignature, out s);
            return s.PadRight(42, ' ').Substring(0, 42).Trim();
        }

        /// <summary>Same day (dd.MM.yyyy) of the module's date-time and the server's (now when ""), no message box.</summary>
        public bool CALLAZA_m_CompareDates(string callaza_a_sDatumCasFM, string callaza_a_sDatumCasServera, out string callaza_a_sErrMsg)
        {
            MethodInfo m = GetType().GetMethod("CALLAZA_m_CompareDates", new[] { typeof(string), typeof(string), typeof(string).MakeByRefType(), typeof(bool) });
            if (m != null)
            {
                object[] a = { callaza_a_sDatumCasFM, callaza_a_sDatumCasServera, null, false };
                bool r = (bool)Invoke(m, a);
                callaza_a_sErrMsg = (string)a[2];
                return r;
            }
            string server = callaza_a_sDatumCasServera == "" ? DateTime.Now.ToString("dd.MM.yyyy HH:mm", Inv) : callaza_a_sDatumCasServera;
            bool ok = callaza_a_sDatumCasFM.Substring(0, 10).Replace(".", "") == server.Substring(0, 10).Replace(".", "");
            callaza_a_sErrMsg = ok ? "" : CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness("CALLAZA_Bussiness", "CALLAZA_m_CompareDates_01").Replace("%par1%", callaza_a_sDatumCasFM).Replace("%par2%", server);
            return ok;
        }

        /// <summary>Current minutes and seconds "mm:ss" (the add-on's (bool) overload prefixes "00:").</summary>
        public string CALLAZA_m_GetSeconds() { return DateTime.Now.ToString("mm:ss", Inv); }

        /// <summary>Left-pads with "0" to iCount characters (length measured on the trimmed text); longer input unchanged.</summary>
        public string CALLAZA_m_DoplnNaPocetZnakov(string sInput, int iCount)
        {
            int missing = iCount - sInput.Trim().Length;
            return missing > 0 ? new string('0', missing) + sInput : sInput;
        }

        #endregion
    }
}

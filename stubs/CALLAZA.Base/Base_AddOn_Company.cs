// Replacement of the maker's framework (CALLAZA.Base): the add-on base's company part - company info, schema and version
// tests, connection, permissions, licence (never accepted) and the routing of the host's events.
using System;
using System.Collections;
using System.Data;
using SAPbouiCOM;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.Form;

namespace CALLAZA.Base.AddOn
{
    using Company = SAPbobsCOM.Company;

    public partial class CALLAZA_AddOn
    {
        // Host document forms whose events go to the add-on's form without a form file (CALLAZA_SAPFORM).
        private static readonly ArrayList callaza_i_alHostForms = new ArrayList(new string[] { "133", "60090", "60091", "179", "65308", "140", "180", "146" });

        #region company
        // Company name, ICO, separators and SBO numbers of the connected company.
        public void CALLAZA_m_HandleVseobecneNastavenia()
        {
            CALLAZA_p_CompanyName = callaza_i_sboCompany.CompanyName;
            object admin = null;
            try { admin = callaza_i_sboCompany.GetCompanyService().GetAdminInfo(); } catch { }
            CALLAZA_p_CompanyICO = CALLAZA_m_Prop(admin, "AdditionalIdNumber");
            if (CALLAZA_p_CompanyICO == "") CALLAZA_p_CompanyICO = CALLAZA_m_Prop(admin, "FederalTaxID3");   // OADM.TaxIdNum3
            string sDec = "", sTho = "";
            try { sDec = CALLAZA_m_First("SELECT DecSep FROM OADM"); sTho = CALLAZA_m_First("SELECT ThousSep FROM OADM"); } catch { }
            CALLAZA_p_DecimalSeparator = sDec == "" ? "." : sDec;
            CALLAZA_p_ThousandSeparator = sTho == "" ? "," : sTho;
            CALLAZA_m_GetSboLicence(false);
        }

        // Installation, system and hardware-key numbers as the host reports them.
        public void CALLAZA_m_GetSboLicence(bool bMessage)
        {
            object c = callaza_i_sboApp.Company;
            CALLAZA_p_SBOInstallationNumber = CALLAZA_m_Prop(c, "InstallationId");
            CALLAZA_p_SBOSystemNumber = CALLAZA_m_Prop(c, "SystemId");
            CALLAZA_p_SBOHardwareKeyNumber = CALLAZA_m_Prop(c, "HardwareKey");
        }

        public void CALLAZA_m_CompanyDisconnect()
        {
            try { if (callaza_i_sboCompany != null && callaza_i_sboCompany.Connected) callaza_i_sboCompany.Disconnect(); } catch { }
        }

        // (Re)connects to the company the host has open now.
        public void CALLAZA_m_CompanyTestConnectivity()
        {
            callaza_i_sboCompany = (Company)callaza_i_sboApp.Company.GetDICompany();
            CALLAZA_m_HandleVseobecneNastavenia();
        }

        // Users listed in sUsers (separated by ',', ';' or spaces) have the special permission.
        public bool CALLAZA_m_SpecialFMPermission(string sUsers)
        {
            string sUser = (callaza_i_sboCompany.UserName ?? "").Trim().ToUpper();
            foreach (string s in (sUsers ?? "").Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                if (s.Trim().ToUpper() == sUser) return true;
            return false;
        }

        // No per-user report folder is managed by the stand-in: the add-on's Reports folder is made sure of.
        public void CALLAZA_m_HandleUserReports() { System.IO.Directory.CreateDirectory(CALLAZA_p_ReportsDirectoryPath); }
        #endregion

        #region schema and version tests
        // Every user table (name starting with the prefix; host tables only for their U_ fields) and field of the schema
        // resource must exist in OUTB / CUFD.
        public bool CALLAZA_m_TestCompany(DataSet dsCompany)
        {
            if (dsCompany == null || !dsCompany.Tables.Contains("Table")) return true;
            Hashtable htTables = CALLAZA_m_Set("SELECT TableName FROM OUTB", 1), htFields = CALLAZA_m_Set("SELECT TableID, AliasID FROM CUFD", 2);
            DataRelation rel = dsCompany.Relations.Contains("Table_Column") ? dsCompany.Relations["Table_Column"] : null;
            foreach (DataRow t in dsCompany.Tables["Table"].Rows)
            {
                string sName = t["name"].ToString().TrimStart('@');
                bool bUser = sName.StartsWith(CALLAZA_p_PrefixNamespace);
                if (bUser && !htTables.ContainsKey(sName.ToUpper())) return false;
                string sTableID = (bUser ? "@" : "") + sName;
                if (rel != null)
                    foreach (DataRow c in t.GetChildRows(rel))
                    {
                        string sCol = c["name"].ToString();
                        if (sCol.StartsWith("U_")) sCol = sCol.Substring(2);
                        if (!htFields.ContainsKey((sTableID + "|" + sCol).ToUpper())) return false;
                    }
            }
            return true;
        }

        public bool CALLAZA_m_TestStoredProcedures(string sFileVersion, string sVersionTable, bool bExist2007, bool bExist2004)
        {
            return CALLAZA_m_TestVersion("U_CALLAZA_VSP", sFileVersion, sVersionTable, bExist2007, bExist2004);
        }

        public bool CALLAZA_m_TestUserObjects(string sFileVersion, string sVersionTable, bool bExist2007, bool bExist2004)
        {
            return CALLAZA_m_TestVersion("U_CALLAZA_VOB", sFileVersion, sVersionTable, bExist2007, bExist2004);
        }

        public bool CALLAZA_m_TestCodeList(string sRefVersion, string sVersionTable, bool bExist2007, bool bExist2004)
        {
            CALLAZA_p_CompanyCLVersionCur = CALLAZA_m_VersionInDB("U_CALLAZA_VRCL", sVersionTable, bExist2007, bExist2004);
            return string.IsNullOrEmpty(sRefVersion) || sRefVersion == CALLAZA_p_CompanyCLVersionCur;
        }

        // Nothing shipped (empty file version) passes; otherwise the latest row of the version table must carry it.
        private bool CALLAZA_m_TestVersion(string sField, string sFileVersion, string sVersionTable, bool bExist2007, bool bExist2004)
        {
            return string.IsNullOrEmpty(sFileVersion) || sFileVersion == CALLAZA_m_VersionInDB(sField, sVersionTable, bExist2007, bExist2004);
        }

        private string CALLAZA_m_VersionInDB(string sField, string sVersionTable, bool bExist2007, bool bExist2004)
        {
            if (!bExist2007 && !bExist2004) return "";
            string sWhere = bExist2007 ? " WHERE U_CALLAZA_ACOD='" + CALLAZA_p_AddOnCode.Replace("'", "''") + "'" : "";
            try
            {
                return CALLAZA_m_First("SELECT " + sField + " FROM [@" + sVersionTable + "] WHERE U_CALLAZA_VER=(SELECT MAX(U_CALLAZA_VER) FROM [@" + sVersionTable + "]" + sWhere + ")");
            }
            catch { return ""; }   // older table without this field
        }

        // Upper-cased "col0|col1..." keys of a select.
        private Hashtable CALLAZA_m_Set(string sSelect, int iCols)
        {
            Hashtable ht = new Hashtable();
            CALLAZA_DataSupply ds = new CALLAZA_DataSupply(callaza_i_sboCompany, sSelect);
            try
            {
                for (int r = 0; r < ds.CALLAZA_p_Rows.Count; r++)
                {
                    string k = ds.CALLAZA_p_Rows[r].CALLAZA_p_Columns[0].CALLAZA_p_Value;
                    for (int c = 1; c < iCols; c++) k += "|" + ds.CALLAZA_p_Rows[r].CALLAZA_p_Columns[c].CALLAZA_p_Value;
                    ht[k.ToUpper()] = true;
                }
            }
            finally { ds.Dispose(); }
            return ht;
        }
        #endregion

        #region licence (no key exists and none is made: never accepted)
        public bool CALLAZA_m_VerifyLicences() { return false; }

        public bool CALLAZA_m_ParseLicenceDFL(string sFile, SAPbouiCOM.Form sboForm, out string sDFLVer, out DataRow[] drcLicM)
        {
            sDFLVer = "";
            drcLicM = new DataRow[0];
            CALLAZA_m_MessageBox("CALLAZA_AddOn", CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness("CALLAZA_AddOn", "CALLAZA_m_ParseLicenceDFL_01"));
            return false;
        }

        public string CALLAZA_m_GetLicenceKeyFile(out bool bCompanyLicenceTest, out bool bCompanyLicenceActive)
        {
            bCompanyLicenceTest = false;
            bCompanyLicenceActive = false;
            return "";
        }

        public void CALLAZA_m_RegistryLicenceKeyDB() { }
        public void CALLAZA_m_RegistryLicenceKeyDB2(string sLicKey) { }
        #endregion

        #region host events
        // Subscribes the host's item, menu, application and form-data events (p4, right click, has nothing to route).
        public void CALLAZA_m_RegistryEvents(bool bItem, bool bMenu, bool bApp, bool bFormData, bool bRightClick)
        {
            if (callaza_i_bEvents) return;
            callaza_i_bEvents = true;
            if (bItem) callaza_i_sboApp.ItemEvent += CALLAZA_m_OnItemEvent;
            if (bMenu) callaza_i_sboApp.MenuEvent += CALLAZA_m_OnMenuEvent;
            if (bApp) callaza_i_sboApp.AppEvent += CALLAZA_m_OnAppEvent;
            if (bFormData) callaza_i_sboApp.FormDataEvent += CALLAZA_m_OnFormDataEvent;
        }

        private void CALLAZA_m_OnItemEvent(string FormUID, ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                CALLAZA_Form f;
                lock (callaza_i_htForms) f = (CALLAZA_Form)callaza_i_htForms[FormUID];
                if (f != null) f.CALLAZA_m_DispatchItemEvent(ref pVal, out BubbleEvent);
                else if (callaza_i_clsSapForm != null && callaza_i_alHostForms.Contains(pVal.FormTypeEx))
                    callaza_i_clsSapForm.CALLAZA_m_DispatchSboItemEvent(FormUID, ref pVal, out BubbleEvent);
            }
            catch (Exception ex) { CALLAZA_m_EventError(FormUID, ex); }
        }

        private void CALLAZA_m_OnFormDataEvent(ref BusinessObjectInfo info, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                if (callaza_i_clsSapForm != null && callaza_i_alHostForms.Contains(info.FormTypeEx))
                    callaza_i_clsSapForm.CALLAZA_m_DispatchSboFormDataEvent(ref info, out BubbleEvent);
            }
            catch (Exception ex) { CALLAZA_m_EventError(info.FormUID, ex); }
        }

        private void CALLAZA_m_OnMenuEvent(ref MenuEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                if (CALLAZA_p_Menu != null && CALLAZA_p_Menu.CALLAZA_m_Contains(pVal.MenuUID)) CALLAZA_p_Menu.CALLAZA_m_HandleMenuEvent(ref pVal, out BubbleEvent);
            }
            catch (Exception ex) { CALLAZA_m_EventError(pVal.MenuUID, ex); }
        }

        private void CALLAZA_m_OnAppEvent(BoAppEventTypes EventType)
        {
            try
            {
                switch (EventType)
                {
                    case BoAppEventTypes.aet_ShutDown: CALLAZA_m_ShutDown(); break;
                    case BoAppEventTypes.aet_ServerTerminition: CALLAZA_m_ServerTerminition(); break;
                    case BoAppEventTypes.aet_CompanyChanged: CALLAZA_m_CompanyChanged(); break;
                    case BoAppEventTypes.aet_LanguageChanged: CALLAZA_m_LanguageChanged(); break;
                }
            }
            catch (Exception ex) { CALLAZA_m_EventError(EventType.ToString(), ex); }
        }

        // An exception of an event handler is logged and shown on the status bar; the host goes on.
        private void CALLAZA_m_EventError(string sWhere, Exception ex)
        {
            CALLAZA_m_LogMsgWrite("E", sWhere, ex.ToString());
            try { callaza_i_sboApp.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error); } catch { }
        }
        #endregion
    }
}

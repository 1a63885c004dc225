// Replacement of the maker's framework (CALLAZA.Base): skeleton of the members the add-on uses.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using SAPbouiCOM;
using SAPbobsCOM;
using CALLAZA.Base;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.BaseForm;
using CALLAZA.Base.Bussiness;
using CALLAZA.Base.CodeListSql;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.DBGenerSql;
using CALLAZA.Base.Form;
using CALLAZA.Base.Hash;
using CALLAZA.Base.Item;
using CALLAZA.Base.Menu;
using CALLAZA.Base.ProgressBar;
using CALLAZA.Base.Record;
using CALLAZA.Base.StoredProcs;
using CALLAZA.Base.UdfProcessor;

namespace CALLAZA.Base.Bussiness
{
    using Company = SAPbobsCOM.Company;
    using Form = SAPbouiCOM.Form;
    using Application = SAPbouiCOM.Application;
    using DataTable = System.Data.DataTable;
    using Items = SAPbouiCOM.Items;
    using Matrix = SAPbouiCOM.Matrix;
    using Item = SAPbouiCOM.Item;
    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

    public class CALLAZA_GlobalCrypting
    {
        public string CALLAZA_m_DecryptDataG(string p0, object p1) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_EncryptDataG(string p0, string sHES1) { throw new System.NotImplementedException(); }
    }

    public class CALLAZA_Bussiness
    {
        public CALLAZA_Bussiness(CALLAZA_AddOn clsAddOn) { throw new System.NotImplementedException(); }
        public object CALLAZA_p_AddOnC { get; set; }
        public CALLAZA_GlobalCrypting CALLAZA_p_GlobalCrypting { get; set; }
        public Application CALLAZA_p_SboApplication { get; set; }
        public Company CALLAZA_p_SboCompany { get; set; }
        public void CALLAZA_m_ActiveModuls(ArrayList alModul) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_BackupOldLicence() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_CitajHeslo(int charPressed, object modifiers, CALLAZA_Item p2, ref string sTemp) { throw new System.NotImplementedException(); }
        public DateTime CALLAZA_m_ConvertDateSapToDateTime(string p0) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_ConvertDateSapToSql(string p0, bool p1, Company sboCompany) { throw new System.NotImplementedException(); }
        public DateTime CALLAZA_m_ConvertDateSqlToDateTime(string sDate) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_ConvertDateSqlToSap(string p0) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_ConvertDateSqlToSqlSeparated(string p0) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_ConvertDateTimeToSql(DateTime dtDateTime) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_ConvertNumberSapToSql(string p0) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_ConvertNumberSqlToSap(string p0) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_DisableItem(Form sboForm, string p1) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_DoplnNaPocetZnakov(string sMaxOPKL, int p1) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_EnableItem(Form sboForm, string p1) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_EnableItem(Form sboForm, string p1, bool p2) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_ExecSQLCommand(string p0) { throw new System.NotImplementedException(); }
        public bool CALLAZA_m_ExecSQLCommand(string p0, out string sErrMsg) { throw new System.NotImplementedException(); }
        public virtual bool CALLAZA_m_GetAdminInfo(string callaza_a_sCode, ref string callaza_a_sValue) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetAssemblyAttribute(string p0) { throw new System.NotImplementedException(); }
        public ArrayList CALLAZA_m_GetCurrencies() { throw new System.NotImplementedException(); }
        public object CALLAZA_m_GetCurrentDateForSAP() { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetCurrentDateForSQL(object bInterface) { throw new System.NotImplementedException(); }
        public object CALLAZA_m_GetCurrentTimeForSAP() { throw new System.NotImplementedException(); }
        public CALLAZA_DataSupply CALLAZA_m_GetDataSupply(string sSelect) { throw new System.NotImplementedException(); }
        public DataTable CALLAZA_m_GetDataTable(string p0) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_GetEmployeeInfo(object userSignature, ref Hashtable htEmployeeInfo) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetFirstDayOfCurrentMonthForSQL(bool p0) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetFirstValueFromRecord(string p0) { throw new System.NotImplementedException(); }
        public object CALLAZA_m_GetItemValue(object sboForm, string p1) { throw new System.NotImplementedException(); }
        public object CALLAZA_m_GetItemValue(int p0, int p1, string p2) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetMatrixCellValue(Matrix oMatItems, string p1, int nCounter) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetMatrixCellValue(Form sboForm, string sMatrix, string p2, int iRow) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetNastavenia(string p0) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetSelectFromXml(string sqlSourceFileName, int p1) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetTime(bool bInterface) { throw new System.NotImplementedException(); }
        public Hashtable CALLAZA_m_GetUserContact(object userSignature) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_GetUserName(object userSignature, out string sTemp) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetValueFromTableComponent(Form sboForm, string p1) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_LinkToBObject(Form sboForm, string itemUID, BoLinkedObject linkedObject) { throw new System.NotImplementedException(); }
        public bool CALLAZA_m_ObjectPermission(string p0, bool p1) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_OdstranKodMeny(string sValue) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_OdstranKodMeny(string p0, ArrayList siCurrency) { throw new System.NotImplementedException(); }
        public DateTime CALLAZA_m_ParseDateTime(string p0) { throw new System.NotImplementedException(); }
        public decimal CALLAZA_m_ParseDecimal(string p0) { throw new System.NotImplementedException(); }
        public double CALLAZA_m_ParseDouble(string p0) { throw new System.NotImplementedException(); }
        public int CALLAZA_m_ParseInt(string p0) { throw new System.NotImplementedException(); }
        public virtual void CALLAZA_m_ReadStandardMessages() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_RegistryModuls(ArrayList alModulLic) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_ReleaseDataTable(DataTable p0) { throw new System.NotImplementedException(); }
        public CALLAZA_ResultSP CALLAZA_m_RunStoredProcedure(string p0, ArrayList alPar) { throw new System.NotImplementedException(); }
        public CALLAZA_ResultSP CALLAZA_m_RunStoredProcedure(string p0, ArrayList alParameters, bool p2) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetFocus(string activeForm146UID, string p1) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetItemValue(Form sboForm, string p1, object p2) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetItemValue(string activeForm146UID, string p1, string p2) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetMatrixCellValue(Matrix sboMatrix, string p1, int iRowNum, string sSK) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetMatrixClear(Form frmSource, string p1) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetMatrixFromDataSupply(Form sboForm, string p1, string sSelectModuls) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetModuls(ArrayList alS300AddOnModulsParams) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_TransformNumberToString(decimal p0, int p1) { throw new System.NotImplementedException(); }
        public decimal CALLAZA_m_ZaokruhliMatematicky(decimal p0, int iFMRoundingSum) { throw new System.NotImplementedException(); }
    }
}

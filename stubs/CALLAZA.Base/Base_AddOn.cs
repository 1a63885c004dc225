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

namespace CALLAZA.Base.AddOn
{
    using Company = SAPbobsCOM.Company;
    using Form = SAPbouiCOM.Form;
    using Application = SAPbouiCOM.Application;
    using DataTable = System.Data.DataTable;
    using Items = SAPbouiCOM.Items;
    using Matrix = SAPbouiCOM.Matrix;
    using Item = SAPbouiCOM.Item;
    using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

    public class CALLAZA_AddOn
    {
        public CALLAZA_AddOn(string sAddOnName, string sAddOnPrefix, string sConnectMode, string sApplicationStartUpPath, string sFormsDirectory, string sMenuDirectory, string sCodeListDirectory, string sHelpDirectory, string sMessagesDirectory, string sReportsDirectory, string sRptDirectory, string sSchemaDirectory, string sSqlSourceDirectory, string sImagesDirectory, string sTemplatesDirectory, string sPrefixNamespace2, string sAddOnCode, int iTablePrefix) { throw new System.NotImplementedException(); }
        public bool CALLAZA_p_AddOnAllOK { get; set; }
        public string CALLAZA_p_AddOnCode { get; set; }
        public string CALLAZA_p_AddOnName { get; set; }
        public string CALLAZA_p_AddOnOwner { get; set; }
        public string CALLAZA_p_AddOnPrefix { get; set; }
        public string CALLAZA_p_AddOnStartUpPath { get; set; }
        public string CALLAZA_p_AddOnVersion { get; set; }
        public bool CALLAZA_p_AddonVersionChanged { get; set; }
        public bool CALLAZA_p_AllocateM { get; set; }
        public string CALLAZA_p_ApplicationMode { get; set; }
        public string CALLAZA_p_CodeListDirectoryPath { get; set; }
        public string CALLAZA_p_CodeListExtension { get; set; }
        public string CALLAZA_p_CodeListUdfDirectoryPath { get; set; }
        public bool CALLAZA_p_CompanyCLTestOK { get; set; }
        public string CALLAZA_p_CompanyCLVersionCur { get; set; }
        public string CALLAZA_p_CompanyCLVersionRef { get; set; }
        public string CALLAZA_p_CompanyFileVersion { get; set; }
        public string CALLAZA_p_CompanyICO { get; set; }
        public string CALLAZA_p_CompanyName { get; set; }
        public string CALLAZA_p_CompanyOBFileVersion { get; set; }
        public bool CALLAZA_p_CompanyOBTestOK { get; set; }
        public string CALLAZA_p_CompanySPFileVersion { get; set; }
        public bool CALLAZA_p_CompanySPTestOK { get; set; }
        public bool CALLAZA_p_CompanyTestOK { get; set; }
        public string CALLAZA_p_DFLicenceACOD { get; set; }
        public string CALLAZA_p_DFLicenceFrom { get; set; }
        public string CALLAZA_p_DFLicenceICO { get; set; }
        public string CALLAZA_p_DFLicenceTo { get; set; }
        public object CALLAZA_p_DecimalSeparator { get; set; }
        public CALLAZA_Form CALLAZA_p_Form { get; set; }
        public string CALLAZA_p_LngSpecCL { get; set; }
        public string CALLAZA_p_LngSpecTestError { get; set; }
        public bool CALLAZA_p_LngSpecTestOK { get; set; }
        public StreamWriter CALLAZA_p_LogDEBUGDF { get; set; }
        public bool CALLAZA_p_LogMsg { get; set; }
        public string CALLAZA_p_LogMsgFile { get; set; }
        public CALLAZA_Menu CALLAZA_p_Menu { get; set; }
        public string CALLAZA_p_Message { get; set; }
        public string CALLAZA_p_MessageNo_Base { get; set; }
        public string CALLAZA_p_MessageYes_Base { get; set; }
        public Hashtable CALLAZA_p_Moduls { get; set; }
        public DataRow CALLAZA_p_Nast { get; set; }
        public string CALLAZA_p_PrefixNamespace { get; set; }
        public string CALLAZA_p_PrefixNamespace2 { get; set; }
        public string CALLAZA_p_ReportsDirectoryPath { get; set; }
        public string CALLAZA_p_SBOHardwareKeyNumber { get; set; }
        public string CALLAZA_p_SBOInstallationNumber { get; set; }
        public string CALLAZA_p_SBOSystemNumber { get; set; }
        public Application CALLAZA_p_SboApplication { get; set; }
        public Company CALLAZA_p_SboCompany { get; set; }
        public string CALLAZA_p_SchemaDirectoryPath { get; set; }
        public string CALLAZA_p_SchemaExtension { get; set; }
        public bool CALLAZA_p_Sec { get; set; }
        public string CALLAZA_p_SqlSourceDirectoryPath { get; set; }
        public string CALLAZA_p_SqlSourceExtension { get; set; }
        public Hashtable CALLAZA_p_SubModuls { get; set; }
        public string CALLAZA_p_TableMODUL { get; set; }
        public string CALLAZA_p_TableNAS { get; set; }
        public int CALLAZA_p_TablePrefix { get; set; }
        public string CALLAZA_p_TemplatesDirectoryPath { get; set; }
        public string CALLAZA_p_ThousandSeparator { get; set; }
        public bool CALLAZA_p_VerifyLicence { get; set; }
        protected virtual string CALLAZA_m_AssignSboFormEvent(string callaza_a_sFormSRF) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_CompanyChanged() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_CompanyDisconnect() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_CompanyTestConnectivity() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_CreateForm(string p0, object p1) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_CreateForm(string p0, object p1, bool bWithoutRightCheck) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_DeleteMenu() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_DeleteUserForms() { throw new System.NotImplementedException(); }
        public string CALLAZA_m_FolderBrowserDialog(Environment.SpecialFolder specialFolder, string sErrMsg) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetClientNameEV() { throw new System.NotImplementedException(); }
        public string CALLAZA_m_GetLicenceKeyFile(out bool bCompanyLicenceTest, out bool bCompanyLicenceActive) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_GetSboLicence(bool p0) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_HandleUserForms(bool p0) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_HandleUserReports() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_HandleVseobecneNastavenia() { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_LanguageChanged() { throw new System.NotImplementedException(); }
        protected virtual CALLAZA_Form CALLAZA_m_LoaderCallazaForms(string callaza_a_sFormName, object callaza_a_ParentObject) { throw new System.NotImplementedException(); }
        protected virtual CALLAZA_Menu CALLAZA_m_LoaderCallazaMenu(string callaza_a_sMenuName) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_LogMsgWrite(string p0, string sFormName, string sErrMsg) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_MessageBox(string sFormName, string sErrMsg) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_MessageBox(string sFormName, string message, int p2) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_MessageBox(string sFormName, string sErrMsg, int p2, string messageCancel) { throw new System.NotImplementedException(); }
        public int CALLAZA_m_MessageBox(string sFormName, string p1, int p2, string p3, string p4) { throw new System.NotImplementedException(); }
        public int CALLAZA_m_MessageBox(string sFormName, string sErrMsg, int p2, string p3, string p4, string p5) { throw new System.NotImplementedException(); }
        public string CALLAZA_m_OpenFileDialog(string sPromptDir, string sErrMsg, string p2) { throw new System.NotImplementedException(); }
        public decimal CALLAZA_m_ParseDecimal(string p0) { throw new System.NotImplementedException(); }
        public int CALLAZA_m_ParseInt(string sVerFM) { throw new System.NotImplementedException(); }
        public bool CALLAZA_m_ParseLicenceDFL(string value, Form sboForm, out string sDFLVer, out DataRow[] drcLicM) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_RefreshMenu() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_RegistryEvents(bool p0, bool p1, bool p2, bool p3, bool p4) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_RegistryLicenceKeyDB() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_RegistryLicenceKeyDB2(string sLicKey) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_ServerTerminition() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetCultureInfoUS() { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetStatusBarMessage(BoMessageTime messageTime, BoStatusBarMessageType statusBarMessageType) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_SetStatusBarMessage(string sFormName, BoMessageTime messageTime, BoStatusBarMessageType statusBarMessageType) { throw new System.NotImplementedException(); }
        protected virtual void CALLAZA_m_ShutDown() { throw new System.NotImplementedException(); }
        public bool CALLAZA_m_SpecialFMPermission(string pPU) { throw new System.NotImplementedException(); }
        public bool CALLAZA_m_TestCodeList(string companyCLVersionRef, string sAddOnVersionTable, bool bExist2007, bool bExist2004) { throw new System.NotImplementedException(); }
        public bool CALLAZA_m_TestCompany(DataSet clsDSData) { throw new System.NotImplementedException(); }
        public bool CALLAZA_m_TestStoredProcedures(string companySPFileVersion, string sAddOnVersionTable, bool bExist2007, bool bExist2004) { throw new System.NotImplementedException(); }
        public bool CALLAZA_m_TestUserObjects(string companyOBFileVersion, string sAddOnVersionTable, bool bExist2007, bool bExist2004) { throw new System.NotImplementedException(); }
        public void CALLAZA_m_UnLoadCallazaExtendedMenu() { throw new System.NotImplementedException(); }
        public virtual void CALLAZA_m_UseDemoSetting() { throw new System.NotImplementedException(); }
        public virtual void CALLAZA_m_UseDemoSettingF() { throw new System.NotImplementedException(); }
        public virtual void CALLAZA_m_UseDemoSettingT() { throw new System.NotImplementedException(); }
        public bool CALLAZA_m_VerifyLicences() { throw new System.NotImplementedException(); }
        protected virtual bool CALLAZA_m_WriteAccesToMenu() { throw new System.NotImplementedException(); }
    }
}

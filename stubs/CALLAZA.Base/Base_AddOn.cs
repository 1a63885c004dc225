// Replacement of the maker's framework (CALLAZA.Base): base of the add-on - connects to the host, keeps folders, company
// info and version/test flags, creates forms and the menu, routes the host's events, message box, log and dialogs.
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using SAPbouiCOM;
using CALLAZA.Base.DataSupply;
using CALLAZA.Base.Form;
using CALLAZA.Base.Menu;

namespace CALLAZA.Base.AddOn
{
    using Company = SAPbobsCOM.Company;
    using Form = SAPbouiCOM.Form;
    using Application = SAPbouiCOM.Application;

    public partial class CALLAZA_AddOn
    {
        private Application callaza_i_sboApp;
        private Company callaza_i_sboCompany;
        private readonly Hashtable callaza_i_htForms = new Hashtable();   // FormUID -> CALLAZA_Form opened by this add-on
        private CALLAZA_Form callaza_i_clsSapForm;                        // the form without a form file: receives host form events
        private int callaza_i_iFormCounter;
        private CALLAZA_Form callaza_i_clsLastRegistered;
        private bool callaza_i_bEvents;

        public CALLAZA_AddOn(string sAddOnName, string sAddOnPrefix, string sConnectMode, string sApplicationStartUpPath, string sFormsDirectory,
            string sMenuDirectory, string sCodeListDirectory, string sHelpDirectory, string sMessagesDirectory, string sReportsDirectory,
            string sRptDirectory, string sSchemaDirectory, string sSqlSourceDirectory, string sImagesDirectory, string sTemplatesDirectory,
            string sPrefixNamespace2, string sAddOnCode, int iTablePrefix)
        {
            CALLAZA_p_AddOnName = sAddOnName;
            CALLAZA_p_AddOnPrefix = sAddOnPrefix;
            CALLAZA_p_AddOnCode = sAddOnCode;
            CALLAZA_p_PrefixNamespace = "CALLAZA_";
            CALLAZA_p_PrefixNamespace2 = sPrefixNamespace2;
            CALLAZA_p_TablePrefix = iTablePrefix;
            CALLAZA_p_TableMODUL = "@" + CALLAZA_p_PrefixNamespace + "MODUL";
            CALLAZA_p_TableNAS = "@" + CALLAZA_p_PrefixNamespace + "NAS";
            CALLAZA_p_ApplicationMode = "RELEASE";
            CALLAZA_p_AddOnStartUpPath = CALLAZA_m_Dir(sApplicationStartUpPath, "");
            CALLAZA_p_FormsDirectoryPath = CALLAZA_m_Dir(sApplicationStartUpPath, sFormsDirectory);
            CALLAZA_p_MenuDirectoryPath = CALLAZA_m_Dir(sApplicationStartUpPath, sMenuDirectory);
            CALLAZA_p_CodeListDirectoryPath = CALLAZA_m_Dir(sApplicationStartUpPath, sCodeListDirectory);
            CALLAZA_p_CodeListUdfDirectoryPath = CALLAZA_p_CodeListDirectoryPath;
            CALLAZA_p_MessagesDirectoryPath = CALLAZA_m_Dir(sApplicationStartUpPath, sMessagesDirectory);
            CALLAZA_p_ReportsDirectoryPath = CALLAZA_m_Dir(sApplicationStartUpPath, sReportsDirectory);
            CALLAZA_p_SchemaDirectoryPath = CALLAZA_m_Dir(sApplicationStartUpPath, sSchemaDirectory);
            CALLAZA_p_SqlSourceDirectoryPath = CALLAZA_m_Dir(sApplicationStartUpPath, sSqlSourceDirectory);
            CALLAZA_p_ImagesDirectoryPath = CALLAZA_m_Dir(sApplicationStartUpPath, sImagesDirectory);
            CALLAZA_p_TemplatesDirectoryPath = CALLAZA_m_Dir(sApplicationStartUpPath, sTemplatesDirectory);
            CALLAZA_p_SqlSourceExtension = ".xml";
            CALLAZA_p_CodeListExtension = ".xml";
            CALLAZA_p_SchemaExtension = ".xsd";
            CALLAZA_p_Moduls = new Hashtable();
            CALLAZA_p_SubModuls = new Hashtable();

            // Host connection: first command-line argument is the connection string.
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length < 2) throw new InvalidOperationException("Missing host connection string (first command-line argument).");
            SboGuiApi gui = new SboGuiApi();
            gui.Connect(args[1]);
            callaza_i_sboApp = gui.GetApplication();
            CALLAZA_p_CurrentSboApplication = callaza_i_sboApp;
            callaza_i_sboCompany = (Company)callaza_i_sboApp.Company.GetDICompany();
            CALLAZA_Lang.CALLAZA_m_Init(CALLAZA_p_MessagesDirectoryPath, CALLAZA_m_LngOf(callaza_i_sboApp.Language));
            CALLAZA_m_HandleVseobecneNastavenia();

            CALLAZA_p_Menu = CALLAZA_m_LoaderCallazaMenu(sAddOnName);
            if (CALLAZA_p_Menu != null) CALLAZA_p_Menu.CALLAZA_m_LoadCallazaMenu();
        }

        #region properties
        public string CALLAZA_p_AddOnName { get; private set; }
        public string CALLAZA_p_AddOnPrefix { get; private set; }
        public string CALLAZA_p_AddOnCode { get; private set; }
        public string CALLAZA_p_AddOnOwner { get; set; }
        public string CALLAZA_p_AddOnVersion { get; set; }
        public bool CALLAZA_p_AddonVersionChanged { get; set; }
        public bool CALLAZA_p_AddOnAllOK { get; set; }
        public bool CALLAZA_p_AllocateM { get; set; }
        public string CALLAZA_p_ApplicationMode { get; set; }
        public string CALLAZA_p_PrefixNamespace { get; private set; }
        public string CALLAZA_p_PrefixNamespace2 { get; private set; }
        public int CALLAZA_p_TablePrefix { get; private set; }
        public string CALLAZA_p_TableMODUL { get; private set; }
        public string CALLAZA_p_TableNAS { get; private set; }

        public string CALLAZA_p_AddOnStartUpPath { get; private set; }
        public string CALLAZA_p_FormsDirectoryPath { get; private set; }
        public string CALLAZA_p_MenuDirectoryPath { get; private set; }
        public string CALLAZA_p_CodeListDirectoryPath { get; private set; }
        public string CALLAZA_p_CodeListUdfDirectoryPath { get; private set; }
        public string CALLAZA_p_MessagesDirectoryPath { get; private set; }
        public string CALLAZA_p_ReportsDirectoryPath { get; private set; }
        public string CALLAZA_p_SchemaDirectoryPath { get; private set; }
        public string CALLAZA_p_SqlSourceDirectoryPath { get; private set; }
        public string CALLAZA_p_ImagesDirectoryPath { get; private set; }
        public string CALLAZA_p_TemplatesDirectoryPath { get; private set; }
        public string CALLAZA_p_SqlSourceExtension { get; private set; }
        public string CALLAZA_p_CodeListExtension { get; private set; }
        public string CALLAZA_p_SchemaExtension { get; private set; }

        public Application CALLAZA_p_SboApplication { get { return callaza_i_sboApp; } }
        internal static Application CALLAZA_p_CurrentSboApplication { get; private set; }   // for the framework's dialogs
        public Company CALLAZA_p_SboCompany { get { return callaza_i_sboCompany; } }
        public string CALLAZA_p_CompanyName { get; private set; }
        public string CALLAZA_p_CompanyICO { get; private set; }
        public object CALLAZA_p_DecimalSeparator { get; private set; }
        public string CALLAZA_p_ThousandSeparator { get; private set; }
        public string CALLAZA_p_SBOInstallationNumber { get; private set; }
        public string CALLAZA_p_SBOSystemNumber { get; private set; }
        public string CALLAZA_p_SBOHardwareKeyNumber { get; private set; }

        public string CALLAZA_p_CompanyFileVersion { get; set; }
        public string CALLAZA_p_CompanySPFileVersion { get; set; }
        public string CALLAZA_p_CompanyOBFileVersion { get; set; }
        public string CALLAZA_p_CompanyCLVersionRef { get; set; }
        public string CALLAZA_p_CompanyCLVersionCur { get; set; }
        public bool CALLAZA_p_CompanyTestOK { get; set; }
        public bool CALLAZA_p_CompanySPTestOK { get; set; }
        public bool CALLAZA_p_CompanyOBTestOK { get; set; }
        public bool CALLAZA_p_CompanyCLTestOK { get; set; }
        public string CALLAZA_p_LngSpecCL { get; set; }
        public string CALLAZA_p_LngSpecTestError { get; set; }
        public bool CALLAZA_p_LngSpecTestOK { get; set; }

        // Licence data: no licence is ever accepted, so these stay empty.
        public string CALLAZA_p_DFLicenceACOD { get { return ""; } }
        public string CALLAZA_p_DFLicenceFrom { get { return ""; } }
        public string CALLAZA_p_DFLicenceTo { get { return ""; } }
        public string CALLAZA_p_DFLicenceICO { get { return ""; } }
        public bool CALLAZA_p_VerifyLicence { get; set; }
        public bool CALLAZA_p_Sec { get; set; }

        public CALLAZA_Form CALLAZA_p_Form { get; set; }
        public CALLAZA_Menu CALLAZA_p_Menu { get; set; }
        public Hashtable CALLAZA_p_Moduls { get; set; }
        public Hashtable CALLAZA_p_SubModuls { get; set; }
        public DataRow CALLAZA_p_Nast { get; set; }
        public string CALLAZA_p_Message { get; set; }
        public bool CALLAZA_p_LogMsg { get; set; }
        public string CALLAZA_p_LogMsgFile { get; set; }
        public StreamWriter CALLAZA_p_LogDEBUGDF { get; set; }
        #endregion

        #region virtual (overridden by the add-on)
        protected virtual CALLAZA_Menu CALLAZA_m_LoaderCallazaMenu(string callaza_a_sMenuName) { return new CALLAZA_Menu(this, callaza_a_sMenuName); }
        protected virtual CALLAZA_Form CALLAZA_m_LoaderCallazaForms(string callaza_a_sFormName, object callaza_a_ParentObject) { return null; }
        protected virtual string CALLAZA_m_AssignSboFormEvent(string callaza_a_sFormSRF) { return callaza_a_sFormSRF; }
        protected virtual bool CALLAZA_m_WriteAccesToMenu() { return false; }
        protected virtual void CALLAZA_m_CompanyChanged() { CALLAZA_m_DeleteMenu(); CALLAZA_m_CompanyDisconnect(); CALLAZA_m_CompanyTestConnectivity(); CALLAZA_m_RefreshMenu(); }
        protected virtual void CALLAZA_m_LanguageChanged() { CALLAZA_Lang.CALLAZA_m_Init(CALLAZA_p_MessagesDirectoryPath, CALLAZA_m_LngOf(callaza_i_sboApp.Language)); }
        protected virtual void CALLAZA_m_ShutDown() { CALLAZA_m_CompanyDisconnect(); System.Windows.Forms.Application.Exit(); }
        protected virtual void CALLAZA_m_ServerTerminition() { CALLAZA_m_CompanyDisconnect(); System.Windows.Forms.Application.Exit(); }
        public virtual void CALLAZA_m_UseDemoSetting() { CALLAZA_DEMO.CALLAZA_p_UseDemo = !CALLAZA_m_VerifyLicences(); }
        public virtual void CALLAZA_m_UseDemoSettingT() { CALLAZA_DEMO.CALLAZA_p_UseDemo = true; }
        public virtual void CALLAZA_m_UseDemoSettingF() { CALLAZA_DEMO.CALLAZA_p_UseDemo = false; }

        internal string CALLAZA_m_AssignSboFormEventCall(string s) { return CALLAZA_m_AssignSboFormEvent(s); }
        internal bool CALLAZA_m_WriteAccesToMenuCall() { return CALLAZA_m_WriteAccesToMenu(); }
        #endregion

        #region forms
        public void CALLAZA_m_CreateForm(string sFormName, object parentObject) { CALLAZA_m_CreateForm(sFormName, parentObject, false); }

        // Creates the form through the add-on's loader, then runs its load event (after the derived constructor).
        public void CALLAZA_m_CreateForm(string sFormName, object parentObject, bool bWithoutRightCheck)
        {
            CALLAZA_Form f = null;
            callaza_i_clsLastRegistered = null;
            try
            {
                f = CALLAZA_m_LoaderCallazaForms(sFormName, parentObject);
                if (f == null) return;
                if (f.CALLAZA_p_SboForm == null) callaza_i_clsSapForm = f;   // CALLAZA_SAPFORM: receives the host forms' events
                f.CALLAZA_m_CallFormLoadEvent();
                if (f.CALLAZA_p_SboForm != null) f.CALLAZA_p_SboForm.Visible = true;
            }
            catch (Exception ex)
            {
                if (f == null) f = callaza_i_clsLastRegistered;   // the derived constructor failed after the form was loaded
                if (f != null) f.CALLAZA_m_Close();
                CALLAZA_m_LogMsgWrite("E", sFormName, ex.ToString());
                CALLAZA_m_MessageBox(sFormName, sFormName + ": " + ex.Message);
            }
        }

        internal string CALLAZA_m_NewFormUID(string sFormName) { return sFormName + "_" + Interlocked.Increment(ref callaza_i_iFormCounter); }
        internal void CALLAZA_m_RegisterForm(string sFormUID, CALLAZA_Form f) { lock (callaza_i_htForms) callaza_i_htForms[sFormUID] = f; callaza_i_clsLastRegistered = f; }
        internal void CALLAZA_m_UnregisterForm(string sFormUID) { lock (callaza_i_htForms) callaza_i_htForms.Remove(sFormUID); }

        // The host stand-in keeps no per-user form settings, so there is nothing to reset.
        public void CALLAZA_m_HandleUserForms(bool bReset) { }
        public void CALLAZA_m_DeleteUserForms() { }
        #endregion

        #region menu
        public void CALLAZA_m_RefreshMenu() { if (CALLAZA_p_Menu != null) CALLAZA_p_Menu.CALLAZA_m_LoadCallazaMenu(); }
        public void CALLAZA_m_DeleteMenu() { if (CALLAZA_p_Menu != null) { CALLAZA_p_Menu.CALLAZA_m_UnLoadCallazaExtendedMenu(); CALLAZA_p_Menu.CALLAZA_m_RemoveAll(); } }
        public void CALLAZA_m_UnLoadCallazaExtendedMenu() { if (CALLAZA_p_Menu != null) CALLAZA_p_Menu.CALLAZA_m_UnLoadCallazaExtendedMenu(); }
        #endregion

        #region messages, log, dialogs
        public void CALLAZA_m_MessageBox(string sFormName, string sMsg) { CALLAZA_m_Box(sMsg, 1, "", "", ""); }
        public void CALLAZA_m_MessageBox(string sFormName, string sMsg, int iDefaultBtn) { CALLAZA_m_Box(sMsg, iDefaultBtn, "", "", ""); }
        public void CALLAZA_m_MessageBox(string sFormName, string sMsg, int iDefaultBtn, string sBtn1) { CALLAZA_m_Box(sMsg, iDefaultBtn, sBtn1, "", ""); }
        public int CALLAZA_m_MessageBox(string sFormName, string sMsg, int iDefaultBtn, string sBtn1, string sBtn2) { return CALLAZA_m_Box(sMsg, iDefaultBtn, sBtn1, sBtn2, ""); }
        public int CALLAZA_m_MessageBox(string sFormName, string sMsg, int iDefaultBtn, string sBtn1, string sBtn2, string sBtn3) { return CALLAZA_m_Box(sMsg, iDefaultBtn, sBtn1, sBtn2, sBtn3); }

        // Returns the chosen button (1..3).
        private int CALLAZA_m_Box(string sMsg, int iDefaultBtn, string sBtn1, string sBtn2, string sBtn3)
        {
            if (string.IsNullOrEmpty(sBtn1)) sBtn1 = "OK";
            int n = string.IsNullOrEmpty(sBtn2) ? 1 : string.IsNullOrEmpty(sBtn3) ? 2 : 3;
            if (iDefaultBtn < 1 || iDefaultBtn > n) iDefaultBtn = 1;
            return callaza_i_sboApp.MessageBox(sMsg ?? "", iDefaultBtn, sBtn1, sBtn2 ?? "", sBtn3 ?? "");
        }

        // Shows CALLAZA_p_Message on the status bar.
        public void CALLAZA_m_SetStatusBarMessage(BoMessageTime messageTime, BoStatusBarMessageType messageType)
        {
            callaza_i_sboApp.StatusBar.SetText(CALLAZA_p_Message ?? "", messageTime, messageType);
        }
        public void CALLAZA_m_SetStatusBarMessage(string sFormName, BoMessageTime messageTime, BoStatusBarMessageType messageType) { CALLAZA_m_SetStatusBarMessage(messageTime, messageType); }

        // Appends "date time <tab> type <tab> form <tab> text" to CALLAZA_p_LogMsgFile; types other than S/E only with CALLAZA_p_LogMsg.
        public void CALLAZA_m_LogMsgWrite(string sType, string sFormName, string sText)
        {
            if (string.IsNullOrEmpty(CALLAZA_p_LogMsgFile) || (!CALLAZA_p_LogMsg && sType != "S" && sType != "E")) return;
            try
            {
                string sDir = Path.GetDirectoryName(CALLAZA_p_LogMsgFile);
                if (!string.IsNullOrEmpty(sDir)) Directory.CreateDirectory(sDir);
                lock (callaza_i_htForms)
                    File.AppendAllText(CALLAZA_p_LogMsgFile, DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture) + "\t" + sType + "\t" + sFormName + "\t" + sText + Environment.NewLine);
            }
            catch { }   // logging never stops the add-on
        }

        // File choice through the host's prompt; a relative answer is taken from sPromptDir; "" = cancelled.
        public string CALLAZA_m_OpenFileDialog(string sPromptDir, string sTitle, string sExtension)
        {
            return CALLAZA_m_AskPath((string.IsNullOrEmpty(sTitle) ? "File" : sTitle) + " (*." + sExtension + ")", sPromptDir);
        }

        public string CALLAZA_m_FolderBrowserDialog(Environment.SpecialFolder specialFolder, string sTitle)
        {
            return CALLAZA_m_AskPath(string.IsNullOrEmpty(sTitle) ? "Folder" : sTitle, Environment.GetFolderPath(specialFolder));
        }

        // Prints "PROMPT: title [root]" and reads the answer; a relative answer is taken from root; "" = cancelled.
        internal static string CALLAZA_m_AskPath(string sTitle, string sRoot)
        {
            Application app = CALLAZA_p_CurrentSboApplication;
            string s = app == null ? null : app.PromptLine(sTitle + (string.IsNullOrEmpty(sRoot) ? "" : " [" + sRoot + "]"));
            s = (s ?? "").Trim();
            return s == "" || Path.IsPathRooted(s) || string.IsNullOrEmpty(sRoot) ? s : Path.Combine(sRoot, s);
        }
        #endregion

        #region helpers
        public void CALLAZA_m_SetCultureInfoUS() { Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US"); }

        public decimal CALLAZA_m_ParseDecimal(string s) { return Bussiness.CALLAZA_Bussiness.ParseDecimal(s); }
        public int CALLAZA_m_ParseInt(string s) { return Bussiness.CALLAZA_Bussiness.ParseInt(s); }

        public string CALLAZA_m_GetClientNameEV() { return Environment.GetEnvironmentVariable("CLIENTNAME") ?? ""; }

        private static string CALLAZA_m_Dir(string sStart, string sFolder)
        {
            string s = string.IsNullOrEmpty(sFolder) ? (sStart ?? "") : Path.Combine(sStart ?? "", sFolder);
            return s.EndsWith(Path.DirectorySeparatorChar.ToString()) ? s : s + Path.DirectorySeparatorChar;
        }

        internal static string CALLAZA_m_LngOf(object oLanguage) { return Convert.ToString(oLanguage).StartsWith("ln_Slovak") ? "SK" : "EN"; }

        // Reads a property of a host object by name ("" if the host does not offer it).
        internal static string CALLAZA_m_Prop(object o, string sName)
        {
            try { object v = o == null ? null : o.GetType().GetProperty(sName).GetValue(o, null); return v == null ? "" : v.ToString(); }
            catch { return ""; }
        }

        // First column of the first row of a select ("" when there is none).
        internal string CALLAZA_m_First(string sSelect)
        {
            CALLAZA_DataSupply ds = new CALLAZA_DataSupply(callaza_i_sboCompany, sSelect);
            try { return ds.CALLAZA_p_Rows.Count == 0 ? "" : (ds.CALLAZA_p_Rows[0].CALLAZA_p_Columns[0].CALLAZA_p_Value ?? ""); }
            finally { ds.Dispose(); }
        }
        #endregion
    }
}

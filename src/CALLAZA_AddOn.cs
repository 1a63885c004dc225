/*
 * Runs the start-up and company-switch sequence of a cash-register add-on and holds the shared
 * state that forms and CALLAZA_Bussiness read through its properties. The constructor reads
 * embedded XML resources and checks the database version, language, licence and modules. It then
 * creates the main form and calls CALLAZA_m_InitRP; CALLAZA_m_CompanyChanged resets per-company
 * fields and repeats that chain. CALLAZA_m_InitRP picks the connection type, creates a fiscal
 * module object, reconciles device values with the stored register row and configures
 * CALLAZA_Mng_FM. The flag callaza_i_bRezimBezFM is set by several steps and gates every later
 * one, so their order matters; many failures show a message and call Application.Exit.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Collections;
using SAPbobsCOM;
using SAPbouiCOM;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using CALLAZA.Base;
using CALLAZA.Base.BaseForm;
using CALLAZA.Base.Menu;
using CALLAZA.Base.Form;
using CALLAZA.Base.Matrix;
using CALLAZA.Base.Item;
using CALLAZA.Base.DataSupply;
using CALLAZA.FiskalnyModul;
using CALLAZA.FiskalnyModul.Easypos;
using Application = System.Windows.Forms.Application;
using DataTable = System.Data.DataTable;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Derives from the base add-on class and overrides its hooks for loading the menu and forms,
    /// company change, server termination, shutdown, language change and menu write access. Every
    /// form and the CALLAZA_Bussiness object receive this instance, so its public properties are
    /// the shared settings of the running session. The per-company ones are cleared in
    /// CALLAZA_m_CompanyChanged and filled again by CALLAZA_m_InitRP.
    /// </summary>
    public class CALLAZA_AddOn : CALLAZA.Base.AddOn.CALLAZA_AddOn
    {
        /// <summary>
        /// Passed as the source name to logging and to CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness, so
        /// message keys such as CALLAZA_m_InitializeEasyPos_01 are looked up under this name;
        /// changing it changes which message texts are found.
        /// </summary>
        private string callaza_i_sFormName = "CALLAZA_AddOn";
        private string callaza_i_sErrMsg = string.Empty;
        /// <summary>
        /// Names of embedded resources that CALLAZA_m_GetResourceDataset prefixes with the entry
        /// point's namespace. The company file feeds the structure test, the add-on file feeds
        /// version data and code-list versions, and the module file is the one read with decryption
        /// requested.
        /// </summary>
        private string callaza_i_sResourceCompany = "Resources.CALLAZA_Company.xml";
        private string callaza_i_sResourceAddOn = "Resources.CALLAZA_Addon.xml";
        private string callaza_i_sResourceModul = "Resources.CALLAZA_Modul.xml";
        private string callaza_i_sCurrentFormName = string.Empty;
        /// <summary>
        /// Set by CALLAZA_m_GetDBInfo to the namespace prefix plus VER for the newer layout, or to
        /// the namespace prefix, add-on prefix and VER for the older one; the language,
        /// stored-procedure, user-object and code-list tests all query this table.
        /// </summary>
        private string callaza_i_sAddOnVersionTable = string.Empty;
        /// <summary>
        /// Language code from the embedded add-on resource. The field ending in Ex holds the code
        /// stored in the database version table, which takes priority in CALLAZA_m_GetCLInfo.
        /// </summary>
        private string callaza_i_sAddOnLngSpec = string.Empty;
        private string callaza_i_sAddOnLngSpecEx = string.Empty;
        /// <summary>
        /// True only when the database version table holds a non-empty language code; while it is
        /// false, CALLAZA_m_VerifyLngSpec passes without any query.
        /// </summary>
        private bool callaza_i_bAddOnLngSpec = false;
        /// <summary>
        /// Record which version-table layout CALLAZA_m_GetDBInfo found: the 2007 flag for the newer
        /// table with an add-on code column, the 2004 flag for the older one. At most one of them
        /// is set per run, because the older layout is only tried when the newer one was not found,
        /// and CALLAZA_m_TestLngSpec picks its query from them.
        /// </summary>
        private bool callaza_i_bExist2007 = false;
        private bool callaza_i_bExist2004 = false;
        /// <summary>
        /// When set, a company whose structure test passed but whose overall check failed is marked
        /// as failing the structure test too, at the end of CALLAZA_m_GeneralCompanyInfo0.
        /// </summary>
        private bool callaza_i_bCompanyForceGen = false;
        /// <summary>
        /// Filled by CALLAZA_m_DirectIndirectRate from the company setting DirectIndirectRate.
        /// </summary>
        private bool callaza_i_bDirectRate = false;
        private CALLAZA_Bussiness callaza_i_clsBussiness;
        private CALLAZA_HDInfoClass callaza_i_clsHDInfoClass;
        /// <summary>
        /// Filled from admin info by CALLAZA_m_AddOnSpecific on each company start. The local
        /// currency also replaces the placeholder in form definitions in
        /// CALLAZA_m_AssignSboFormEvent.
        /// </summary>
        private string callaza_i_sLocalCurrency = "";
        private string callaza_i_sHomeCountry = "";

        /// <summary>
        /// True only when the admin setting EnableBranches reads exactly Y.
        /// </summary>
        private bool _bEnableBranches;

        private string callaza_i_sFDPRGM = "CALLAZA_FDPRGM0";
        /// <summary>
        /// Hand-off fields between CALLAZA_m_FolderBrowserDialogWitPath and the STA thread that
        /// runs CALLAZA_m_FolderDialogWithPath. The thread reads the description and writes the
        /// chosen folder back into the path field before the caller's Join returns.
        /// </summary>
        private string callaza_i_sSelectedPath = "";
        private string callaza_i_sDescription = "";

        /// <summary>
        /// CALLAZA_m_InitializeEasyPos creates the object matching _iDefaultTypFM if it is missing.
        /// m_GetTypeFM drops it and creates the other one when the device version needs the other
        /// interface.
        /// </summary>
        private IFiskalnyModul2010 callaza_i_clsEasyPos2010 = null;
        private IFiskalnyModuleKasa callaza_i_clsEasyPoseKasa = null;

        /// <summary>
        /// Account codes read from the register's account settings in
        /// CALLAZA_m_StartInitializeEasyPos. An empty value in any of the six makes start-up show
        /// one warning to check the register settings, but start-up continues.
        /// </summary>
        private string callaza_i_sUctKonPO = "";
        private string callaza_i_sUctKonKA = "";
        private string callaza_i_sUctKonHV = "";
        private string callaza_i_sUctKonZA = "";
        private string callaza_i_sUctKonDP = "";
        private string callaza_i_sUctKonVV = "";

        private bool _bVynimka; //Pri uzatvarani pokl. casti je potrebne vynechat overenie platnosti MP_KL zaznamu
        private bool _bTest; //test rezim pre eKasu
        /// <summary>
        /// Also decides which interface reads the device version in m_GetTypeFM and which object a
        /// failed start clears.
        /// </summary>
        private int _iDefaultTypFM = 1; //EasyPosKasa=1 EasyPos2010=2  

        /// <summary>
        /// Fiscal module version numbers. The Akt field is parsed from key 1000 of the stored
        /// register row, and the new field from the value the device reports. For the eKasa
        /// interface after a fixed cut-off date, a stored version below 35001 rejects the device in
        /// CALLAZA_m_NastavGlobPokladnica.
        /// </summary>
        public int _iVerFMAkt;
        public int _iVerFMnew;

        /// <summary>
        /// Set when device and stored values differ for VAT key 10 or key 11 on the eKasa
        /// interface, and passed to CALLAZA_m_SetHodnotyPOPKL when the stored row is rewritten.
        /// </summary>
        public bool _bZmenaKDPH1; 
        public bool _bZmenaKDPH2;

        private string _sPataeKasa = "";
        private string _sSpecReg = "";
        private bool _bInOutDat;

        #region cslSAPFORM
        /// <summary>
        /// Connection type. NTS makes direct library calls to the fiscal module, while TSL and TSR
        /// use the _TS calls that take a folder path, polling interval and attempt count. It comes
        /// from the register row matching this computer, or from the user's choice, in
        /// m_GetInitInfo.
        /// </summary>
        private string callaza_i_sTypPrip = "";
        /// <summary>
        /// Computer name that matched or was chosen in m_GetInitInfo. The flag turns false when no
        /// fiscal module type is stored for that name; CALLAZA_m_NastavGlobPokladnica then
        /// registers the name on the register row and sets the flag back to true.
        /// </summary>
        private string callaza_i_sClientName = "";
        private bool callaza_i_bClientName = true;
        /// <summary>
        /// Fiscal module type as a string. It is 1 when the database holds none for this client,
        /// and 2 is forced when running without the module with no type set.
        /// </summary>
        private string callaza_i_sTypFM = "";
        private string callaza_i_sVerFM = "";
        /// <summary>
        /// Set by m_GetTypeFM from the reported version: the eKasa flag for 30001 and up, the 2016
        /// flag from 21180 up to that. The eKasa flag picks the key set, comparison rules and
        /// service checks throughout start-up.
        /// </summary>
        private bool _bIsVerFMeKasa;
        private bool _bIsVerFM2016;
        /// <summary>
        /// Settings for the folder-based TSL and TSR calls. CALLAZA_m_GetConnectionData fills them,
        /// with 500 and 100 when the stored values are empty or zero, and reuses them for module
        /// type 1 once all are set.
        /// </summary>
        private string callaza_i_sPathToEasyComm = "";
        private int callaza_i_iTimeLoop = 0;
        private int callaza_i_iAttemptNumber = 0;
        private string callaza_i_sSerCislo = "";
        /// <summary>
        /// First and last register numbers. NTS sets both to the register found by the device
        /// serial number, while TSL and TSR take them from the client's TS data row. Both must be
        /// non-empty for CALLAZA_m_NastavGlobPokladnica to finish, and the first one keys the
        /// account, manager and register settings.
        /// </summary>
        private string callaza_i_sFCisPokl = "";
        private string callaza_i_sLCisPokl = "";
        /// <summary>
        /// Stays -1 until the stored register row supplies U_CALLAZA_POB, and is reset to -1 on
        /// company change.
        /// </summary>
        private int _iDefaultBranch = -1;

        /// <summary>
        /// Values only the eKasa interface reports, read from keys 1001 to 1003.
        /// </summary>
        private string callaza_i_srevizia = "";
        private string callaza_i_sverziaDLL = "";
        private string callaza_i_smodelCHDU = "";
        private string callaza_i_sCisDoFa = "";
        private decimal callaza_i_dCiastkaCash;
        private decimal callaza_i_dCiastkaCashK;
        private decimal callaza_i_dKurzSKK_EUR = 30.1260M;
        private decimal callaza_i_dCiastkaCard = 0;
        private bool callaza_i_paragonZrusenie = false;
        /// <summary>
        /// Starts true; forms change it through CALLAZA_p_ZatvorDodavku.
        /// </summary>
        private bool callaza_i_bUzavrietDodavku = true;
        /// <summary>
        /// Set from the kar column in CALLAZA_m_StartInitializeEasyPos, true only for Y.
        /// </summary>
        private bool callaza_i_bPouzivatKartu = false;
        /// <summary>
        /// True when running without the fiscal module. It is set by CALLAZA_m_AddOnSpecific when
        /// checks fail, by a privileged user's choice, and by failed steps of the module start.
        /// Each later step of CALLAZA_m_InitRP checks it again, and it also decides whether
        /// CALLAZA_m_PripomienkaDU runs at company change and shutdown.
        /// </summary>
        private bool callaza_i_bRezimBezFM;
        /// <summary>
        /// Whether the device runs in test mode. For eKasa it is copied from _bTest; for the 2010
        /// interface it is parsed from the device registry value TS. CALLAZA_m_HandleProdDB2010 and
        /// m_SetTest change it.
        /// </summary>
        private bool callaza_i_bTestRezim;
        #endregion

        /// <summary>
        /// Passes all paths and names to the base add-on, then runs the start-up chain in a fixed
        /// order. The chain covers resource info, security mode, logging, the business object, the
        /// company checks, the licence and demo flag, module and company data, the main form,
        /// events, messages, and finally the fiscal module start in CALLAZA_m_InitRP.
        /// </summary>
        public CALLAZA_AddOn(
                string callaza_a_sAddOnName,
                string callaza_a_sAddOnPrefix,
                string callaza_a_sConnectMode,
                string callaza_a_sApplicationStartUpPath,
                string callaza_a_sFormsDirectory,
                string callaza_a_sMenuDirectory,
                string callaza_a_sCodeListDirectory,
                string callaza_a_sHelpDirectory,
                string callaza_a_sMessagesDirectory,
                string callaza_a_sReportsDirectory,
                string callaza_a_sRptDirectory,
                string callaza_a_sSchemaDirectory,
                string callaza_a_sSqlSourceDirectory,
                string callaza_a_sImagesDirectory,
                string callaza_a_sTemplatesDirectory,
                string callaza_a_sPrefixNamespace2,
                string callaza_a_sAddOnCode,
                int callaza_a_iTablePrefix)
            : base
            (
                callaza_a_sAddOnName,
                callaza_a_sAddOnPrefix,
                callaza_a_sConnectMode,
                callaza_a_sApplicationStartUpPath,
                callaza_a_sFormsDirectory,
                callaza_a_sMenuDirectory,
                callaza_a_sCodeListDirectory,
                callaza_a_sHelpDirectory,
                callaza_a_sMessagesDirectory,
                callaza_a_sReportsDirectory,
                callaza_a_sRptDirectory,
                callaza_a_sSchemaDirectory,
                callaza_a_sSqlSourceDirectory,
                callaza_a_sImagesDirectory,
                callaza_a_sTemplatesDirectory,
                callaza_a_sPrefixNamespace2,
                callaza_a_sAddOnCode,
                callaza_a_iTablePrefix)
        {
            // Reads the add-on resource unencrypted. This matters because decryption goes through
            // CALLAZA_p_Bussiness, and that object is created only a few lines later.
            CALLAZA_m_GetAddOnInfo();
            // Passing true sets CALLAZA_p_Sec in any application mode, so later resource reads
            // that ask for decryption get it. It also opens the DEBUGDF log when that mode is
            // active.
            CALLAZA_m_SetSecurity(true);

            _bInOutDat = false; //toto nastavuje, datum vydaja doklady bude vzdy DNES. Terajsi informaticky system to povoluje.

            // Message logging starts disabled. The log file name is still prepared as the reports
            // directory plus the current date in yyyyMMdd form and a .LOG extension, giving one
            // file per day.
            CALLAZA_p_LogMsg = false;
            CALLAZA_p_LogMsgFile = CALLAZA_p_ReportsDirectoryPath + DateTime.Now.ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo) + ".LOG";
            CALLAZA_m_LogMsgWrite("S", callaza_i_sFormName, "Start Add-on (" + CALLAZA_p_SboApplication.Language.ToString()+")");

            base.CALLAZA_m_HandleUserForms(true);
            // Created before any call that uses CALLAZA_p_Bussiness; the following steps, from the
            // company checks to the fiscal module start, go through it.
            callaza_i_clsBussiness = new CALLAZA_Bussiness(this);
            // Must run before licence and module handling. It sets CALLAZA_p_AddOnAllOK and
            // CALLAZA_p_CompanyCLTestOK, which CALLAZA_m_AddOnSpecific and CALLAZA_m_InitRP test
            // to decide whether the fiscal module is started at all.
            CALLAZA_m_GeneralCompanyInfo0();
            // Enabling licence verification before CALLAZA_m_UseDemoSetting makes that call check
            // the licences and turn demo mode on when they fail.
            CALLAZA_p_VerifyLicence = true;
            CALLAZA_m_UseDemoSetting();
            CALLAZA_m_GeneralCompanyInfo();            
            // The main form is created before event registration and before CALLAZA_m_InitRP,
            // which may show message boxes and load the extended menu.
            CALLAZA_m_CreateForm("CALLAZA_SAPFORM", this);
            base.CALLAZA_m_RegistryEvents(true, true, true, true, false);
            CALLAZA_p_Bussiness.CALLAZA_m_ReadStandardMessages();
            // May end in Application.Exit when the fiscal module cannot be started. That call
            // returns and does not leave the constructor, so the adjustment below still runs.
            CALLAZA_m_InitRP();

            // Without the module and with no type set, type 2 is assumed so that code branching on
            // CALLAZA_p_TypFM has a value; CALLAZA_m_CompanyChanged repeats this step.
            if (callaza_i_bRezimBezFM && callaza_i_sTypFM == "")
            {
                callaza_i_sTypFM = "2";
            }
        }

        #region Properties

        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return callaza_i_clsBussiness; }
        }

        public string CALLAZA_p_CurrentFormName
        {
            get { return callaza_i_sCurrentFormName; }
            set { callaza_i_sCurrentFormName = value; }
        }
        /// <summary>
        /// Funckia, ktora vracia hodnotu o tom ci je povolene rozlisovanie priamych a nepriamych kurzov,
        /// True - samostatne priame aj nepriame kurzy
        /// False - rovnake hodnoty priamych aj nepriamych kurzov
        /// </summary>
        public bool CALLAZA_p_DirectRate
        {
            get { return callaza_i_bDirectRate; }
        }
        public string CALLAZA_p_LocalCurrency
        {
            get { return callaza_i_sLocalCurrency; }
        }
        public string CALLAZA_p_HomeCountry
        {
            get { return callaza_i_sHomeCountry; }
        }

        public bool p_EnableBranches
        {
            get { return _bEnableBranches; }
        }
        
        /// <summary>
        /// Null until CALLAZA_m_InitRP passes its checks; it is built from the last register
        /// number.
        /// </summary>
        public CALLAZA_HDInfoClass CALLAZA_p_HDInfoClass
        {
            get { return callaza_i_clsHDInfoClass; }
        }

        public string CALLAZA_p_FDPRGM
        {
            get { return callaza_i_sFDPRGM; }
        }
        #endregion

        #region EasyPos2010
        /// <summary>
        /// Null unless the 2010 interface object was created; m_GetTypeFM shows how the device
        /// version selects it.
        /// </summary>
        public IFiskalnyModul2010 CALLAZA_p_FiskalnyModul2010
        {
            get { return callaza_i_clsEasyPos2010; }
        }
        #endregion

        /// <summary>
        /// Null unless the eKasa interface object was created; CALLAZA_m_NastavGlobPokladnica reads
        /// device values through it when the eKasa flag is set.
        /// </summary>
        public IFiskalnyModuleKasa CALLAZA_p_FiskalnyModuleKasa
        {
            get { return callaza_i_clsEasyPoseKasa; }
        }


        public bool CALLAZA_p_RezimBezFM
        {
            get { return callaza_i_bRezimBezFM; }
        }
        public bool CALLAZA_p_TestRezim
        {
            get { return callaza_i_bTestRezim; }
        }
        /// <summary>
        /// Account codes read at start; forms may overwrite them through these setters for the rest
        /// of the session.
        /// </summary>
        public string CALLAZA_p_UctKonPO
        {
            get { return callaza_i_sUctKonPO; }
            set { callaza_i_sUctKonPO = value; }
        }

        public string CALLAZA_p_UctKonKA
        {
            get { return callaza_i_sUctKonKA; }
            set { callaza_i_sUctKonKA = value; }
        }

        public string CALLAZA_p_UctKonHV
        {
            get { return callaza_i_sUctKonHV; }
            set { callaza_i_sUctKonHV = value; }
        }

        public string CALLAZA_p_UctKonZA
        {
            get { return callaza_i_sUctKonZA; }
            set { callaza_i_sUctKonZA = value; }
        }

        public string CALLAZA_p_UctKonDP
        {
            get { return callaza_i_sUctKonDP; }
            set { callaza_i_sUctKonDP = value; }
        }

        public string CALLAZA_p_UctKonVV
        {
            get { return callaza_i_sUctKonVV; }
            set { callaza_i_sUctKonVV = value; }
        }

        /// <summary>
        /// Pri uzatvarani pokl. casti je potrebne vynechat overenie platnosti MP_KL zaznamu
        /// </summary>
        public bool CALLAZA_p_Vynimka
        {
            get { return _bVynimka; }
            set { _bVynimka = value; }
        }

        /// <summary>
        /// test rezim pre eKasu
        /// </summary>
        public bool CALLAZA_p_Test
        {
            get { return _bTest; }
            set { _bTest = value; }
        }
        
        /// <summary>
        /// Zadana hodnota, podla ktorej sa rozlisuje pata pre eKasu
        /// </summary>
        public string CALLAZA_p_Pata
        {
            get { return _sPataeKasa; }
            set { _sPataeKasa = value; }
        }      
        /// <summary>
        /// Zadana hodnota, podla ktorej sa rozlisuju specialne reg. v riadku dokladu
        /// </summary>
        public string CALLAZA_p_SpecReg
        {
            get { return _sSpecReg; }
            set { _sSpecReg = value; }
        }

        #region csSAPForm
        public bool CALLAZA_p_paragonZrusenie
        {
            get { return callaza_i_paragonZrusenie; }
            set { callaza_i_paragonZrusenie = value; }
        }

        /// <summary>
        /// The public setter lets forms change the type; an empty value after a start without the
        /// module is replaced by 2.
        /// </summary>
        public string CALLAZA_p_TypFM
        {
            get { return callaza_i_sTypFM; }
            set { callaza_i_sTypFM = value; }
        }

        public string CALLAZA_p_VerFM
        {
            get { return callaza_i_sVerFM; }
        }

        public bool CALLAZA_p_IsVerFM2016
        {
            get { return _bIsVerFM2016; }
            set { _bIsVerFM2016 = value; }
        }

        public bool CALLAZA_p_IsVerFMeKasa
        {
            get { return _bIsVerFMeKasa; }
            set { _bIsVerFMeKasa = value; }
        }
                
        public string CALLAZA_p_TypPrip
        {
            get { return callaza_i_sTypPrip; }
            set { callaza_i_sTypPrip = value; }
        }

        public string CALLAZA_p_PathToEasyComm
        {
            get { return callaza_i_sPathToEasyComm; }
            set { callaza_i_sPathToEasyComm = value; }
        }

        public int CALLAZA_p_TimeLoop
        {
            get { return callaza_i_iTimeLoop; }
            set { callaza_i_iTimeLoop = value; }
        }

        public int CALLAZA_p_AttemptNumber
        {
            get { return callaza_i_iAttemptNumber; }
            set { callaza_i_iAttemptNumber = value; }
        }

        public string CALLAZA_p_SerCislo
        {
            get { return callaza_i_sSerCislo; }
            set { callaza_i_sSerCislo = value; }
        }

        public string CALLAZA_p_FCisPokl
        {
            get { return callaza_i_sFCisPokl; }
            set { callaza_i_sFCisPokl = value; }
        }

        public string CALLAZA_p_LCisPokl
        {
            get { return callaza_i_sLCisPokl; }
            set { callaza_i_sLCisPokl = value; }
        }

        public int p_DefaultBranch
        {
            get { return _iDefaultBranch; }
            set { _iDefaultBranch = value; }
        }

        public string CALLAZA_p_cisDokFakt
        {
            get { return callaza_i_sCisDoFa; }
            set { callaza_i_sCisDoFa = value; }
        }

        public decimal CALLAZA_p_ciastkaCash
        {
            get { return callaza_i_dCiastkaCash; }
            set { callaza_i_dCiastkaCash = value; }
        }
        public decimal CALLAZA_p_ciastkaCashK
        {
            get { return callaza_i_dCiastkaCashK; }
            set { callaza_i_dCiastkaCashK = value; }
        }
        public decimal CALLAZA_p_KurzSKK_EUR
        {
            get { return callaza_i_dKurzSKK_EUR; }
            set { callaza_i_dKurzSKK_EUR = value; }
        }
        public decimal CALLAZA_p_ciastkaCard
        {
            get { return callaza_i_dCiastkaCard; }
            set { callaza_i_dCiastkaCard = value; }
        }
        public bool CALLAZA_p_ZatvorDodavku
        {
            get { return callaza_i_bUzavrietDodavku; }
            set { callaza_i_bUzavrietDodavku = value; }
        }

        public bool CALLAZA_p_PouziKartu
        {
            get { return callaza_i_bPouzivatKartu; }
            set { callaza_i_bPouzivatKartu = value; }
        }    
    #endregion        

        #region protected

        /// <summary>
        /// Creates the add-on's own menu class and stores it in CALLAZA_p_Menu. Later code checks
        /// that property for null before deleting the menu or loading the extended one.
        /// </summary>
        protected override CALLAZA_Menu CALLAZA_m_LoaderCallazaMenu(string callaza_a_sMenuName)
        {
            CALLAZA_p_Menu = new CALLAZA_SAPMENU(this, callaza_a_sMenuName);
            return CALLAZA_p_Menu;
        }

        /// <summary>
        /// Switches the add-on to a newly selected company. The old menu is removed first. When the
        /// previous company had passed all checks, the fields that tie the session to a register
        /// and device are cleared so CALLAZA_m_InitRP reads them afresh. It then disconnects, tests
        /// the new connection and repeats the constructor's check sequence, adding
        /// CALLAZA_m_GetAddOnSettings before CALLAZA_m_GeneralCompanyInfo.
        /// </summary>
        protected override void CALLAZA_m_CompanyChanged()
        {
            try
            {
                base.CALLAZA_m_DeleteMenu();
                bool bSendEmail = false;
                if (CALLAZA_p_AddOnAllOK)
                {
                    // Decided before the reset below, because the reset clears the mode flag this
                    // depends on. CALLAZA_m_PripomienkaDU runs only if the old company passed all
                    // checks and used the fiscal module.
                    if (!callaza_i_bRezimBezFM)
                    {
                        bSendEmail = true;
                    }
                    // These fields are cleared only when the old company passed all checks;
                    // otherwise they keep their earlier values into the new company's start.
                    callaza_i_sTypPrip = "";
                    callaza_i_sClientName = "";
                    callaza_i_bClientName = true;
                    callaza_i_sTypFM = "";
                    callaza_i_sPathToEasyComm = "";
                    callaza_i_iTimeLoop = 0;
                    callaza_i_iAttemptNumber = 0;
                    callaza_i_sSerCislo = "";
                    callaza_i_sFCisPokl = "";
                    callaza_i_sLCisPokl = "";
                    _iDefaultBranch = -1;
                    callaza_i_bRezimBezFM = false;
                    callaza_i_bTestRezim = false;
                }
                if (bSendEmail)
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_PripomienkaDU(true, "", "");
                }
                base.CALLAZA_m_LogMsgWrite("S", callaza_i_sFormName, "CompanyChanged (old)");                 
                base.CALLAZA_m_CompanyDisconnect();
                // The new company's connection is tested right after the old one is closed, before
                // any check below reads from it.
                base.CALLAZA_m_CompanyTestConnectivity();
                base.CALLAZA_m_LogMsgWrite("S", callaza_i_sFormName, "CompanyChanged (new)"); 
                base.CALLAZA_m_HandleVseobecneNastavenia();
                CALLAZA_m_GeneralCompanyInfo0();
                CALLAZA_p_VerifyLicence = true;
                CALLAZA_m_UseDemoSetting();
                CALLAZA_p_Bussiness.CALLAZA_m_GetAddOnSettings();
                CALLAZA_m_GeneralCompanyInfo();                
                CALLAZA_m_InitRP();

                if (callaza_i_bRezimBezFM && callaza_i_sTypFM == "")
                {
                    callaza_i_sTypFM = "2";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Called when the client application's server goes away. It runs CALLAZA_m_PripomienkaDU
        /// when the fiscal module was in use, logs, disconnects, closes the DEBUGDF log if it was
        /// opened, and ends the Windows Forms message loop. CALLAZA_m_ShutDown below runs the same
        /// steps.
        /// </summary>
        protected override void CALLAZA_m_ServerTerminition()
        {
            if (!callaza_i_bRezimBezFM)
            {
                CALLAZA_p_Bussiness.CALLAZA_m_PripomienkaDU(true, "", "");
            }
            base.CALLAZA_m_LogMsgWrite("S", callaza_i_sFormName, "Stop Add-on (ServerTerminition)");
            base.CALLAZA_m_CompanyDisconnect();
            // The stream exists only in DEBUGDF mode, where CALLAZA_m_SetSecurity opened it.
            if(CALLAZA_p_LogDEBUGDF != null)
            {
                CALLAZA_p_LogDEBUGDF.WriteLine(DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + "\t" + "Stop Add-on" .PadRight(16) + "\t" + "".PadRight(20, '-'));
                CALLAZA_p_LogDEBUGDF.Close();
            }
            Application.Exit();
        }

        protected override void CALLAZA_m_ShutDown()
        {
            if (!callaza_i_bRezimBezFM)
            {
                CALLAZA_p_Bussiness.CALLAZA_m_PripomienkaDU(true, "", "");
            }
            base.CALLAZA_m_LogMsgWrite("S", callaza_i_sFormName, "Stop Add-on (ShutDown)");
            base.CALLAZA_m_CompanyDisconnect();
            if(CALLAZA_p_LogDEBUGDF != null)
            {
                CALLAZA_p_LogDEBUGDF.WriteLine(DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + "\t" + "Stop Add-on" .PadRight(16) + "\t" + "".PadRight(20, '-'));
                CALLAZA_p_LogDEBUGDF.Close();
            }
            Application.Exit();
        }

        /// <summary>
        /// After the base class switches language, the menu and standard messages are reloaded so
        /// their texts follow the new language.
        /// </summary>
        protected override void CALLAZA_m_LanguageChanged()
        {
            base.CALLAZA_m_LanguageChanged();
            base.CALLAZA_m_LogMsgWrite("S", callaza_i_sFormName, "LanguageChanged (" + CALLAZA_p_SboApplication.Language.ToString()+")");
            CALLAZA_p_Menu.CALLAZA_m_LoadCallazaMenu();
            CALLAZA_p_Bussiness.CALLAZA_m_ReadStandardMessages();
        }
        #endregion

        #region private

        /// <summary>
        /// Sets the application mode and security flag at start. A start-up path containing a DEBUG
        /// folder, compared in upper case, forces DEBUG mode, which then rules out DEBUGDF. Only
        /// DEBUGDF opens an appending log file in the reports directory and writes a start marker.
        /// </summary>
        private void CALLAZA_m_SetSecurity(bool callaza_a_bSecurity)
        {
            if (CALLAZA_p_AddOnStartUpPath.ToUpper().IndexOf("\\DEBUG\\") > -1)
            {
                CALLAZA_p_ApplicationMode = "DEBUG";
            }
            if (CALLAZA_p_ApplicationMode == "DEBUGDF")
            {
                CALLAZA_p_LogDEBUGDF = new System.IO.StreamWriter(CALLAZA_p_ReportsDirectoryPath + "DEBUGDF.LOG", true);
                CALLAZA_p_LogDEBUGDF.WriteLine(DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) + "\t" + "Start Add-on" .PadRight(16) + "\t" + "".PadRight(20, '='));
                CALLAZA_p_LogDEBUGDF.Flush();
            }
            // With the true argument passed from the constructor, CALLAZA_p_Sec becomes true in
            // any mode; RELEASE mode alone would do the same with false.
            if ((callaza_a_bSecurity) || (CALLAZA_p_ApplicationMode == "RELEASE"))
            {
                CALLAZA_p_Sec = true;
            }
        }

        /// <summary>
        /// Loads an embedded XML resource into a DataSet. The manifest name is the namespace of the
        /// entry point's declaring type, a dot and the resource name, so namespace N and
        /// Resources.CALLAZA_Modul.xml give N.Resources.CALLAZA_Modul.xml. A missing resource
        /// returns null, which every caller checks. Decryption happens only when both the argument
        /// and CALLAZA_p_Sec are true; otherwise the stream is read as plain XML.
        /// </summary>
        private DataSet CALLAZA_m_GetResourceDataset(string callaza_a_sResourceName, bool callaza_a_bCrypted)
        {
            string callaza_loc_sResourceFileName = string.Empty;
            DataSet callaza_loc_clsDS = null;
            Stream callaza_loc_clsStreamCrypted = null;
            try
            {
                Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                callaza_loc_sResourceFileName = thisExe.EntryPoint.DeclaringType.Namespace + "." + callaza_a_sResourceName;
                callaza_loc_clsStreamCrypted = thisExe.GetManifestResourceStream(callaza_loc_sResourceFileName);
                if (callaza_loc_clsStreamCrypted != null)
                {
                    if ((callaza_a_bCrypted) && (CALLAZA_p_Sec))
                    {
                        // The whole decrypted text is held in a string, so the stream can be
                        // closed before the XML is parsed from a StringReader.
                        string callaza_loc_sDataCrypted = CALLAZA_p_Bussiness.CALLAZA_p_GlobalCrypting.CALLAZA_m_DecryptDataG("A", callaza_loc_clsStreamCrypted);
                        callaza_loc_clsStreamCrypted.Close();
                        StringReader callaza_loc_clsSR = new StringReader(callaza_loc_sDataCrypted);
                        callaza_loc_clsDS = new DataSet();
                        callaza_loc_clsDS.ReadXml(callaza_loc_clsSR, XmlReadMode.Auto);
                        callaza_loc_clsSR.Close();
                    }
                    else
                    {
                        callaza_loc_clsDS = new DataSet();
                        callaza_loc_clsDS.ReadXml(callaza_loc_clsStreamCrypted, XmlReadMode.Auto);
                        callaza_loc_clsStreamCrypted.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
            return callaza_loc_clsDS;
        }

        /// <summary>
        /// Copies the owner, the add-on version, the expected company, stored-procedure and
        /// user-object file versions, and the resource language code from the first row of the
        /// Addon table. A missing resource leaves these properties unchanged; a missing table or
        /// row throws.
        /// </summary>
        private void CALLAZA_m_GetAddOnInfo()
        {
            try
            {
                DataSet callaza_loc_clsDSData = CALLAZA_m_GetResourceDataset(callaza_i_sResourceAddOn, false);
                if (callaza_loc_clsDSData != null)
                {
                    CALLAZA_p_AddOnOwner = callaza_loc_clsDSData.Tables["Addon"].Rows[0]["owner"].ToString();
                    CALLAZA_p_AddOnVersion = callaza_loc_clsDSData.Tables["Addon"].Rows[0]["addonversion"].ToString();
                    CALLAZA_p_CompanyFileVersion = callaza_loc_clsDSData.Tables["Addon"].Rows[0]["cmpversion"].ToString();
                    CALLAZA_p_CompanySPFileVersion = callaza_loc_clsDSData.Tables["Addon"].Rows[0]["spversion"].ToString();
                    CALLAZA_p_CompanyOBFileVersion = callaza_loc_clsDSData.Tables["Addon"].Rows[0]["obversion"].ToString();
                    callaza_i_sAddOnLngSpec = callaza_loc_clsDSData.Tables["Addon"].Rows[0]["lngspec"].ToString();
                    callaza_loc_clsDSData.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Finds which version-table layout the database holds and whether the stored add-on
        /// version differs from the resource version. The flags start pessimistic: nothing exists
        /// and the version counts as changed, so a database without either table fails the overall
        /// check. Each layout is tested first by counting its expected user fields in the OUTB and
        /// CUFD system tables, then by reading the row with the highest U_CALLAZA_VER.
        /// </summary>
        private void CALLAZA_m_GetDBInfo()
        {
            callaza_i_bExist2004 = false;
            callaza_i_bExist2007 = false;
            callaza_i_bAddOnLngSpec = false;
            CALLAZA_p_AddonVersionChanged = true;

            try
            {
                callaza_i_sAddOnVersionTable = this.CALLAZA_p_PrefixNamespace + "VER";
                CALLAZA_DataSupply callaza_loc_clsDTQ;

                string callaza_loc_sSQLQuery = "SELECT COUNT(CUFD.AliasID) AS pocet "
                                            + "FROM OUTB "
                                            + "LEFT JOIN CUFD ON '@'+OUTB.TableName=CUFD.TableID "
                                            + "WHERE OUTB.TableName='" + callaza_i_sAddOnVersionTable + "' "
                                            + "AND CUFD.TableID='@" + callaza_i_sAddOnVersionTable + "' "
                                            + "AND CUFD.AliasID IN ('CALLAZA_VRAD','CALLAZA_VRDB','CALLAZA_VSP','CALLAZA_VOB','CALLAZA_LNGM')";
                // The count comes back as text, so the five listed fields of the newer layout are
                // confirmed by comparing with the string 5. Any missing field sends the method to
                // the older layout.
                callaza_loc_clsDTQ = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_loc_sSQLQuery);

                string callaza_loc_sVR;
                if ((callaza_loc_clsDTQ.CALLAZA_p_Rows.Count == 1) && (callaza_loc_clsDTQ.CALLAZA_p_Rows[0].CALLAZA_p_Columns["pocet"].CALLAZA_p_Value == "5"))
                {
                    // Reads the newest row for this add-on code only, since the newer table can
                    // hold rows for several add-ons.
                    callaza_loc_sSQLQuery = "SELECT U_CALLAZA_LNGM AS ln,U_CALLAZA_VRAD AS ad FROM [@" + callaza_i_sAddOnVersionTable + "] "
                                         + "WHERE U_CALLAZA_VER=(SELECT MAX(U_CALLAZA_VER) FROM [@" + callaza_i_sAddOnVersionTable + "] WHERE U_CALLAZA_ACOD='" + CALLAZA_p_AddOnCode + "')";
                    callaza_loc_clsDTQ = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_loc_sSQLQuery);
                    if (callaza_loc_clsDTQ.CALLAZA_p_Rows.Count > 0)
                    {
                        callaza_i_bExist2007 = true;
                        callaza_i_sAddOnLngSpecEx = callaza_loc_clsDTQ.CALLAZA_p_Rows[0].CALLAZA_p_Columns["ln"].CALLAZA_p_Value;
                        callaza_i_bAddOnLngSpec = callaza_i_sAddOnLngSpecEx == "" ? false : true;
                        callaza_loc_sVR = callaza_loc_clsDTQ.CALLAZA_p_Rows[0].CALLAZA_p_Columns["ad"].CALLAZA_p_Value;
                        // Any difference from the resource version, even in formatting, counts as
                        // a change and keeps CALLAZA_p_AddOnAllOK false.
                        CALLAZA_p_AddonVersionChanged = callaza_loc_sVR != CALLAZA_p_AddOnVersion;
                    }
                }

                if (!callaza_i_bExist2007)
                {
                    // In the older layout, the table name also carries the add-on prefix, and only
                    // the two version fields are required.
                    callaza_i_sAddOnVersionTable = this.CALLAZA_p_PrefixNamespace + this.CALLAZA_p_AddOnPrefix + "VER";

                    callaza_loc_sSQLQuery = "SELECT COUNT(CUFD.AliasID) AS pocet "
                                            + "FROM OUTB "
                                            + "LEFT JOIN CUFD ON '@'+OUTB.TableName=CUFD.TableID "
                                            + "WHERE OUTB.TableName='" + callaza_i_sAddOnVersionTable + "' "
                                            + "AND CUFD.TableID='@" + callaza_i_sAddOnVersionTable + "' "
                                            + "AND CUFD.AliasID IN ('CALLAZA_VRAD','CALLAZA_VRDB')";
                    callaza_loc_clsDTQ = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_loc_sSQLQuery);

                    if ((callaza_loc_clsDTQ.CALLAZA_p_Rows.Count == 1) && (callaza_loc_clsDTQ.CALLAZA_p_Rows[0].CALLAZA_p_Columns["pocet"].CALLAZA_p_Value == "2"))
                    {
                        // The language field is optional in the older layout. When it is absent
                        // but the table has any user fields, the table still counts as found, with
                        // no language code.
                        callaza_loc_sSQLQuery = "SELECT COUNT(*) AS pocet FROM CUFD WHERE TableID='@" + callaza_i_sAddOnVersionTable + "' AND AliasID='" + CALLAZA_p_PrefixNamespace + "LNGM'";
                        callaza_loc_clsDTQ = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_loc_sSQLQuery);
                        if ((callaza_loc_clsDTQ.CALLAZA_p_Rows.Count == 1) && (callaza_loc_clsDTQ.CALLAZA_p_Rows[0].CALLAZA_p_Columns["pocet"].CALLAZA_p_Value != "0"))
                        {
                            callaza_loc_sSQLQuery = "SELECT U_CALLAZA_LNGM AS ln FROM [@" + callaza_i_sAddOnVersionTable + "] "
                                                + "WHERE U_CALLAZA_VER=(SELECT MAX(U_CALLAZA_VER) FROM [@" + callaza_i_sAddOnVersionTable + "])";
                            callaza_loc_clsDTQ = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_loc_sSQLQuery);
                            if (callaza_loc_clsDTQ.CALLAZA_p_Rows.Count > 0)
                            {
                                callaza_i_bExist2004 = true;
                                callaza_i_sAddOnLngSpecEx = callaza_loc_clsDTQ.CALLAZA_p_Rows[0].CALLAZA_p_Columns["ln"].CALLAZA_p_Value;
                                callaza_i_bAddOnLngSpec = callaza_i_sAddOnLngSpecEx == "" ? false : true;
                            }
                        }
                        else
                        {
                            callaza_loc_sSQLQuery = "SELECT COUNT(*) AS pocet FROM CUFD WHERE TableID='@" + callaza_i_sAddOnVersionTable + "'";
                            callaza_loc_clsDTQ = CALLAZA_p_Bussiness.CALLAZA_m_GetDataSupply(callaza_loc_sSQLQuery);
                            if ((callaza_loc_clsDTQ.CALLAZA_p_Rows.Count == 1) && (callaza_loc_clsDTQ.CALLAZA_p_Rows[0].CALLAZA_p_Columns["pocet"].CALLAZA_p_Value != "0"))
                            {
                                callaza_i_bExist2004 = true;
                                callaza_i_bAddOnLngSpec = false;
                            }
                        }

                        // The version comparison for the older layout reads the newest row without
                        // an add-on code filter.
                        if (callaza_i_bExist2004)
                        {
                            callaza_loc_sSQLQuery = "SELECT U_CALLAZA_VRAD AS ad FROM [@" + callaza_i_sAddOnVersionTable + "] "
                                                 + "WHERE U_CALLAZA_VER=(SELECT MAX(U_CALLAZA_VER) FROM [@" + callaza_i_sAddOnVersionTable + "])";
                            callaza_loc_sVR = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sSQLQuery);
                            CALLAZA_p_AddonVersionChanged = callaza_loc_sVR != CALLAZA_p_AddOnVersion;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Chooses the language code for code lists, in this order: database value, resource value,
        /// current message language. It then looks for the clversion row with that code in the
        /// add-on resource and stores its version as the reference. With an empty database value
        /// and resource code SK, the row whose lngspec is SK supplies the version; with no matching
        /// row or table the reference stays empty.
        /// </summary>
        private void CALLAZA_m_GetCLInfo()
        {
            try
            {
                CALLAZA_p_LngSpecCL = "";
                if (callaza_i_sAddOnLngSpecEx != "")
                {
                    CALLAZA_p_LngSpecCL = callaza_i_sAddOnLngSpecEx;
                }
                else if (callaza_i_sAddOnLngSpec != "")
                {
                    CALLAZA_p_LngSpecCL = callaza_i_sAddOnLngSpec;
                }
                else
                {
                    CALLAZA_p_LngSpecCL = CALLAZA_Lang.CALLAZA_p_MessagesLng;
                }

                CALLAZA_p_CompanyCLVersionRef = "";
                DataSet callaza_loc_clsDSData = CALLAZA_m_GetResourceDataset(callaza_i_sResourceAddOn, false);
                if (callaza_loc_clsDSData != null)
                {
                    if (callaza_loc_clsDSData.Tables.Contains("clversion"))
                    {
                        foreach (DataRow callaza_loc_clsrow in callaza_loc_clsDSData.Tables["clversion"].Rows)
                        {
                            if (callaza_loc_clsrow["lngspec"].ToString() == CALLAZA_p_LngSpecCL)
                            {
                                CALLAZA_p_CompanyCLVersionRef = callaza_loc_clsrow["version"].ToString();
                                break;
                            }
                        }
                    }
                    callaza_loc_clsDSData.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns true when no language code is stored in the database. Otherwise the LNGM field
        /// must exist on some user table. If the resource also has a code, CALLAZA_m_TestLngSpec
        /// must confirm it; if the resource has none, the check passes. A stored code with no LNGM
        /// field anywhere gives false with an empty message.
        /// </summary>
        private bool CALLAZA_m_VerifyLngSpec(out string callaza_a_sErrorMessage)
        {
            bool callaza_loc_bLngSpecTest = false;
            CALLAZA_DataSupply callaza_loc_clsDTS = null;
            callaza_a_sErrorMessage = string.Empty;
            try
            {
                if (callaza_i_bAddOnLngSpec)
                {
                    string callaza_loc_sSelect = "SELECT TableID,AliasID FROM CUFD WHERE AliasID='CALLAZA_LNGM'";
                    callaza_loc_clsDTS = new CALLAZA_DataSupply(CALLAZA_p_SboCompany, callaza_loc_sSelect);
                    if (callaza_loc_clsDTS.CALLAZA_p_Rows.Count > 0)
                    {
                        if (!callaza_i_sAddOnLngSpec.Equals(string.Empty))
                        {
                            if (CALLAZA_m_TestLngSpec(callaza_i_sAddOnLngSpec, out callaza_a_sErrorMessage))
                            {
                                callaza_loc_bLngSpecTest = true;
                            }
                        }
                        else
                        {
                            callaza_loc_bLngSpecTest = true;
                        }
                    }
                }
                else
                {
                    callaza_loc_bLngSpecTest = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (callaza_loc_clsDTS != null)
                {
                    callaza_loc_clsDTS.Dispose();
                    callaza_loc_clsDTS = null;
                }
            }
            return callaza_loc_bLngSpecTest;
        }

        /// <summary>
        /// Reads the stored language code from the newest version row, using the query of the
        /// layout found. It compares that code with the argument after mapping SVK to SK and CZE to
        /// CZ, so a stored SVK matches SK. On mismatch the message text gets the stored code and an
        /// exclamation mark appended.
        /// </summary>
        private bool CALLAZA_m_TestLngSpec(string callaza_a_sAddOnLngSpec, out string callaza_a_sErrorMessage)
        {
            bool callaza_loc_bVerOK = false;
            CALLAZA_DataSupply callaza_loc_clsDTS = null;
            callaza_a_sErrorMessage = string.Empty;
            try
            {
                string callaza_loc_sSelect = "";

                if (callaza_i_bExist2007)
                {
                    callaza_loc_sSelect = "SELECT U_CALLAZA_LNGM AS ln FROM [@" + callaza_i_sAddOnVersionTable + "] WHERE U_CALLAZA_VER=(SELECT MAX(U_CALLAZA_VER) FROM [@" + callaza_i_sAddOnVersionTable + "] WHERE U_CALLAZA_ACOD='" + this.CALLAZA_p_AddOnCode + "')";
                }
                else if (callaza_i_bExist2004)
                {
                    callaza_loc_sSelect = "SELECT U_CALLAZA_LNGM AS ln FROM [@" + callaza_i_sAddOnVersionTable + "] WHERE U_CALLAZA_VER=(SELECT MAX(U_CALLAZA_VER) FROM [@" + callaza_i_sAddOnVersionTable + "])";
                }                

                callaza_loc_clsDTS = new CALLAZA_DataSupply(CALLAZA_p_SboCompany, callaza_loc_sSelect);
                if (callaza_loc_clsDTS != null)
                {
                    if (callaza_loc_clsDTS.CALLAZA_p_Rows.Count > 0)
                    {
                        string callaza_loc_sLngM = callaza_loc_clsDTS.CALLAZA_p_Rows[0].CALLAZA_p_Columns["ln"].CALLAZA_p_Value;

                        switch (callaza_loc_sLngM)
                        {
                            case "SVK":
                                callaza_loc_sLngM = "SK"; //1092s
                                break;
                            case "CZE":
                                callaza_loc_sLngM = "CZ";
                                break;
                        } //1092e

                        if (callaza_loc_sLngM == callaza_a_sAddOnLngSpec)
                        {
                            callaza_loc_bVerOK = true;
                        }
                        else
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_TestLngSpec_01");
                            callaza_a_sErrorMessage = callaza_i_sErrMsg + callaza_loc_sLngM + " !";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (callaza_loc_clsDTS != null)
                {
                    callaza_loc_clsDTS.Dispose();
                }
            }

            return callaza_loc_bVerOK;
        }

        /// <summary>
        /// Compares the admin setting with the enum member's name tYES, so the setting must read
        /// exactly that text for direct and indirect rates to be kept apart.
        /// </summary>
        private void CALLAZA_m_DirectIndirectRate()
        {
            string callaza_loc_sValue = "";
            CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("DirectIndirectRate", ref callaza_loc_sValue);
            callaza_i_bDirectRate = callaza_loc_sValue == SAPbobsCOM.BoYesNoEnum.tYES.ToString();
        }

        /// <summary>
        /// Runs the database checks and combines them into CALLAZA_p_AddOnAllOK.
        /// CALLAZA_m_GetDBInfo must come first, because every test below uses the version-changed
        /// flag, table name and layout flags it sets. When the version is unchanged the company
        /// structure test is skipped and counted as passed; a missing company resource leaves it
        /// failed.
        /// </summary>
        private void CALLAZA_m_GeneralCompanyInfo0()
        {
            CALLAZA_m_GetDBInfo();
            CALLAZA_p_CompanyTestOK = false;
            DataSet callaza_loc_clsDSData = CALLAZA_m_GetResourceDataset(callaza_i_sResourceCompany, false);
            if (callaza_loc_clsDSData != null)
            {
                if (!CALLAZA_p_AddonVersionChanged)
                {
                    CALLAZA_p_CompanyTestOK = true;
                }
                else
                {
                    CALLAZA_p_CompanyTestOK = CALLAZA_m_TestCompany(callaza_loc_clsDSData);
                }
                callaza_loc_clsDSData.Dispose();
            }
            string callaza_loc_sErrorMessage = "";
            // The language, stored-procedure and user-object results all enter the overall flag.
            // The code-list result stays separate and is tested on its own by
            // CALLAZA_m_AddOnSpecific and CALLAZA_m_InitRP.
            CALLAZA_p_LngSpecTestOK = CALLAZA_m_VerifyLngSpec(out callaza_loc_sErrorMessage);
            CALLAZA_p_LngSpecTestError = callaza_loc_sErrorMessage;
            CALLAZA_m_GetCLInfo();
            CALLAZA_p_CompanySPTestOK = CALLAZA_m_TestStoredProcedures(CALLAZA_p_CompanySPFileVersion, callaza_i_sAddOnVersionTable, callaza_i_bExist2007, callaza_i_bExist2004);
            CALLAZA_p_CompanyOBTestOK = CALLAZA_m_TestUserObjects(CALLAZA_p_CompanyOBFileVersion, callaza_i_sAddOnVersionTable, callaza_i_bExist2007, callaza_i_bExist2004);
            CALLAZA_p_CompanyCLTestOK = CALLAZA_m_TestCodeList(CALLAZA_p_CompanyCLVersionRef, callaza_i_sAddOnVersionTable, callaza_i_bExist2007, callaza_i_bExist2004);
            // A changed add-on version keeps the overall flag false even when every test passes,
            // so the fiscal module is not started while the stored version differs from the
            // resource version.
            CALLAZA_p_AddOnAllOK = (CALLAZA_p_CompanyTestOK && CALLAZA_p_CompanySPTestOK && CALLAZA_p_CompanyOBTestOK && CALLAZA_p_LngSpecTestOK && !CALLAZA_p_AddonVersionChanged);

            if ((!CALLAZA_p_AddOnAllOK) && (CALLAZA_p_CompanyTestOK) && (callaza_i_bCompanyForceGen))
            {
                CALLAZA_p_CompanyTestOK = false;
            }
        }

        /// <summary>
        /// Funkcia, ktora zisti informacie ohladom aktualnej spolocnosti a ostatne informacie..kurzy, nastavenia, alternatívne záznamy, a pod.
        /// </summary>
        private void CALLAZA_m_GeneralCompanyInfo()
        {
            #region Cast condition //dot008            
            // Builds the module tables from the decrypted module resource, using only rows for the
            // current message language, in id order. Module keys are the code, with values in the
            // form free;demo;description. Submodule keys are code;subcode, or the code plus a bare
            // semicolon when a module has no submodules. In that case the value has an empty
            // description: module A with free 1 and demo 0 gives key A; and value 1;0;.
            // Hashtable.Add throws on a repeated key, so duplicate codes for one language make
            // this method throw.
            Hashtable callaza_loc_clsHTModuls = new Hashtable();
            Hashtable callaza_loc_clsHTSubModuls = new Hashtable();
            DataSet callaza_loc_clsDSData = CALLAZA_m_GetResourceDataset(callaza_i_sResourceModul, true);
            if (callaza_loc_clsDSData != null)
            {
                if (callaza_loc_clsDSData.Tables.Contains("modul"))
                {
                    foreach (DataRow callaza_loc_clsrow in callaza_loc_clsDSData.Tables["modul"].Select("lng='" + CALLAZA_Lang.CALLAZA_p_MessagesLng + "'", "id"))
                    {
                        callaza_loc_clsHTModuls.Add(callaza_loc_clsrow["code"].ToString(), callaza_loc_clsrow["free"].ToString() + ";" + callaza_loc_clsrow["demo"].ToString() + ";" + callaza_loc_clsrow["description"].ToString());
                        if (callaza_loc_clsDSData.Tables.Contains("submodul"))
                        {
                            DataRow[] callaza_loc_clsrows = callaza_loc_clsDSData.Tables["submodul"].Select("code='" + callaza_loc_clsrow["code"].ToString() + "' AND lng='" + CALLAZA_Lang.CALLAZA_p_MessagesLng + "'", "id");
                            if (callaza_loc_clsrows.Length != 0)
                            {
                                foreach (DataRow callaza_loc_clsrow2 in callaza_loc_clsrows)
                                {
                                    callaza_loc_clsHTSubModuls.Add(callaza_loc_clsrow2["code"].ToString() + ";" + callaza_loc_clsrow2["subcode"].ToString(), callaza_loc_clsrow2["free"].ToString() + ";" + callaza_loc_clsrow2["demo"].ToString() + ";" + callaza_loc_clsrow2["description"].ToString());
                                }
                            }
                            else
                            {
                                callaza_loc_clsHTSubModuls.Add(callaza_loc_clsrow["code"].ToString() + ";", callaza_loc_clsrow["free"].ToString() + ";" + callaza_loc_clsrow["demo"].ToString() + ";");
                            }
                        }
                        else
                        {
                            callaza_loc_clsHTSubModuls.Add(callaza_loc_clsrow["code"].ToString() + ";", callaza_loc_clsrow["free"].ToString() + ";" + callaza_loc_clsrow["demo"].ToString() + ";");
                        }
                    }
                }
                callaza_loc_clsDSData.Dispose();
            }
            // Assigned even when the resource is missing, which leaves empty tables.
            CALLAZA_p_Moduls = callaza_loc_clsHTModuls;
            CALLAZA_p_SubModuls = callaza_loc_clsHTSubModuls;
            #endregion //dot008

            #region Cast bussiness
            // Company rates and settings come before the menu refresh, because
            // CALLAZA_m_AddOnSpecific can switch to running without the module.
            CALLAZA_m_DirectIndirectRate();
            CALLAZA_m_AddOnSpecific();
            CALLAZA_m_RefreshMenu(); //dot028
            #endregion //dot008
        }

        /// <summary>
        /// Demo mode is off when licence verification is disabled or the licences verify, and on
        /// otherwise. The short-circuit skips CALLAZA_m_VerifyLicences when verification is off.
        /// </summary>
        public override void CALLAZA_m_UseDemoSetting()
        {
            if (!CALLAZA_p_VerifyLicence || CALLAZA_m_VerifyLicences())
            {
                CALLAZA_DEMO.CALLAZA_p_UseDemo = false;
            }
            else
            {
                CALLAZA_DEMO.CALLAZA_p_UseDemo = true;
            }
        }

        public override void CALLAZA_m_UseDemoSettingT()
        {
            // Demo mode follows the verification flag directly: on only while verification is
            // enabled.
            CALLAZA_DEMO.CALLAZA_p_UseDemo = CALLAZA_p_VerifyLicence;
        }

        public override void CALLAZA_m_UseDemoSettingF()
        {
            CALLAZA_DEMO.CALLAZA_p_UseDemo = false;
        }

        /// <summary>
        /// Records the form name as current before clicking, so handlers triggered by the click see
        /// it; exceptions from the click are rethrown.
        /// </summary>
        public void CALLAZA_m_SetFormFocus(string callaza_a_sFormName, CALLAZA_Item callaza_a_clsItem)
        {
            CALLAZA_p_CurrentFormName = callaza_a_sFormName;
            try
            {
                callaza_a_clsItem.CALLAZA_p_SboItem.Click(BoCellClickType.ct_Regular);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// Creates the form object for a form name, compared in upper case, and stores it in
        /// CALLAZA_p_Form before returning it. A name not in the list leaves CALLAZA_p_Form as it
        /// was, so the previously created form object is returned.
        /// </summary>
        protected override CALLAZA.Base.Form.CALLAZA_Form CALLAZA_m_LoaderCallazaForms(string callaza_a_sFormName, object callaza_a_ParentObject)
        {
            try
            {
                switch (callaza_a_sFormName.ToUpper())
                {
                    case "CALLAZA_SAPFORM":
                        CALLAZA_p_Form = new CALLAZA_SAPFORM(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    
                    case "CALLAZA_FDPRGM0":
                        CALLAZA_p_Form = new CALLAZA_FDPRGM0(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FVPRG":
                        CALLAZA_p_Form = new CALLAZA_FVPRG(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FZPRG":
                        CALLAZA_p_Form = new CALLAZA_FZPRG(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDPRG":
                        CALLAZA_p_Form = new CALLAZA_FDPRG(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDRIA":
                        CALLAZA_p_Form = new CALLAZA_FDRIA(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDDUM":
                        CALLAZA_p_Form = new CALLAZA_FDDUM(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FVDU":
                        CALLAZA_p_Form = new CALLAZA_FVDU(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FZDU":
                        CALLAZA_p_Form = new CALLAZA_FZDU(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDDU":
                        CALLAZA_p_Form = new CALLAZA_FDDU(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDMUM":
                        CALLAZA_p_Form = new CALLAZA_FDMUM(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FVMU":
                        CALLAZA_p_Form = new CALLAZA_FVMU(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FZMU":
                        CALLAZA_p_Form = new CALLAZA_FZMU(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDMU":
                        CALLAZA_p_Form = new CALLAZA_FDMU(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDKOR":
                        CALLAZA_p_Form = new CALLAZA_FDKOR(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FVKP":
                        CALLAZA_p_Form = new CALLAZA_FVKP(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDSPR":
                        CALLAZA_p_Form = new CALLAZA_FDSPR(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FVSERVIS":
                        CALLAZA_p_Form = new CALLAZA_FVSERVIS(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDREGPO":
                        CALLAZA_p_Form = new CALLAZA_FDREGPO(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDDEI":
                        CALLAZA_p_Form = new CALLAZA_FDDEI(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDSTAV":
                        CALLAZA_p_Form = new CALLAZA_FDSTAV(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FVZD":
                        CALLAZA_p_Form = new CALLAZA_FVZD(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDVV":
                        CALLAZA_p_Form = new CALLAZA_FDVV(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDGET":
                        CALLAZA_p_Form = new CALLAZA_FDGET(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDBLK":
                        CALLAZA_p_Form = new CALLAZA_FDBLK(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDCIS":
                        CALLAZA_p_Form = new CALLAZA_FDCIS(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FZCIS":
                        CALLAZA_p_Form = new CALLAZA_FZCIS(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDNAS":
                        CALLAZA_p_Form = new CALLAZA_FDNAS(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDNASX":
                        CALLAZA_p_Form = new CALLAZA_FDNASX(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDIC":
                        CALLAZA_p_Form = new CALLAZA_FDIC(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDLIC":
                        CALLAZA_p_Form = new CALLAZA_FDLIC(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDLICR":
                        CALLAZA_p_Form = new CALLAZA_FDLICR(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDLICP":
                        CALLAZA_p_Form = new CALLAZA_FDLICP(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                    case "CALLAZA_FDLICM":
                        CALLAZA_p_Form = new CALLAZA_FDLICM(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;

                    case "CALLAZA_DBGENER":
                        CALLAZA_p_Form = new CALLAZA_DBGENER(this, callaza_a_sFormName, callaza_a_ParentObject);
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return CALLAZA_p_Form;
        }

        #region protected

        protected override string CALLAZA_m_AssignSboFormEvent(string callaza_a_sFormSRF)
        {
            // Fills the currency placeholder in a form definition with the local currency, so
            // three euro signs become, for example, EUR.
            return callaza_a_sFormSRF.Replace("€€€", callaza_i_sLocalCurrency);
        } 
        #endregion

        #region private
        private void CALLAZA_m_AddOnSpecific()
        {
            // Currency, country and the branch flag are read again on each company start, because
            // they come from the connected company's admin settings.
            CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("LocalCurrency", ref callaza_i_sLocalCurrency);
            CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("Country", ref callaza_i_sHomeCountry);

            string callaza_loc_sBranches = "";
            CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("EnableBranches", ref callaza_loc_sBranches);
            _bEnableBranches = callaza_loc_sBranches == "Y";

            // A failed database, object or code-list check forces mode without the module.
            // CALLAZA_m_InitRP then skips the module start entirely.
            if ((!CALLAZA_p_AddOnAllOK) || (!CALLAZA_p_CompanyCLTestOK))
            {
                callaza_i_bRezimBezFM = true;
            }
        }

        /// <summary>
        /// Starts the register for the company once the database and code-list checks have passed;
        /// otherwise nothing here runs. The steps run in order: decide the mode, prepare posting
        /// data, start the fiscal module, set up the module manager, then load register, VAT group
        /// and expense data.
        /// </summary>
        private void CALLAZA_m_InitRP()
        {
            if (CALLAZA_p_AddOnAllOK && CALLAZA_p_CompanyCLTestOK)
            {
                // Only users named SERVISPO or MANAGER, compared in upper case, or users with the
                // special permission, are offered running without the fiscal module; everyone else
                // is set to use it.
                if (CALLAZA_p_SboApplication.Company.UserName.ToUpper() == "SERVISPO" ||
                    CALLAZA_p_SboApplication.Company.UserName.ToUpper() == "MANAGER" ||
                    CALLAZA_m_SpecialFMPermission(CALLAZA_p_Bussiness.CALLAZA_p_PPU)) //dot034
                {
                    // A return of 1 is the first button, Áno. Any other answer leaves the flag as
                    // it was, which is false at first start or after a company-change reset.
                    if (CALLAZA_m_MessageBox(callaza_i_sFormName, "Chcete režim bez fiškálneho modulu?", 2, "&Áno", "&Nie", "") == 1)
                    {
                        callaza_i_bRezimBezFM = true;
                        CALLAZA_m_MessageBox(callaza_i_sFormName, "V tomto režime nemožno vytvárať pokladničné doklady", 1, "", "", "");
                    }
                }
                else
                {
                    callaza_i_bRezimBezFM = false;
                }

                // Posting data is prepared only when CALLAZA_p_DPUZ is still empty.
                if (CALLAZA_p_Bussiness.CALLAZA_p_DPUZ == "")
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_PolozkaUctovanieD_VD();
                }

                // Hands the fixed date flag set in the constructor to the static manager before
                // any document work.
                CALLAZA_Mng_FM.IsInOutDat = _bInOutDat;                 

                // Can switch to running without the module or end the add-on, so the check after
                // it uses the flag's new value.
                CALLAZA_m_StartInitializeEasyPos();

                if (!callaza_i_bRezimBezFM)
                    CALLAZA_m_SetUpManazeraFM();
                // Without the module, register settings are read for register 0 instead of the
                // first register number.
                CALLAZA_p_Bussiness.CALLAZA_m_GetRPSettings(!callaza_i_bRezimBezFM ? callaza_i_sFCisPokl : "0" );
                CALLAZA_p_Bussiness.CALLAZA_m_GetSAPdataVTG1();
                CALLAZA_p_Bussiness.CALLAZA_m_GetSAPdataOEXD();
                // Built last, after the module start has filled the last register number.
                callaza_i_clsHDInfoClass = new CALLAZA_HDInfoClass(callaza_i_sLCisPokl);
            }
        }

        /// <summary>
        /// Drives the fiscal module start in three steps: create the interface object and find the
        /// connection, read the device version, then reconcile device and register data. The mode
        /// flag is checked before each step because each step can set it. The exit flag stops later
        /// steps on paths that already called Application.Exit, since that call returns and
        /// execution carries on. With a first register number known, it then checks the production
        /// database and warns about incomplete account settings.
        /// </summary>
        private void CALLAZA_m_StartInitializeEasyPos()
        {
            try
            {
                bool callaza_loc_bExit = false;

                if (!callaza_i_bRezimBezFM)
                {
                    CALLAZA_m_InitializeEasyPos(out callaza_loc_bExit);
                }
                if (!callaza_i_bRezimBezFM)
                {
                    m_GetTypeFM();
                }
                if (!callaza_i_bRezimBezFM && !callaza_loc_bExit)
                {
                    CALLAZA_m_NastavGlobPokladnica(out callaza_loc_bExit);
                }

                // Runs whenever a first register number is known, whether or not the module is in
                // use; the exit flag skips it after a failed start.
                if (callaza_i_sFCisPokl != "" && !callaza_loc_bExit)
                {
                    CALLAZA_m_HandleProdDB2010();
                    
                    bool bPriam=false;
                    bool bUctParami=false;

                    DataTable callaza_loc_clsDT = CALLAZA_p_Bussiness.CALLAZA_m_GetOptUct(callaza_i_sFCisPokl);
                    if (callaza_loc_clsDT.Rows.Count > 0)
                    {
                        callaza_i_sUctKonPO = callaza_loc_clsDT.Rows[0]["uct"].ToString();
                        callaza_i_sUctKonKA = callaza_loc_clsDT.Rows[0]["uka"].ToString();
                        callaza_i_sUctKonHV = callaza_loc_clsDT.Rows[0]["uhv"].ToString();
                        callaza_i_sUctKonZA = callaza_loc_clsDT.Rows[0]["uza"].ToString();
                        callaza_i_sUctKonDP = callaza_loc_clsDT.Rows[0]["udp"].ToString();
                        callaza_i_sUctKonVV = callaza_loc_clsDT.Rows[0]["uvv"].ToString();
                        string callaza_loc_sUctKonDO = callaza_loc_clsDT.Rows[0]["udo"].ToString();

                        string callaza_loc_sKar = callaza_loc_clsDT.Rows[0]["kar"].ToString();
                        callaza_i_bPouzivatKartu = callaza_loc_sKar == "Y";

                        // Any one of the six empty account codes triggers a single warning,
                        // because the checks only accumulate into one flag.
                        if (callaza_i_sUctKonPO == "")
                        {
                            bPriam = true;
                        }
                        if (callaza_i_sUctKonKA == "")
                        {
                            bPriam = true;
                        }
                        if (callaza_i_sUctKonHV== "")
                        {
                            bPriam = true;
                        }
                        if (callaza_i_sUctKonZA == "")
                        {
                            bPriam = true;
                        }
                        if (callaza_i_sUctKonDP== "")
                        {
                            bPriam = true;
                        }
                        if (callaza_i_sUctKonVV== "")
                        {
                            bPriam = true;
                        }

                        if (bPriam)
                        {
                            CALLAZA_m_MessageBox(callaza_i_sFormName, "! ! !   POZOR   ! ! !\n" +
                                             "Skontrolujte si, prosím, nastavenie účtov\n" +
                                             "cez menu Administrácia>Definícia>Registračná pokladňa>Nastavenia pokladne",1, "", "", "");
                            
                        }

                        // VAT slot 0 always needs both its U and K columns. Slots 1 to 5 need them
                        // only when their rate is non-zero: with V2 at 20 and V2K empty the
                        // warning appears, while V2 at 0 with both columns empty passes.
                        if (callaza_loc_clsDT.Rows[0]["U_CALLAZA_V0U"].ToString() == "" ||
                            callaza_loc_clsDT.Rows[0]["U_CALLAZA_V0K"].ToString() == "")
                        {
                            bUctParami = true;
                        }

                        if (CALLAZA_m_ParseDecimal(callaza_loc_clsDT.Rows[0]["U_CALLAZA_V1"].ToString()) !=0)
                        {
                            if (callaza_loc_clsDT.Rows[0]["U_CALLAZA_V1U"].ToString() == "" ||
                                callaza_loc_clsDT.Rows[0]["U_CALLAZA_V1K"].ToString() == "")
                            {
                                bUctParami = true;
                            }
                        }

                        if (CALLAZA_m_ParseDecimal(callaza_loc_clsDT.Rows[0]["U_CALLAZA_V2"].ToString()) != 0)
                        {
                            if (callaza_loc_clsDT.Rows[0]["U_CALLAZA_V2U"].ToString() == "" ||
                                callaza_loc_clsDT.Rows[0]["U_CALLAZA_V2K"].ToString() == "")
                            {
                                bUctParami = true;
                            }
                        }

                        if (CALLAZA_m_ParseDecimal(callaza_loc_clsDT.Rows[0]["U_CALLAZA_V3"].ToString()) != 0)
                        {
                            if (callaza_loc_clsDT.Rows[0]["U_CALLAZA_V3U"].ToString() == "" ||
                                callaza_loc_clsDT.Rows[0]["U_CALLAZA_V3K"].ToString() == "")
                            {
                                bUctParami = true;
                            }
                        }

                        if (CALLAZA_m_ParseDecimal(callaza_loc_clsDT.Rows[0]["U_CALLAZA_V4"].ToString()) != 0)
                        {
                            if (callaza_loc_clsDT.Rows[0]["U_CALLAZA_V4U"].ToString() == "" ||
                                callaza_loc_clsDT.Rows[0]["U_CALLAZA_V4K"].ToString() == "")
                            {
                                bUctParami = true;
                            }
                        }

                        if (CALLAZA_m_ParseDecimal(callaza_loc_clsDT.Rows[0]["U_CALLAZA_V5"].ToString()) != 0)
                        {
                            if (callaza_loc_clsDT.Rows[0]["U_CALLAZA_V5U"].ToString() == "" ||
                                callaza_loc_clsDT.Rows[0]["U_CALLAZA_V5K"].ToString() == "")
                            {
                                bUctParami = true;
                            }
                        }

                        if (bUctParami)
                        {
                            CALLAZA_m_MessageBox(callaza_i_sFormName, "! ! !   POZOR   ! ! !\n" +
                                             "Skontrolujte si, prosím, nastavenie kódov DPH / účtov pre jednotlivé sadzby DPH\n" +
                                             "cez menu Administrácia>Definícia>Registračná pokladňa>Nastavenia pokladne",1, "", "", "");
                        }

                    }
                    else
                    {
                        // A register without an account settings row gets the same warning as one
                        // with empty accounts.
                        CALLAZA_m_MessageBox(callaza_i_sFormName, "! ! !   POZOR   ! ! !\n" +
                                         "Skontrolujte si, prosím, nastavenie účtov\n" +
                                         "cez menu Administrácia>Definícia>Registračná pokladňa>Nastavenia pokladne",1, "", "", "");
                    }

                    // The extended menu is loaded only while the register is open and the menu
                    // object exists.
                    if (!CALLAZA_p_Bussiness.CALLAZA_m_JePokladnicaUzavreta())
                    {
                        if (CALLAZA_p_Menu != null)
                        {
                            CALLAZA_p_Menu.CALLAZA_m_LoadCallazaExtendedMenu();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the start shows its full text, logs the stop, removes the
                // menu and ends the message loop.
                CALLAZA_m_MessageBox(callaza_i_sFormName, ex.ToString(), 1, "Koniec", "", "");
                this.CALLAZA_m_LogMsgWrite("S", callaza_i_sFormName, "Stop Add-on (CALLAZA_m_StartInitializeEasyPos)");
                if (this.CALLAZA_p_Menu != null)
                {
                    base.CALLAZA_m_DeleteMenu();
                }
                Application.Exit();
            }
        }

        /// <summary>
        /// Creates the fiscal module object for _iDefaultTypFM if it does not exist yet, then uses
        /// m_GetInitInfo to find this computer's connection type. The module type comes from the
        /// database for that client and defaults to 1. Only the NTS type starts the library here;
        /// TSL and TSR go straight on. A start failure or a missing connection type switches to
        /// running without the module, ends the add-on and sets the exit flag for the caller.
        /// </summary>
        private void CALLAZA_m_InitializeEasyPos(out bool callaza_loc_bExit)
        {
            callaza_loc_bExit = false;

            try
            {
                switch (_iDefaultTypFM)
                {
                    case 1:
                        if (callaza_i_clsEasyPoseKasa == null)
                        {
                            callaza_i_clsEasyPoseKasa = new CALLAZA_EasyPoseKasa();
                        }
                        break;
                    default:
                        if (callaza_i_clsEasyPos2010 == null)
                        {
                            callaza_i_clsEasyPos2010 = new CALLAZA_EasyPos2010();
                        }
                        break;
                }                
                #region x
                string callaza_loc_sMsg = "";

                if (m_GetInitInfo())
                {
                    // An empty type means none is stored for this client name. Type 1 is then
                    // used, and the name is marked for registration in
                    // CALLAZA_m_NastavGlobPokladnica.
                    callaza_i_sTypFM = CALLAZA_p_Bussiness.CALLAZA_m_GetTypFM(callaza_i_sClientName);

                    if (callaza_i_sTypFM == "")
                    {
                        callaza_i_sTypFM = "1"; //EasyPosKasa
                        callaza_i_bClientName = false;
                    }

                    if (callaza_i_sTypPrip == "NTS")
                    {
                        #region NTS
                        //0=run ok, 1=run ok st.dfe, 2=later, 3=later, 4=2x run, 5=not find, 6=not open, 7=ReadFileCfg, 8=ReadFileSTDFE, 
                        //11=CheckInitKasa, 12=startovaci mes. nezodpov., 13=cislo obsluhy nenajdene, 14=uzivatelske meno nenajdene, 15=sluzebne heslo nenajdene, 
                        //99=STDFE nemozno zrusit, 100=spustany 2x
                        string callaza_loc_sErrorCode = "";
                        try
                        {
                            int callaza_loc_iRet = 0;
                            if (_iDefaultTypFM == 1)
                            {
                                callaza_loc_iRet = callaza_i_clsEasyPoseKasa.StartLibProcedure();
                            }
                            else
                            {
                                callaza_loc_iRet = callaza_i_clsEasyPos2010.StartLibProcedure();
                            }
                            
                            // Codes 0 and 1 are success and only show a status message. The listed
                            // failure codes map to their own message keys, and any other code uses
                            // a generic key with the number appended, so a return of 42 shows the
                            // generic text followed by 42.
                            switch (callaza_loc_iRet)
                            {
                                case 0: //run ok
                                case 1: //run ok st. dfe
                                    CALLAZA_p_Message = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_InitializeEasyPos_01");
                                    CALLAZA_m_SetStatusBarMessage(callaza_i_sFormName, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success); //Registračná pokladňa OK
                                    break;
                                case 5:
                                    callaza_loc_sMsg = "CALLAZA_m_InitializeEasyPos_12"; //STDFE.EXE sa nenašiel
                                    break;
                                case 6:
                                    callaza_loc_sMsg = "CALLAZA_m_InitializeEasyPos_03"; //STDFE.EXE nemožno spustiť
                                    break;
                                case 7:
                                    callaza_loc_sMsg = "CALLAZA_m_InitializeEasyPos_04"; //Chyba čítania konfiguračného súboru
                                    break;
                                case 8:
                                    callaza_loc_sMsg = "CALLAZA_m_InitializeEasyPos_05"; //Chyba v API knižnici
                                    break;                                                                    
                                case 11:
                                    callaza_loc_sMsg = "CALLAZA_m_InitializeEasyPos_06"; //Fiškálny modul je vypnutý
                                    break;                                    
                                case 100:
                                    callaza_loc_sMsg = "CALLAZA_m_InitializeEasyPos_07"; //STDFE.EXE už beží
                                    break;
                                default:
                                    callaza_loc_sMsg = "CALLAZA_m_InitializeEasyPos_08"; //Chyba #
                                    callaza_loc_sErrorCode = " " + callaza_loc_iRet.ToString();
                                    break;
                            }

                            // On failure the object is dropped so a later start creates a new one,
                            // and the exception goes to the catch just below.
                            if (callaza_loc_sMsg != "")
                            {
                                if (_iDefaultTypFM == 1)
                                {
                                    callaza_i_clsEasyPoseKasa = null;
                                }
                                else
                                {
                                    callaza_i_clsEasyPos2010 = null;
                                }                                
                                throw (new Exception(callaza_loc_sMsg));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Shows the specific message, or the raw exception text when the
                            // failure came from the library call itself, then the mode message,
                            // and ends the add-on. The exit flag tells the caller to skip the
                            // remaining steps.
                            callaza_loc_bExit = true;
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_InitializeEasyPos_09");
                            if (callaza_loc_sMsg != "")
                            {
                                callaza_loc_sMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, callaza_loc_sMsg);
                            }
                            else
                            {
                                callaza_loc_sMsg = ex.Message;
                            }
                            CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg + "\r\n" + callaza_loc_sMsg + callaza_loc_sErrorCode, 1, "", "", "");

                            callaza_i_bRezimBezFM = true;
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_InitializeEasyPos_10");
                            CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");
                            this.CALLAZA_m_LogMsgWrite("S", callaza_i_sFormName, "Stop Add-on (CALLAZA_m_InitializeEasyPos)");
                            if (CALLAZA_p_Menu != null)
                            {
                                base.CALLAZA_m_DeleteMenu();
                            }
                            Application.Exit();
                        }
                        #endregion //NTS
                    }
                }
                else
                {
                    // m_GetInitInfo has already shown its own message and left it in
                    // callaza_i_sErrMsg; it is shown again before the same stop sequence.
                    callaza_loc_bExit = true;
                    CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");

                    callaza_i_bRezimBezFM = true;
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_InitializeEasyPos_10");
                    CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");
                    this.CALLAZA_m_LogMsgWrite("S", callaza_i_sFormName, "Stop Add-on (CALLAZA_m_InitializeEasyPos)");
                    if (CALLAZA_p_Menu != null)
                    {
                        base.CALLAZA_m_DeleteMenu();
                    }
                    Application.Exit();
                }
                #endregion //x
            }
            catch (Exception ex)
            {                
                // Errors outside the library start, such as from m_GetInitInfo or the type lookup,
                // also drop the object before being rethrown. CALLAZA_m_StartInitializeEasyPos
                // then catches them and ends the add-on.
                if (_iDefaultTypFM == 1)
                {
                    callaza_i_clsEasyPoseKasa = null;
                }
                else
                {
                    callaza_i_clsEasyPos2010 = null;
                }
                System.GC.Collect();
                throw ex;
            }
        }

        /// <summary>
        /// Reads the configured values from the fiscal module and reconciles them with the stored
        /// register row. Each interface has its own key list; the device must return exactly that
        /// many keys, and the stored row must supply the same count. It checks the version against
        /// the allowed list, finds the register by serial number, writes back values that differ,
        /// and warns about the validity date, service, remaining documents and memory. It ends by
        /// loading the device VAT rates into CALLAZA_Mng_FM.
        /// </summary>
        private void CALLAZA_m_NastavGlobPokladnica(out bool callaza_a_bExit)
        {
            callaza_a_bExit = false;
            int iPocetVFMmax = 0;
            try
            {
                bool bInitFM = true;
                // iPocetVFMmin is the remaining-document limit for the 2010 interface.
                // iPocetVFMeKasa is the days-to-service limit: 10, or 40 for the eKasa interface.
                int iPocetVFM = 0, iPocetVFMmin = 10, iPocetVFMeKasa = 10;
                if (_bIsVerFMeKasa)
                {
                    iPocetVFMeKasa = 40;
                }

                // Memory threshold compared with iKapSDTotal after the loop; a larger threshold
                // than that figure adds the memory warning.
                long iPamVFM = 102400;
                string sSerCisloFM = "";
                
                bool bTypeFM=false;
                // Reset here; CALLAZA_m_SetUpManazeraFM may set it again from the manager
                // settings.
                CALLAZA_Mng_FM.ExportujEsc = false;

                #region mng
                // Keys are device field numbers with empty values that the read call fills. The
                // eKasa set has 19 keys, including five VAT rates; the 2010 set has 17 keys, with
                // four rates plus the 156 and 157 counters.
                Hashtable htHodnotyFM = new Hashtable();
                if (_bIsVerFMeKasa)
                {
                    htHodnotyFM.Add("2", ""); //Manager
                    htHodnotyFM.Add("16", ""); //Tuxedo
                    htHodnotyFM.Add("5", "");  //SerialNumber
                    htHodnotyFM.Add("7", "");  //SNNumber
                    htHodnotyFM.Add("3", ""); //TradeName
                    htHodnotyFM.Add("4", ""); //CompanyName
                    htHodnotyFM.Add("10", ""); //VATValue0
                    htHodnotyFM.Add("11", ""); //VATValue1
                    htHodnotyFM.Add("12", ""); //VATValue2
                    htHodnotyFM.Add("13", ""); //VATValue3
                    htHodnotyFM.Add("14", ""); //VATValue4
                    htHodnotyFM.Add("1", ""); //CrDate
                    htHodnotyFM.Add("19", ""); //ValidityTime
                    htHodnotyFM.Add("155", ""); //FreeSpace
                    htHodnotyFM.Add("1000", ""); //VERZIA_FM
                    htHodnotyFM.Add("17", ""); //icosit
                    htHodnotyFM.Add("1001", ""); //revizia
                    htHodnotyFM.Add("1002", ""); //verziaDLL
                    htHodnotyFM.Add("1003", ""); //modelCHDU

                
                }
                else
                {
                    htHodnotyFM.Add("2", ""); //Riadok_hlavicky2
                    htHodnotyFM.Add("16", ""); //Riadok_hlavicky3
                    htHodnotyFM.Add("5", ""); //Vyrobne_cislo
                    htHodnotyFM.Add("7", ""); //SN_number
                    htHodnotyFM.Add("3", ""); //Riadok_hlavicky4
                    htHodnotyFM.Add("4", ""); //Riadok_hlavicky5
                    htHodnotyFM.Add("10", ""); //SadzbaDPH0
                    htHodnotyFM.Add("11", ""); //SadzbaDPH1
                    htHodnotyFM.Add("12", ""); //SadzbaDPH2
                    htHodnotyFM.Add("13", ""); //SadzbaDPH3
                    htHodnotyFM.Add("1", ""); //tlacit_datum         " " "Dátum" "." 
                    htHodnotyFM.Add("19", ""); //Platnost do
                    htHodnotyFM.Add("155", "");
                    htHodnotyFM.Add("1000", ""); //VERZIA_FM
                    htHodnotyFM.Add("17", "");
                    htHodnotyFM.Add("157", "");
                    htHodnotyFM.Add("156", "");
                }

                #endregion //mng

                // The key count is the contract for both the device reply and the stored row; a
                // different count from either throws.
                iPocetVFMmax = htHodnotyFM.Count;
                // Returns true for NTS without checking anything, and for TSL and TSR only when a
                // folder path is available, so false here skips the device read.
                bool callaza_loc_bTerminalServicesConnected = CALLAZA_m_GetConnectionData();

                if (callaza_loc_bTerminalServicesConnected)
                {
                    if (callaza_i_sTypPrip == "NTS")
                    {
                        #region NTS
                        try
                        {
                            if (_bIsVerFMeKasa)
                            {
                                CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref htHodnotyFM);
                            }
                            else
                            {
                                CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref htHodnotyFM);
                            }
                        }
                        catch
                        {
                            // A failed direct read is reported, the connection-type file in the
                            // start-up folder is deleted if present, and the device section below
                            // is skipped. With no register number set, the method then ends in the
                            // missing-number branch.
                            callaza_loc_bTerminalServicesConnected = false;
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_01");
                            CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");
                            if (File.Exists(CALLAZA_p_Bussiness.CALLAZA_p_AddOn.CALLAZA_p_AddOnStartUpPath + "TypeConnection.CALLAZA"))
                            {
                                try
                                {
                                    File.Delete(CALLAZA_p_Bussiness.CALLAZA_p_AddOn.CALLAZA_p_AddOnStartUpPath + "TypeConnection.CALLAZA");
                                }
                                catch
                                { }
                            }
                        }
                        #endregion //NTS
                    }
                    else
                    {
                        #region TS
                        #region mng

                        if (_bIsVerFMeKasa)
                        {
                            // TS reads pass the folder path, a file name built from in_ plus the
                            // last register number, and the polling interval and attempt count.
                            CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref htHodnotyFM, CALLAZA_m_GetPath_TS(), "in_" + callaza_i_sLCisPokl, CALLAZA_m_GetTimeLoop_TS(), CALLAZA_m_GetAttemptNumber_TS());                           
                        }
                        else
                        {
                            CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref htHodnotyFM, CALLAZA_m_GetPath_TS(), "in_" + callaza_i_sLCisPokl, CALLAZA_m_GetTimeLoop_TS(), CALLAZA_m_GetAttemptNumber_TS());
                        }

                        #endregion //mng

                        #endregion //TS
                    }
                }

                if (callaza_loc_bTerminalServicesConnected)
                {
                    // More or fewer keys than requested means an incomplete reply. The catch turns
                    // that into running without the module and an exit.
                    if (htHodnotyFM.Count != iPocetVFMmax)
                    {
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_02");
                        throw (new Exception(callaza_i_sErrMsg + " (NastavGlobPokladnica)"));
                    }

                    if(_bIsVerFMeKasa)
                    {
                        // Key 7 is the serial number used to find the register, key 5 the number
                        // shown in the rejection message, and key 1000 the version.
                        callaza_i_sSerCislo = htHodnotyFM["7"].ToString();
                        sSerCisloFM = htHodnotyFM["5"].ToString();
                        callaza_i_sVerFM = htHodnotyFM["1000"].ToString();
                        _iVerFMnew = CALLAZA_m_ParseInt(callaza_i_sVerFM);
                        callaza_i_srevizia = htHodnotyFM["1001"].ToString();
                        callaza_i_sverziaDLL = htHodnotyFM["1002"].ToString();
                        callaza_i_smodelCHDU = htHodnotyFM["1003"].ToString();
                        
                    }
                    else
                    {
                        callaza_i_sSerCislo = htHodnotyFM["7"].ToString();
                        sSerCisloFM = htHodnotyFM["5"].ToString();
                        callaza_i_sVerFM = htHodnotyFM["1000"].ToString();
                    }

                    #region hod
                    // The device version is accepted if it equals an entry of the
                    // semicolon-separated setting, or is numerically at least one entry. With the
                    // setting 100;200, version 150 fails the exact test but passes the second one
                    // because 150 is at least 100.
                    string[] isDatVFM = CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_PVFM").Split(';');
                    for (int i = 0; i < isDatVFM.Length; i++)
                    {
                        if (callaza_i_sVerFM == isDatVFM[i])
                        {
                            bTypeFM = true;
                            break;
                        }
                    }
                    if (!bTypeFM)
                    {
                        for (int i = 0; i < isDatVFM.Length; i++)
                        {
                            if (CALLAZA_m_ParseInt(callaza_i_sVerFM) >= CALLAZA_m_ParseInt(isDatVFM[i]))
                            {
                                bTypeFM = true;
                                break;
                            }
                        }
                    }

                    // NTS takes both register numbers from the register matched by serial number,
                    // and registers this computer's name on it if the name was unknown. TSL and
                    // TSR keep the numbers from TS data and only warn when the device belongs to a
                    // different register.
                    string callaza_loc_MPKL = CALLAZA_p_Bussiness.CALLAZA_m_GetMPKL(callaza_i_sSerCislo);
                    if (callaza_i_sTypPrip == "NTS")
                    {
                        callaza_i_sFCisPokl = callaza_loc_MPKL;
                        callaza_i_sLCisPokl = callaza_loc_MPKL;
                        //vv_s
                        if (!callaza_i_bClientName && callaza_loc_MPKL != "")
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_SetUSRC(callaza_loc_MPKL, callaza_i_sClientName, out callaza_i_sErrMsg);
                            if (callaza_i_sErrMsg != "")
                            {
                                CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");
                            }
                            else
                            {
                                callaza_i_bClientName = true;
                            }
                        }
                        //vv_e
                    }
                    else
                    {
                        if (callaza_loc_MPKL != "" && callaza_loc_MPKL != callaza_i_sFCisPokl)
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_01");
                            CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");
                        }
                    }
                    #endregion //hod
                }

                // Both register numbers are needed to read the stored row. Without them the exit
                // flag is set and a message is shown, with no Application.Exit on that path.
                if (callaza_i_sFCisPokl != "" && callaza_i_sLCisPokl != "")
                {
                    string callaza_loc_sChyby = "";

                    Hashtable htHodnotyPOPKL;
                    if (_bIsVerFMeKasa)
                    {
                        // The stored values are requested for the first register, the module type
                        // and the trimmed value of key 1.
                        htHodnotyPOPKL = CALLAZA_p_Bussiness.CALLAZA_m_GetHodnotyPOPKL(callaza_i_sFCisPokl, callaza_i_sTypFM, htHodnotyFM["1"].ToString().Trim());
                    }
                    else
                    {                     
                        htHodnotyPOPKL = CALLAZA_p_Bussiness.CALLAZA_m_GetHodnotyPOPKL(callaza_i_sFCisPokl, callaza_i_sTypFM, htHodnotyFM["1"].ToString().Trim());
                    }
                    
                    if (htHodnotyPOPKL.Count != iPocetVFMmax)
                    {
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_03");
                        throw (new Exception(callaza_i_sErrMsg));
                    }
                                        
                    // The stored row supplies the default branch and the stored version. For the
                    // eKasa interface after a fixed cut-off date, a stored version below 35001
                    // turns an accepted device into a rejected one.
                    if (htHodnotyPOPKL.ContainsKey("U_CALLAZA_POB"))
                    {
                        _iDefaultBranch = CALLAZA_m_ParseInt(htHodnotyPOPKL["U_CALLAZA_POB"].ToString());
                        _iVerFMAkt = CALLAZA_m_ParseInt(htHodnotyPOPKL["1000"].ToString());

                        if(_bIsVerFMeKasa && (DateTime.Now >= new DateTime(2025,1,1)))
                        {
                            if(_iVerFMAkt < 35001)
                            {
                                bTypeFM = false;
                            } 
                        }                    
                    }
                    

                    if (bTypeFM)
                    {
                        // Accepted eKasa devices load their register values and take test mode
                        // from _bTest. 2010 devices parse TS from the registry values in key 1,
                        // and bool.Parse throws unless the text reads true or false, which leads
                        // to the catch.
                        if (_bIsVerFMeKasa)
                        {
                            CALLAZA_p_Bussiness.m_SetHodnotyeKasa(callaza_i_sLCisPokl);                                     
                        }

                        if (_bIsVerFMeKasa)
                        {
                            callaza_i_bTestRezim = _bTest;                            
                        }
                        else
                        {
                            Hashtable hTestRez = CALLAZA_EasyPos2010.VratHodnotyZRegFM(htHodnotyFM["1"].ToString().Trim());
                            callaza_i_bTestRezim = bool.Parse(hTestRez["TS"].ToString());                       
                        }
                    }

                    if (!bTypeFM)
                    {
                        // For a rejected version, the message names the device number from key 5,
                        // the mode switches and the add-on ends.
                        callaza_a_bExit = true;
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_20");
                        callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", sSerCisloFM);
                        callaza_i_sErrMsg = callaza_i_sErrMsg + "\r\n";
                        callaza_i_sErrMsg = callaza_i_sErrMsg + CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_13");
                        callaza_i_bRezimBezFM = true;
                        CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");
                        this.CALLAZA_m_LogMsgWrite("S", callaza_i_sFormName, "Stop Add-on (CALLAZA_m_NastavGlobPokladnica)");
                        if (CALLAZA_p_Menu != null)
                        {
                            base.CALLAZA_m_DeleteMenu();
                        }
                        Application.Exit();
                    }

                    // Needed because Application.Exit above returns and does not stop this method.
                    if (!callaza_a_bExit)
                    {
                        string callaza_loc_sZaokrAccuracy = "";
                        // An empty rate accuracy counts as 0; any value below 3 only shows a
                        // warning.
                        CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("RateAccuracy", ref callaza_loc_sZaokrAccuracy);
                        callaza_loc_sZaokrAccuracy = callaza_loc_sZaokrAccuracy == "" ? "0" : callaza_loc_sZaokrAccuracy;
                        if (CALLAZA_m_ParseInt(callaza_loc_sZaokrAccuracy) < 3)
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_06");
                            CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");
                        }

                        #region x
                        bool bOK = true;
                        bool bVratVOK = true;
                        string callaza_loc_VerDMKL = "";
                        string callaza_loc_DatInit = "";
                        int iDoSer = 0;
                        long iKapSDVolna = 0;
                        long iKapSDTotal = 0;
                        long iMulty1 = 1;
                        long iMulty2 = 1;
                        // Collects the device values to write back if any compared value differs.
                        Hashtable htPOPKL = new Hashtable();

                        // Compares each device value with the stored one. Most keys are compared
                        // as trimmed text and VAT keys as parsed decimals. Key 19 goes through
                        // CALLAZA_m_CompareDates, which also yields the message text. Key 16 is
                        // only kept for the service mail, and on the 2010 side keys 156 and 157
                        // are only read as counters.
                        foreach (DictionaryEntry de in htHodnotyFM)
                        {
                            if (_bIsVerFMeKasa)
                            {
                                #region kasa
                                switch (de.Key.ToString())
                                {
                                    case "155":
                                        if (!bInitFM)
                                        {
                                            continue;
                                        }
                                        // Free space arrives as two sizes separated by a slash,
                                        // each with an optional k or m suffix that multiplies by
                                        // 1024 or 1048576. For 2m/512k the first part gives
                                        // 2097152 and the second 524288. iKapSDTotal becomes their
                                        // difference, 1572864, while the first part is the value
                                        // stored and compared.
                                        string[] izUVolnaObsah = htHodnotyFM[de.Key].ToString().ToLower().Trim().Split('/');
                                        if ((izUVolnaObsah[0]).IndexOf("k") > -1)
                                        {
                                            izUVolnaObsah[0] = izUVolnaObsah[0].Replace("k", "");
                                            iMulty1 = 1024;
                                        }
                                        if (izUVolnaObsah[0].IndexOf("m") > -1)
                                        {
                                            izUVolnaObsah[0] = izUVolnaObsah[0].Replace("m", "");
                                            iMulty1 = 1024 * 1024;
                                        }
                                        if (izUVolnaObsah[1].IndexOf("k") > -1)
                                        {
                                            izUVolnaObsah[1] = izUVolnaObsah[1].Replace("k", "");
                                            iMulty2 = 1024;
                                        }
                                        if (izUVolnaObsah[1].IndexOf("m") > -1)
                                        {
                                            izUVolnaObsah[1] = izUVolnaObsah[1].Replace("m", "");
                                            iMulty2 = 1024 * 1024;
                                        }
                                        iKapSDVolna = Convert.ToInt64(izUVolnaObsah[0]) * iMulty1;
                                        iKapSDTotal = Convert.ToInt64(izUVolnaObsah[1]) * iMulty2;
                                        iKapSDTotal = iKapSDVolna - iKapSDTotal;
                                        htPOPKL.Add(de.Key.ToString(), iKapSDVolna.ToString());
                                        string callaza_loc_sPOPKL = htHodnotyPOPKL[de.Key].ToString().Trim();
                                        callaza_loc_sPOPKL = callaza_loc_sPOPKL == "" ? "0" : callaza_loc_sPOPKL;
                                        // An empty stored value counts as 0, so it differs from
                                        // any non-zero device value.
                                        if (iKapSDVolna != Convert.ToInt64(callaza_loc_sPOPKL))
                                        {
                                            bOK = false;
                                        }
                                        break;
                                    case "19":
                                        bVratVOK = CALLAZA_p_Bussiness.CALLAZA_m_CompareDates(htHodnotyFM[de.Key].ToString().Trim(), htHodnotyPOPKL[de.Key].ToString().Trim(), out callaza_loc_VerDMKL, false);
                                        break;
                                    case "10":
                                        htPOPKL.Add(de.Key.ToString(), htHodnotyFM[de.Key]);
                                        if (CALLAZA_m_ParseDecimal(htHodnotyFM[de.Key].ToString().Trim()) != CALLAZA_m_ParseDecimal(htHodnotyPOPKL[de.Key].ToString().Trim()))
                                        {
                                            bOK = false;
                                            // Changes in the first two VAT rates are flagged
                                            // separately and passed on when the stored row is
                                            // rewritten.
                                            _bZmenaKDPH1 = true;
                                        }
                                        break; 
                                    case "11":
                                        htPOPKL.Add(de.Key.ToString(), htHodnotyFM[de.Key]);
                                        if (CALLAZA_m_ParseDecimal(htHodnotyFM[de.Key].ToString().Trim()) != CALLAZA_m_ParseDecimal(htHodnotyPOPKL[de.Key].ToString().Trim()))
                                        {
                                            bOK = false;
                                            _bZmenaKDPH2 = true;
                                        }
                                        break;
                                    case "12":
                                    case "13":
                                    case "14":
                                        htPOPKL.Add(de.Key.ToString(), htHodnotyFM[de.Key]);
                                        if (CALLAZA_m_ParseDecimal(htHodnotyFM[de.Key].ToString().Trim()) != CALLAZA_m_ParseDecimal(htHodnotyPOPKL[de.Key].ToString().Trim()))
                                        {
                                            bOK = false;
                                        }
                                        break;
                                    case "16":
                                        callaza_loc_DatInit = htHodnotyFM[de.Key].ToString().Trim();
                                        break;
                                    case "17":
                                        htPOPKL.Add(de.Key.ToString(), htHodnotyFM[de.Key]);
                                        if (htHodnotyFM[de.Key].ToString().Trim() != htHodnotyPOPKL[de.Key].ToString().Trim())
                                        {
                                            bOK = false;
                                        }
                                        break;
                                    
                                    default:
                                        htPOPKL.Add(de.Key.ToString(), htHodnotyFM[de.Key]);
                                        if (htHodnotyFM[de.Key].ToString().Trim() != htHodnotyPOPKL[de.Key].ToString().Trim())
                                        {
                                            bOK = false;
                                        }
                                        break;
                                }
                                #endregion     
                            }
                            else
                            {
                                #region mng
                                switch (de.Key.ToString())
                                {
                                    case "157":
                                        if (!bInitFM)
                                        {
                                            continue;
                                        }
                                        iDoSer = CALLAZA_m_ParseInt(htHodnotyFM[de.Key].ToString().Trim());
                                        break;
                                    case "155":
                                        if (!bInitFM)
                                        {
                                            continue;
                                        }
                                        // The 2010 interface separates the two sizes with a comma,
                                        // and here iKapSDTotal keeps the second size as it is, so
                                        // 2m,512k gives 2097152 free and 524288 for the memory
                                        // check.
                                        string[] izUVolnaObsah = htHodnotyFM[de.Key].ToString().ToLower().Trim().Split(',');

                                        if ((izUVolnaObsah[0]).IndexOf("k") > -1)
                                        {
                                            izUVolnaObsah[0] = izUVolnaObsah[0].Replace("k", "");
                                            iMulty1 = 1024;
                                        }
                                        if (izUVolnaObsah[0].IndexOf("m") > -1)
                                        {
                                            izUVolnaObsah[0] = izUVolnaObsah[0].Replace("m", "");
                                            iMulty1 = 1024 * 1024;
                                        }
                                        if (izUVolnaObsah[1].IndexOf("k") > -1)
                                        {
                                            izUVolnaObsah[1] = izUVolnaObsah[1].Replace("k", "");
                                            iMulty2 = 1024;
                                        }
                                        if (izUVolnaObsah[1].IndexOf("m") > -1)
                                        {
                                            izUVolnaObsah[1] = izUVolnaObsah[1].Replace("m", "");
                                            iMulty2 = 1024 * 1024;
                                        }
                                        iKapSDVolna = Convert.ToInt64(izUVolnaObsah[0]) * iMulty1;
                                        iKapSDTotal = Convert.ToInt64(izUVolnaObsah[1]) * iMulty2;
                                        htPOPKL.Add(de.Key.ToString(), iKapSDVolna.ToString());
                                        string callaza_loc_sPOPKL = htHodnotyPOPKL[de.Key].ToString().Trim();
                                        callaza_loc_sPOPKL = callaza_loc_sPOPKL == "" ? "0" : callaza_loc_sPOPKL;
                                        if (iKapSDVolna != Convert.ToInt64(callaza_loc_sPOPKL))
                                        {
                                            bOK = false;
                                        }
                                        break;
                                    case "19":
                                        bVratVOK = CALLAZA_p_Bussiness.CALLAZA_m_CompareDates(htHodnotyFM[de.Key].ToString().Trim(), htHodnotyPOPKL[de.Key].ToString().Trim(), out callaza_loc_VerDMKL, false);
                                        break;
                                    case "10":
                                    case "11":
                                    case "12":
                                    case "13":
                                        htPOPKL.Add(de.Key.ToString(), htHodnotyFM[de.Key]);
                                        if (CALLAZA_m_ParseDecimal(htHodnotyFM[de.Key].ToString().Trim()) != CALLAZA_m_ParseDecimal(htHodnotyPOPKL[de.Key].ToString().Trim()))
                                        {
                                            bOK = false;
                                        }
                                        break;
                                    case "16":
                                        callaza_loc_DatInit = htHodnotyFM[de.Key].ToString().Trim();
                                        break;
                                    case "156":
                                        iPocetVFM = CALLAZA_m_ParseInt(htHodnotyFM[de.Key].ToString().Trim());
                                        break;
                                    
                                    default:
                                        htPOPKL.Add(de.Key.ToString(), htHodnotyFM[de.Key]);
                                        if (htHodnotyFM[de.Key].ToString().Trim() != htHodnotyPOPKL[de.Key].ToString().Trim())
                                        {
                                            bOK = false;
                                        }
                                        break;
                                }
                                #endregion
                            }
                        }                        

                        // Shows the mismatch message, then writes the device values into the
                        // stored row. A write error throws, which ends the add-on through the
                        // catch.
                        if (!bOK)
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_07");
                            callaza_i_sErrMsg = callaza_i_sErrMsg + "\r\n";
                            callaza_i_sErrMsg = callaza_i_sErrMsg + CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_08");
                            CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");

                            CALLAZA_p_Bussiness.CALLAZA_m_SetHodnotyPOPKL(callaza_i_sFCisPokl, htPOPKL, out callaza_loc_sChyby,callaza_i_sTypFM,_bZmenaKDPH1, _bZmenaKDPH2);
                            if (callaza_loc_sChyby != "")
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_09");
                                throw (new Exception(callaza_i_sErrMsg + "\r\n" + callaza_loc_sChyby));
                            }
                        }

                        // A differing validity date asks whether to continue; any answer but the
                        // first button switches mode and ends the add-on.
                        if (!bVratVOK)
                        {
                            callaza_loc_VerDMKL = callaza_loc_VerDMKL + CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_16");
                            if (CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_loc_VerDMKL, 2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") != 1)
                            {
                                callaza_i_bRezimBezFM = true;
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_13");
                                CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");
                                this.CALLAZA_m_LogMsgWrite("S", callaza_i_sFormName, "Stop Add-on (CALLAZA_m_NastavGlobPokladnica)");
                                if (CALLAZA_p_Menu != null)
                                {
                                    base.CALLAZA_m_DeleteMenu();
                                }
                                Application.Exit();  //ukonci sa Add-on
                            }
                        }

                        // Builds one warning text from several checks. On the 2010 side, fewer
                        // than 10 days to service adds a line; for eKasa, m_ServisFMeKasa
                        // recomputes days from key 17 and warns at 40 or fewer. Fewer than 10
                        // remaining documents on the 2010 side and a memory figure under the
                        // threshold add further lines.
                        callaza_i_sErrMsg = "";
                        if (iPocetVFMeKasa > iDoSer && !_bIsVerFMeKasa)
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_17"); 
                            callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", iDoSer.ToString());
                        }
                        if (_bIsVerFMeKasa)
                        {
                            if (m_ServisFMeKasa(htHodnotyFM, iPocetVFMeKasa, ref iDoSer))
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_25"); 
                                callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", iDoSer.ToString());
                            }
                        }

                        if (iPocetVFMmin > iPocetVFM && !_bIsVerFMeKasa)
                        {
                            if (callaza_i_sErrMsg != "")
                            {
                                callaza_i_sErrMsg = callaza_i_sErrMsg + "\r\n";
                            }
                            callaza_i_sErrMsg = callaza_i_sErrMsg + CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_21"); 
                            callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", iPocetVFM.ToString());
                        }
                        if (iPamVFM > iKapSDTotal)
                        {
                            if (callaza_i_sErrMsg != "")
                            {
                                callaza_i_sErrMsg = callaza_i_sErrMsg + "\r\n";
                            }
                            callaza_i_sErrMsg = callaza_i_sErrMsg + CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_18"); 
                        }

                        bool bServisFM = false;
                        if (!_bIsVerFMeKasa)
                        {
                            // For the 2010 interface, m_ServisFM with the current date checks
                            // whether service is already due, and adds its own line if so.
                            bServisFM = m_ServisFM(htHodnotyFM, htHodnotyPOPKL, true, iPocetVFMeKasa);
                        }
                        if (bServisFM)
                        {
                            if (callaza_i_sErrMsg != "")
                            {
                                callaza_i_sErrMsg = callaza_i_sErrMsg + "\r\n";
                            }
                            callaza_i_sErrMsg = callaza_i_sErrMsg + CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_22"); 
                        }

                        if (callaza_i_sErrMsg != "")
                        {
                            // When a warning exists but service was not yet due, the check is
                            // repeated with the key 17 date to choose the closing line; eKasa gets
                            // its own closing line instead.
                            if (!bServisFM && !_bIsVerFMeKasa)
                            {
                                bServisFM = m_ServisFM(htHodnotyFM, htHodnotyPOPKL, false, iPocetVFMeKasa);
                            }
                            if (bServisFM)
                            {
                                callaza_i_sErrMsg = callaza_i_sErrMsg + "\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_23"); 
                            }
                            else if (_bIsVerFMeKasa)
                            {
                                callaza_i_sErrMsg = callaza_i_sErrMsg + "\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_26"); 
                            }
                            else
                            {
                                callaza_i_sErrMsg = callaza_i_sErrMsg + "\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_19"); 
                            }
                            // Every %par1% left in the text becomes a line break. The contact text
                            // from setting U_CALLAZA_KONT is then appended before the message is
                            // shown.
                            callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                            callaza_i_sErrMsg = callaza_i_sErrMsg + "\r\n\r\n" + CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_KONT"].ToString();
                            CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");

                            // The service mail carries the register number, days to service, the
                            // memory figure, remaining documents and the start value from key 16.
                            // The due-service note is added to the text after the message box, so
                            // only the mail contains it.
                            Hashtable htServisFM = new Hashtable();
                            htServisFM.Add("LCisPokl", callaza_i_sLCisPokl);
                            htServisFM.Add("DniDoServis", iDoSer);
                            htServisFM.Add("KapSDVolna", iKapSDTotal);
                            htServisFM.Add("ZostatokDU", iPocetVFM);
                            htServisFM.Add("DatInit", callaza_loc_DatInit);
                            if (bServisFM)
                            {
                                callaza_i_sErrMsg = callaza_i_sErrMsg + "\r\n\r\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_24");
                            }

                            // Sent whenever a warning was built, with code 01 and the flag telling
                            // whether service is already due.
                            CALLAZA_p_Bussiness.CALLAZA_m_SendEMail_Servis("servis@vendor.example", "technik@vendor.example", callaza_i_sErrMsg, "01", htServisFM, bServisFM);
                        }

                        // The manager's VAT table is cleared and refilled from the device on each
                        // start: five rates for eKasa, four for the 2010 interface.
                        if (CALLAZA_Mng_FM.SadzbyDPH.Count > 0)
                        {
                            CALLAZA_Mng_FM.SadzbyDPH.Clear();
                        }
                        if (_bIsVerFMeKasa)
                        {
                            CALLAZA_Mng_FM.SadzbyDPH.Add("10", htHodnotyFM["10"].ToString());
                            CALLAZA_Mng_FM.SadzbyDPH.Add("11", htHodnotyFM["11"].ToString());
                            CALLAZA_Mng_FM.SadzbyDPH.Add("12", htHodnotyFM["12"].ToString());
                            CALLAZA_Mng_FM.SadzbyDPH.Add("13", htHodnotyFM["13"].ToString());
                            CALLAZA_Mng_FM.SadzbyDPH.Add("14", htHodnotyFM["14"].ToString());							
                        }
                        else
                        {
                            CALLAZA_Mng_FM.SadzbyDPH.Add("10", htHodnotyFM["10"].ToString());
                            CALLAZA_Mng_FM.SadzbyDPH.Add("11", htHodnotyFM["11"].ToString());
                            CALLAZA_Mng_FM.SadzbyDPH.Add("12", htHodnotyFM["12"].ToString());
                            CALLAZA_Mng_FM.SadzbyDPH.Add("13", htHodnotyFM["13"].ToString());
                        }
                        #endregion
                    }
                }
                else
                {
                    callaza_a_bExit = true;
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_10"); 
                    CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");
                }
            }
            catch (Exception ex)
            {
                // Any error in this method shows its text, switches to running without the module
                // and ends the add-on.
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_11");
                CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg + "\r\n" + ex.Message, 0, "", "", "");

                callaza_i_bRezimBezFM = true;
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_13");
                CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");

                this.CALLAZA_m_LogMsgWrite("S", callaza_i_sFormName, "Stop Add-on (CALLAZA_m_NastavGlobPokladnica)");
                if (CALLAZA_p_Menu != null)
                {
                    base.CALLAZA_m_DeleteMenu();
                }
                Application.Exit();  //ukonci sa Add-on
            }
        }

        /// <summary>
        /// Copies the register's printer and receipt settings into the static CALLAZA_Mng_FM and
        /// enables writing to the module. It does nothing without a first register number. A
        /// missing settings row, or any error, only shows a message and leaves the earlier settings
        /// in place.
        /// </summary>
        public void CALLAZA_m_SetUpManazeraFM()
        {
            string callaza_loc_sDiak = "";
            string callaza_loc_sMenaB = "";
            string callaza_loc_sSubStatus = "";
            string callaza_loc_sSubCesta = "";
            string callaza_loc_sTlacServisCislo = "";
            string callaza_loc_sTlacSarza = "";
            string callaza_loc_sTlacFreeText = "";
            string callaza_loc_sTlacLogo = "";

            try
            {
                if (callaza_i_sFCisPokl != "")
                {
                    DataTable callaza_loc_clsDT = CALLAZA_p_Bussiness.CALLAZA_m_GetManazerFM(callaza_i_sFCisPokl);

                    if (callaza_loc_clsDT.Rows.Count > 0)
                    {
                        string callaza_loc_sDiakO = callaza_loc_clsDT.Rows[0]["dia"].ToString();
                        callaza_loc_sMenaB = callaza_loc_clsDT.Rows[0]["curr"].ToString();
                        callaza_loc_sSubStatus = callaza_loc_clsDT.Rows[0]["sub"].ToString();
                        callaza_loc_sSubCesta = callaza_loc_clsDT.Rows[0]["subc"].ToString();
                        callaza_loc_sTlacServisCislo = callaza_loc_clsDT.Rows[0]["tsc"].ToString();
                        callaza_loc_sTlacSarza = callaza_loc_clsDT.Rows[0]["tsz"].ToString();
                        callaza_loc_sTlacFreeText = callaza_loc_clsDT.Rows[0]["tft"].ToString();
                        callaza_loc_sTlacLogo = callaza_loc_clsDT.Rows[0]["logo"].ToString();
                        //min_s
                        switch (callaza_loc_sDiakO.ToUpper())
                        {
                            case "CP852":
                                callaza_loc_sDiak = "CP852";
                                break;
                            case "NODIAC":
                                callaza_loc_sDiak = "NODIAC";
                                break;
                            default: //""
                                callaza_loc_sDiak = "";
                                break;
                        }
                        //min_e

                        CALLAZA_Mng_FM.KodovanieBlocku = callaza_loc_sDiak;
                        CALLAZA_Mng_FM.MenaBlocku = callaza_loc_sMenaB;

                        // Values other than 1 and 2 leave ExportujEsc as
                        // CALLAZA_m_NastavGlobPokladnica reset it, false.
                        if (callaza_loc_sSubStatus == "1") //false
                        {
                            CALLAZA_Mng_FM.ExportujEsc = false;
                        }
                        else if (callaza_loc_sSubStatus == "2") //true
                        {
                            CALLAZA_Mng_FM.ExportujEsc = true;
                        }

                        CALLAZA_Mng_FM.CestaKSuboru = callaza_loc_sSubCesta;
                        CALLAZA_Mng_FM.TlacSercis = callaza_loc_sTlacServisCislo == "Y";
                        CALLAZA_Mng_FM.TlacSarze = callaza_loc_sTlacSarza == "Y";
                        CALLAZA_Mng_FM.TlacFreeText = callaza_loc_sTlacFreeText == "Y";

                        CALLAZA_Mng_FM.SuplikPredDokladom = CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_SPT") == "Y";

                        string callaza_loc_sTlacBezRezacky = CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_TBR");

                        CALLAZA_Mng_FM.TlacLogo = callaza_loc_sTlacLogo == "Y";
                        CALLAZA_Mng_FM.IsEPeKasa = _bIsVerFMeKasa;
                        CALLAZA_Mng_FM.IsEP2016 = _bIsVerFM2016;
                        // The setting's sense flips with version. For eKasa at 34001 or higher the
                        // flag is true when the setting is N, otherwise when it is Y. So N gives
                        // true on an eKasa version 34500 and false on a 2010 device.
                        CALLAZA_Mng_FM.BezRezaca = _bIsVerFMeKasa && CALLAZA_m_ParseInt(callaza_i_sVerFM) >= 34001 ? callaza_loc_sTlacBezRezacky == "N" : callaza_loc_sTlacBezRezacky == "Y";

                        CALLAZA_Mng_FM.ZapisFM = true;
                    }
                    else
                    {
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_SetUpManazeraFM_01");
                        CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
            }
            catch (Exception ex)
            {
                CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
        }

        /// <summary>
        /// Decides whether the device can be reached. NTS, and any type other than TSL and TSR,
        /// returns true at once. For TSL and TSR with module type 1 and all three values set, the
        /// earlier values are reused. Otherwise the TS data row for this client supplies the
        /// folder, interval, attempts and register numbers, with 500 and 100 as defaults for empty
        /// or zero values; with no row the user picks the folder. The result is true only when a
        /// folder path is known.
        /// </summary>
        private bool CALLAZA_m_GetConnectionData()
        {
            bool bRet = false;
            try
            {
                if (callaza_i_sTypPrip == "TSL" || callaza_i_sTypPrip == "TSR")
                {
                    if (callaza_i_sTypFM == "1" && callaza_i_sPathToEasyComm != "" && callaza_i_iTimeLoop != 0 && callaza_i_iAttemptNumber != 0)
                    {
                        //*pri TSL, TSR sa nevstupuje do funkcie m_GetInitInfo(), takze naplna sa iba raz pri starte add-onu
                        bRet = true;
                    }
                    else
                    {
                        string callaza_loc_sTimeLoop = "";
                        string callaza_loc_sAttemptNumber = "";
                        string callaza_loc_sClientName = this.CALLAZA_m_GetClientName(callaza_i_sTypPrip);
                        DataTable callaza_loc_clsDT = CALLAZA_p_Bussiness.CALLAZA_m_GetTS_Data(callaza_loc_sClientName);
                        if (callaza_loc_clsDT.Rows.Count > 0)
                        {
                            callaza_i_sPathToEasyComm = callaza_loc_clsDT.Rows[0]["U_CALLAZA_DIR"].ToString();
                            callaza_loc_sTimeLoop = callaza_loc_clsDT.Rows[0]["U_CALLAZA_PCO"].ToString();
                            if (callaza_loc_sTimeLoop != "" && callaza_loc_sTimeLoop != "0")
                            {
                                callaza_i_iTimeLoop = CALLAZA_m_ParseInt(callaza_loc_sTimeLoop);
                            }
                            else
                            {
                                callaza_i_iTimeLoop = 500;
                            }
                            callaza_loc_sAttemptNumber = callaza_loc_clsDT.Rows[0]["U_CALLAZA_PPO"].ToString();
                            if (callaza_loc_sAttemptNumber != "" && callaza_loc_sAttemptNumber != "0")
                            {
                                callaza_i_iAttemptNumber = CALLAZA_m_ParseInt(callaza_loc_sAttemptNumber);
                            }
                            else
                            {
                                callaza_i_iAttemptNumber = 100;
                            }
                            callaza_i_sFCisPokl = callaza_loc_clsDT.Rows[0]["U_CALLAZA_MPKL"].ToString();
                            callaza_i_sLCisPokl = callaza_loc_clsDT.Rows[0]["U_CALLAZA_OPKL"].ToString();
                        }
                        else
                        {
                            // Without a stored row the register numbers stay as they were, and
                            // only the folder and default timings are set.
                            string callaza_loc_sFileName = this.CALLAZA_m_GetFolderToEasyComm();
                            if (callaza_loc_sFileName != "")
                            {
                                callaza_i_sPathToEasyComm = callaza_loc_sFileName;
                                callaza_i_iTimeLoop = 500;
                                callaza_i_iAttemptNumber = 100;
                            }
                        }

                        if (callaza_i_sPathToEasyComm != ""  )
                        {
                            bRet = true;
                        }
                    }
                }
                else
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return bRet;
        }

        /// <summary>
        /// Gives the name used to look up TS data, in upper case: the machine name for NTS and TSL,
        /// and for TSR the client name from environment variables, with the machine name as
        /// fallback. Any other type gives an empty string.
        /// </summary>
        public string CALLAZA_m_GetClientName(string callaza_a_sTypPrip)
        {
            string callaza_loc_sRet = "";

            try
            {
                switch (callaza_a_sTypPrip)
                {
                    case "NTS":
                    case "TSL":
                        callaza_loc_sRet = Environment.MachineName.ToUpper();
                        break;
                    case "TSR":
                        callaza_loc_sRet = base.CALLAZA_m_GetClientNameEV().ToUpper();
                        if (callaza_loc_sRet == "")
                        {
                            callaza_loc_sRet = Environment.MachineName.ToUpper();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return callaza_loc_sRet;
        }

        public bool CALLAZA_m_TerminalServicesConnected()
        {
            return CALLAZA_m_TerminalServicesConnected(false);
        }

        public bool CALLAZA_m_TerminalServicesConnected(bool callaza_a_bShutdown)
        {
            // True only for TSL and TSR; NTS or an empty type gives false.
            bool callaza_loc_bReturn = false;
            switch (callaza_i_sTypPrip)
            {
                case "TSL":
                case "TSR":
                    callaza_loc_bReturn = true;
                    break;
                case "NTS":
                    callaza_loc_bReturn = false;
                    break;
            }

            return callaza_loc_bReturn;
        }

        /// <summary>
        /// Returns the cached folder or, if none, tries CALLAZA_m_GetConnectionData, which may ask
        /// the user for one. Errors are shown and give an empty path.
        /// </summary>
        public string CALLAZA_m_GetPath_TS()
        {
            string callaza_loc_sReturn = "";

            try
            {
                if (callaza_i_sPathToEasyComm != "")
                {
                    callaza_loc_sReturn = callaza_i_sPathToEasyComm;
                }
                else if (this.CALLAZA_m_GetConnectionData())
                {
                    callaza_loc_sReturn = callaza_i_sPathToEasyComm;
                }
            }
            catch (Exception ex)
            {
                CALLAZA_p_Bussiness.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
            return callaza_loc_sReturn;
        }

        public int CALLAZA_m_GetTimeLoop_TS()
        {
            return callaza_i_iTimeLoop;
        }

        public int CALLAZA_m_GetAttemptNumber_TS()
        {
            return callaza_i_iAttemptNumber;
        }

        /// <summary>
        /// Asks for the folder holding the exchange program and accepts it only if the executable
        /// named in the check exists there. A cancelled or wrong choice shows a message and returns
        /// an empty string.
        /// </summary>
        public string CALLAZA_m_GetFolderToEasyComm()
        {
            string callaza_loc_sPath = "";

            try
            {
                callaza_loc_sPath = CALLAZA_m_FolderBrowserDialogWitPath(@"\\tsclient", "Vyberte cestu k súboru EasyComm.exe");

                if (!File.Exists(callaza_loc_sPath + "\\Easycomm.exe"))
                {
                    callaza_loc_sPath = "";
                    CALLAZA_p_Bussiness.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Nesprávne vyplnená cesta!", 1, "", "", "");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return callaza_loc_sPath;
        }

        /// <summary>
        /// Looks up a company posting-period value for a date, either parsed from SQL form or now
        /// when the date is null. It uses the first period whose posting range contains that date.
        /// Keys LINKACT_3, LINKACT_24 and DFLTCARD select the cash receipt account, the rounding
        /// account and the period's InvoicePaymentBP value. No matching period, or an unknown key,
        /// returns an empty string.
        /// </summary>
        public string CALLAZA_m_GetCompanyServicesInfo(string callaza_a_sInfo, string callaza_a_sDate)
        {
            string callaza_loc_sReturn = "";
            try
            {
                CompanyService callaza_loc_clsCompanyService = CALLAZA_p_SboCompany.GetCompanyService();
                PeriodCategoryParamsCollection callaza_loc_clsPeriods = callaza_loc_clsCompanyService.GetPeriods();
                PeriodCategoryParams callaza_loc_clsPeriod = null;
                PeriodCategory callaza_loc_clsVratPeriod = null;
                bool bExistPeriod = false;

                DateTime callaza_loc_dtDate;
                if (callaza_a_sDate != null)
                {
                    callaza_loc_dtDate = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSqlToDateTime(callaza_a_sDate);
                }
                else
                {
                    callaza_loc_dtDate = DateTime.Now;
                }

                if (callaza_loc_clsPeriods.Count > 0)
                {
                    for (int i = 0; i < callaza_loc_clsPeriods.Count; i++)
                    {
                        callaza_loc_clsPeriod = callaza_loc_clsPeriods.Item(i);
                        callaza_loc_clsVratPeriod = callaza_loc_clsCompanyService.GetPeriod(callaza_loc_clsPeriod);
                        if ((callaza_loc_dtDate >= callaza_loc_clsVratPeriod.FromPostingDate) && (callaza_loc_dtDate <= callaza_loc_clsVratPeriod.ToPostingDate))
                        {
                            bExistPeriod = true;
                            break;
                        }
                    }
                }

                if (bExistPeriod)
                {
                    switch (callaza_a_sInfo.ToUpper())
                    {
                        case "LINKACT_3":
                            callaza_loc_sReturn = callaza_loc_clsVratPeriod.AccountforCashReceipt;
                            break;
                        case "LINKACT_24":
                            callaza_loc_sReturn = callaza_loc_clsVratPeriod.RoundingAccount;
                            break;
                        case "DFLTCARD":
                            callaza_loc_sReturn = callaza_loc_clsVratPeriod.InvoicePaymentBP;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return callaza_loc_sReturn;
        }

        /// <summary>
        /// Shows a folder dialog on a separate single-threaded-apartment thread, which the Windows
        /// Forms folder dialog requires, and blocks with Join until it closes. The thread reads the
        /// description from a field and writes the selected path into the field that held the
        /// argument, so the return value is whatever the dialog left there.
        /// </summary>
        public string CALLAZA_m_FolderBrowserDialogWitPath(string callaza_loc_sSelectedPath, string callaza_a_sDescription)
        {
            callaza_i_sSelectedPath = callaza_loc_sSelectedPath;
            callaza_i_sDescription = callaza_a_sDescription;
            Thread callaza_loc_clsThread = new Thread(new ThreadStart(CALLAZA_m_FolderDialogWithPath));
            callaza_loc_clsThread.SetApartmentState(ApartmentState.STA);
            callaza_loc_clsThread.Start();
            callaza_loc_clsThread.Join();
            callaza_loc_clsThread.Abort();

            return callaza_i_sSelectedPath;
        }

        private void CALLAZA_m_FolderDialogWithPath()
        {
            // A host form with the add-on's name is shown first, and the dialog starts with an
            // empty selected path.
            CALLAZA_BaseForm frmTest = new CALLAZA_BaseForm();
            frmTest.Show();
            frmTest.CALLAZA_p_FolderBrowserDialog.Description = callaza_i_sDescription;
            frmTest.CALLAZA_p_FolderBrowserDialog.SelectedPath = "";
            frmTest.ShowInTaskbar = true;
            frmTest.Name = CALLAZA_p_AddOnName;
            frmTest.Text = CALLAZA_p_AddOnName;

            frmTest.CALLAZA_p_FolderBrowserDialog.ShowDialog();
            callaza_i_sSelectedPath = frmTest.CALLAZA_p_FolderBrowserDialog.SelectedPath;
            frmTest.CALLAZA_p_FolderBrowserDialog.Dispose();
            frmTest.Close();
            frmTest.Dispose();
            frmTest = null;
            System.GC.Collect();
        }

        /// <summary>
        ///Pre testy je lepsie volat explicitne pred 
        /// </summary>
        public void CALLAZA_m_SetCultureInfo()
        {
            // Sets only the calling thread's culture; other threads keep theirs.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        /// <summary>
        /// Decides whether the current company is the production database stored for the register,
        /// and switches to running without the module when it is not. Without an initialized
        /// register every database counts as production. With none stored, the user is asked twice
        /// and only the same answer both times counts. Two yes answers store the current database,
        /// which becomes production only if that succeeds; two no answers and differing answers
        /// each show a notice.
        /// </summary>
        private void CALLAZA_m_HandleProdDB()
        {
            bool callaza_loc_bProdDB = false;

            string callaza_loc_sPDB = CALLAZA_p_Bussiness.CALLAZA_p_PDB.ToUpper();
            string callaza_loc_sCDB = this.CALLAZA_p_SboCompany.CompanyDB.ToUpper();

            if (CALLAZA_p_Bussiness.CALLAZA_m_ExistInitPokladnica(false))
            {
                if (callaza_loc_sCDB == callaza_loc_sPDB)
                {
                    callaza_loc_bProdDB = true;
                }
                else if (callaza_loc_sPDB == "")
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_02");
                    callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                    int callaza_loc_iBtn = CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "");
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_03");
                    callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                    if (CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, callaza_loc_iBtn, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") == callaza_loc_iBtn)
                    {
                        if (callaza_loc_iBtn == 1) //yes
                        {
                            callaza_loc_sPDB = this.CALLAZA_p_SboCompany.CompanyDB;
                            if (CALLAZA_p_Bussiness.CALLAZA_m_SetProdDB(callaza_loc_sPDB))
                            {
                                callaza_loc_bProdDB = true;
                            }
                            else
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_05");
                                CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                            }
                        }
                        else
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_01");
                            callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                            CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        }
                    }
                    else
                    {
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_04");
                        callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                        CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
                else if (callaza_loc_sCDB != callaza_loc_sPDB)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_01");
                    callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                    CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                }
            }
            else
            {
                callaza_loc_bProdDB = true;
            }

            callaza_i_bRezimBezFM = !callaza_loc_bProdDB;
        }

        /// <summary>
        /// Funckia, ktora zisti, či databaza, na ktorú sa chcem pripojiť je produkčná, 
        /// ak je záznam na formulári ako produkčná, no reálne sa doň pripájame ako testovacia, tak avizuje nám Disalog s otázkou, či chceme
        /// ísť aj tak do testovacej verzie, v ktorej nebudeme mať nastavený TESTRezim na testovací. Nastavuje sa to TLAČIDLOM Testovací režim nad bublinou. 
        ///
        /// </summary>
        private void CALLAZA_m_HandleProdDB2010()
        {

            // Unlike CALLAZA_m_HandleProdDB, a non-production database does not stop the module by
            // itself; it only requires the device to be in test mode. After differing answers or a
            // failed store neither flag is set, the mode check is skipped, and the method switches
            // to running without the module. Without an initialized register nothing changes.
            bool callaza_loc_bProdDB = false;
            bool callaza_loc_bSetProdDB = false;

            string callaza_loc_sPDB = CALLAZA_p_Bussiness.CALLAZA_p_PDB.ToUpper();
            string callaza_loc_sCDB = this.CALLAZA_p_SboCompany.CompanyDB.ToUpper();

            if (CALLAZA_p_Bussiness.CALLAZA_m_ExistInitPokladnica(false))
            {           
                if (callaza_loc_sCDB == callaza_loc_sPDB)
                {
                    callaza_loc_bProdDB = true;
                }
                else if (callaza_loc_sPDB == "")
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_02");
                    callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                    int callaza_loc_iBtn = CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "");
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_03");
                    callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                    // The second prompt receives the first answer in the same argument position,
                    // and only an identical second answer confirms it. Yes twice stores this
                    // database as production; no twice keeps it as a test database.
                    if (CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, callaza_loc_iBtn, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") == callaza_loc_iBtn)
                    {
                        if (callaza_loc_iBtn == 1) //yes
                        {
                            callaza_loc_sPDB = this.CALLAZA_p_SboCompany.CompanyDB;
                            if (CALLAZA_p_Bussiness.CALLAZA_m_SetProdDB(callaza_loc_sPDB))
                            {
                                callaza_loc_bProdDB = true;
                            }
                            else
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_05");
                                CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                            }                            
                        }
                        else
                        {
                            callaza_loc_bSetProdDB = true;
                        }
                    }
                    else
                    {
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_04");
                        callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                        CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
                else if (callaza_loc_sCDB != callaza_loc_sPDB)
                {
                    callaza_loc_bSetProdDB = true;
                }
                bool bTestZmena = false;
                // When no production database is stored and the user keeps the current one as test
                // (the "no" path), callaza_loc_bSetProdDB lets the mode comparison still run.
                if (callaza_loc_bProdDB | callaza_loc_bSetProdDB)
                {
                    // Production database with the device in test mode: the user is asked to leave
                    // test mode. For eKasa, m_SetTest updates the stored flag, and success means
                    // the flag is now false. For the 2010 interface, the command returns registry
                    // values whose TS must read false. Declining or failing leaves the change flag
                    // false.
                    if (callaza_loc_bProdDB && callaza_i_bTestRezim) //database zaznam je produkacny, ale reálne som nastavený na testovacom rezime
                    {
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_08");
                        callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");

                        int callaza_loc_iBtn = CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "");
                        if (callaza_loc_iBtn == 1)
                        {
                            if (_bIsVerFMeKasa)
                            {
                                m_SetTest(false);
                                bTestZmena = !callaza_i_bTestRezim;
                            } 
                            else
                            {                           
                                Hashtable htVratProm = new Hashtable();
                                htVratProm.Add("1", "");

                                if (!CALLAZA_m_TerminalServicesConnected())
                                {
                                    CALLAZA_p_FiskalnyModul2010.NastavTestRezim(false, "T-_" + callaza_i_sLCisPokl, ref htVratProm); 
                                }
                                else
                                {
                                    CALLAZA_p_FiskalnyModul2010.NastavTestRezim_TS(false, "T-_" + callaza_i_sLCisPokl, ref htVratProm, CALLAZA_m_GetPath_TS(), CALLAZA_m_GetTimeLoop_TS(), CALLAZA_m_GetAttemptNumber_TS());
                                }

                                // The reply must hold exactly the one requested key; otherwise an
                                // error is shown and the change flag stays false.
                                if (htVratProm.Count == 1)
                                {
                                    Hashtable hTestRez = CALLAZA_EasyPos2010.VratHodnotyZRegFM(htVratProm["1"].ToString().Trim());
                                    bool CALLAZA_loc_bTestRezim = bool.Parse(hTestRez["TS"].ToString());
                                    bTestZmena = !CALLAZA_loc_bTestRezim; //iba vtedy hlasim chybu, ked cyklus nepadol na 3. linke
                                    if(bTestZmena)
                                    {
                                        callaza_i_bTestRezim = CALLAZA_loc_bTestRezim;
                                    }
                                }
                                else
                                {
                                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_09");
                                    CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                }
                            }
                        }
                    }
                    else if (!callaza_loc_bProdDB && !callaza_i_bTestRezim) //database je testovacia, reálne som nastavený na produkčný režim.
                    {
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_06");
                        callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                        int callaza_loc_iBtn = CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "");
                        if (callaza_loc_iBtn == 1)
                        {
                            if (_bIsVerFMeKasa)
                            {
                                m_SetTest(true);
                                bTestZmena = callaza_i_bTestRezim;
                            }
                            else
                            {
                                Hashtable htVratProm = new Hashtable();
                                htVratProm.Add("1", "");
                                                                                                       
                                if (!CALLAZA_m_TerminalServicesConnected())
                                {
                                    CALLAZA_p_FiskalnyModul2010.NastavTestRezim(true, "T+_" + callaza_i_sLCisPokl, ref htVratProm);
                                }
                                else
                                {
                                    CALLAZA_p_FiskalnyModul2010.NastavTestRezim_TS(true, "T+_" + callaza_i_sLCisPokl, ref htVratProm, CALLAZA_m_GetPath_TS(), CALLAZA_m_GetTimeLoop_TS(), CALLAZA_m_GetAttemptNumber_TS());
                                }                            

                                if (htVratProm.Count == 1)
                                {
                                    Hashtable hTestRez = CALLAZA_EasyPos2010.VratHodnotyZRegFM(htVratProm["1"].ToString().Trim());
                                    bool CALLAZA_loc_bTestRezim = bool.Parse(hTestRez["TS"].ToString());
                                    bTestZmena = CALLAZA_loc_bTestRezim;
                                    if(bTestZmena)
                                    {
                                        callaza_i_bTestRezim = CALLAZA_loc_bTestRezim; //iba vtedy hlasim chybu, ked cyklus nepadol na 3. linke
                                    }
                                }
                                else
                                {
                                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_09");
                                    CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                }
                            }
                        }
                    }
                    else if (!callaza_loc_bProdDB && callaza_i_bTestRezim) //database je prod ako test, reálne som nastavený na testovacom rezime. v poriadku, nerobi sa nič, pred zmenou oboznámiť.
                    {
                        // A test database in test mode matches, so the user is only informed. The
                        // last branch, production database in production mode, also counts as
                        // consistent.
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_07");
                        CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        bTestZmena = true;
                    }
                    else
                    {
                        bTestZmena = true;
                    }
                }

                // Any inconsistency that was not resolved switches to running without the module.
                if (!bTestZmena)
                {
                    callaza_i_bRezimBezFM = true;
                    return;
                }
            }
            else
            {
                callaza_loc_bProdDB = true;
            }
        }

        /// <summary>
        /// Sets the stored test flag to Y or N on the register rows whose OPKL equals the master
        /// number of the row for the first register number; single quotes in that number are
        /// doubled. Only a successful update changes _bTest and callaza_i_bTestRezim. Failures and
        /// exceptions show a message and leave both unchanged.
        /// </summary>
        private void m_SetTest(bool a_bTest)
        {
            try
            {
                string sErr = "";
                string squery = "UPDATE T2 SET T2.U_CALLAZA_TEST='callaza_parameter(TEST)' FROM [@CALLAZA_POPKL] T1 INNER JOIN [@CALLAZA_POPKL] T2 ON T2.U_CALLAZA_OPKL=T1.U_CALLAZA_MPKL WHERE T1.U_CALLAZA_OPKL=N'callaza_parameter(MPKL)'";
                squery = squery.Replace("callaza_parameter(TEST)", a_bTest ? "Y" : "N");
                squery = squery.Replace("callaza_parameter(MPKL)", callaza_i_sFCisPokl.Replace("'", "''"));
                if (CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(squery, out sErr))
                {                    
                    _bTest = a_bTest;
                    callaza_i_bTestRezim = _bTest;
                }
                else
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_09");
                    CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg + "\r\n" + sErr, 1, "", "", "");
                }                
            }
            catch (Exception ex) 
            {
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_HandleProdDB_09");
                CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg + "\r\n" + ex.Message, 1, "", "", "");
            }
        }

        /// <summary>
        /// Kontrola ci je potrebny servis FM
        /// </summary>
        public bool m_ServisFM(Hashtable a_htHodnotyFM, Hashtable a_htHodnotyPOPKL, bool a_bCurrentDate, int a_iPocetDniDoServisuLimitX)
        {
            bool bRet = false;
            try
            {
                // The start date comes from key 16. The end point is either now plus the limit in
                // days, or the date in key 17. The count starts at U_CALLAZA_DSEZ from the stored
                // row, or at the start date when that is empty. A count start 1800 days ago with a
                // limit of 10 gives 1810 days, below 1825, so the result is false. Any error shows
                // a message and returns false.
                DateTime callaza_loc_clsStartupD = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeFromSQL(CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeFromFM(a_htHodnotyFM["16"].ToString(), true));
                DateTime callaza_loc_clsExpirationD;

                if (a_bCurrentDate)
                {
                    callaza_loc_clsExpirationD = DateTime.Now;
                    callaza_loc_clsExpirationD = callaza_loc_clsExpirationD.AddDays(a_iPocetDniDoServisuLimitX);
                }
                else
                {
                    callaza_loc_clsExpirationD = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeFromSQL(CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeFromFM(a_htHodnotyFM["17"].ToString(), true));
                }


                DateTime callaza_loc_clsCheckingD;

                string callaza_loc_sTest = a_htHodnotyPOPKL["U_CALLAZA_DSEZ"].ToString();
                if (callaza_loc_sTest == "")
                {
                    callaza_loc_clsCheckingD = callaza_loc_clsStartupD;
                }
                else
                {
                    callaza_loc_clsCheckingD = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeFromSQL(CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeFromFM(callaza_loc_sTest, true));
                }

                TimeSpan ts = callaza_loc_clsExpirationD.Subtract(callaza_loc_clsCheckingD);
                double dDayDiff = ts.TotalDays;

                if (a_bCurrentDate)
                {
                    // The cast truncates, so 1824.9 days counts as 1824 and stays below the limit.
                    if ((Int32)dDayDiff >= 1825) 
                    {
                        bRet = true;
                    }
                }
                else
                {
                    if ((Int32)dDayDiff >= 1642) //tato hodnota, ktora sa porovnava so zavislostami v db pre kontrolu pri uzatvore pokladnice
                    {
                        bRet = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
            return bRet;
        }
        

        /// <summary>
        /// Computes whole days from now until the date in key 17, truncated toward zero, returns
        /// the count through the reference, and reports true when it is at or below the limit. With
        /// 30.7 days left and a limit of 40 the count is 30 and the result true; a date already
        /// past gives a negative count and also true. Errors show a message and return false.
        /// </summary>
        public bool m_ServisFMeKasa(Hashtable a_htHodnotyFM, int a_iPocetDniDoServisuLimitX, ref int a_iPocetDniDoServisu)
        {
            bool bRet = false;
            try
            {
                DateTime callaza_loc_clsCheckingD= DateTime.Now;
                DateTime callaza_loc_clsExpirationD = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeFromSQL(CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeFromFM(a_htHodnotyFM["17"].ToString(), true));
                
                a_iPocetDniDoServisu = (int)(callaza_loc_clsExpirationD - callaza_loc_clsCheckingD).TotalDays;

                if (a_iPocetDniDoServisu <= a_iPocetDniDoServisuLimitX)
                {
                    bRet = true;
                }              
            }
            catch (Exception ex)
            {
                CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
            return bRet;
        }

        
        /// <summary>
        /// Reads only the version key 1000 from the device, through the interface matching
        /// _iDefaultTypFM. It then sets the eKasa or 2016 flag from the number and swaps the
        /// interface object if the version needs the other one. Version 30500 sets the eKasa flag;
        /// 22000 sets the 2016 flag. The read follows the same connection rules as
        /// CALLAZA_m_NastavGlobPokladnica, and a wrong key count throws.
        /// </summary>
        private void m_GetTypeFM()
        {
            Hashtable htHodnotyFM = new Hashtable();
            if (_iDefaultTypFM == 1)
            {
                htHodnotyFM.Add("1000", ""); //VERZIA_FM 
            }
            else
            {
                htHodnotyFM.Add("1000", ""); //VERZIA_FM 
            }
            int iPocetVFM = htHodnotyFM.Count;

            bool callaza_loc_bTerminalServicesConnected = CALLAZA_m_GetConnectionData();
            if (callaza_loc_bTerminalServicesConnected)
            {
                if (callaza_i_sTypPrip == "NTS")
                {
                    #region NTS
                    try
                    {

                        if (_iDefaultTypFM == 1)
                        {
                            CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref htHodnotyFM);
                        }
                        else
                        {
                            CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref htHodnotyFM);
                        }
                    }
                    catch
                    {
                        // A failed direct read is reported, the connection-type file is removed,
                        // and the stored version stays as it was.
                        callaza_loc_bTerminalServicesConnected = false;
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_01");
                        CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 0, "", "", "");
                        if (File.Exists(CALLAZA_p_Bussiness.CALLAZA_p_AddOn.CALLAZA_p_AddOnStartUpPath + "TypeConnection.CALLAZA"))
                        {
                            try
                            {
                                File.Delete(CALLAZA_p_Bussiness.CALLAZA_p_AddOn.CALLAZA_p_AddOnStartUpPath + "TypeConnection.CALLAZA");
                            }
                            catch
                            { }
                        }
                    }
                    #endregion //NTS
                }
                else
                {
                    if (_iDefaultTypFM == 1)
                    {
                        CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref htHodnotyFM, CALLAZA_m_GetPath_TS(), "in_" + callaza_i_sLCisPokl, CALLAZA_m_GetTimeLoop_TS(), CALLAZA_m_GetAttemptNumber_TS());                       
                    }
                    else
                    {                         
                        CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref htHodnotyFM, CALLAZA_m_GetPath_TS(), "in_" + callaza_i_sLCisPokl, CALLAZA_m_GetTimeLoop_TS(), CALLAZA_m_GetAttemptNumber_TS());        
                    }
                }
            }
            if (callaza_loc_bTerminalServicesConnected)
            {
                if (htHodnotyFM.Count != iPocetVFM)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_NastavGlobPokladnica_02");
                    throw (new Exception(callaza_i_sErrMsg + " (GetTypeFM)"));
                }

                if (_iDefaultTypFM==1)
                {                    
                    callaza_i_sVerFM = htHodnotyFM["1000"].ToString();
                }
                else
                {
                    callaza_i_sVerFM = htHodnotyFM["1000"].ToString();
                }

                int iVerFm = CALLAZA_m_ParseInt(callaza_i_sVerFM);
                _iVerFMnew = iVerFm;
                // Versions from 30001 up use the eKasa interface. Below 35001, the field numbers
                // in CALLAZA_EasyPoseKasa.GetValue are set to the fixed older set shown here.
                if (iVerFm >= 30001)
                {
                    _bIsVerFMeKasa = true;
                    #region[2021.10.08] nadstavba 35000
                    //stary easypos
                    if (iVerFm < 35001)
                    {
                            CALLAZA_EasyPoseKasa.GetValue.Sden_z0 = "42";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_z1 = "43";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_d1 = "44";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_z2 = "45";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_d2 = "46";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_docs = "50";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_docs2 = "51";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_plat1 = "52";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_plat2 = "53";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_plat3 = "54";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_plat4 = "55";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_plat5 = "56";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_plat6 = "57";
                            CALLAZA_EasyPoseKasa.GetValue.Skasa = "58";
                            CALLAZA_EasyPoseKasa.GetValue.Skasa2 = "59";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_date = "61";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_sum = "60";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_hv = "47";
                            CALLAZA_EasyPoseKasa.GetValue.Doklad = "66";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_paragon_docs = "67";
                            CALLAZA_EasyPoseKasa.GetValue.DUdocs = "63";
                            CALLAZA_EasyPoseKasa.GetValue.B_z0 = "90";
                            CALLAZA_EasyPoseKasa.GetValue.B_z1 = "91";
                            CALLAZA_EasyPoseKasa.GetValue.B_d1 = "92";
                            CALLAZA_EasyPoseKasa.GetValue.B_z2 = "93";
                            CALLAZA_EasyPoseKasa.GetValue.B_d2 = "94";
                            CALLAZA_EasyPoseKasa.GetValue.B_hv = "99";
                            CALLAZA_EasyPoseKasa.GetValue.B_sum = "100";
                            CALLAZA_EasyPoseKasa.GetValue.vydavok = "115";
                            CALLAZA_EasyPoseKasa.GetValue.hotovost = "119";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky1 = "120";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky2 = "121";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky3 = "122";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky4 = "123";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky5 = "124";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky6 = "125";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky7 = "126";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky8 = "127";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky9 = "128";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky10 = "129";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky11 = "130";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky12 = "131";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky13 = "132";
                            CALLAZA_EasyPoseKasa.GetValue.riadok_hlavicky14 = "133";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_plat1_U = "207";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_plat2_U = "208";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_plat3_U = "209";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_plat4_U = "210";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_plat5_U = "211";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_plat6_U = "212";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_z0_U = "202";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_z1_U = "203";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_d1_U = "204";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_z2_U = "205";
                            CALLAZA_EasyPoseKasa.GetValue.Sden_d2_U = "206";
                    }
                    #endregion
                }
                else if(iVerFm >= 21180)
                {
                    _bIsVerFM2016 = true;
                }
                #region Seting local vars

                // The object is swapped only when the default type and the detected version
                // disagree: eKasa versions with default type 2 get the eKasa object, and lower
                // versions with default type 1 get the 2010 object.
                if (_bIsVerFMeKasa)
                {
                    if (_iDefaultTypFM == 2)
                    {
                        if (callaza_i_clsEasyPos2010 != null)
                        {
                            callaza_i_clsEasyPos2010 = null;
                        }
                        if (callaza_i_clsEasyPoseKasa == null)
                        {
                            callaza_i_clsEasyPoseKasa = new CALLAZA_EasyPoseKasa();
                        }
                    }
                }
                else
                {
                    if (_iDefaultTypFM == 1)
                    {
                        if (callaza_i_clsEasyPoseKasa != null)
                        {
                            callaza_i_clsEasyPoseKasa = null;
                        }
                        if (callaza_i_clsEasyPos2010 == null)
                        {
                            callaza_i_clsEasyPos2010 = new CALLAZA_EasyPos2010();
                        }
                    }
                }
                #endregion
            }
        }

        private bool m_GetInitInfo() 
        {
            // Works out this computer's name and connection type. The name is the client name from
            // environment variables when it is set and differs from the machine name, otherwise
            // the machine name. The type is read from a register row registered for that name and
            // joined to its master row. If there is none, the user picks NTS, TSL or TSR, and the
            // choice is used without being stored here. Returns true only when a type is known.
            bool bRet = false;

            try
            {
                string callaza_loc_sTypPrip = "";
                string callaza_loc_sNazovPC = "";
                string callaza_loc_sMachineName = Environment.MachineName.ToUpper(); //Zisti sa automaticky
                string callaza_loc_sClientNameEV = this.CALLAZA_m_GetClientNameEV().ToUpper(); //Zisti sa z environment variables
              
                if (callaza_loc_sClientNameEV != callaza_loc_sMachineName && callaza_loc_sClientNameEV != "")
                {
                    callaza_loc_sNazovPC = callaza_loc_sClientNameEV;
                }
                else
                {
                    callaza_loc_sNazovPC = callaza_loc_sMachineName;
                }
                #region condition
                if (callaza_loc_sNazovPC != "")
                {
                    string callaza_loc_sQuery = "";
                    callaza_loc_sQuery = "SELECT L.U_CALLAZA_ITP FROM [@CALLAZA_POPKL] L INNER JOIN [@CALLAZA_POPKL] F ON F.U_CALLAZA_OPKL=L.U_CALLAZA_MPKL WHERE L.U_CALLAZA_USRC=N'callaza_parameter(PC)'";
                    // Single quotes in the name are doubled before it is placed in the N-prefixed
                    // string literal.
                    callaza_loc_sQuery = callaza_loc_sQuery.Replace("callaza_parameter(PC)", callaza_loc_sNazovPC.Replace("'", "''"));
                    callaza_loc_sTypPrip = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(callaza_loc_sQuery);
                    if (callaza_loc_sTypPrip != "")
                    {
                        callaza_i_sClientName = callaza_loc_sNazovPC;
                        callaza_i_sTypPrip = callaza_loc_sTypPrip;                        
                        bRet = true;
                    }
                    else
                    {
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "m_GetInitInfo_01");
                        callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                        // The return value is the button number, 1 to 3 in caption order; any
                        // other value leaves the type empty and shows an error.
                        int callaza_loc_iRet = CALLAZA_p_Bussiness.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "NTS", "TSL", "TSR");
                        switch (callaza_loc_iRet)
                        {
                            case 1:
                                callaza_loc_sTypPrip = "NTS";
                                break;
                            case 2:
                                callaza_loc_sTypPrip = "TSL";
                                break;
                            case 3:
                                callaza_loc_sTypPrip = "TSR";
                                break;
                        }
                        if (callaza_loc_sTypPrip != "")
                        {
                            callaza_i_sClientName = callaza_loc_sNazovPC;
                            callaza_i_sTypPrip = callaza_loc_sTypPrip;
                            bRet = true;
                        }
                        else
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "m_GetInitInfo_02");
                            CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        }
                    }
                }
                else
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "m_GetInitInfo_03");
                    CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                }
                #endregion //condition
            }
            catch (Exception ex)
            {
                throw ex; 
            }

            return bRet;
        }


        #endregion

        #region CALLAZA_m_WriteAccesToMenu
        /// <summary>
        /// Grants menu write access only to users named MANAGER or SERVISPO, in any case. An error
        /// while reading the user name is logged and denies access.
        /// </summary>
        protected override bool CALLAZA_m_WriteAccesToMenu()
        {
            bool bReturn = false;

            try
            {
                string callaza_loc_sUserName = CALLAZA_p_SboCompany.UserName.ToUpper();

                if ((callaza_loc_sUserName == "MANAGER") || (callaza_loc_sUserName == "SERVISPO"))
                {
                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
                this.CALLAZA_m_LogMsgWrite("E", callaza_i_sFormName, callaza_i_sErrMsg + " " + ex.Message);
            }
            return bReturn;
        }
        #endregion
    }
}

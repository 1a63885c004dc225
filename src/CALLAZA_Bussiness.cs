/*
 * Business logic for the REGPOKLADNA add-on, built on the shared base business class. The
 * constructor stores the add-on, loads each SQL select it needs from one XML file by numeric id,
 * then reads add-on settings and creates the SQL connection, so every select is assigned before
 * those two steps run. Settings, standard messages and the settings rows and tables are held in
 * fields and exposed through properties, several of which also accept writes. The methods cover
 * AdminInfo lookups that fall back from the base class to the SAP company service, and helpers
 * that format currency codes, zero-padded numbers, dates and times. Further methods read the next
 * receipt number from the fiscal module over a direct or terminal services path, resolve the
 * document issuer, and check whether a matrix row holds a price.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using CALLAZA.Base;
using CALLAZA.Base.Bussiness;
using SboCompany = SAPbobsCOM.Company;
using SboForm = SAPbouiCOM.Form;
using SboItem = SAPbobsCOM.Items;
using SboPane = SAPbouiCOM.Pane;
using SboComboBox = SAPbouiCOM.ComboBox;
using SboFolder = SAPbouiCOM.Folder;
using SboEditText = SAPbouiCOM.EditText;
using SboCheckBox = SAPbouiCOM.CheckBox;
using SboApplication = SAPbouiCOM.Application;
using SboStaticText = SAPbouiCOM.StaticText;
using FM = CALLAZA.FiskalnyModul;
using CALLAZA.FiskalnyModul.Easypos;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_Bussiness : CALLAZA.Base.Bussiness.CALLAZA_Bussiness
    {
        // ClassName:   CALLAZA_Bussiness
        // Purpose:     Business logic
        //**************************************************************************

        #region "Private attributes:"

        private CALLAZA_AddOn callaza_i_clsAddOn = null;
        /// <summary>
        /// Serves two purposes: it is the base file name of the XML file the constructor reads its
        /// selects from, and it is the form key used to look up the standard messages. Renaming it
        /// changes both lookups at once.
        /// </summary>
        private string callaza_i_sFormName = "CALLAZA_Bussiness";
        private string callaza_i_sErrMsg = string.Empty;
        /// <summary>
        /// These message texts stay empty strings until CALLAZA_m_ReadStandardMessages fills them,
        /// so the matching CALLAZA_p_Message properties return "" if they are read before that
        /// call.
        /// </summary>
        private string callaza_i_sMessageBOF = "";
        private string callaza_i_sMessageEOF = "";
        private string callaza_i_sMessageYes = "";
        private string callaza_i_sMessageNo = "";
        private string callaza_i_sMessageOK = "";
        private string callaza_i_sMessageCancel = "";
        private string callaza_i_sMessageContinue = "";
        /// <summary>
        /// Starts as null, and CALLAZA_p_Nast hands back whatever is stored here, so a caller that
        /// reads the property must handle a null row.
        /// </summary>
        private DataRow callaza_i_drNast = null;
        /// <summary>
        /// Exposed through CALLAZA_p_NastRP. Like callaza_i_drNast it starts as null, so callers
        /// must check for null before reading columns.
        /// </summary>
        private DataRow callaza_i_drNastRP = null;
        /// <summary>
        /// Both tables start as null and are handed out through CALLAZA_p_VTG1 and CALLAZA_p_OEXD
        /// as the same object references, not copies.
        /// </summary>
        private DataTable callaza_i_dtVTG1 = null;
        private DataTable callaza_i_dtOEXD = null;

        /// <summary>
        /// Date in yyyyMMdd form, the same form that CALLAZA_m_VratDnesDatumInt returns, so the two
        /// can be compared as strings.
        /// </summary>
        private string _sZaokr5c = "20220701";

        /// <summary>
        /// The pattern gives a two-digit day, a two-digit month, a four-digit year and a 24-hour
        /// time with seconds. The dots and colons are literal characters, not culture separators.
        /// </summary>
        private string _sFormatDateTime = "dd.MM.yyyy HH:mm:ss";

        /// <summary>
        /// Every select field below holds SQL text that stays empty until the constructor loads it
        /// from the XML file by its numeric id. Any method that runs a select before construction
        /// finishes would get an empty string.
        /// </summary>
        private string callaza_i_sSelectPOPKL1_96 = "";
        private string callaza_i_sSelectPOPKL2_96 = "";
        private string callaza_i_sSelectEuroReadyDB = "";
        private string callaza_i_sSelectEuroReadyFM = "";
        private string callaza_i_sSelectSeries = "";
        private string callaza_i_sSelectEnabledOper = "";
        private string callaza_i_sSelectExistInitPokl = "";
        private string callaza_i_sSelectUpdatePDB = "";
        private string callaza_i_sSelectKDPH = "";
        private string callaza_i_sSelectDPD = "";
        private string callaza_i_sSelectAktPar = "";
        private string callaza_i_sSelectAutoKey = "";
        private string callaza_i_sSelectEuroInfoFM = "";
        private string callaza_i_sSelectTS = "";
        private string callaza_i_sSelectMPKL = "";
        private string callaza_i_sSelectExistRazPrevzata = "";
        private string callaza_i_sSelectExistPrevzata = "";
        private string callaza_i_sSelectJeUzavreta = "";
        private string callaza_i_sSelectOptUct = "";
        private string callaza_i_sSelectManazerFM = "";
        private string callaza_i_sSelectVystav = "";
        private string callaza_i_sSelectRecordIdByUserRef = "";
        private string callaza_i_sSelectRecordIdByFormValues = "";
        private string callaza_i_sSelectTypFM = "";
        private string callaza_i_sSelectUpdateUSRC = "";
        private string callaza_i_sSelectPOPKL1_2010 = "";
        private string callaza_i_sSelectPOPKL1_eK = "";
        private string callaza_i_sSelectPOPKL2_2010 = "";
        private string callaza_i_sSelectPOPKL2_eK = "";
        private string callaza_i_sSelectPOPKL3_eK = "";
        private string callaza_i_sSelectTypesFM = "";
        private string callaza_i_sSelectTypFMbyOPKL = "";
        private string callaza_i_sSelectMaxPOHOT = "";
        private string callaza_i_sSelectHotInfo = "";
        private string callaza_i_sSelectEnabledOper2010 = "";
        private string callaza_i_sSelectTrzInfo = "";
        private string callaza_i_sSelectNastaveniaRP = "";
        private string callaza_i_sSelectVatGroup = "";
        private string callaza_i_sSelectClosedLines = "";
        private string callaza_i_sSelectPlatbaODLN_DP_65 = "";
        private string callaza_i_sSelectPlatbaODLN_UZ_65 = "";
        private string callaza_i_sSelectPlatbaOINV_65 = "";
        private string callaza_i_sSelectPlatbaODPI_65 = "";
        private string callaza_i_sSelectVTG1 = "";
        private string callaza_i_sSelectNas = "";
        private string callaza_i_sSelectOEXD = "";
        private string callaza_i_sSelectPOPKLeKasa = "";
        private string callaza_i_sSelectNumFieldFormat = "";
        private string callaza_i_sSelectTableDescr = "";
        private string callaza_i_sSelectFieldDescr = "";
        private string callaza_i_sSelectServis01 = "";
        private string callaza_i_sSelectAddonRecordsSKK = "";

        #endregion

        /// <summary>
        ///     Initialize business logic
        /// </summary>
        /// <param name="callaza_a_clsAddOn">
        ///     Add-On class
        /// </param>
        public CALLAZA_Bussiness(CALLAZA_AddOn callaza_a_clsAddOn) : base(callaza_a_clsAddOn)
        {
            // The add-on reference must be set before the selects are loaded, because the SQL file
            // path comes from CALLAZA_p_AddOn, which reads this field.
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            // Every select is looked up in the same file by a numeric id. The ids are not
            // consecutive: 5, 15 and 33 are skipped, and 280, 290 and 98 to 102 sit outside the
            // main run. A field's id must therefore match its entry in the file, not its position
            // in this list.
            callaza_i_sSelectPOPKL1_96 = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 1);
            callaza_i_sSelectPOPKL2_96 = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 2);
            callaza_i_sSelectEuroReadyDB = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 3);
            callaza_i_sSelectEuroReadyFM = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 4);
            callaza_i_sSelectSeries = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 6);
            callaza_i_sSelectEnabledOper = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 7);
            callaza_i_sSelectExistInitPokl = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 8);
            callaza_i_sSelectUpdatePDB = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 9);
            callaza_i_sSelectKDPH = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 10);
            callaza_i_sSelectDPD = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 11);
            callaza_i_sSelectAktPar = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 12);
            callaza_i_sSelectAutoKey = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 13);
            callaza_i_sSelectEuroInfoFM = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 14);
            callaza_i_sSelectTS = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 16);
            callaza_i_sSelectMPKL = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 17);
            callaza_i_sSelectExistRazPrevzata = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 18);
            callaza_i_sSelectExistPrevzata = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 19);
            callaza_i_sSelectJeUzavreta = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 20);
            callaza_i_sSelectOptUct = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 21);
            callaza_i_sSelectManazerFM = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 22);
            callaza_i_sSelectVystav = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 23);
            callaza_i_sSelectRecordIdByUserRef = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 24);
            callaza_i_sSelectRecordIdByFormValues = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 25);
            callaza_i_sSelectTypFM = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 26);          
            callaza_i_sSelectUpdateUSRC = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 27);
            callaza_i_sSelectPOPKL1_2010 = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 28);
            // The eKasa variants of the first two POPKL selects use ids 280 and 290. These ids sit
            // next to their 2010 counterparts 28 and 29, which keeps each pair together in the
            // file.
            callaza_i_sSelectPOPKL1_eK = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 280);
            callaza_i_sSelectPOPKL2_2010 = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 29);
            callaza_i_sSelectPOPKL2_eK = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 290);
            callaza_i_sSelectTypesFM = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 30);
            callaza_i_sSelectTypFMbyOPKL = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 31);
            callaza_i_sSelectMaxPOHOT = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 32);
            callaza_i_sSelectHotInfo = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 34);
            callaza_i_sSelectEnabledOper2010 = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 35);          
            callaza_i_sSelectTrzInfo = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 36);
            callaza_i_sSelectNastaveniaRP = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 37);
            callaza_i_sSelectVatGroup = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 38);
            callaza_i_sSelectClosedLines = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 39);
            callaza_i_sSelectPlatbaODLN_DP_65 = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 40);
            callaza_i_sSelectPlatbaODLN_UZ_65 = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 41);
            callaza_i_sSelectPlatbaOINV_65 = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 42);
            callaza_i_sSelectPlatbaODPI_65 = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 43);
            callaza_i_sSelectVTG1 = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 44);
            callaza_i_sSelectNas = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 45);
            callaza_i_sSelectOEXD = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 46);
            callaza_i_sSelectPOPKLeKasa = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 47);
            callaza_i_sSelectNumFieldFormat = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 98);
            callaza_i_sSelectTableDescr = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 99);
            callaza_i_sSelectFieldDescr = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 100);           
            callaza_i_sSelectServis01 = base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 101);
            callaza_i_sSelectAddonRecordsSKK= base.CALLAZA_m_GetSelectFromXml(CALLAZA_p_AddOn.CALLAZA_p_SqlSourceDirectoryPath + callaza_i_sFormName + CALLAZA_p_AddOn.CALLAZA_p_SqlSourceExtension, 102);

            // Settings are read only after every select field is assigned, so any select this
            // method uses is already loaded when it runs.
            CALLAZA_m_GetAddOnSettings();

            // The connection is created last. Until this line runs, CALLAZA_p_SqlConnection
            // returns null.
            CALLAZA_m_SQL_Connection();
        }

        #region " Properties "

        /// <summary>
        ///     Get Add-On
        /// </summary>
        public CALLAZA_AddOn CALLAZA_p_AddOn { get { return callaza_i_clsAddOn; } }

        /// <summary>
        ///     Standard Message for "Begin of File"
        /// </summary>
        public string CALLAZA_p_MessageBOF { get { return callaza_i_sMessageBOF; } }

        /// <summary>
        ///     Standard Message for "End of File"
        /// </summary>
        public string CALLAZA_p_MessageEOF { get { return callaza_i_sMessageEOF; } }

        /// <summary>
        ///     Standard Message for "Yes"
        /// </summary>
        public string CALLAZA_p_MessageYes { get { return callaza_i_sMessageYes; } }

        /// <summary>
        ///     Standard Message for "No"
        /// </summary>
        public string CALLAZA_p_MessageNo { get { return callaza_i_sMessageNo; } }

        /// <summary>
        ///     Standard Message for "OK"
        /// </summary>
        public string CALLAZA_p_MessageOK { get { return callaza_i_sMessageOK; } }

        /// <summary>
        ///     Standard Message for "Cancel"
        /// </summary>
        public string CALLAZA_p_MessageCancel { get { return callaza_i_sMessageCancel; } }

        /// <summary>
        ///     Standard Message for "Continue"
        /// </summary>
        public string CALLAZA_p_MessageContinue { get { return callaza_i_sMessageContinue; } }

        /// <summary>
        ///     Returns DataRow of Addon table CALLAZA_REGPOKLADNA_NAST
        /// </summary>
        public DataRow CALLAZA_p_Nast { get { return callaza_i_drNast; } }

        /// <summary>
        ///     Static variable which flags increase in SAP Documents and Journals
        /// </summary>
        public bool CALLAZA_p_AllocateM { get { return callaza_i_bAllocateM; } }

        /// <summary>
        ///     Static variable which shows if Addon has been upgraded
        /// </summary>
        public int CALLAZA_p_UPGR { get { return callaza_i_iUPGR; } set { callaza_i_iUPGR = value; } }

        /// <summary>
        ///     Static variable which shows if database is prepared for EURO
        /// </summary>
        public string CALLAZA_p_PDB { get { return callaza_i_sPDB; } set { callaza_i_sPDB = value; } }

        /// <summary>
        /// Getter and setter go straight to callaza_i_bOFA, and no check is made on assignment.
        /// </summary>
        public bool CALLAZA_p_OFA { get { return callaza_i_bOFA; } set { callaza_i_bOFA = value; } }

        /// <summary>
        ///     Static variable which shows the number of digits from right for display of Sums
        /// </summary>
        public decimal CALLAZA_p_DLM { get { return callaza_i_dDLM; } set { callaza_i_dDLM = value; } }

        /// <summary>
        ///     Static variable which shows the way of printing Sum
        /// </summary>
        public string CALLAZA_p_PPU { get { return callaza_i_sPPU; } set { callaza_i_sPPU = value; } }

        /// <summary>
        ///     Static variable which flags printing of Price per pcs in fiscal report
        /// </summary>
        public bool CALLAZA_p_FAK { get { return callaza_i_bFAK; } set { callaza_i_bFAK = value; } }

        /// <summary>
        ///     Static variable which flags print of PRICING on fiscal report
        /// </summary>
        public bool CALLAZA_p_FAP { get { return callaza_i_bFAP; } set { callaza_i_bFAP = value; } }

        /// <summary>
        ///     Static variable which flags printing of EET on fiscal report
        /// </summary>
        public bool CALLAZA_p_DOD { get { return callaza_i_bDOD; } set { callaza_i_bDOD = value; } }

        /// <summary>
        ///     Static variable which flags printing of Business Premise Number on the report
        /// </summary>
        public bool CALLAZA_p_PNZ { get { return callaza_i_bPNZ; } set { callaza_i_bPNZ = value; } }

        /// <summary>
        ///     Static variable which contains Tax Type Code
        /// </summary>
        public string CALLAZA_p_DPUZ { get { return callaza_i_sDPUZ; } set { callaza_i_sDPUZ = value; } }

        /// <summary>
        ///     Static variable which contains name of Default Tax Code
        /// </summary>
        public string CALLAZA_p_DSP { get { return callaza_i_sDSP; } set { callaza_i_sDSP = value; } }

        /// <summary>
        ///     Static variable which contains name Different Tax Rate Code
        /// </summary>
        public string p_ZALO
        {
            // Reads and writes go straight to _sZALO with no validation, so any string, including
            // null, can be stored.
            get { return _sZALO; }
            set { _sZALO = value; }
        }

        /// <summary>
        ///     Static variable which indicates whether or not is the euro cash rounding active for today
        /// </summary>
        public bool p_Zaokr5c { get { return _bZaokr5c; } }

        /// <summary>
        ///     Static variable which indicates whether the receipt data has been saved to the tax device
        /// </summary>
        public bool p_DOZOZ { get { return _bDOZOZ; } }

        /// <summary>
        ///     Returns DataRow of Addon table CALLAZA_REGPOKLADNA_NASTAVENIA_RP
        /// </summary>
        public DataRow CALLAZA_p_NastRP { get { return callaza_i_drNastRP; } }

        /// <summary>
        /// Returns the stored reference, which stays null until the table is assigned. Changes a
        /// caller makes to the returned table are seen by every other user of this property.
        /// </summary>
        public DataTable CALLAZA_p_VTG1 { get { return callaza_i_dtVTG1; } }

        /// <summary>
        /// Like CALLAZA_p_VTG1, this returns the stored table reference itself, which stays null
        /// until the table is assigned.
        /// </summary>
        public DataTable CALLAZA_p_OEXD { get { return callaza_i_dtOEXD; } }

        /// <summary>
        ///     SQL Connection
        /// </summary>
        SqlConnection callaza_i_sqlConnection;
        /// <summary>
        /// The connection is created by CALLAZA_m_SQL_Connection in the constructor, and this
        /// property only exposes it.
        /// </summary>
        public SqlConnection CALLAZA_p_SqlConnection { get { return callaza_i_sqlConnection; } }

        
        #endregion

        #region " Methods "

        /// <summary>
        ///     Get information from AdminInfo table
        /// </summary>
        public override bool CALLAZA_m_GetAdminInfo(string callaza_a_sCode, ref string callaza_a_sValue)
        {
            // Starts as true so that a value already found by the base class is returned as
            // success without contacting SAP.
            bool _bSuccess = true;
            // The base class is asked first. Only when it returns false is the SAP company service
            // queried, and its value then overwrites whatever the base call left in the ref
            // parameter.
            if (!base.CALLAZA_m_GetAdminInfo(callaza_a_sCode, ref callaza_a_sValue))
            {
                try
                {
                    // The company service and its AdminInfo object are fetched again on every call
                    // that reaches this branch. Nothing is cached between calls.
                    SAPbobsCOM.CompanyService sboCompanyService = CALLAZA_p_SboCompany.GetCompanyService();
                    SAPbobsCOM.AdminInfo sboAdminInfo = sboCompanyService.GetAdminInfo();
                    // Only four codes are handled, and they are matched by exact, case-sensitive
                    // string comparison. For example, "address" falls through to the default
                    // branch.
                    switch (callaza_a_sCode)
                    {
                        case "Address":
                            callaza_a_sValue = sboAdminInfo.Address;
                            break;

                        case "TaxDefinitionforVatitem":
                            callaza_a_sValue = sboAdminInfo.TaxDefinitionforVatitem;
                            break;

                        case "DisplayPriceforPriceOnly":
                            // The SAP yes/no enum is turned into "Y" or "N". Any value other than
                            // tYES becomes "N".
                            callaza_a_sValue = (sboAdminInfo.DisplayPriceforPriceOnly == SAPbobsCOM.BoYesNoEnum.tYES ? "Y" : "N");
                            break;

                        // Like DisplayPriceforPriceOnly, only tYES maps to "Y", and any other
                        // value gives "N".
                        case "EnableBranches":
                            callaza_a_sValue = (sboAdminInfo.EnableBranches == SAPbobsCOM.BoYesNoEnum.tYES ? "Y" : "N");
                            break;
        
                        // For an unknown code the value is cleared and false is returned without
                        // throwing, so callers must check the return value.
                        default:
                            callaza_a_sValue = "";
                            _bSuccess = false;
                            break;
                    }
                }
                catch (Exception exc)
                {
                    // The value is cleared and the flag set before rethrowing, but the exception
                    // reaches the caller, so the caller never sees the false return value.
                    callaza_a_sValue = "";
                    _bSuccess = false;
                    throw exc;
                }
            }
            return _bSuccess;
        }

        /// <summary>
        ///     Get messages from addon table CALLAZA_REGPOKLADNA_MESSAGE
        /// </summary>
        public override void CALLAZA_m_ReadStandardMessages()
        {
            // Each message is looked up by form name and a numbered key. Suffixes 01 to 07 map in
            // order to BOF, EOF, Yes, No, OK, Cancel and Continue.
            callaza_i_sMessageBOF = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_01");
            callaza_i_sMessageEOF = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_02");
            callaza_i_sMessageYes = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_03");
            callaza_i_sMessageNo = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_04");
            callaza_i_sMessageOK = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_05");
            callaza_i_sMessageCancel = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_06");
            callaza_i_sMessageContinue = CALLAZA_Lang.CALLAZA_m_GetErrMsgBusiness(callaza_i_sFormName, "CALLAZA_m_ReadStandardMessages_07");
        }

        /// <summary>
        ///     Gets Only Currency Value from the ToString() method
        /// </summary>
        /// <param name="callaza_a_sHodnota">Actual String for the Cut off</param>
        /// <returns>Cutted string - only Currency value</returns>
        public string CALLAZA_m_ZiskajKodMeny(string callaza_a_sHodnota)
        {
            int _iIndex = 0;
            string _sNovy = "";
            System.Collections.ArrayList _aPovolene = null;

            try
            {
                // The culture is applied before the thousand and decimal separators are read
                // below, so those separators are the ones used for filtering.
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfo();

                // The allowed set is the digits 0 to 9, the thousand separator when it is not
                // empty, the decimal separator, a space and a minus sign. Every character outside
                // this set is kept in its original order.
                _aPovolene = new System.Collections.ArrayList();
                for (int _iCis = 0; _iCis < 10; _iCis++) { _aPovolene.Add(_iCis.ToString()); }
                if (CALLAZA_p_AddOn.CALLAZA_p_ThousandSeparator != "") { _aPovolene.Add(CALLAZA_p_AddOn.CALLAZA_p_ThousandSeparator); }
                _aPovolene.Add(CALLAZA_p_AddOn.CALLAZA_p_DecimalSeparator);
                _aPovolene.Add(" ");
                _aPovolene.Add("-");

                // Worked example: with "," as the decimal separator and a space as the thousand
                // separator, "-1 234,50 EUR" loses the minus, digits, spaces and comma, and "EUR"
                // is returned. A null input throws when ToCharArray is called, and the exception
                // is rethrown.
                foreach (char _cZnak in callaza_a_sHodnota.ToCharArray())
                {
                    // Matching compares single-character strings, so a separator longer than one
                    // character can never match and is never removed.
                    if (!_aPovolene.Contains((_cZnak.ToString()))) { _sNovy += _cZnak.ToString(); _iIndex++; }
                }

            }
            catch (Exception exc) { throw exc; }
            return _sNovy;
        }

        /// <summary>
        ///     Fills Left part of the selected String with "0" until there's number of Characters specified by param callaza_a_iDlzkaPola
        /// </summary>
        /// <param name="callaza_a_iCislo">Number which has to be "padded" with "0"</param>
        /// <param name="callaza_a_iDlzkaPola">Number of characters that have to be in the match</param>
        /// <returns>Fills Left part of the selected String with "0" until there's number of Characters specified by param callaza_a_iDlzkaPola</returns>
        public string CALLAZA_m_DoplnStringZlava0(int callaza_a_iCislo, int callaza_a_iDlzkaPola)
        {
            int _iIndex = 0;
            char[] _cTempArray = null;
            string _sNew = "";

            try
            {
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfo();

                // The number's text is taken with the culture just set, and its length is what
                // gets compared with the field width.
                _cTempArray = callaza_a_iCislo.ToString().ToCharArray();

                // The number must fit in the field. A number wider than callaza_a_iDlzkaPola
                // throws, and a negative number counts its minus sign as one character.
                if (_cTempArray.Length > callaza_a_iDlzkaPola)
                {
                    throw new Exception("Lenght of the Array is less then lenght of the Number");
                }

                // A number that already fills the field exactly is returned unchanged, with no
                // zeros added.
                if (_cTempArray.Length == callaza_a_iDlzkaPola)
                {
                    _sNew = callaza_a_iCislo.ToString();
                }

                // For a shorter number, the loop adds one "0" for each missing character and
                // appends the number on the last pass. For example, 42 with width 5 has length 2,
                // so the loop runs 3 times and returns "00042".
                if (_cTempArray.Length < callaza_a_iDlzkaPola)
                {
                    for (_iIndex = 1; _iIndex <= ((callaza_a_iDlzkaPola - _cTempArray.Length)); _iIndex++)
                    {
                        _sNew += "0";
                        if (_iIndex == (callaza_a_iDlzkaPola - _cTempArray.Length))
                        {
                            _sNew += callaza_a_iCislo.ToString();
                        }
                    }
                }
            }
            catch (Exception exc) { throw exc; }
            return _sNew;
        }

        /// <summary>
        ///     Returns "YYYYMMDD" format of the actual date
        /// </summary>
        /// <returns>Actual date in "YYYYMMDD" format</returns>
        public string CALLAZA_m_VratDnesDatumInt()
        {
            int _iYYYY = 0;
            int _iMM = 0;
            int _iDD = 0;
            string _sE = "";
            string _sF = "";
            string _sG = "";

            try
            {
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfo();

                // DateTime.Now is read only once, so the year, month and day all come from the
                // same instant, even across midnight.
                DateTime _dt = DateTime.Now;
                _iYYYY = _dt.Year;
                _iMM = _dt.Month;
                _iDD = _dt.Day;
                // Day and month are zero-padded to two digits, so month 3 and day 5 give "03" and
                // "05" after the four-digit year. The year itself is not padded.
                if (_iDD >= 10) { _sE = _iDD.ToString(); } else { _sE = "0" + _iDD.ToString(); }
                if (_iMM >= 10) { _sF = _iMM.ToString(); } else { _sF = "0" + _iMM.ToString(); }
                _sG = _iYYYY.ToString() + _sF + _sE;
            }
            catch (Exception exc) { throw exc; }
            return _sG;
        }

        /// <summary>
        ///     Returns actual seconds in format "SS"
        /// </summary>
        /// <returns>Actual seconds in format "SS"</returns>
        public string CALLAZA_m_VratSekundy()
        {
            int _iSs = 0;
            string _sH = "";
            try
            {
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfo();

                // Seconds range from 0 to 59. Values below 10 get a leading zero, so 7 becomes
                // "07".
                _iSs = System.DateTime.Now.Second;
                if (_iSs >= 10) { _sH = _iSs.ToString(); } else { _sH = "0" + _iSs.ToString(); }
            }
            catch (Exception exc) { throw exc; }
            return _sH;
        }

        /// <summary>
        /// Returns the current local time as an integer in hhmm form. The method builds zero-padded
        /// hour and minute strings and then parses them, so 09:05 becomes "0905" and then 905, and
        /// the result ranges from 0 to 2359.
        /// </summary>
        public int CALLAZA_m_VratAktualnyCasInt()
        {
            string _sHHMM = "";
            string _sMM = "";

            try
            {
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfo();

                // A single read of Now keeps the hour and minute consistent with each other.
                DateTime _dt = System.DateTime.Now;
                int _iHH = _dt.Hour;
                int _iMM = _dt.Minute;
                string _sHH;
                if (_iHH < 10) 
                {
                    _sHH = "0" + _iHH.ToString(); 
                }
                else 
                {
                    _sHH = _iHH.ToString(); 
                }
                // The minute is padded to two digits so that it always takes the last two
                // positions. Without the padding, 10:05 would give "105" instead of 1005.
                if (_iMM >= 10) { _sMM = _iMM.ToString(); } else { _sMM = "0" + _iMM.ToString(); }
                _sHHMM = _sHH + _sMM;                
            }
            catch (Exception exc) { throw exc; }
            // The parse runs outside the try block. The string always holds only digits, so it
            // parses without error.
            return Int32.Parse(_sHHMM);
        }
        
        /// <summary>
        ///     Returns the following number of the receipt number read from FM
        /// </summary>
        /// <param name="callaza_a_sLCisPokl"></param>
        /// <returns>the following number of the receipt number</returns>
        public int CALLAZA_m_DalsieCisloBlockuzFM(string callaza_a_sLCisPokl)
        {
            // Returns the last receipt count reported by the fiscal module plus one. No exception
            // is caught here, so failures in the module read reach the caller directly.
            int _iDalsieCislo = 0;
            System.Collections.Hashtable _ht = new System.Collections.Hashtable();

            // The eKasa and 2010 fiscal modules report the count under different keys: Sden_docs
            // for eKasa and "50" for 2010. Each branch seeds the Hashtable with the keys to read
            // and empty values, and the module read fills in the values by reference.
            if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
            {
                _ht.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_docs, "");
                _ht.Add("0", "");
                // Without a terminal services session, the module is read directly. Otherwise the
                // TS variant is called with the exchange path, a name built as "pr_" plus the
                // register number (for example "pr_01" for register "01"), a loop time and a
                // number of attempts.
                if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected()) { CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref _ht); } 
                else { CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref _ht, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "pr_" + callaza_a_sLCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS()); }
                // The text value is parsed by the base class and incremented, so a stored "154"
                // yields 155 as the next receipt number.
                _iDalsieCislo = base.CALLAZA_m_ParseInt(_ht[CALLAZA_EasyPoseKasa.GetValue.Sden_docs].ToString()) + 1;            
            }
            else
            {
                _ht.Add("50", "");
                _ht.Add("0", "");
                if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected()) { CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref _ht); } 
                else { CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref _ht, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "pr_" + callaza_a_sLCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS()); }
                // The same parse-and-increment as the eKasa branch, but it reads the value under
                // the 2010 module's "50" key.
                _iDalsieCislo = base.CALLAZA_m_ParseInt(_ht["50"].ToString()) + 1;            
            }
            return _iDalsieCislo;
        }

        /// <summary>
        /// Resolves the issuer code for a document and returns it trimmed, with at most 42
        /// characters.
        /// </summary>
        public string CALLAZA_m_VratVystavitela(bool callaza_a_bAlwaysOUSR, string callaza_a_sOwnerCode)
        {
            string _sOwnerCode = "";
            try
            {
                // The issuer is read from the database for the signed-in user when the caller
                // forces it, when the callaza_i_sUSOC setting is "Y", or when no owner code was
                // passed. Only otherwise is the caller's owner code used as it stands.
                if (callaza_a_bAlwaysOUSR || callaza_i_sUSOC == "Y" || callaza_a_sOwnerCode == "")
                {
                    // The user signature is spliced into the SQL text by replacing the placeholder
                    // callaza_parameter1, so the stored select must contain that exact token.
                    string _sQVystav = callaza_i_sSelectVystav.Replace("callaza_parameter1", CALLAZA_p_AddOn.CALLAZA_p_SboCompany.UserSignature.ToString());
                    // The first value of the first record returned by the adjusted select becomes
                    // the issuer.
                    _sOwnerCode = CALLAZA_m_GetFirstValueFromRecord(_sQVystav);
                }
                else
                {
                    // The caller's owner code is used only when the caller does not force a
                    // lookup, the USOC setting is not "Y" and the code is not empty.
                    _sOwnerCode = callaza_a_sOwnerCode;
                }

                // PadRight before Substring guarantees at least 42 characters, so Substring never
                // throws on short input. For example, a 50-character value is cut to its first 42
                // characters, and "ABC" is padded and then trimmed back to "ABC".
                _sOwnerCode = _sOwnerCode.PadRight(42, ' ').Substring(0, 42).Trim(); //vo vystavovatelovi zostavu odzadu kvoli editacii
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return _sOwnerCode;
        }

        /// <summary>
        /// Checks if row is clean
        /// </summary>
        public bool CALLAZA_m_RiadokJeCisty(SboForm callaza_a_sboForm, string callaza_a_sMatrix, int callaza_a_iRow)
        {
            // Columns "1" and "2" of the given matrix row are read as text, and only these two
            // cells decide the result.
            string _sftCenaNoDP = CALLAZA_m_GetMatrixCellValue(callaza_a_sboForm, callaza_a_sMatrix, "1", callaza_a_iRow);
            string _sftCenaDP = CALLAZA_m_GetMatrixCellValue(callaza_a_sboForm, callaza_a_sMatrix, "2", callaza_a_iRow);

            // False is returned only when both cells are empty or whitespace after trimming. If
            // either cell has any non-space text, the method returns true.
            if (_sftCenaNoDP.Trim().Length == 0 && _sftCenaDP.Trim().Length == 0) { return false; }
            return true;
        }

        #endregion
    }
}

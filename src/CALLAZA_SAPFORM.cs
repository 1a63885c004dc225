/*
 * Stores and fiscally prints till receipts for host sales documents, as one part of a form hook
 * class. When a host document event succeeds and a receipt is pending, CALLAZA_m_HandleFormHD
 * checks the payment permission and compares the entered cash and card amounts with the amount
 * due. If they pass, it calls CALLAZA_m_SaveParagon, which reads the company's decimal accuracy
 * and routes to CALLAZA_m_SaveParagonDOD or CALLAZA_m_SaveParagonFAKT. On success it starts
 * CALLAZA_m_PrintParagonThread on a new thread. CALLAZA_m_PrintParagonFM loads a stored POPRG
 * record and builds fiscal lines from SQL templates read in the constructor, then sends them
 * through CALLAZA_m_FM_TB and writes the fiscal module's totals back to POPRG. The methods share
 * the instance flags, the two parallel message lists and the current document fields.
 */
using System;
using System.Collections;
using System.Threading;
using System.Data;
using CALLAZA_REGPOKLADNA.Objekty;
using DataTable = System.Data.DataTable;

using SAPbouiCOM;

using CALLAZA.Base;
using CALLAZA.Base.Form;
using CALLAZA.Base.Events;
using CALLAZA.FiskalnyModul;

using SAPbobsCOM;

#pragma warning disable CS1591 // Chýbajúci komentár XML pre viditeľný verejný typ alebo člen

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_SAPFORM : CALLAZA_Form
    {
        #region Declarations (main part)

        /// <summary>
        /// Set in the constructor and read through CALLAZA_p_AddOn. CALLAZA_p_Bussiness goes
        /// through this field with no null check, so a null add-on makes the constructor's first
        /// template load throw.
        /// </summary>
        private CALLAZA_AddOn callaza_i_clsAddOn = null; //Referencia na triedu Add-On

        //Premenna s nazvom formulara
        private string callaza_i_sFormName = "CALLAZA_SAPFORM";
        //Premenna s chybovou hlaskou
        private string callaza_i_sErrMsg = string.Empty;
        //Zoznamy hlasok (paralelne: rovnaky index = ta ista hlaska)
        private ArrayList callaza_i_alErrMsg = new ArrayList();
        /// <summary>
        /// Both lists are cleared at the start of CALLAZA_m_HandleFormHD and read in its finally
        /// block. A non-empty entry in the second list marks a mismatched amount, and an empty
        /// entry marks a plain message. That block indexes the second list by the first list's
        /// positions, so both lists must always have the same length.
        /// </summary>
        private ArrayList callaza_i_alErrMsg2 = new ArrayList();

        //Presnost podla nastavenia spolocnosti (text z AdminInfo)
        private string callaza_i_sSumDec = "";
        /// <summary>
        /// These three, with the sum text, are filled by reference from AdminInfo on every
        /// CALLAZA_m_SaveParagon call and then parsed into the integer rounding fields below.
        /// </summary>
        private string callaza_i_sPriceDec = "";
        private string callaza_i_sQtyDec = "";
        private string callaza_i_sPercentDec = "";
        //------------------------------------------------------------------------------------------
        private int callaza_i_iFMRoundingSum = 2;//Počet desatinných miest pre súhrny (FM format)
        /// <summary>
        /// Overwritten from the company accuracy settings on each save. The sum rounding above
        /// keeps its default of 2 unless the receipt currency is CZK, which sets it to 0. Nothing
        /// in this code sets it back to 2.
        /// </summary>
        private int callaza_i_iFMRoundingPrice = 2;//Počet desatinných miest pre jednotkovú cenu (FM format)
        private int callaza_i_iFMRoundingQty = 2;//Počet desatinných miest pre množstvá (FM format)
        private int callaza_i_iFMRoundingPercent = 2;//Počet desatinných miest pre percentá (FM format)
        private int callaza_i_iRoundingVat = 2;//Zaokrúhlenie DPH v riadku

        //Stav dokladu host formulara (HD)
        private bool callaza_i_bHDAddActivated = false;
        /// <summary>
        /// Host document add-state flags. In CALLAZA_m_HandleFormHD a true HDAddOK is turned into
        /// HDAddUpdate once. CALLAZA_m_VynulujPremeneHDAdd runs after every save-and-print attempt.
        /// </summary>
        private bool callaza_i_bHDAddCancel = false;
        private bool callaza_i_bHDAddConfirmed = false;
        private bool callaza_i_bHDAddOK = false;
        private bool callaza_i_bHDAddPass = false;
        private bool callaza_i_bHDAddUpdate = false;
        /// <summary>
        /// When true, the save branch in CALLAZA_m_HandleFormHD runs for any item and form mode,
        /// not only for button "1".
        /// </summary>
        private bool callaza_i_bHDzExistDokl = false;
        private bool callaza_i_bFiskal = false;
        private bool callaza_i_bSKRD = false;
        private bool callaza_i_bPartialPaymentEnabled = false;
        /// <summary>
        /// The only thing that starts a save and print. It is cleared in a finally block after each
        /// attempt, so one request covers at most one successful event.
        /// </summary>
        private bool callaza_FDSPR_bUlozitParagon = false;
        private string callaza_i_sActiveFormUID = "";
        private string callaza_i_sActiveForm146UID = "";
        private object[] callaza_i_aDocumentItems = null;

        //HESA - privilegovane heslo
        private bool callaza_i_bHESA = false;
        private bool callaza_i_bValidateHESA = false;
        private string callaza_i_sHESA = "";
        private string callaza_i_sActiveItemHESA = "";
        private Form callaza_i_sboFormHESA = null;

        //Dodatocne naklady dokladu pre FDPRGM0
        private bool callaza_i_bFDPRG_bExpenses = false;
        /// <summary>
        /// Exposed through a getter-only property, so callers change this list's contents but never
        /// replace the instance.
        /// </summary>
        private ArrayList callaza_i_alFDPRG_alExpenses = new ArrayList();

        //Pokladnicne doklady dokladu (zoznam OPRG pre FZPRG, parametre pre FDPRG)
        private string callaza_i_sPOPRG_IDs = "";
        /// <summary>
        /// Getter-only, like the expenses list. Callers add and remove keys on this same instance.
        /// </summary>
        private Hashtable _htParamFDPRG = new Hashtable();

        //FDGET
        bool callaza_i_bActivatedGET = false;
        /// <summary>
        /// State of the GET exchange, read and written only through the public properties below.
        /// </summary>
        bool callaza_i_bSelectedGET = false;
        bool callaza_i_bCanceledGET = false;
        Hashtable callaza_i_htParamGET = new Hashtable();

        //Aktualny doklad
        public string CALLAZA_sTabulka = "";
        /// <summary>
        /// CALLAZA_m_PrintParagonFM copies the document number, card code and card name into the
        /// fiscal header in that order. They must be set before printing, or the header carries
        /// whatever they held before, empty at first.
        /// </summary>
        public string CALLAZA_sDoklad = "";
        public string CALLAZA_sCardCode = "";
        public string CALLAZA_sCardName = "";

        //SqlSource (CALLAZA_SAPFORM.xml)
        private string callaza_i_sSelectPOPRG = "";
        /// <summary>
        /// SQL templates loaded from the XML source by index. The placeholders callaza_parameter1,
        /// callaza_parameter2 and so on are filled by plain string replacement just before each
        /// query runs.
        /// </summary>
        private string callaza_i_sSelectPlatbaFAKT = "";
        private string callaza_i_sSelectPlatbaDOD1 = "";
        private string callaza_i_sSelectPlatbaDOD2 = "";
        private string callaza_i_sSelectPlatbaODLN_DP = "";
        private string callaza_i_sSelectPlatbaODLN_DPAdd = "";
        private string callaza_i_sSelectPlatbaODLN_UZ = "";
        private string callaza_i_sSelectPlatbaODLN_UZAdd = "";
        private string callaza_i_sSelectSercisSarze = "";
        private string callaza_i_sSelectSercisSarzeNul = "";
        private string callaza_i_sSelectSeries = "";
        private string callaza_i_sSelectStartSaveParagon = "";
        private string callaza_i_sSelectVerifyPOPRG = "";
        private string callaza_i_sSelectVerifyPPRGx = "";
        private string callaza_i_sSelectPP_R1 = "";
        private string callaza_i_sSelectPP_R2 = "";
        private string callaza_i_sSelectPP_R3 = "";
        private string callaza_i_sSelectPP_R4 = "";

        #endregion

        #region Constructor + Properties (main part)

        /// <summary>
        /// Vytvori instanciu objektu (hook do formularov dokladov hostitela)
        /// </summary>
        /// <param name="callaza_a_clsAddOn">Referencia na triedu Add-On</param>
        /// <param name="callaza_a_sFormName">Nazov formulara aplikacie</param>
        /// <param name="callaza_a_ParentObject">Nadradeny objekt</param>
        public CALLAZA_SAPFORM(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            // Must be assigned before the template loads below, because CALLAZA_p_Bussiness reads
            // the add-on through this field.
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            // Template indexes 1 to 18 map one-to-one, in this order, onto the fields. Reordering
            // the XML entries silently changes which query each field holds.
            // CALLAZA_m_PrintParagonFM uses indexes 15, 16 and 17.
            callaza_i_sSelectPOPRG = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
            callaza_i_sSelectPlatbaFAKT = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 2);
            callaza_i_sSelectPlatbaDOD1 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 3);
            callaza_i_sSelectPlatbaDOD2 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 4);
            callaza_i_sSelectPlatbaODLN_DP = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 5);
            callaza_i_sSelectPlatbaODLN_DPAdd = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 6);
            callaza_i_sSelectPlatbaODLN_UZ = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 7);
            callaza_i_sSelectPlatbaODLN_UZAdd = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 8);
            callaza_i_sSelectSercisSarze = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 9);
            callaza_i_sSelectSercisSarzeNul = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 10);
            callaza_i_sSelectSeries = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 11);
            callaza_i_sSelectStartSaveParagon = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 12);
            callaza_i_sSelectVerifyPOPRG = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 13);
            callaza_i_sSelectVerifyPPRGx = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 14);
            callaza_i_sSelectPP_R1 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 15);
            callaza_i_sSelectPP_R2 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 16);
            callaza_i_sSelectPP_R3 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 17);
            callaza_i_sSelectPP_R4 = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 18);
        }

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            // Resolved on every access instead of being cached, so it always follows the add-on's
            // current business object.
            get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }

        /// <summary>
        /// The GET hashtable and its three flags pass straight through to the fields. The setter
        /// replaces the instance, while the flag setters only store the value.
        /// </summary>
        public Hashtable CALLAZA_p_ParamGET
        {
            get { return callaza_i_htParamGET; }
            set { callaza_i_htParamGET = value; }
        }

        public bool CALLAZA_p_ActivatedGET
        {
            get { return callaza_i_bActivatedGET; }
            set { callaza_i_bActivatedGET = value; }
        }

        public bool CALLAZA_p_SelectedGET
        {
            get { return callaza_i_bSelectedGET; }
            set { callaza_i_bSelectedGET = value; }
        }

        public bool CALLAZA_p_CanceledGET
        {
            get { return callaza_i_bCanceledGET; }
            set { callaza_i_bCanceledGET = value; }
        }

        /// <summary>UID otvoreneho formulara Platobne prostriedky (146) k dokladu</summary>
        public string CALLAZA_p_ActiveForm146UID
        {
            get { return callaza_i_sActiveForm146UID; }
            set { callaza_i_sActiveForm146UID = value; }
        }

        public bool CALLAZA_p_Fiskal
        {
            get { return callaza_i_bFiskal; }
            set { callaza_i_bFiskal = value; }
        }

        public bool CALLAZA_p_HESA
        {
            get { return callaza_i_bHESA; }
            set { callaza_i_bHESA = value; }
        }

        public object CALLAZA_p_FormHESA
        {
            get { return callaza_i_sboFormHESA; }
            // The setter casts to Form. A value of another type throws InvalidCastException, and
            // null is stored as null.
            set { callaza_i_sboFormHESA = (Form)value; }
        }

        public bool CALLAZA_p_HDAddCancel
        {
            get { return callaza_i_bHDAddCancel; }
            set { callaza_i_bHDAddCancel = value; }
        }

        public bool CALLAZA_p_HDAddConfirmed
        {
            get { return callaza_i_bHDAddConfirmed; }
            set { callaza_i_bHDAddConfirmed = value; }
        }

        public bool CALLAZA_p_HDAddOK
        {
            get { return callaza_i_bHDAddOK; }
            set { callaza_i_bHDAddOK = value; }
        }

        public bool CALLAZA_p_HDAddPass
        {
            get { return callaza_i_bHDAddPass; }
            set { callaza_i_bHDAddPass = value; }
        }

        public bool CALLAZA_p_HDzExistDokl
        {
            get { return callaza_i_bHDzExistDokl; }
            set { callaza_i_bHDzExistDokl = value; }
        }

        public bool CALLAZA_p_SKRD
        {
            get { return callaza_i_bSKRD; }
            set { callaza_i_bSKRD = value; }
        }

        public bool CALLAZA_p_PartialPaymentEnabled
        {
            get { return callaza_i_bPartialPaymentEnabled; }
            set { callaza_i_bPartialPaymentEnabled = value; }
        }

        /// <summary>Zoznam OPRG (ciarkou oddelene) pokladnicnych dokladov aktualneho dokladu pre FZPRG</summary>
        public string CALLAZA_p_POPRG_IDs
        {
            get { return callaza_i_sPOPRG_IDs; }
            set { callaza_i_sPOPRG_IDs = value; }
        }

        /// <summary>Parametre pre FDPRG (FVPRG_Storno, FDPRG_POPRG)</summary>
        public Hashtable CALLAZA_p_ParamFDPRG
        {
            // Always returns the same instance created with the object. Callers fill it in place
            // before calling FDPRG.
            get { return _htParamFDPRG; }
        }

        public bool CALLAZA_p_FDPRG_bExpenses
        {
            get { return callaza_i_bFDPRG_bExpenses; }
            set { callaza_i_bFDPRG_bExpenses = value; }
        }

        public ArrayList CALLAZA_p_FDPRG_alExpenses
        {
            get { return callaza_i_alFDPRG_alExpenses; }
        }

        #endregion


        #region CALLAZA_m_PrintParagonFAKT / CALLAZA_m_PrintParagonDOD

        /// <summary>
        /// Tlac ulozeneho pokladnicneho dokladu faktury/dobropisu/zalohy (a dodavky bez platby) do FM.
        /// </summary>
        private bool CALLAZA_m_PrintParagonFAKT(string callaza_a_sFormTypeEx, string callaza_a_sFormUID, string callaza_a_sIsICT, Hashtable callaza_a_htSercisSarze, string callaza_a_sMaxID,
            out string callaza_a_sFM_UID, ArrayList callaza_a_alKodFiskalu, decimal callaza_a_dCiastkaCash, decimal callaza_a_dCiastkaCard, decimal callaza_a_dCiastkaCashK)
        {
            // Passes only the stored receipt ID, the batch and serial table and the fiscal code
            // list. The constant "PK_FAKT" reaches only CALLAZA_m_VyhodnotenieNavratenychSumFM.
            return CALLAZA_m_PrintParagonFM("PK_FAKT", callaza_a_htSercisSarze, callaza_a_sMaxID, out callaza_a_sFM_UID, callaza_a_alKodFiskalu);
        }

        /// <summary>
        /// Tlac ulozeneho pokladnicneho dokladu dodavky/vratenej dodavky uhradenej platbou (DPUZ = "Y") do FM.
        /// </summary>
        private bool CALLAZA_m_PrintParagonDOD(string callaza_a_sFormTypeEx, string callaza_a_sFormUID, string callaza_a_sIsICT, Hashtable callaza_a_htSercisSarze, string callaza_a_sMaxID,
            out string callaza_a_sFM_UID, ArrayList callaza_a_alKodFiskalu, decimal callaza_a_dCiastkaCash, decimal callaza_a_dCiastkaCard, decimal callaza_a_dCiastkaCashK)
        {
            // Same shared path as the invoice variant. Only the code handed to
            // CALLAZA_m_VyhodnotenieNavratenychSumFM differs, here "PK_DOD".
            return CALLAZA_m_PrintParagonFM("PK_DOD", callaza_a_htSercisSarze, callaza_a_sMaxID, out callaza_a_sFM_UID, callaza_a_alKodFiskalu);
        }

        /// <summary>
        /// Spolocna cast tlace (podla FDPRG CALLAZA_m_PrintParagonKopiaFAKT/DOD v rezime "FM"): riadky z
        /// PPRG1/PPRG2/PPRG3 (selecty 15-17), platby z hlavicky, CALLAZA_m_FM_TB, zapis hodnot FM do POPRG.
        /// </summary>
        private bool CALLAZA_m_PrintParagonFM(string callaza_a_sKod, Hashtable callaza_a_htSercisSarze, string callaza_a_sMaxID, out string callaza_a_sFM_UID, ArrayList callaza_a_alKodFiskalu)
        {
            // Assigned first, so the out value is defined on every return. It stays empty unless
            // the whole print and update succeed.
            callaza_a_sFM_UID = "";
            DataTable callaza_l_dtFM = null;
            // The stored receipt ID is taken as the text of its parsed integer, and that text is
            // used in every query and in the final update.
            string callaza_l_sOPRG = CALLAZA_m_ParseInt(callaza_a_sMaxID).ToString();
            try
            {
                // Runs before any decimal is parsed or turned into SQL text below, and those
                // numbers are formatted with the current culture.
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfo();
                DataTable callaza_l_dt = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable("SELECT * FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + callaza_l_sOPRG);
                // A missing POPRG record becomes an exception. The catch below shows it and
                // returns false without contacting the fiscal module.
                if (callaza_l_dt.Rows.Count == 0) throw new Exception("Nenašiel sa pokladničný doklad " + callaza_l_sOPRG + "!");
                DataRow callaza_l_dr = callaza_l_dt.Rows[0];
                // The host table name also chooses the line table: Substring(1) + "1" turns "OINV"
                // into "INV1" for callaza_parameter3.
                string callaza_l_sTabulka = callaza_l_dr["U_CALLAZA_SDBA"].ToString();
                string callaza_l_sJCD = callaza_l_dr["U_CALLAZA_JCD"].ToString();
                bool callaza_l_bEVID = callaza_l_dr["U_CALLAZA_EVID"].ToString() == "Y";
                string callaza_l_sMode = callaza_l_dr["U_CALLAZA_MOD"].ToString();
                string callaza_l_sDocEntry = callaza_l_dr["U_CALLAZA_OINV"].ToString();
                string callaza_l_sPokladnik = CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true, "");
                // The ";EXCEPTION=TRUE" suffix is added to the stored mode only when both the
                // eKasa version flag and the exception flag are set.
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa && CALLAZA_p_AddOn.CALLAZA_p_Vynimka)
                    callaza_l_sMode += ";EXCEPTION=TRUE";

                // The special register text goes into the query only for non-EVID receipts. EVID
                // receipts get an empty replacement.
                string callaza_l_sSpecReg = callaza_l_bEVID ? "" : CALLAZA_p_AddOn.CALLAZA_p_SpecReg;
                // The templates are filled by string replacement. parameter2 becomes "1" when JCD
                // is "Y" and "0" otherwise. When p_ZALO is not "0", for example "5", the ZALO
                // placeholder becomes "(SELECT QryGroup5 FROM OITM WHERE ItemCode=T11.ItemCode)".
                // When p_ZALO is "0" it becomes the literal 'N'.
                string callaza_l_sSQL = callaza_i_sSelectPP_R1.Replace("callaza_parameter1", callaza_l_sOPRG)
                    .Replace("callaza_parameter2", callaza_l_sJCD == "Y" ? "1" : "0")
                    .Replace("callaza_parameter3", callaza_l_sTabulka.Substring(1) + "1")
                    .Replace("callaza_parameter(SpecReg)", callaza_l_sSpecReg)
                    .Replace("callaza_parameter(ZALO)", CALLAZA_p_Bussiness.p_ZALO != "0" ? "(SELECT QryGroup" + CALLAZA_p_Bussiness.p_ZALO + " FROM OITM WHERE ItemCode=T11.ItemCode)" : "'N'");
                callaza_l_dtFM = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_l_sSQL);
                // A null fiscal code list is replaced by an empty one, so CALLAZA_m_FM_TB always
                // gets a list.
                ArrayList callaza_l_alDPH = callaza_a_alKodFiskalu ?? new ArrayList();

                // kod riadku FM: predaj/vratenie (eKasa: LL/LV, ZO odpocet zalohy; EVID: F/-F)
                foreach (DataRow callaza_l_od in callaza_l_dtFM.Rows)
                {
                    // The sign of pk decides between sale and return. EVID: 2 gives "F" and -2
                    // gives "-F". In eKasa, a row with zo "Y" becomes "ZO" and loses its REFID and
                    // SPECREG. Otherwise 3 gives "LL" and -3 gives "LV". The result table must
                    // include the pk, zo, REFID, SPECREG and kodfm columns.
                    decimal callaza_l_pk = CALLAZA_m_ParseDecimal(callaza_l_od["pk"].ToString());
                    string callaza_l_sLine;
                    if (callaza_l_bEVID) callaza_l_sLine = callaza_l_pk >= 0 ? "F" : "-F";
                    else if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa && callaza_l_od["zo"].ToString() == "Y") { callaza_l_sLine = "ZO"; callaza_l_od["REFID"] = ""; callaza_l_od["SPECREG"] = ""; }
                    else callaza_l_sLine = callaza_l_pk >= 0 ? "LL" : "LV";
                    // For eKasa, pk is stored as an absolute value, so from here on only kodfm
                    // carries the direction. For example, -2 becomes pk 2 with "LV". Sale lines
                    // also drop their reference ID.
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        if (callaza_l_sLine == "LL") callaza_l_od["REFID"] = "";
                        callaza_l_od["pk"] = Math.Abs(callaza_l_pk);
                    }
                    callaza_l_od["kodfm"] = callaza_l_sLine;
                }

                // dodatocne naklady, zaokruhlenie (PPRG2) a zlavy (PPRG3): LO/LP pripocitanie, LZ zlava
                foreach (string callaza_l_sSel in new string[] { callaza_i_sSelectPP_R2, callaza_i_sSelectPP_R3 })
                {
                    // Templates 16 and 17 take only the receipt ID and the JCD flag. Their rows
                    // are appended to the line table from template 15.
                    DataTable callaza_l_dt2 = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_l_sSel.Replace("callaza_parameter1", callaza_l_sOPRG).Replace("callaza_parameter2", callaza_l_sJCD == "Y" ? "1" : "0"));
                    foreach (DataRow callaza_l_od in callaza_l_dt2.Rows)
                    {
                        // For CZK receipts, rows whose text is exactly "Zaokrúhlenie" are skipped,
                        // so rounding rows never reach the fiscal module.
                        if (CALLAZA_Mng_FM.MenaBlocku == "CZK" && callaza_l_od["text"].ToString() == "Zaokrúhlenie") continue;
                        decimal callaza_l_pk = CALLAZA_m_ParseDecimal(callaza_l_od["pk"].ToString());
                        // NewRow uses the schema from template 15. The ln, pk, jc, sdph and text
                        // values from templates 16 and 17 must therefore fit those columns.
                        DataRow callaza_l_drNew = callaza_l_dtFM.NewRow();
                        callaza_l_drNew["ln"] = callaza_l_od["ln"];
                        // Non-negative amounts become "LO" in eKasa and "LP" otherwise, and
                        // negative amounts become "LZ". In eKasa pk is made positive: -1.50 is
                        // stored as 1.50 with "LZ". Outside eKasa the sign is kept.
                        callaza_l_drNew["pk"] = CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa ? Math.Abs(callaza_l_pk) : callaza_l_pk;
                        callaza_l_drNew["jc"] = callaza_l_od["jc"];
                        callaza_l_drNew["sdph"] = callaza_l_od["sdph"];
                        callaza_l_drNew["text"] = callaza_l_od["text"];
                        callaza_l_drNew["REFID"] = "";
                        callaza_l_drNew["kodfm"] = callaza_l_pk >= 0 ? (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa ? "LO" : "LP") : "LZ";
                        callaza_l_dtFM.Rows.Add(callaza_l_drNew);
                    }
                    // Each helper table is released as soon as its rows are copied. The main line
                    // table is released in the finally block.
                    CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_dt2);
                }

                // hlavicka dokladu pre FM (typ dokladu, cislo, zakaznik, pokladnik)
                ArrayList callaza_l_arrRezia = new ArrayList();
                // Chooses the field that holds the document type text for the header. Any table
                // other than the four listed falls to U_CALLAZA_TDOS.
                switch (callaza_l_sTabulka)
                {
                    case "OINV": callaza_l_arrRezia.Add("U_CALLAZA_TOF"); break;
                    case "ORIN": callaza_l_arrRezia.Add("U_CALLAZA_TOFS"); break;
                    case "ODPI": callaza_l_arrRezia.Add("U_CALLAZA_TZA"); break;
                    case "ODLN": callaza_l_arrRezia.Add("U_CALLAZA_TDO"); break;
                    default: callaza_l_arrRezia.Add("U_CALLAZA_TDOS"); break;
                }
                // The header list is positional: type field, document number, card code, card
                // name, cashier. In eKasa it adds four empty slots and then the footer. Changing
                // the order shifts what CALLAZA_m_PrepareU1U9 puts in each slot.
                callaza_l_arrRezia.Add(CALLAZA_sDoklad);
                callaza_l_arrRezia.Add(CALLAZA_sCardCode);
                callaza_l_arrRezia.Add(CALLAZA_sCardName);
                callaza_l_arrRezia.Add(callaza_l_sPokladnik);
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    callaza_l_arrRezia.Add(""); callaza_l_arrRezia.Add(""); callaza_l_arrRezia.Add(""); callaza_l_arrRezia.Add("");
                    callaza_l_arrRezia.Add(CALLAZA_p_AddOn.CALLAZA_p_Pata);
                }
                string callaza_l_sRegister = CALLAZA_p_Bussiness.CALLAZA_m_PrepareU1U9("FM", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl, callaza_l_arrRezia);

                // platby: hotovost, karta, 0, platidla 4-6
                string[] callaza_l_sPayments = new string[] { callaza_l_dr["U_CALLAZA_CASH"].ToString(), callaza_l_dr["U_CALLAZA_CARD"].ToString(), "0",
                    callaza_l_dr["U_CALLAZA_PLA4"].ToString(), callaza_l_dr["U_CALLAZA_PLA5"].ToString(), callaza_l_dr["U_CALLAZA_PLA6"].ToString() };

                // Payment slots are cash, card, a fixed "0", then tenders 4 to 6 from the POPRG
                // header. The result table is seeded before CALLAZA_m_FM_TB fills it by reference.
                // Text keys start as "", sums as 0M and the receipt number as int 0. The
                // FM_SumZakl keys are not seeded, hence the ContainsKey checks below.
                Hashtable callaza_l_htFM = new Hashtable();
                foreach (string callaza_l_sKey in new string[] { "FM_Err", "FM_UID", "FM_Zauc" }) callaza_l_htFM.Add(callaza_l_sKey, "");
                foreach (string callaza_l_sKey in new string[] { "FM_SumPar", "FM_SumDan1Par", "FM_SumDan2Par", "FM_SumDan3Par", "FM_SumDan4Par", "FM_SumDan5Par", "FM_SumDen", "FM_SumKasa", "FM_Back" }) callaza_l_htFM.Add(callaza_l_sKey, 0M);
                callaza_l_htFM.Add("FM_PRGN", 0);

                // Mode "PB". A null batch and serial table is replaced by an empty one.
                CALLAZA_p_Bussiness.CALLAZA_m_FM_TB("PB", callaza_l_alDPH, callaza_l_dtFM, callaza_a_htSercisSarze ?? new Hashtable(), callaza_l_sPayments, callaza_l_sMode, callaza_l_sJCD, callaza_l_sRegister, ref callaza_l_htFM, callaza_l_bEVID, "");

                // Only results "0" and "1" continue. Any other result returns false before the
                // update, so POPRG stays unmarked as posted and printed. FM_Zauc is passed as true
                // only when it is exactly "1".
                string callaza_l_sErr1 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrintParagon_06");
                string callaza_l_sErr2 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrintParagon_07");
                string callaza_l_sVysl = CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(callaza_l_htFM["FM_Err"].ToString(), callaza_l_htFM["FM_Zauc"].ToString() == "1", callaza_l_sErr1, callaza_l_sErr2);
                if (callaza_l_sVysl != "0" && callaza_l_sVysl != "1") return false;

                // hodnoty vratene FM -> rozdiely proti dokladu
                Hashtable callaza_l_htNazad = new Hashtable();
                // The returned totals are copied under callaza_loc_ names. A missing FM_SumZakl
                // key defaults to 0M.
                callaza_l_htNazad.Add("callaza_loc_dFM_SumPar", callaza_l_htFM["FM_SumPar"]);
                for (int callaza_l_i = 0; callaza_l_i <= 5; callaza_l_i++)
                    callaza_l_htNazad.Add("callaza_loc_dFM_SumZakl" + callaza_l_i + "Par", callaza_l_htFM.ContainsKey("FM_SumZakl" + callaza_l_i + "Par") ? callaza_l_htFM["FM_SumZakl" + callaza_l_i + "Par"] : 0M);
                for (int callaza_l_i = 1; callaza_l_i <= 5; callaza_l_i++)
                    callaza_l_htNazad.Add("callaza_loc_dFM_SumDan" + callaza_l_i + "Par", callaza_l_htFM["FM_SumDan" + callaza_l_i + "Par"]);
                // The difference keys start at 0M and are passed by reference to
                // CALLAZA_m_VyhodnotenieNavratenychSumFM. Whatever they hold afterwards goes into
                // the update.
                foreach (string callaza_l_sKey in new string[] { "rzakl0", "rzakl1", "rzakl2", "rzakl3", "rzakl4", "rzakl5", "rvat", "rvat2", "rvat3", "rvat4", "rvat5", "hvfm" })
                    callaza_l_htNazad.Add(callaza_l_sKey, 0M);
                CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieNavratenychSumFM(callaza_a_sKod, callaza_l_sOPRG, ref callaza_l_htNazad, null, null);

                // The out UID is set only on this success path.
                callaza_a_sFM_UID = callaza_l_htFM["FM_UID"].ToString();
                // Marks the receipt as posted and printed and stores the fiscal receipt number,
                // cashier, totals, differences, UID and back value. Text values double single
                // quotes. Numbers are appended with ToString, so their decimal text follows the
                // current culture.
                string callaza_l_sUpdate = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_ZAUC='Y', U_CALLAZA_PRNT='Y'" +
                    ",U_CALLAZA_PRGN=" + callaza_l_htFM["FM_PRGN"].ToString() +
                    ",U_CALLAZA_USER=N'" + callaza_l_sPokladnik.Replace("'", "''") + "'" +
                    ",U_CALLAZA_SDEN=" + callaza_l_htFM["FM_SumDen"].ToString() +
                    ",U_CALLAZA_SKAS=" + callaza_l_htFM["FM_SumKasa"].ToString() +
                    ",U_CALLAZA_RZAKL0=" + callaza_l_htNazad["rzakl0"] + ",U_CALLAZA_RZAKL1=" + callaza_l_htNazad["rzakl1"] + ",U_CALLAZA_RZAKL2=" + callaza_l_htNazad["rzakl2"] +
                    ",U_CALLAZA_RZAKL3=" + callaza_l_htNazad["rzakl3"] + ",U_CALLAZA_RZAKL4=" + callaza_l_htNazad["rzakl4"] + ",U_CALLAZA_RZAKL5=" + callaza_l_htNazad["rzakl5"] +
                    ",U_CALLAZA_RVAT=" + callaza_l_htNazad["rvat"] + ",U_CALLAZA_RVAT2=" + callaza_l_htNazad["rvat2"] + ",U_CALLAZA_RVAT3=" + callaza_l_htNazad["rvat3"] +
                    ",U_CALLAZA_RVAT4=" + callaza_l_htNazad["rvat4"] + ",U_CALLAZA_RVAT5=" + callaza_l_htNazad["rvat5"] +
                    ",U_CALLAZA_HVFM=" + callaza_l_htNazad["hvfm"] +
                    ",U_CALLAZA_UID=N'" + callaza_a_sFM_UID.Replace("'", "''") + "'" +
                    ",U_CALLAZA_BACKFM=" + callaza_l_htFM["FM_Back"].ToString() +
                    " WHERE U_CALLAZA_OPRG=" + callaza_l_sOPRG;
                // Uses the direct SQL connection when one exists, otherwise the business object's
                // command path. Both run the same statement.
                if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                    CALLAZA_p_Bussiness.CALLAZA_m_SQL_ExecNonQuery(callaza_l_sUpdate);
                else
                    CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sUpdate);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a missing POPRG record, shows the message, displays the
                // last fiscal record and returns false with an empty UID.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
                CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this, callaza_i_sFormName, ex.Message);
                return false;
            }
            finally
            {
                // Runs on every path, including when the line table was never loaded and is still
                // null.
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_dtFM);
            }
        }

        #endregion

        #region CALLAZA_m_SaveParagonDOD

        /// <summary>
        /// True only while CALLAZA_m_SaveParagonDOD's call into CALLAZA_m_SaveParagonFAKT is
        /// running.
        /// </summary>
        private bool callaza_i_bSaveParagonDOD = false;

        /// <summary>
        /// Records the till receipt of a delivery or return when deliveries are paid by a payment
        /// (PNAS.DPUZ = "Y"): the same steps as CALLAZA_m_SaveParagonFAKT, but the payment of the
        /// delivery is created by CALLAZA_m_ZauctujPlatbuDodavkyDP (payment with VAT lines) instead
        /// of the journal entry of CALLAZA_m_ZauctujPlatbuDodavkyUZ.
        /// </summary>
        private bool CALLAZA_m_SaveParagonDOD(string callaza_a_sFormTypeEx, string callaza_a_sFormUID, string callaza_a_sIsICT,
                                           ref Hashtable callaza_a_htSercisSarze, out string callaza_a_sDocID, out string callaza_a_sMaxID, bool callaza_a_bHESA)
        {
            // Set just before the shared save and cleared in the finally block, even when the save
            // throws, so later saves called directly see false.
            callaza_i_bSaveParagonDOD = true;
            try
            {
                return CALLAZA_m_SaveParagonFAKT(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, ref callaza_a_htSercisSarze, out callaza_a_sDocID, out callaza_a_sMaxID, callaza_a_bHESA);
            }
            finally
            {
                callaza_i_bSaveParagonDOD = false;
            }
        }

        #endregion

        #region Functions

        #region CALLAZA_m_HandleFormHD

        /// <summary>
        /// Funkcia pre handle úloh formulára.
        /// </summary>
        /// <param name="callaza_a_sFormTypeEx">Rozšírený typ formulára.</param>
        /// <param name="callaza_a_sFormUID">UID formulára.</param>
        /// <param name="callaza_a_sIsICT">IsICT.</param>
        /// <param name="pVal">Aktuálny objekt udalosti.</param>
        /// <param name="BubbleEvent">Vlajka pre povolenie šírenia udalosti aj pre ostatné subjekty.</param>
        /// <returns>Kontrola uskutočnená/neuskutočnená.</returns>
        private bool CALLAZA_m_HandleFormHD(string callaza_a_sFormTypeEx, string callaza_a_sFormUID, string callaza_a_sIsICT, ref ItemEvent pVal, out bool BubbleEvent)
        {
            // This method never cancels the host event. Failures reach the caller as exceptions.
            BubbleEvent = true;

            // Cleared on every event, so the finally block reports only messages gathered in this
            // pass.
            callaza_i_alErrMsg.Clear();
            callaza_i_alErrMsg2.Clear();

            bool callaza_l_bPrint = false;

            try
            {
                # region ACTION_SUCCESS

                // Nothing runs before the action. Events whose action did not succeed fall
                // straight through to return true.
                if (pVal.ActionSuccess == true)
                {
                    # region BUTTON_1
                    // Enters for button "1" in Add or OK mode, or whenever an existing-document or
                    // AddOK flag is set. For example, item "5" with HDzExistDokl true still
                    // enters.
                    if (((pVal.ItemUID == "1") && (pVal.FormMode == (int)BoFormMode.fm_ADD_MODE)) ||
                        (((pVal.ItemUID == "1") && (pVal.FormMode == (int)BoFormMode.fm_OK_MODE)) || ((callaza_i_bHDzExistDokl == true) || (callaza_i_bHDAddOK == true))))
                    {
                        // A pending AddOK is consumed once and remembered as an update.
                        if (callaza_i_bHDAddOK == true)
                        {
                            callaza_i_bHDAddOK = false;
                            callaza_i_bHDAddUpdate = true;
                        }

                        if (callaza_FDSPR_bUlozitParagon == true)
                        {
                            callaza_l_bPrint = true;
                        }

                        //--- Save and Print
                        if (callaza_l_bPrint == true)
                        {
                            try
                            {
                                #region Start Save And Print

                                bool callaza_l_bVP;
                                // Form types 180 and 179 need the vendor payments permission. All
                                // other forms need the incoming payments permission.
                                if ((callaza_a_sFormTypeEx == "180") || (callaza_a_sFormTypeEx == "179"))
                                {
                                    callaza_l_bVP = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oVendorPayments", true);
                                }
                                else
                                {
                                    callaza_l_bVP = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oIncomingPayments", true);
                                }


                                if (callaza_l_bVP == false)
                                {
                                    // Without the permission, the receipt is flagged as cancelled
                                    // and a message is shown. No save takes place.
                                    CALLAZA_p_AddOn.CALLAZA_p_paragonZrusenie = true;
                                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_HandleFormHD_01");
                                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                }
                                else
                                {
                                    // Amount still due on the host document for the current till,
                                    // from the HD info store.
                                    decimal callaza_l_dSumaNaUhradu = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaNaUhradu);

                                    // True when the sign of the amount due matches the form
                                    // direction: positive for 180 and 179, negative for other
                                    // forms. For example, a due of -10 on another form gives true.
                                    bool callaza_l_bCheckSumaNaUhradu = ((callaza_l_dSumaNaUhradu > 0) && ((callaza_a_sFormTypeEx == "180") || (callaza_a_sFormTypeEx == "179"))) ||
                                                                    ((callaza_l_dSumaNaUhradu < 0) && ((callaza_a_sFormTypeEx != "180") && (callaza_a_sFormTypeEx != "179")));

                                    decimal callaza_l_dVydane = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.Vydane);

                                    // Rejects the payment when cash plus card is zero, when the
                                    // sign matches and Vydane is non-zero, or when the sign does
                                    // not match and Vydane has the opposite sign to the amount
                                    // due. For example, a due of 20 on a form other than 180 or
                                    // 179 with Vydane -5 is rejected.
                                    if ((Math.Abs(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard + CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash) == 0) ||
                                        ((callaza_l_bCheckSumaNaUhradu == true) && (callaza_l_dVydane != 0)) ||
                                        ((callaza_l_bCheckSumaNaUhradu == false) && (callaza_l_dSumaNaUhradu > 0) && (callaza_l_dVydane < 0)) || 
                                        ((callaza_l_bCheckSumaNaUhradu == false) && (callaza_l_dSumaNaUhradu < 0) && (callaza_l_dVydane > 0)))
                                    {
                                        callaza_l_bPrint = false;

                                        // Zero entered amounts with zero due still go on to save,
                                        // for example a zero-value document.
                                        if ((CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard + CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash) == 0 && callaza_l_dSumaNaUhradu == 0)
                                        {
                                            callaza_l_bPrint = true;
                                        }
                                        else
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_p_paragonZrusenie = true;

                                            // The amount in the message is card + cash + converted
                                            // CashK + Vydane. For example, card 10, cash 5,
                                            // converted CashK 0 and Vydane -3 give 12.
                                            decimal callaza_dClenAccountCurrency = Convert.ToDecimal(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard + CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash + CALLAZA_p_Bussiness.CALLAZA_m_ConvertSKK_EUR(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCashK, CALLAZA_p_AddOn.CALLAZA_p_KurzSKK_EUR));
                                            callaza_dClenAccountCurrency += (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.Vydane);

                                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_HandleFormHD_02");
                                            callaza_i_sErrMsg += " " + CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_dClenAccountCurrency.ToString());
                                            callaza_i_sErrMsg += "\n" + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_HandleFormHD_03");

                                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                        }
                                    }


                                    if (callaza_l_bPrint == true)
                                    {
                                        Hashtable callaza_l_htSercisSarze = new Hashtable();
                                        string callaza_l_sDocID = "";
                                        string callaza_l_sMaxID = "";
                                        bool callaza_l_bHESA = false;

                                        // The privileged password state is consumed here, so it
                                        // applies to this one save only.
                                        if (callaza_i_bHESA == true)
                                        {
                                            callaza_i_bHESA = false;
                                            callaza_l_bHESA = true;
                                        }


                                        // CALLAZA_m_SaveParagon catches its own exceptions and
                                        // returns false, so a failed save simply skips printing.
                                        bool callaza_l_bResult = CALLAZA_m_SaveParagon(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, ref callaza_l_htSercisSarze, out callaza_l_sDocID, out callaza_l_sMaxID, callaza_l_bHESA);

                                        string callaza_l_sFM_UID = "";

                                        // Printing starts only after a successful save without the
                                        // privileged password.
                                        if ((callaza_l_bResult == true) && (callaza_l_bHESA == false))
                                        {
                                            try
                                            {
                                                // The thread receives only this Hashtable. The
                                                // amounts are copies of the add-on values at this
                                                // moment, CiastkaCashK is always 0.00M here, and
                                                // RowsData is the object returned by the HD info
                                                // store.
                                                Hashtable callaza_l_htPrintParagon = new Hashtable();

                                                ArrayList callaza_l_alKodFiskalu = new ArrayList();


                                                callaza_l_htPrintParagon.Add("FormTypeEx", callaza_a_sFormTypeEx);
                                                callaza_l_htPrintParagon.Add("FormUID", callaza_a_sFormUID);
                                                callaza_l_htPrintParagon.Add("IsICT", callaza_a_sIsICT);

                                                callaza_l_htPrintParagon.Add("SercisSarze", callaza_l_htSercisSarze);
                                                callaza_l_htPrintParagon.Add("DocID", callaza_l_sDocID);
                                                callaza_l_htPrintParagon.Add("MaxID", callaza_l_sMaxID);
                                                callaza_l_htPrintParagon.Add("FM_UID", callaza_l_sFM_UID);
                                                callaza_l_htPrintParagon.Add("KodFiskalu", callaza_l_alKodFiskalu);

                                                callaza_l_htPrintParagon.Add("CiastkaCash", CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash);
                                                callaza_l_htPrintParagon.Add("CiastkaCard", CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard);
                                                callaza_l_htPrintParagon.Add("CiastkaCashK", 0.00M);

                                                object callaza_l_oRowsData = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RowsData);
                                                callaza_l_htPrintParagon.Add("RowsData", callaza_l_oRowsData);


                                                // The thread is not awaited. The finally block below
                                                // resets the flags and HDAdd state while printing
                                                // may still run.
                                                var callaza_l_oThread = new Thread(CALLAZA_m_PrintParagonThread);
                                                callaza_l_oThread.Start(callaza_l_htPrintParagon);
                                            }
                                            catch (Exception callaza_v_ex)
                                            {
                                                throw callaza_v_ex;
                                            }
                                        }
                                    }
                                }

                                // Clears the global receipt ID after each save attempt that did
                                // not throw.
                                CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG = "";

                                #endregion
                            }
                            catch (Exception callaza_v_ex)
                            {
                                int callaza_l_iErrCode;
                                string callaza_l_sErrMsg;
                                ((SAPbobsCOM.ICompany)base.CALLAZA_p_SboCompany).GetLastError(out callaza_l_iErrCode, out callaza_l_sErrMsg);

                                throw callaza_v_ex;
                            }
                            finally
                            {
                                // Runs after success or failure. The pending-receipt flag and
                                // HDAdd state never carry over to the next event.
                                callaza_FDSPR_bUlozitParagon = false;
                                CALLAZA_m_VynulujPremeneHDAdd();
                            }
                        }
                    }
                    #endregion
                }
                #endregion

                // Reached on every path that did not throw, whether or not anything was saved.
                return true;
            }
            catch (Exception callaza_v_ex)
            {
                // Global state is reset before rethrowing. The finally block below still shows any
                // collected messages.
                CALLAZA_m_VynulujGlobalnePremenne();
                throw callaza_v_ex;
            }
            finally
            {
                // A single message is shown as is. With several, amount entries are counted. If
                // there is more than one, their amounts are joined after "Nezhodujú sa sumy: " and
                // the rounding note is added. Otherwise the full text of the last amount entry is
                // used. Plain messages follow, one per line. For example, messages A, B, C with
                // amounts "1,00", "", "2,00" give the joined line, the note, then B.
                if (callaza_i_alErrMsg.Count > 0)
                {
                    string callaza_l_sErrMsg = "";

                    if (callaza_i_alErrMsg.Count > 1)
                    {
                        int callaza_l_iCnt = 0;

                        for (int callaza_l_iI = 0; callaza_l_iI < callaza_i_alErrMsg2.Count; callaza_l_iI++)
                        {
                            if (callaza_i_alErrMsg2[callaza_l_iI].ToString() != "")
                            {
                                callaza_l_iCnt = callaza_l_iCnt + 1;
                            }
                        }
                        
                        if (callaza_l_iCnt > 1)
                        {
                            for (int callaza_l_iI = 0; callaza_l_iI < callaza_i_alErrMsg2.Count; callaza_l_iI++)
                            {
                                if (callaza_i_alErrMsg2[callaza_l_iI].ToString() != "")
                                {
                                    if (callaza_l_sErrMsg == "")
                                    {
                                        callaza_l_sErrMsg = "Nezhodujú sa sumy: ";
                                        callaza_l_sErrMsg += callaza_i_alErrMsg2[callaza_l_iI].ToString();
                                    }
                                    else
                                    {
                                        callaza_l_sErrMsg += ", " + callaza_i_alErrMsg2[callaza_l_iI].ToString();
                                    }
                                }
                            }

                            callaza_l_sErrMsg += "\nTieto sumy budú zapísané do zaokrúhľovacieho vyrovnania.";
                        }
                        else
                        {
                            for (int callaza_l_iI = 0; callaza_l_iI < callaza_i_alErrMsg2.Count; callaza_l_iI++)
                            {
                                if (callaza_i_alErrMsg2[callaza_l_iI].ToString() != "")
                                {
                                    callaza_l_sErrMsg = callaza_i_alErrMsg[callaza_l_iI].ToString();
                                }
                            }
                        }


                        for (int callaza_l_iI = 0; callaza_l_iI < callaza_i_alErrMsg.Count; callaza_l_iI++)
                        {
                            if (callaza_i_alErrMsg2[callaza_l_iI].ToString() == "")
                            {
                                if (callaza_l_sErrMsg != "")
                                {
                                    callaza_l_sErrMsg += "\n";
                                }

                                callaza_l_sErrMsg += callaza_i_alErrMsg[callaza_l_iI].ToString();
                            }
                        }
                    }
                    else
                    {
                        callaza_l_sErrMsg = callaza_i_alErrMsg[0].ToString();
                    }

                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_l_sErrMsg, 1, "", "", "");
                }
            }
        }
        #endregion

        #region CALLAZA_m_SaveParagon
        /// <summary>
        /// Funkcia pre uloženie paragónu.
        /// </summary>
        /// <param name="callaza_a_sFormTypeEx">Rozšírený typ formulára.</param>
        /// <param name="callaza_a_sFormUID">UID formulára.</param>
        /// <param name="callaza_a_sIsICT">IsICT.</param>
        /// <param name="callaza_a_htSercisSarze">Pole série šarže.</param>
        /// <param name="callaza_a_sDocID">DocID.</param>
        /// <param name="callaza_a_sMaxID">MaxID.</param>
        /// <param name="callaza_a_bHESA">EÁ, Áno/Nie.</param>
        /// <returns>Funkcia vráti Áno/Nie podľa toho, či zavolalo aj uloženie dokladu.</returns>
        private bool CALLAZA_m_SaveParagon(string callaza_a_sFormTypeEx, string callaza_a_sFormUID, string callaza_a_sIsICT, ref Hashtable callaza_a_htSercisSarze, out string callaza_a_sDocID, out string callaza_a_sMaxID, bool callaza_a_bHESA)
        {
            // Defaults are set first, so a thrown exception still leaves false and empty out
            // values.
            bool callaza_l_bResult = false;
            callaza_a_sDocID = "";
            callaza_a_sMaxID = "";

            try
            {
                // The accuracy settings are read again on every save, so changes to the company
                // settings take effect on the next receipt.
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("TotalsAccuracy", ref callaza_i_sSumDec);
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PriceAccuracy", ref callaza_i_sPriceDec);
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("AccuracyofQuantities", ref callaza_i_sQtyDec);
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PercentageAccuracy", ref callaza_i_sPercentDec);

                callaza_i_iFMRoundingPrice = Convert.ToInt32(CALLAZA_m_ParseInt(callaza_i_sPriceDec));
                callaza_i_iFMRoundingQty = Convert.ToInt32(CALLAZA_m_ParseInt(callaza_i_sQtyDec));
                callaza_i_iFMRoundingPercent = Convert.ToInt32(CALLAZA_m_ParseInt(callaza_i_sPercentDec));

                // For CZK receipts, totals are rounded to whole units.
                if (CALLAZA_Mng_FM.MenaBlocku == "CZK")
                {
                    callaza_i_iFMRoundingSum = 0;
                }

                // Only form types 140 and 180 with DPUZ "Y" take the delivery path. For example,
                // 180 with DPUZ "N" goes to CALLAZA_m_SaveParagonFAKT, like every other form type.
                if ((callaza_a_sFormTypeEx == "140") || (callaza_a_sFormTypeEx == "180"))
                {
                    if (CALLAZA_p_Bussiness.CALLAZA_p_DPUZ == "Y")
                    {
                        callaza_l_bResult = CALLAZA_m_SaveParagonDOD(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, ref callaza_a_htSercisSarze, out callaza_a_sDocID, out callaza_a_sMaxID, callaza_a_bHESA);
                    }
                    else
                    {
                        callaza_l_bResult = CALLAZA_m_SaveParagonFAKT(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, ref callaza_a_htSercisSarze, out callaza_a_sDocID, out callaza_a_sMaxID, callaza_a_bHESA);
                    }
                }
                else
                {
                    callaza_l_bResult = CALLAZA_m_SaveParagonFAKT(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, ref callaza_a_htSercisSarze, out callaza_a_sDocID, out callaza_a_sMaxID, callaza_a_bHESA);
                }
            }
            catch (Exception callaza_v_ex)
            {
                // Errors become a message box and the method returns false. The caller cannot tell
                // an exception apart from a save that reported false.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_v_ex.Message, 1, "", "", "");
            }

            return callaza_l_bResult;
        }
        #endregion

        #endregion
    }
}
#pragma warning restore CS1591 // Chýbajúci komentár XML pre viditeľný verejný typ alebo člen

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

        private CALLAZA_AddOn callaza_i_clsAddOn = null; //Referencia na triedu Add-On

        //Premenna s nazvom formulara
        private string callaza_i_sFormName = "CALLAZA_SAPFORM";
        //Premenna s chybovou hlaskou
        private string callaza_i_sErrMsg = string.Empty;
        //Zoznamy hlasok (paralelne: rovnaky index = ta ista hlaska)
        private ArrayList callaza_i_alErrMsg = new ArrayList();
        private ArrayList callaza_i_alErrMsg2 = new ArrayList();

        //Presnost podla nastavenia spolocnosti (text z AdminInfo)
        private string callaza_i_sSumDec = "";
        private string callaza_i_sPriceDec = "";
        private string callaza_i_sQtyDec = "";
        private string callaza_i_sPercentDec = "";
        //------------------------------------------------------------------------------------------
        private int callaza_i_iFMRoundingSum = 2;//Počet desatinných miest pre súhrny (FM format)
        private int callaza_i_iFMRoundingPrice = 2;//Počet desatinných miest pre jednotkovú cenu (FM format)
        private int callaza_i_iFMRoundingQty = 2;//Počet desatinných miest pre množstvá (FM format)
        private int callaza_i_iFMRoundingPercent = 2;//Počet desatinných miest pre percentá (FM format)
        private int callaza_i_iRoundingVat = 2;//Zaokrúhlenie DPH v riadku

        //Stav dokladu host formulara (HD)
        private bool callaza_i_bHDAddActivated = false;
        private bool callaza_i_bHDAddCancel = false;
        private bool callaza_i_bHDAddConfirmed = false;
        private bool callaza_i_bHDAddOK = false;
        private bool callaza_i_bHDAddPass = false;
        private bool callaza_i_bHDAddUpdate = false;
        private bool callaza_i_bHDzExistDokl = false;
        private bool callaza_i_bFiskal = false;
        private bool callaza_i_bSKRD = false;
        private bool callaza_i_bPartialPaymentEnabled = false;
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
        private ArrayList callaza_i_alFDPRG_alExpenses = new ArrayList();

        //Pokladnicne doklady dokladu (zoznam OPRG pre FZPRG, parametre pre FDPRG)
        private string callaza_i_sPOPRG_IDs = "";
        private Hashtable _htParamFDPRG = new Hashtable();

        //FDGET
        bool callaza_i_bActivatedGET = false;
        bool callaza_i_bSelectedGET = false;
        bool callaza_i_bCanceledGET = false;
        Hashtable callaza_i_htParamGET = new Hashtable();

        //Aktualny doklad
        public string CALLAZA_sTabulka = "";
        public string CALLAZA_sDoklad = "";
        public string CALLAZA_sCardCode = "";
        public string CALLAZA_sCardName = "";

        //SqlSource (CALLAZA_SAPFORM.xml)
        private string callaza_i_sSelectPOPRG = "";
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
            callaza_i_clsAddOn = callaza_a_clsAddOn;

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
            get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }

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
            return CALLAZA_m_PrintParagonFM("PK_FAKT", callaza_a_htSercisSarze, callaza_a_sMaxID, out callaza_a_sFM_UID, callaza_a_alKodFiskalu);
        }

        /// <summary>
        /// Tlac ulozeneho pokladnicneho dokladu dodavky/vratenej dodavky uhradenej platbou (DPUZ = "Y") do FM.
        /// </summary>
        private bool CALLAZA_m_PrintParagonDOD(string callaza_a_sFormTypeEx, string callaza_a_sFormUID, string callaza_a_sIsICT, Hashtable callaza_a_htSercisSarze, string callaza_a_sMaxID,
            out string callaza_a_sFM_UID, ArrayList callaza_a_alKodFiskalu, decimal callaza_a_dCiastkaCash, decimal callaza_a_dCiastkaCard, decimal callaza_a_dCiastkaCashK)
        {
            return CALLAZA_m_PrintParagonFM("PK_DOD", callaza_a_htSercisSarze, callaza_a_sMaxID, out callaza_a_sFM_UID, callaza_a_alKodFiskalu);
        }

        /// <summary>
        /// Spolocna cast tlace (podla FDPRG CALLAZA_m_PrintParagonKopiaFAKT/DOD v rezime "FM"): riadky z
        /// PPRG1/PPRG2/PPRG3 (selecty 15-17), platby z hlavicky, CALLAZA_m_FM_TB, zapis hodnot FM do POPRG.
        /// </summary>
        private bool CALLAZA_m_PrintParagonFM(string callaza_a_sKod, Hashtable callaza_a_htSercisSarze, string callaza_a_sMaxID, out string callaza_a_sFM_UID, ArrayList callaza_a_alKodFiskalu)
        {
            callaza_a_sFM_UID = "";
            DataTable callaza_l_dtFM = null;
            string callaza_l_sOPRG = CALLAZA_m_ParseInt(callaza_a_sMaxID).ToString();
            try
            {
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfo();
                DataTable callaza_l_dt = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable("SELECT * FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + callaza_l_sOPRG);
                if (callaza_l_dt.Rows.Count == 0) throw new Exception("Nenašiel sa pokladničný doklad " + callaza_l_sOPRG + "!");
                DataRow callaza_l_dr = callaza_l_dt.Rows[0];
                string callaza_l_sTabulka = callaza_l_dr["U_CALLAZA_SDBA"].ToString();
                string callaza_l_sJCD = callaza_l_dr["U_CALLAZA_JCD"].ToString();
                bool callaza_l_bEVID = callaza_l_dr["U_CALLAZA_EVID"].ToString() == "Y";
                string callaza_l_sMode = callaza_l_dr["U_CALLAZA_MOD"].ToString();
                string callaza_l_sDocEntry = callaza_l_dr["U_CALLAZA_OINV"].ToString();
                string callaza_l_sPokladnik = CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true, "");
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa && CALLAZA_p_AddOn.CALLAZA_p_Vynimka)
                    callaza_l_sMode += ";EXCEPTION=TRUE";

                string callaza_l_sSpecReg = callaza_l_bEVID ? "" : CALLAZA_p_AddOn.CALLAZA_p_SpecReg;
                string callaza_l_sSQL = callaza_i_sSelectPP_R1.Replace("callaza_parameter1", callaza_l_sOPRG)
                    .Replace("callaza_parameter2", callaza_l_sJCD == "Y" ? "1" : "0")
                    .Replace("callaza_parameter3", callaza_l_sTabulka.Substring(1) + "1")
                    .Replace("callaza_parameter(SpecReg)", callaza_l_sSpecReg)
                    .Replace("callaza_parameter(ZALO)", CALLAZA_p_Bussiness.p_ZALO != "0" ? "(SELECT QryGroup" + CALLAZA_p_Bussiness.p_ZALO + " FROM OITM WHERE ItemCode=T11.ItemCode)" : "'N'");
                callaza_l_dtFM = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_l_sSQL);
                ArrayList callaza_l_alDPH = callaza_a_alKodFiskalu ?? new ArrayList();

                // kod riadku FM: predaj/vratenie (eKasa: LL/LV, ZO odpocet zalohy; EVID: F/-F)
                foreach (DataRow callaza_l_od in callaza_l_dtFM.Rows)
                {
                    decimal callaza_l_pk = CALLAZA_m_ParseDecimal(callaza_l_od["pk"].ToString());
                    string callaza_l_sLine;
                    if (callaza_l_bEVID) callaza_l_sLine = callaza_l_pk >= 0 ? "F" : "-F";
                    else if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa && callaza_l_od["zo"].ToString() == "Y") { callaza_l_sLine = "ZO"; callaza_l_od["REFID"] = ""; callaza_l_od["SPECREG"] = ""; }
                    else callaza_l_sLine = callaza_l_pk >= 0 ? "LL" : "LV";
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
                    DataTable callaza_l_dt2 = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_l_sSel.Replace("callaza_parameter1", callaza_l_sOPRG).Replace("callaza_parameter2", callaza_l_sJCD == "Y" ? "1" : "0"));
                    foreach (DataRow callaza_l_od in callaza_l_dt2.Rows)
                    {
                        if (CALLAZA_Mng_FM.MenaBlocku == "CZK" && callaza_l_od["text"].ToString() == "Zaokrúhlenie") continue;
                        decimal callaza_l_pk = CALLAZA_m_ParseDecimal(callaza_l_od["pk"].ToString());
                        DataRow callaza_l_drNew = callaza_l_dtFM.NewRow();
                        callaza_l_drNew["ln"] = callaza_l_od["ln"];
                        callaza_l_drNew["pk"] = CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa ? Math.Abs(callaza_l_pk) : callaza_l_pk;
                        callaza_l_drNew["jc"] = callaza_l_od["jc"];
                        callaza_l_drNew["sdph"] = callaza_l_od["sdph"];
                        callaza_l_drNew["text"] = callaza_l_od["text"];
                        callaza_l_drNew["REFID"] = "";
                        callaza_l_drNew["kodfm"] = callaza_l_pk >= 0 ? (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa ? "LO" : "LP") : "LZ";
                        callaza_l_dtFM.Rows.Add(callaza_l_drNew);
                    }
                    CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_dt2);
                }

                // hlavicka dokladu pre FM (typ dokladu, cislo, zakaznik, pokladnik)
                ArrayList callaza_l_arrRezia = new ArrayList();
                switch (callaza_l_sTabulka)
                {
                    case "OINV": callaza_l_arrRezia.Add("U_CALLAZA_TOF"); break;
                    case "ORIN": callaza_l_arrRezia.Add("U_CALLAZA_TOFS"); break;
                    case "ODPI": callaza_l_arrRezia.Add("U_CALLAZA_TZA"); break;
                    case "ODLN": callaza_l_arrRezia.Add("U_CALLAZA_TDO"); break;
                    default: callaza_l_arrRezia.Add("U_CALLAZA_TDOS"); break;
                }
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

                Hashtable callaza_l_htFM = new Hashtable();
                foreach (string callaza_l_sKey in new string[] { "FM_Err", "FM_UID", "FM_Zauc" }) callaza_l_htFM.Add(callaza_l_sKey, "");
                foreach (string callaza_l_sKey in new string[] { "FM_SumPar", "FM_SumDan1Par", "FM_SumDan2Par", "FM_SumDan3Par", "FM_SumDan4Par", "FM_SumDan5Par", "FM_SumDen", "FM_SumKasa", "FM_Back" }) callaza_l_htFM.Add(callaza_l_sKey, 0M);
                callaza_l_htFM.Add("FM_PRGN", 0);

                CALLAZA_p_Bussiness.CALLAZA_m_FM_TB("PB", callaza_l_alDPH, callaza_l_dtFM, callaza_a_htSercisSarze ?? new Hashtable(), callaza_l_sPayments, callaza_l_sMode, callaza_l_sJCD, callaza_l_sRegister, ref callaza_l_htFM, callaza_l_bEVID, "");

                string callaza_l_sErr1 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrintParagon_06");
                string callaza_l_sErr2 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrintParagon_07");
                string callaza_l_sVysl = CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(callaza_l_htFM["FM_Err"].ToString(), callaza_l_htFM["FM_Zauc"].ToString() == "1", callaza_l_sErr1, callaza_l_sErr2);
                if (callaza_l_sVysl != "0" && callaza_l_sVysl != "1") return false;

                // hodnoty vratene FM -> rozdiely proti dokladu
                Hashtable callaza_l_htNazad = new Hashtable();
                callaza_l_htNazad.Add("callaza_loc_dFM_SumPar", callaza_l_htFM["FM_SumPar"]);
                for (int callaza_l_i = 0; callaza_l_i <= 5; callaza_l_i++)
                    callaza_l_htNazad.Add("callaza_loc_dFM_SumZakl" + callaza_l_i + "Par", callaza_l_htFM.ContainsKey("FM_SumZakl" + callaza_l_i + "Par") ? callaza_l_htFM["FM_SumZakl" + callaza_l_i + "Par"] : 0M);
                for (int callaza_l_i = 1; callaza_l_i <= 5; callaza_l_i++)
                    callaza_l_htNazad.Add("callaza_loc_dFM_SumDan" + callaza_l_i + "Par", callaza_l_htFM["FM_SumDan" + callaza_l_i + "Par"]);
                foreach (string callaza_l_sKey in new string[] { "rzakl0", "rzakl1", "rzakl2", "rzakl3", "rzakl4", "rzakl5", "rvat", "rvat2", "rvat3", "rvat4", "rvat5", "hvfm" })
                    callaza_l_htNazad.Add(callaza_l_sKey, 0M);
                CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieNavratenychSumFM(callaza_a_sKod, callaza_l_sOPRG, ref callaza_l_htNazad, null, null);

                callaza_a_sFM_UID = callaza_l_htFM["FM_UID"].ToString();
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
                if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                    CALLAZA_p_Bussiness.CALLAZA_m_SQL_ExecNonQuery(callaza_l_sUpdate);
                else
                    CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sUpdate);
                return true;
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
                CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this, callaza_i_sFormName, ex.Message);
                return false;
            }
            finally
            {
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_l_dtFM);
            }
        }

        #endregion

        #region CALLAZA_m_SaveParagonDOD

        /// <summary>
        /// Records the till receipt of a delivery or return when deliveries are paid by a payment
        /// (PNAS.DPUZ = "Y"): the same steps as CALLAZA_m_SaveParagonFAKT, but the payment of the
        /// delivery is created by CALLAZA_m_ZauctujPlatbuDodavkyDP (payment with VAT lines) instead
        /// of the journal entry of CALLAZA_m_ZauctujPlatbuDodavkyUZ.
        /// </summary>
        private bool CALLAZA_m_SaveParagonDOD(string callaza_a_sFormTypeEx, string callaza_a_sFormUID,string callaza_a_sIsICT, 
                                           ref Hashtable callaza_a_htSercisSarze, out string callaza_a_sDocID,out string callaza_a_sMaxID,bool callaza_a_bHESA)
        {
            bool callaza_lf_bCommit = false;
            // The out values and the serial/batch table start empty so that a caller sees no stale
            // data when the method fails early.
            callaza_a_htSercisSarze.Clear();
            callaza_a_sDocID = "";
            callaza_a_sMaxID = "";

            string callaza_lf_sPocetDSIC = "";

            CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("TotalsAccuracy", ref callaza_lf_sPocetDSIC);            

		    string callaza_lf_sVerifyPoprg ="";
		    string callaza_lf_sVerifyPprgx ="";
		    string callaza_lf_sUpdateReceiptNum ="";
		    string callaza_lf_sUpdReceiptXXX = "";
		    string callaza_lf_sPozn ="";
		    string callaza_lf_spocetPrgx = "";
            string callaza_lf_sChckPaym = "";
            string callaza_lf_sWherePokl = "";
            string callaza_lf_sMode = "";
            string callaza_lf_sDocPaym = "";
            string callaza_lf_sRecordID = "";
            
		    string callaza_lf_sTPBUPF = CALLAZA_p_Bussiness.CALLAZA_p_Nast["tp"].ToString();
		    string callaza_lf_sTPBSUF = CALLAZA_p_Bussiness.CALLAZA_p_Nast["tps"].ToString();
		    string callaza_lf_sdex = CALLAZA_p_Bussiness.CALLAZA_p_Nast["dex"].ToString();
            string callaza_lf_sLib = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_SKRE"].ToString();
            
            bool callaza_lf_bLibra = false;

            SAPbouiCOM.Form callaza_lf_SAPForm = CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Forms.Item(callaza_a_sFormUID);
            
            string callaza_lf_sTable;
		    string callaza_lf_sTableLine;
		    string callaza_lf_sObjCode;
            // The form type selects the document table, its line table and the object code. Any
            // unlisted form type, including 133 and 60090, falls through to invoices
            // (OINV/INV1/13).
            switch (callaza_a_sFormTypeEx)
            {
                case "179":
			        callaza_lf_sTable = CALLAZA_sTabulka = "ORIN";
			        callaza_lf_sTableLine = "RIN1";
                    callaza_lf_sObjCode = "14";
                    break;
                case "65308":
			        callaza_lf_sTable = CALLAZA_sTabulka = "ODPI";
			        callaza_lf_sTableLine = "DPI1";
                    callaza_lf_sObjCode = "203";
                    break;
                case "140":
			        callaza_lf_sTable = CALLAZA_sTabulka = "ODLN";
			        callaza_lf_sTableLine = "DLN1";
                    callaza_lf_sObjCode = "15";
                    break;
                case "180":
			        callaza_lf_sTable = CALLAZA_sTabulka = "ORDN";
			        callaza_lf_sTableLine = "RDN1";
                    callaza_lf_sObjCode = "16";
                    break;

                default:              
			        callaza_lf_sTable = CALLAZA_sTabulka = "OINV";
			        callaza_lf_sTableLine = "INV1";
                    callaza_lf_sObjCode = "13";
                    break;
            }
                               
            
            DataTable callaza_lf_oTabItems = null;
            string callaza_lf_sDocEntr = "";
            Payments callaza_lf_oPay = null;
            bool callaza_lf_bExists = false;
            try
            {
                // This must run before any decimal is turned into text below. Every amount is
                // concatenated straight into SQL, so a culture that writes a comma as the decimal
                // separator would corrupt the statements.
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfoUS();
                
                bool callaza_lf_bIsPartialPayment = false;
                bool callaza_lf_bCompletedPartialPayment = false;
                
                decimal callaza_lf_dInvoicesSumInPartialPayment = 0;

                string callaza_lf_sPokladnica;
                string callaza_lf_sCisObch;
                string callaza_lf_sCisRada;
                CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValues(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, out callaza_lf_sPokladnica, out callaza_lf_sDocEntr, out callaza_lf_sCisObch, out callaza_lf_sCisRada);                

                switch (callaza_lf_sTable)
                {
                    case "OINV":
                    case "ORIN":
                    case "ODPI":
                        // Forms 60090, and 133 when the ICT flag is "Y", keep the regular "tp"
                        // indicator. Only the other invoice, credit note and down payment forms
                        // switch to the "tps" indicator when callaza_i_bSKRD is set.
                        if (callaza_a_sFormTypeEx != "60090" && !(callaza_a_sFormTypeEx == "133" && callaza_a_sIsICT == "Y"))
                        {
				            callaza_lf_bLibra = callaza_i_bSKRD;
				            if (callaza_lf_bLibra)
				            {
						            callaza_lf_sTPBUPF = callaza_lf_sTPBSUF;
				            }
                        }
                        break;
                }

                // Without existing document data the document is found through the user reference
                // "till:cash desk". Otherwise it is found through the number and series read from
                // the form values.
                if (!callaza_i_bHDzExistDokl)
                {
			            CALLAZA_p_Bussiness.CALLAZA_m_GetRecordIdByUserRef(callaza_lf_sTable,CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ":" + callaza_lf_sPokladnica, out callaza_lf_sDocEntr, out callaza_lf_sCisObch, out callaza_lf_sCisRada);
                }
                else
                {
                        callaza_lf_sDocEntr = CALLAZA_p_Bussiness.CALLAZA_m_GetRecordIdByFormValues(callaza_lf_sTable, callaza_lf_sCisObch, callaza_lf_sCisRada);
                }

                // Nothing below can be recorded without a DocEntry, so this stops before any
                // receipt is allocated.
                if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sDocEntr))
                {
                    throw new Exception("Nenašiel sa predajný doklad");
                }

                int callaza_lf_iFMMode = (int)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx,
                                                                                         CALLAZA_e_HDInfo.FMMode);
                

                // Mode 1 gives mode "C" with note "N", mode 2 gives "A"/"N" and mode 3 gives
                // "A"/"Y". Any other mode leaves both empty, and they are written as empty strings
                // into U_CALLAZA_MOD and U_CALLAZA_JCD.
                switch (callaza_lf_iFMMode)
                {
                    case 1:
                        callaza_lf_sMode = "C";
                        callaza_lf_sPozn = "N";
                        break;
                    case 2:
                        callaza_lf_sMode = "A";
                        callaza_lf_sPozn = "N";
                        break;
                    case 3:
                        callaza_lf_sMode = "A";
                        callaza_lf_sPozn = "Y";
                        break;
                    default:
                        break;
                }

                

                callaza_lf_oTabItems = (DataTable)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RowsData);

                //Sužtovaný rabat, dodavateľské výdaje, záloha, zaokrultovací rozdiel
                decimal callaza_lf_dSuperRabatVal = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RabatSuma);
                decimal callaza_lf_dSuperRabatPerc = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RabatPerc);
                decimal callaza_lf_dDVydaje = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.DodVyd);
                decimal callaza_lf_dSuperZaloha = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.Zaloha);
                decimal callaza_lf_dZaokDifVal = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.ZaokruhlovaciRozdiel);

                callaza_lf_bIsPartialPayment = (bool) CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.PartialPayment);

                // The completion flag and the partial sum are read only for partial payments.
                // Otherwise the sum stays 0, and 0 later means "do not override the document
                // total".
                if (callaza_lf_bIsPartialPayment)
                {
                    callaza_lf_bCompletedPartialPayment = (bool)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.PartialCompleted);
                    callaza_lf_dInvoicesSumInPartialPayment = (decimal) CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.PartialSum);
                }

                CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(callaza_lf_SAPForm, "3").ToString();

                CALLAZA_p_AddOn.CALLAZA_p_cisDokFakt = callaza_lf_sCisObch;


                DataTable callaza_lf_oTabTemp1 = null;
			    callaza_lf_sVerifyPoprg = callaza_i_sSelectStartSaveParagon.Replace("callaza_parameter0", callaza_lf_sTable);
			    callaza_lf_sVerifyPoprg = callaza_lf_sVerifyPoprg.Replace("callaza_parameter1",callaza_lf_sTableLine);
			    callaza_lf_sVerifyPoprg = callaza_lf_sVerifyPoprg.Replace("callaza_parameter2",callaza_lf_sDocEntr);
			    callaza_lf_sVerifyPoprg = callaza_lf_sVerifyPoprg.Replace("callaza_parameter3",callaza_lf_sCisRada);
			    if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
			    {
				    callaza_lf_oTabTemp1 = CALLAZA_p_Bussiness.CALLAZA_m_SQL_GetTableFromDB(callaza_lf_sVerifyPoprg);
			    }
			    else
			    {
				    callaza_lf_oTabTemp1 = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lf_sVerifyPoprg);
			    }
			    // The start query must return at least one row. With none, Rows[0] throws and the
			    // outer catch reports it.
			    DataRow callaza_lf_oRow = callaza_lf_oTabTemp1.Rows[0];

                string callaza_lf_sDocCurrency = callaza_lf_oRow["DocCur"].ToString();
                
			    callaza_lf_spocetPrgx = callaza_lf_oRow["pocet"].ToString();
			    base.CALLAZA_m_ParseDecimal(callaza_lf_oRow["DocTotal"].ToString());
			    CALLAZA_sCardCode=callaza_lf_oRow["CardCode"].ToString();
			    CALLAZA_sCardName=callaza_lf_oRow["CardName"].ToString();
			    string callaza_lf_sSeriesNM=callaza_lf_oRow["SeriesName"].ToString();
			    // A document without a series name is labelled "Manuálne", so CALLAZA_sDoklad is
			    // never just " <number>".
			    if (CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sSeriesNM)){callaza_lf_sSeriesNM="Manuálne";}
			    CALLAZA_sDoklad=callaza_lf_sSeriesNM+" "+callaza_lf_sCisObch;
                string callaza_lf_sDPCnt =  CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(base.CALLAZA_m_ParseDecimal(callaza_lf_oRow["DpmPrcnt"].ToString()),2);
			    CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_lf_oTabTemp1);

			    bool callaza_lf_bAllocatePrgx = false;

			    bool callaza_lf_bDataSerial = false;
			    bool callaza_lf_bDataSuperDiscount=false;
			    // The allocation id identifies this receipt in messages and checks, e.g. table
			    // OINV, series 12 and number 1045 give "(OINV)12/1045".
			    string callaza_lf_sAllocId="("+callaza_lf_sTable+")"+callaza_lf_sCisRada+"/"+callaza_lf_sCisObch;
			    string callaza_lf_sErrMsgX=CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SaveParagonFAKT_01");
                 
                int callaza_lf_iTabCount=0;
                int callaza_lf_iDopTabCount=0;
                int callaza_lf_iSTLZCount=0;
                int callaza_lf_iSuperRabCount=0;
                int callaza_lf_iZaokDifCount=0;

                DataRow[] callaza_lf_oRowArray_T = null;
                DataRow[] callaza_lf_oRowArray_P = null;
                DataRow[] callaza_lf_oRowArray_Z = null;
                DataRow[] callaza_lf_oRowArray_R = null;
                DataRow[] callaza_lf_oRowArray_V = null;

                // Item rows ("T") are always collected. The other row kinds are collected only
                // when their header amount is nonzero, so rows of a kind whose amount is 0 are
                // never written and never counted for allocation.
                callaza_lf_oRowArray_T = callaza_lf_oTabItems.Select("TYPR='T'");
                callaza_lf_iTabCount = callaza_lf_oRowArray_T.Length;
                if (callaza_lf_dDVydaje != 0)
                {
                    callaza_lf_oRowArray_P = callaza_lf_oTabItems.Select("TYPR='P'");
                    callaza_lf_iDopTabCount = callaza_lf_oRowArray_P.Length;
                }
                if (callaza_lf_dSuperZaloha != 0)
                {
                    callaza_lf_oRowArray_Z = callaza_lf_oTabItems.Select("TYPR='Z'");
                    callaza_lf_iSTLZCount = callaza_lf_oRowArray_Z.Length;
                }
                if (callaza_lf_dSuperRabatPerc != 0 || callaza_lf_dSuperRabatVal != 0)
                {
                    callaza_lf_oRowArray_R = callaza_lf_oTabItems.Select("TYPR='R'");
                    callaza_lf_iSuperRabCount = callaza_lf_oRowArray_R.Length;
                }
                if (callaza_lf_dZaokDifVal != 0)
                {
                    callaza_lf_oRowArray_V = callaza_lf_oTabItems.Select("TYPR='V'");
                    callaza_lf_iZaokDifCount = callaza_lf_oRowArray_V.Length;
                }

                // P rows and V rows are counted together because both are written to
                // [@CALLAZA_PPRG2]. If the allocation fails, its error message is thrown before a
                // transaction is started.
                if (CALLAZA_p_Bussiness.CALLAZA_m_AllocateRecords(callaza_lf_iTabCount,
                                                    callaza_lf_iDopTabCount + callaza_lf_iZaokDifCount,
                                                    callaza_lf_iSuperRabCount, 
                                                    callaza_lf_iSTLZCount,
                                                    callaza_lf_sAllocId, out callaza_a_sMaxID, out callaza_i_sErrMsg))
                {
                    // This filter ties every header update to this cash desk.
                    callaza_lf_sWherePokl = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;
                    // This filter additionally ties line updates to the allocated receipt, so a
                    // pre-allocated line id from another receipt or till is not touched.
                    callaza_lf_sUpdReceiptXXX = " AND U_CALLAZA_OPRG=" + callaza_a_sMaxID + " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;
                    callaza_lf_sVerifyPoprg = callaza_i_sSelectVerifyPOPRG.Replace("callaza_parameter2", callaza_a_sMaxID);
                    callaza_lf_sVerifyPoprg = callaza_lf_sVerifyPoprg.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                    callaza_lf_sVerifyPoprg = callaza_lf_sVerifyPoprg.Replace("callaza_parameter4", CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);                    
                    callaza_lf_sVerifyPprgx = callaza_i_sSelectVerifyPPRGx.Replace("callaza_parameter2", callaza_a_sMaxID);
                    callaza_lf_sVerifyPprgx = callaza_lf_sVerifyPprgx.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                    callaza_lf_sVerifyPprgx = callaza_lf_sVerifyPprgx.Replace("callaza_parameter4", CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);                    

                    // The allocated id is appended for messages, e.g. "(OINV)12/1045[77]".
                    callaza_lf_sAllocId = callaza_lf_sAllocId + "[" + callaza_a_sMaxID + "]";
                    callaza_lf_sErrMsgX = callaza_lf_sErrMsgX.Replace("%par1%", callaza_lf_sAllocId);
                    
                    callaza_lf_bAllocatePrgx = true;
                }
                else
                {
                    throw new Exception(callaza_i_sErrMsg);
                }
                                
                if (callaza_lf_bAllocatePrgx)
                                {
                    // For returns and credit notes the text "(-1)*" is put in front of each
                    // amount, so SQL itself negates it. For example, quantity 2 is written as
                    // (-1)*2.
                    string callaza_lf_sIsCredit=(callaza_lf_sTable=="ORDN" || callaza_lf_sTable=="ORIN"?"(-1)*":"");
                    // Elements 0, 1, 3, 4 and 5 of this list are read below, so it must split into
                    // at least six parts or an IndexOutOfRangeException is thrown.
                    string[] callaza_lf_sArrayPlatidla = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_Platidla).ToString().Split(';');
                    callaza_lf_bDataSerial=true;

                    decimal callaza_lf_dSumToPaid = CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky((decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaNaUhradu), callaza_i_iFMRoundingSum);
                    decimal callaza_lf_dPaidSum = CALLAZA_p_Bussiness.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[0]) + CALLAZA_p_Bussiness.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[1]);

                    // When both tenders are 0, the sale is accepted only if nothing is left to
                    // pay. That case is a full discount and later skips creating a payment. Any
                    // other zero-tender case shows an error and records nothing.
                    if ((CALLAZA_p_Bussiness.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[0]) == 0) && (CALLAZA_p_Bussiness.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[1]) == 0))
                            {
                        if (callaza_lf_dSumToPaid == 0)
                                {
                                    callaza_lf_bDataSuperDiscount = true;
                                }
                                else
                                {
                                    callaza_lf_bDataSerial = false;
                                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SaveParagonFAKT_02");
                                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        }
                    }
                    else if (Math.Abs(callaza_lf_dSumToPaid) > Math.Abs(callaza_lf_dPaidSum))
                        {
                            callaza_lf_bDataSerial = false;
                            callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SaveParagonFAKT_05");
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    }

                    // The DI transaction starts only after validation has passed. From here on,
                    // any throw is rolled back by the catch.
                    if (callaza_lf_bDataSerial)
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();

                        // Category "0" verifies that the allocated header record exists and
                        // belongs to this receipt before anything is written to it.
                        if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_lf_sAllocId,"0", callaza_lf_sVerifyPoprg, callaza_a_sMaxID, out callaza_lf_sRecordID, out callaza_i_sErrMsg))
                        {
                            throw new Exception(callaza_i_sErrMsg);
                        }

                        string callaza_lf_sUpdCANC = "";
                        // In HESA mode the posting and print flags are set to "U" in the same
                        // header update.
                        if (callaza_a_bHESA)
                        {
                            callaza_lf_sUpdCANC = ",U_CALLAZA_ZAUC='U',U_CALLAZA_PRNT='U' ";
                        }

                        string callaza_lf_sDate, callaza_lf_sTime, callaza_lf_sZone, callaza_lf_sSec;
                        DateTime callaza_lf_DT = DateTime.Now;
                        CALLAZA_p_Bussiness.m_DateTimeSap(callaza_lf_DT, out callaza_lf_sDate, out callaza_lf_sTime, out callaza_lf_sZone, out callaza_lf_sSec);                        

                        string callaza_lf_sParIsNew = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_Paragon).ToString();
                        DateTime callaza_lf_DParNewDate = (DateTime)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.FDPRGM_DatParagon);                        
                        // "N" means the receipt is not new, so its receipt date becomes the
                        // current time instead of the stored date.
                        if (callaza_lf_sParIsNew == "N")
                        {
                            callaza_lf_DParNewDate = callaza_lf_DT;
                        }

                        // Fills the pre-allocated header row. Amounts are signed through
                        // callaza_lf_sIsCredit, and the paid and to-pay amounts are rounded with
                        // callaza_i_iFMRoundingSum. With the callaza_i_bSKRD indicator set, the
                        // counter is forced to 1 instead of the document's "pocet".
                        callaza_lf_sUpdateReceiptNum =
                              "UPDATE [@CALLAZA_POPRG] SET "
                            + "U_CALLAZA_PRGN=" + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.ParagonID).ToString() + ","
                            + "U_CALLAZA_OINV=" + callaza_lf_sDocEntr + ","
                            + "U_CALLAZA_INVN=" + callaza_lf_sCisObch + ","
                            + "U_CALLAZA_SER=" + callaza_lf_sCisRada + ","
                            + "U_CALLAZA_CURR='" + callaza_lf_sDocCurrency + "',"
                            + "U_CALLAZA_SUM=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaBezDPH).ToString() + ","
                            + "U_CALLAZA_RAPE=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RabatPerc).ToString() + ","
                            + "U_CALLAZA_RASU=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RabatSuma).ToString() + ","
                            + "U_CALLAZA_RADP='" + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RabatSmer).ToString() + "',"
                            + "U_CALLAZA_ZAL=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.Zaloha).ToString() + ","
                            + "U_CALLAZA_DVS=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.DodVyd).ToString() + ","
                            + "U_CALLAZA_RDIF=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.ZaokruhlovaciRozdiel).ToString() + ","
                            + "U_CALLAZA_ZAKL0=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl0).ToString() + ","
                            + "U_CALLAZA_ZAKL1=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl1).ToString() + ","
                            + "U_CALLAZA_ZAKL2=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl2).ToString() + ","
                            + "U_CALLAZA_ZAKL3=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl3).ToString() + ","
                            + "U_CALLAZA_ZAKL4=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl4).ToString() + ","
                            + "U_CALLAZA_ZAKL5=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaZakl5).ToString() + ","
                            + "U_CALLAZA_VAT=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH).ToString() + ","
                            + "U_CALLAZA_VAT1=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH1).ToString() + ","
                            + "U_CALLAZA_VAT2=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH2).ToString() + ","
                            + "U_CALLAZA_VAT3=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH3).ToString() + ","
                            + "U_CALLAZA_VAT4=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH4).ToString() + ","
                            + "U_CALLAZA_VAT5=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaDPH5).ToString() + ","
                            + "U_CALLAZA_SUMV=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaSDPH).ToString() + ","
                            + "U_CALLAZA_COMP=" + callaza_lf_sIsCredit + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.HalieroveVyrovnanie).ToString() + ","
                            + "U_CALLAZA_SUMC=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky((decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl,
                                                                                                      callaza_a_sFormTypeEx,
                                                                                                      CALLAZA_e_HDInfo.SumaNaUhradu), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_CASH=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(base.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[0]), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_PLA4=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(base.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[3]), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_PLA5=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(base.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[4]), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_PLA6=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(base.CALLAZA_m_ParseDecimal(callaza_lf_sArrayPlatidla[5]), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_CARD=" + callaza_lf_sIsCredit                            
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard, callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_CSHK=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(((decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.HotovostK) + 
                                (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.VydaneK)), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_BACK=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky((decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.Vydane), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_BCKK=" + callaza_lf_sIsCredit
                            + CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky((decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.VydaneK), callaza_i_iFMRoundingSum).ToString()
                            + ",U_CALLAZA_DATE='" + callaza_lf_sDate
                            + "',U_CALLAZA_TIME=" + callaza_lf_sTime + callaza_lf_sZone
                            + ",U_CALLAZA_SEC=" + callaza_lf_sSec                            
                            + ",U_CALLAZA_PAR='" + callaza_lf_sParIsNew
                            + "',U_CALLAZA_DPAR='" + CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeToSqlDateTime(callaza_lf_DParNewDate)
                            + "',U_CALLAZA_USER=N'" + CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl,callaza_a_sFormTypeEx,CALLAZA_e_HDInfo.Pokladnik).ToString().Replace("'", "''")
                            + "',U_CALLAZA_CNTR=" + (callaza_lf_bLibra ? "1" : callaza_lf_spocetPrgx) 
                            + ",U_CALLAZA_SDBA='" + callaza_lf_sTable
                            + "',U_CALLAZA_DPD=N'" + CALLAZA_p_Bussiness.CALLAZA_p_DPUZ
                            + "',U_CALLAZA_UPGR=" + CALLAZA_p_Bussiness.CALLAZA_p_UPGR
                            + ",U_CALLAZA_MOD=N'" + callaza_lf_sMode
                            + "',U_CALLAZA_JCD=N'" + callaza_lf_sPozn
                            + "',U_CALLAZA_EVID='" + (callaza_lf_bLibra && callaza_lf_sLib=="Y" ? "Y" : "N")
                            + "',U_CALLAZA_SKRD='" + (callaza_lf_bLibra ? "Y" : "N")
                            + "',U_CALLAZA_CIAST='" + (callaza_lf_bIsPartialPayment ? "Y" : "N")
                            + "',U_CALLAZA_VFM=N'" + CALLAZA_p_AddOn.CALLAZA_p_VerFM
                            + "',U_CALLAZA_SBD='N' " + callaza_lf_sUpdCANC
                            + "WHERE U_CALLAZA_OPRG=" + callaza_a_sMaxID + callaza_lf_sWherePokl;
                        
                        if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                        {
                            throw new Exception(callaza_lf_sErrMsgX+"\r\n"+callaza_i_sErrMsg);
                        }

                        //storno
                        if (callaza_lf_sTable == "ORDN" || callaza_lf_sTable == "ORIN")
                        {
                            if (CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG != "")
                            {
                                callaza_lf_sUpdateReceiptNum = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_CANC='S',"
                                    + "U_CALLAZA_OPRS=" + CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG
                                    + " WHERE U_CALLAZA_OPRG=" + callaza_a_sMaxID + callaza_lf_sWherePokl;

                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                {
                                    throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                }

                                callaza_lf_sUpdateReceiptNum = "UPDATE [@CALLAZA_POPRG] SET " +
                                  "U_CALLAZA_CANC='Y'," + //doklad je stornovany
                                  "U_CALLAZA_DTC='" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratDnesDatumInt() +
                                  "',U_CALLAZA_TIC=" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratAktualnyCasInt() +
                                  ",U_CALLAZA_SCC=" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratSekundy() +
                                  ",U_CALLAZA_OPRS=" + callaza_a_sMaxID +//ID dokladu, ktory storno
                                  " WHERE U_CALLAZA_OPRG=" + CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG;

                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                {
                                    throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                }

                                CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG = "";
                            }
                            else
                            {
                                // When no receipt to cancel is known, the "S" receipt links to
                                // itself.
                                callaza_lf_sUpdateReceiptNum = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_CANC='S',"
                                    + "U_CALLAZA_OPRS=" + callaza_a_sMaxID
                                    + " WHERE U_CALLAZA_OPRG=" + callaza_a_sMaxID + callaza_lf_sWherePokl;

                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                {
                                    throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                }
                            }
                        }

                        //Polozky dokladu
                        if (callaza_lf_iTabCount > 0)
                        {
                            int callaza_lf_iRadPol = 0;

                            // The document label is appended to item descriptions only when the
                            // callaza_i_bSKRD indicator is set and U_CALLAZA_SKRE is "Y". Down
                            // payments also get their percentage, e.g. " INV 1045 (30.00%)".
                            string callaza_lf_sPozL="";
                            if (callaza_lf_bLibra && callaza_lf_sLib=="Y")
                            {
                                callaza_lf_sPozL=" "+CALLAZA_sDoklad;
                                if (callaza_lf_sTable=="ODPI")
                                {
                                    callaza_lf_sPozL=callaza_lf_sPozL+" ("+callaza_lf_sDPCnt+"%)";
                                }
                            }

                            // The same pattern is used for every line table. When AllocateM is
                            // false, each row updates a pre-verified allocated record. When it is
                            // true, a new row is inserted whose key is MAX+1 zero-padded to 8
                            // characters, e.g. a MAX of 41 gives "00000042". The insert takes an
                            // exclusive table lock for that statement.
                            foreach (DataRow callaza_eo_Row in callaza_lf_oRowArray_T)
                            {
                                if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                {
                                    if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_lf_sAllocId,"1", callaza_lf_sVerifyPprgx, callaza_a_sMaxID, out callaza_lf_sRecordID, out callaza_i_sErrMsg))
                                    {
                                        throw new Exception(callaza_i_sErrMsg);
                                    }

                                    callaza_lf_sUpdateReceiptNum =
                                    "UPDATE [@CALLAZA_PPRG1] SET "
                                    + "U_CALLAZA_PRRN=" + callaza_lf_iRadPol.ToString() + ","
                                    + "U_CALLAZA_DSCR=N'" + (callaza_eo_Row["U_CALLAZA_DSCR"].ToString()+callaza_lf_sPozL).Replace("'","''").Replace(";",":") + "',"
                                    + "U_CALLAZA_QNTY=" + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_QNTY"].ToString() + ","
                                    + "U_CALLAZA_UPR=" + callaza_eo_Row["U_CALLAZA_UPR"].ToString() + ","
                                    + "U_CALLAZA_UPRV=" + callaza_eo_Row["U_CALLAZA_UPRV"].ToString() + ","
                                    + "U_CALLAZA_VATT=" + callaza_eo_Row["U_CALLAZA_VATT"].ToString() + ","
                                    + "U_CALLAZA_SS=" + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SS"].ToString() + ","
                                    + "U_CALLAZA_SSV=" + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SSV"].ToString() + ","

                                    + "U_CALLAZA_KDPH=N'" + callaza_eo_Row["U_CALLAZA_KDPH"].ToString() + "',"
                                    + "U_CALLAZA_UCET=N'" + callaza_eo_Row["U_CALLAZA_UCET"].ToString() + "' "
                                    + "WHERE U_CALLAZA_PRG1=" + callaza_lf_sRecordID+callaza_lf_sUpdReceiptXXX;
                }
                else
                {
                                    callaza_lf_sUpdateReceiptNum =
                                    "INSERT INTO [@CALLAZA_PPRG1]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG1,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) "
                                    + "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG1),0)+1),8),"
                                    + "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG1),0)+1),8),"
                                    + "ISNULL(MAX(U_CALLAZA_PRG1),0)+1," + callaza_a_sMaxID + "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ","
                                    + callaza_lf_iRadPol.ToString() + ",N'"
                                    + (callaza_eo_Row["U_CALLAZA_DSCR"].ToString() + callaza_lf_sPozL).Replace("'", "''").Replace(";", ":") + "',"
                                    + callaza_lf_sIsCredit +  callaza_eo_Row["U_CALLAZA_QNTY"].ToString() + ","
                                    + callaza_eo_Row["U_CALLAZA_UPR"].ToString() + ","
                                    + callaza_eo_Row["U_CALLAZA_UPRV"].ToString() + ","
                                    + callaza_eo_Row["U_CALLAZA_VATT"].ToString() + ","
                                    + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SS"].ToString() + ","
                                    + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SSV"].ToString() + ","

                                    + "N'" + callaza_eo_Row["U_CALLAZA_KDPH"].ToString() + "',"
                                    + "N'" + callaza_eo_Row["U_CALLAZA_UCET"].ToString() + "' "
                                    + "FROM [@CALLAZA_PPRG1]";
                                }

                                // Line numbers start at 0 separately in each line table.
                                callaza_lf_iRadPol = callaza_lf_iRadPol + 1;
                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                {
                                    throw new Exception(callaza_lf_sErrMsgX+"\r\n"+callaza_i_sErrMsg);
                                }
                            }
                        }

                        if (callaza_lf_dDVydaje != 0 || callaza_lf_dZaokDifVal!=0)
                        {
                            if ((callaza_lf_iDopTabCount + callaza_lf_iZaokDifCount) > 0)
                            {
                                // P rows and V rows share this counter, so rounding rows continue
                                // after the extra-expense rows in [@CALLAZA_PPRG2]. For example, P
                                // rows 0 and 1 are followed by V row 2.
                                int callaza_lf_iRadPol = 0;


                                if (callaza_lf_iDopTabCount > 0)
                                {
                                    foreach (DataRow callaza_eo_RowP in callaza_lf_oRowArray_P)
                                    {
                                        if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                        {
                                            if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_lf_sAllocId,"2", callaza_lf_sVerifyPprgx, callaza_a_sMaxID, out callaza_lf_sRecordID, out callaza_i_sErrMsg))
                                            {
                                                throw new Exception(callaza_i_sErrMsg);
                                            }

                                            callaza_lf_sUpdateReceiptNum =
                                            "UPDATE [@CALLAZA_PPRG2] SET "
                                            + "U_CALLAZA_PRRN=" + callaza_lf_iRadPol.ToString() + ","
                                            + "U_CALLAZA_DSCR=N'" + callaza_eo_RowP["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                            + "U_CALLAZA_QNTY=" + callaza_lf_sIsCredit + callaza_eo_RowP["U_CALLAZA_QNTY"].ToString() + ","
                                            + "U_CALLAZA_UPR=" + callaza_eo_RowP["U_CALLAZA_UPR"].ToString() + ","
                                            + "U_CALLAZA_UPRV=" + callaza_eo_RowP["U_CALLAZA_UPRV"].ToString() + ","
                                            + "U_CALLAZA_VATT=" + callaza_eo_RowP["U_CALLAZA_VATT"].ToString() + ","
                                            + "U_CALLAZA_SS=" + callaza_lf_sIsCredit + callaza_eo_RowP["U_CALLAZA_SS"].ToString() + ","
                                            + "U_CALLAZA_SSV=" + callaza_lf_sIsCredit + callaza_eo_RowP["U_CALLAZA_SSV"].ToString() + ","

                                            + "U_CALLAZA_KDPH=N'" + callaza_eo_RowP["U_CALLAZA_KDPH"].ToString() + "',"
                                            + "U_CALLAZA_UCET=N'" + callaza_eo_RowP["U_CALLAZA_UCET"].ToString() + "' "
                                            + "WHERE U_CALLAZA_PRG2=" + callaza_lf_sRecordID+callaza_lf_sUpdReceiptXXX;
                                        }
                                        else
                                        {
                                            callaza_lf_sUpdateReceiptNum =
                                            "INSERT INTO [@CALLAZA_PPRG2]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG2,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) "
                                            + "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG2),0)+1),8),"
                                            + "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG2),0)+1),8),"
                                            + "ISNULL(MAX(U_CALLAZA_PRG2),0)+1," + callaza_a_sMaxID + "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ","
                                            + callaza_lf_iRadPol.ToString() + ",N'"
                                            + callaza_eo_RowP["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                            + callaza_lf_sIsCredit +  callaza_eo_RowP["U_CALLAZA_QNTY"].ToString() + ","
                                            + callaza_eo_RowP["U_CALLAZA_UPR"].ToString() + ","
                                            + callaza_eo_RowP["U_CALLAZA_UPRV"].ToString() + ","
                                            + callaza_eo_RowP["U_CALLAZA_VATT"].ToString() + ","
                                            + callaza_lf_sIsCredit + callaza_eo_RowP["U_CALLAZA_SS"].ToString() + ","
                                            + callaza_lf_sIsCredit + callaza_eo_RowP["U_CALLAZA_SSV"].ToString() + ","

                                            + "N'" + callaza_eo_RowP["U_CALLAZA_KDPH"].ToString() + "',"
                                            + "N'" + callaza_eo_RowP["U_CALLAZA_UCET"].ToString() + "' "
                                            + "FROM [@CALLAZA_PPRG2]";
                                        }

                                        callaza_lf_iRadPol = callaza_lf_iRadPol + 1;
                                        if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                        {
                                            throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                        }
                                    }
                                }

                                if (callaza_lf_iZaokDifCount > 0)
                                {                                  

                                    foreach (DataRow callaza_eo_RowV in callaza_lf_oRowArray_V)
                                    {
                                        if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                        {
                                            // Category "2" is used for rounding rows as well,
                                            // because they are verified against the same table as
                                            // the P rows.
                                            if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_lf_sAllocId,"2", callaza_lf_sVerifyPprgx, callaza_a_sMaxID, out callaza_lf_sRecordID, out callaza_i_sErrMsg))
                                            {
                                                throw new Exception(callaza_i_sErrMsg);
                                            }

                                            callaza_lf_sUpdateReceiptNum =
                                            "UPDATE [@CALLAZA_PPRG2] SET "
                                            + "U_CALLAZA_PRRN=" + callaza_lf_iRadPol.ToString() + ","
                                            + "U_CALLAZA_DSCR=N'" + callaza_eo_RowV["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                            + "U_CALLAZA_QNTY=" + callaza_lf_sIsCredit + callaza_eo_RowV["U_CALLAZA_QNTY"].ToString() + ","
                                            + "U_CALLAZA_UPR=" + callaza_eo_RowV["U_CALLAZA_UPR"].ToString() + ","
                                            + "U_CALLAZA_UPRV=" + callaza_eo_RowV["U_CALLAZA_UPRV"].ToString() + ","
                                            + "U_CALLAZA_VATT=" + callaza_eo_RowV["U_CALLAZA_VATT"].ToString() + ","
                                            + "U_CALLAZA_SS=" + callaza_lf_sIsCredit + callaza_eo_RowV["U_CALLAZA_SS"].ToString() + ","
                                            + "U_CALLAZA_SSV=" + callaza_lf_sIsCredit + callaza_eo_RowV["U_CALLAZA_SSV"].ToString() + ","

                                            + "U_CALLAZA_KDPH=N'" + callaza_eo_RowV["U_CALLAZA_KDPH"].ToString() + "',"
                                            + "U_CALLAZA_UCET=N'" + callaza_eo_RowV["U_CALLAZA_UCET"].ToString() + "' "
                                            + "WHERE U_CALLAZA_PRG2=" + callaza_lf_sRecordID + callaza_lf_sUpdReceiptXXX;
                                        }
                                        else
                                        {
                                            callaza_lf_sUpdateReceiptNum =
                                            "INSERT INTO [@CALLAZA_PPRG2]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG2,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) "
                                            + "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG2),0)+1),8),"
                                            + "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG2),0)+1),8),"
                                            + "ISNULL(MAX(U_CALLAZA_PRG2),0)+1," + callaza_a_sMaxID + "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ","
                                            + callaza_lf_iRadPol.ToString() + ",N'"
                                            + callaza_eo_RowV["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                            + callaza_lf_sIsCredit + callaza_eo_RowV["U_CALLAZA_QNTY"].ToString() + ","
                                            + callaza_eo_RowV["U_CALLAZA_UPR"].ToString() + ","
                                            + callaza_eo_RowV["U_CALLAZA_UPRV"].ToString() + ","
                                            + callaza_eo_RowV["U_CALLAZA_VATT"].ToString() + ","
                                            + callaza_lf_sIsCredit + callaza_eo_RowV["U_CALLAZA_SS"].ToString() + ","
                                            + callaza_lf_sIsCredit + callaza_eo_RowV["U_CALLAZA_SSV"].ToString() + ","

                                            + "N'" + callaza_eo_RowV["U_CALLAZA_KDPH"].ToString() + "',"
                                            + "N'" + callaza_eo_RowV["U_CALLAZA_UCET"].ToString() + "' "
                                            + "FROM [@CALLAZA_PPRG2]";
                                        }

                                        callaza_lf_iRadPol = callaza_lf_iRadPol + 1;
                                        if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                        {
                                            throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                        }
                                    }

                                }

                            }
                        }

                        if (callaza_lf_dSuperZaloha != 0)
                        {
                            if (callaza_lf_iSTLZCount > 0)
                            {
                                int callaza_lf_iRadPol = 0;                                

                                foreach (DataRow callaza_eo_RowZ in callaza_lf_oRowArray_Z)
                                {
                                    if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                    {
                                        // Deposit rows are verified under category "4" and
                                        // discount rows under category "3". These match
                                        // [@CALLAZA_PPRG4] and [@CALLAZA_PPRG3].
                                        if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_lf_sAllocId,"4", callaza_lf_sVerifyPprgx, callaza_a_sMaxID, out callaza_lf_sRecordID, out callaza_i_sErrMsg))
                                        {
                                            throw new Exception(callaza_i_sErrMsg);
                                        }

                                        callaza_lf_sUpdateReceiptNum =
                                        "UPDATE [@CALLAZA_PPRG4] SET "
                                        + "U_CALLAZA_PRRN=" + callaza_lf_iRadPol.ToString() + ","
                                        + "U_CALLAZA_DSCR=N'" + callaza_eo_RowZ["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                        + "U_CALLAZA_QNTY=" + callaza_lf_sIsCredit + callaza_eo_RowZ["U_CALLAZA_QNTY"].ToString() + ","
                                        + "U_CALLAZA_UPR=" + callaza_eo_RowZ["U_CALLAZA_UPR"].ToString() + ","
                                        + "U_CALLAZA_UPRV=" + callaza_eo_RowZ["U_CALLAZA_UPRV"].ToString() + ","
                                        + "U_CALLAZA_VATT=" + callaza_eo_RowZ["U_CALLAZA_VATT"].ToString() + ","
                                        + "U_CALLAZA_SS=" + callaza_lf_sIsCredit + callaza_eo_RowZ["U_CALLAZA_SS"].ToString() + ","
                                        + "U_CALLAZA_SSV=" + callaza_lf_sIsCredit + callaza_eo_RowZ["U_CALLAZA_SSV"].ToString() + ","

                                        + "U_CALLAZA_KDPH=N'" + callaza_eo_RowZ["U_CALLAZA_KDPH"].ToString() + "',"
                                        + "U_CALLAZA_UCET=N'" + callaza_eo_RowZ["U_CALLAZA_UCET"].ToString() + "' "
                                        + "WHERE U_CALLAZA_PRG4=" + callaza_lf_sRecordID+callaza_lf_sUpdReceiptXXX;
                                    }
                                    else
                                    {
                                        callaza_lf_sUpdateReceiptNum =
                                        "INSERT INTO [@CALLAZA_PPRG4]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG4,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) "
                                        + "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG4),0)+1),8),"
                                        + "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG4),0)+1),8),"
                                        + "ISNULL(MAX(U_CALLAZA_PRG4),0)+1," + callaza_a_sMaxID + "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ","
                                        + callaza_lf_iRadPol.ToString() + ",N'"
                                        + callaza_eo_RowZ["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                        + callaza_lf_sIsCredit + callaza_eo_RowZ["U_CALLAZA_QNTY"].ToString() + ","
                                        + callaza_eo_RowZ["U_CALLAZA_UPR"].ToString() + ","
                                        + callaza_eo_RowZ["U_CALLAZA_UPRV"].ToString() + ","
                                        + callaza_eo_RowZ["U_CALLAZA_VATT"].ToString() + ","
                                        + callaza_lf_sIsCredit + callaza_eo_RowZ["U_CALLAZA_SS"].ToString() + ","
                                        + callaza_lf_sIsCredit + callaza_eo_RowZ["U_CALLAZA_SSV"].ToString() + ","

                                        + "N'" + callaza_eo_RowZ["U_CALLAZA_KDPH"].ToString() + "',"
                                        + "N'" + callaza_eo_RowZ["U_CALLAZA_UCET"].ToString() + "' "
                                        + "FROM [@CALLAZA_PPRG4]";
                                    }

                                    callaza_lf_iRadPol = callaza_lf_iRadPol + 1;
                                    if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                    {
                                        throw new Exception(callaza_lf_sErrMsgX+"\r\n"+callaza_i_sErrMsg);
                                    }
                                }
                            }
                        }

                        if (callaza_lf_dSuperRabatPerc != 0 || callaza_lf_dSuperRabatVal!=0)
                        {
                            if (callaza_lf_iSuperRabCount > 0)
                            {
                                int callaza_lf_iRadPol = 0;

                                foreach (DataRow callaza_eo_Row in callaza_lf_oRowArray_R)
                                {
                                    if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                    {
                                        if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_lf_sAllocId,"3", callaza_lf_sVerifyPprgx, callaza_a_sMaxID, out callaza_lf_sRecordID, out callaza_i_sErrMsg))
                                        {
                                            throw new Exception(callaza_i_sErrMsg);
                                        }

                                        callaza_lf_sUpdateReceiptNum =
                                        "UPDATE [@CALLAZA_PPRG3] SET "
                                        + "U_CALLAZA_PRRN=" + callaza_lf_iRadPol.ToString() + ","
                                        + "U_CALLAZA_DSCR=N'" + callaza_eo_Row["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                        + "U_CALLAZA_QNTY=" + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_QNTY"].ToString() + ","
                                        + "U_CALLAZA_UPR=" + callaza_eo_Row["U_CALLAZA_UPR"].ToString() + ","
                                        + "U_CALLAZA_UPRV=" + callaza_eo_Row["U_CALLAZA_UPRV"].ToString() + ","
                                        + "U_CALLAZA_VATT=" + callaza_eo_Row["U_CALLAZA_VATT"].ToString() + ","
                                        + "U_CALLAZA_SS=" + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SS"].ToString() + ","
                                        + "U_CALLAZA_SSV=" + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SSV"].ToString() + ","

                                        + "U_CALLAZA_KDPH=N'" + callaza_eo_Row["U_CALLAZA_KDPH"].ToString() + "',"
                                        + "U_CALLAZA_UCET=N'" + callaza_eo_Row["U_CALLAZA_UCET"].ToString() + "' "
                                        + "WHERE U_CALLAZA_PRG3=" + callaza_lf_sRecordID+callaza_lf_sUpdReceiptXXX;
                                    }
                                    else
                                    {
                                        callaza_lf_sUpdateReceiptNum =
                                        "INSERT INTO [@CALLAZA_PPRG3]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG3,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) "
                                        + "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG3),0)+1),8),"
                                        + "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG3),0)+1),8),"
                                        + "ISNULL(MAX(U_CALLAZA_PRG3),0)+1," + callaza_a_sMaxID + "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ","
                                        + callaza_lf_iRadPol.ToString() + ",N'"
                                        + callaza_eo_Row["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',"
                                        + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_QNTY"].ToString() + ","
                                        + callaza_eo_Row["U_CALLAZA_UPR"].ToString() + ","
                                        + callaza_eo_Row["U_CALLAZA_UPRV"].ToString() + ","
                                        + callaza_eo_Row["U_CALLAZA_VATT"].ToString() + ","
                                        + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SS"].ToString() + ","
                                        + callaza_lf_sIsCredit + callaza_eo_Row["U_CALLAZA_SSV"].ToString() + ","

                                        + "N'" + callaza_eo_Row["U_CALLAZA_KDPH"].ToString() + "',"
                                        + "N'" + callaza_eo_Row["U_CALLAZA_UCET"].ToString() + "' "
                                        + "FROM [@CALLAZA_PPRG3]";
                        }
                                    callaza_lf_iRadPol = callaza_lf_iRadPol + 1;
                                    if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                    {
                                        throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                    }
                    }
                }
            }

						// Serial and batch numbers are collected only after the receipt lines have
						// been written. They go into the hashtable passed by reference and keyed
						// by line.
						callaza_lf_sChckPaym = callaza_i_sSelectSercisSarze.Replace("callaza_parameter1",callaza_lf_sObjCode);
						callaza_lf_sChckPaym = callaza_lf_sChckPaym.Replace("callaza_parameter2",callaza_lf_sDocEntr);
						DataTable callaza_lf_oTabSercisSarze=CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lf_sChckPaym);

                        if (callaza_lf_oTabSercisSarze.Rows.Count > 0)
						{
							        callaza_lf_sChckPaym = callaza_i_sSelectSercisSarzeNul.Replace("callaza_parameter1",callaza_lf_sTableLine);
							        callaza_lf_sChckPaym = callaza_lf_sChckPaym.Replace("callaza_parameter2",callaza_lf_sDocEntr);
							        DataTable callaza_lf_oTabSercisSarzeNul=CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lf_sChckPaym);
							        if (callaza_lf_oTabSercisSarzeNul != null && callaza_lf_oTabSercisSarzeNul.Rows.Count > 0)
							        {
									        DataRow[] callaza_lf_oRowArrayTemp;
									        foreach (DataRow rw in callaza_lf_oTabSercisSarze.Rows )
									        {
											        // Each line index is reduced by the number of lines
											        // below it returned by the second query, so the
											        // numbering skips those lines. For example, ln 5
											        // with two such lower lines becomes 3.
											        callaza_lf_oRowArrayTemp = callaza_lf_oTabSercisSarzeNul.Select("LineNum<"+rw["ln"].ToString());
											        if (callaza_lf_oRowArrayTemp.Length!=0){rw["ln"]=base.CALLAZA_m_ParseInt(rw["ln"].ToString())-callaza_lf_oRowArrayTemp.Length;}
									        }
							        }
							        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_lf_oTabSercisSarzeNul);
							
							        // Rows are grouped while ln stays the same, as "co|nr|qy"
							        // lines joined by CRLF, and keyed by ln padded to 3 digits
							        // ("3" becomes "003"). Rows of one line must therefore be
							        // contiguous. If a line number appears again later,
							        // Hashtable.Add throws on the duplicate key.
							        string callaza_lf_sLineNum = callaza_lf_oTabSercisSarze.Rows[0]["ln"].ToString();
							        callaza_lf_sChckPaym = "";
							
							        foreach (DataRow callaza_eo_Row in callaza_lf_oTabSercisSarze.Rows )
							        {
									        if (callaza_eo_Row["ln"].ToString()==callaza_lf_sLineNum)
									        {
											        callaza_lf_sChckPaym=callaza_lf_sChckPaym+callaza_eo_Row["co"].ToString()+"|"+callaza_eo_Row["nr"].ToString()+"|"+callaza_eo_Row["qy"].ToString()+"\r\n";
									        }
									        else
									        {
											        callaza_lf_sLineNum=callaza_lf_sLineNum.PadLeft(3,'0');
											        callaza_a_htSercisSarze.Add(callaza_lf_sLineNum,callaza_lf_sChckPaym);
											        callaza_lf_sLineNum = callaza_eo_Row["ln"].ToString();
											        callaza_lf_sChckPaym=callaza_eo_Row["co"].ToString()+"|"+callaza_eo_Row["nr"].ToString()+"|"+callaza_eo_Row["qy"].ToString()+"\r\n";
									        }
							        }
							        callaza_lf_sLineNum=callaza_lf_sLineNum.PadLeft(3,'0');
							        callaza_a_htSercisSarze.Add(callaza_lf_sLineNum,callaza_lf_sChckPaym);
						        }
						        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_lf_oTabSercisSarze);
                    }
                }

                if (callaza_lf_bAllocatePrgx & callaza_lf_bDataSerial)
                {

                    bool callaza_lf_bPlatba = false;
                    if (!callaza_a_bHESA){
                        // Deliveries and returns are paid through a separate routine. On success,
                        // the header VAT bases and totals are overwritten with the values that
                        // routine returns.
                        if (callaza_lf_sTable == "ODLN" || callaza_lf_sTable == "ORDN")
                        {
                            callaza_lf_bPlatba = true;
                            if (!callaza_lf_bDataSuperDiscount)
                            {
                                Hashtable callaza_lf_oInvoicesPrices;
                                callaza_lf_sDocPaym = CALLAZA_m_ZauctujPlatbuDodavkyDP(callaza_a_sFormTypeEx, callaza_lf_sDocEntr, callaza_a_sMaxID, callaza_lf_sTable, out callaza_lf_oInvoicesPrices);

                                if (!CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sDocPaym))
                                {
                                    callaza_lf_sUpdateReceiptNum =
                                     "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_RCTN=" + callaza_lf_sDocPaym +
                                        ",U_CALLAZA_SUMV=" + callaza_lf_oInvoicesPrices["SUMV"].ToString() +
                                        ",U_CALLAZA_ZAKL0=" + callaza_lf_oInvoicesPrices["ZAKL0"].ToString() +
                                        ",U_CALLAZA_ZAKL1=" + callaza_lf_oInvoicesPrices["ZAKL1"].ToString() +
                                        ",U_CALLAZA_ZAKL2=" + callaza_lf_oInvoicesPrices["ZAKL2"].ToString() +
                                        ",U_CALLAZA_ZAKL3=" + callaza_lf_oInvoicesPrices["ZAKL3"].ToString() +
                                        ",U_CALLAZA_ZAKL4=" + callaza_lf_oInvoicesPrices["ZAKL4"].ToString() +
                                        ",U_CALLAZA_ZAKL5=" + callaza_lf_oInvoicesPrices["ZAKL5"].ToString() +
                                        ",U_CALLAZA_VAT=" + callaza_lf_oInvoicesPrices["VAT"].ToString() +
                                        ",U_CALLAZA_VAT1=" + callaza_lf_oInvoicesPrices["VAT1"].ToString() +
                                        ",U_CALLAZA_VAT2=" + callaza_lf_oInvoicesPrices["VAT2"].ToString() +
                                        ",U_CALLAZA_VAT3=" + callaza_lf_oInvoicesPrices["VAT3"].ToString() +
                                        ",U_CALLAZA_VAT4=" + callaza_lf_oInvoicesPrices["VAT4"].ToString() +
                                        ", U_CALLAZA_VAT5=" + callaza_lf_oInvoicesPrices["VAT5"].ToString() + 
                                        " WHERE U_CALLAZA_OPRG=" + callaza_a_sMaxID + callaza_lf_sWherePokl;

                                    if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                    {
                                        throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                    }
                                }
                            }
                            else
                            {
                                // With a full discount no payment exists, so the payment link and
                                // all VAT totals are cleared to 0.
                                callaza_lf_sUpdateReceiptNum =
                                    "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_RCTN=NULL" + 
                                    ",U_CALLAZA_SUMV=0" +
                                    ",U_CALLAZA_ZAKL0=0" +
                                    ",U_CALLAZA_ZAKL1=0" +
                                    ",U_CALLAZA_ZAKL2=0" +
                                    ",U_CALLAZA_ZAKL3=0" +
                                    ",U_CALLAZA_ZAKL4=0" +
                                    ",U_CALLAZA_ZAKL5=0" +
                                    ",U_CALLAZA_VAT=0" +
                                    ",U_CALLAZA_VAT1=0" +
                                    ",U_CALLAZA_VAT2=0" +
                                    ",U_CALLAZA_VAT3=0" +
                                    ",U_CALLAZA_VAT4=0" +
                                    ",U_CALLAZA_VAT5=0" +
                                    " WHERE U_CALLAZA_OPRG=" + callaza_a_sMaxID + callaza_lf_sWherePokl;

                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                {
                                    throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                }
                            }
                    }
                        else if (callaza_i_bHDzExistDokl)
                        { 
                            callaza_lf_bPlatba = true;
                            // A partial payment replaces element 6 of the document data, which in
                            // the row layout built below is DocTotal, so the payment covers only
                            // that sum.
                            if (callaza_lf_dInvoicesSumInPartialPayment != 0)
                            {
                                callaza_i_aDocumentItems.SetValue(callaza_lf_dInvoicesSumInPartialPayment.ToString(), 6);
                            }
                            if (!callaza_lf_bDataSuperDiscount)
                            {
                                callaza_lf_sDocPaym = CALLAZA_m_VytvorDosluPlatbu(callaza_a_sFormTypeEx, callaza_lf_sTable);
                        }
                    }
                        else
                        {
                            // For these forms a payment already exists in RCT2 for this invoice.
                            // Only its remarks and address are prepared here. Update() is called
                            // after the commit.
                            if (callaza_a_sFormTypeEx == "60090" || (callaza_a_sFormTypeEx == "133" && callaza_a_sIsICT == "Y"))
                        {
                                callaza_lf_sUpdateReceiptNum = "SELECT T2.DocNum AS dn,T1.Address AS ad FROM RCT2 T2 INNER JOIN OINV T1 ON T1.DocEntry=T2.DocEntry WHERE T2.InvType='" + callaza_lf_sObjCode +
                                    "' AND T2.DocEntry=" + callaza_lf_sDocEntr;
                                DataTable callaza_eo_Table = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lf_sUpdateReceiptNum);
                                if (callaza_eo_Table.Rows.Count > 0)
                                {
                                    //cislo dochadzajucej platby
                                    callaza_lf_sDocPaym = callaza_eo_Table.Rows[0]["dn"].ToString();
                                    if (!CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sDocPaym))
                                    {
                                        callaza_lf_oPay = (Payments)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oIncomingPayments);
                                        if (callaza_lf_oPay.GetByKey(base.CALLAZA_m_ParseInt(callaza_lf_sDocPaym)))
                                        {
                                            string callaza_lf_sAdresa = CALLAZA_p_Bussiness.CALLAZA_m_PaymentAddress() + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
                                            if (callaza_eo_Table.Rows[0]["ad"].ToString() != "")
                                            {
                                                callaza_lf_sAdresa = callaza_lf_sAdresa + "\r" + callaza_eo_Table.Rows[0]["ad"].ToString();
                                            }
                                            // The address is cut to 254 characters before it is
                                            // assigned to the payment.
                                            if (callaza_lf_sAdresa.Length > 254) { callaza_lf_sAdresa = callaza_lf_sAdresa.Substring(0, 254); }

                                            callaza_lf_oPay.Remarks = callaza_lf_sObjCode + "/" + callaza_lf_sDocEntr;
                                            callaza_lf_oPay.Address = callaza_lf_sAdresa;                                            
                                            callaza_lf_bExists = true;
                                        }
                                    }                    
                                }
                                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_eo_Table);
                            }
                            else
                            {
                                // The column order Tab, DocEntry, ObjType, CardCode, CardName,
                                // DocCur, DocTotal, Address is what makes index 6 the document
                                // total.
                                callaza_i_aDocumentItems = null;
                                callaza_lf_sUpdateReceiptNum = "SELECT '" + callaza_lf_sTable + "' AS Tab,DocEntry,ObjType,CardCode,CardName,DocCur,DocTotal,Address FROM " + callaza_lf_sTable + " WHERE DocEntry=" + callaza_lf_sDocEntr;
                                DataTable callaza_lf_oTabToPay = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lf_sUpdateReceiptNum);
                                DataRow callaza_lf_oRowToPay = callaza_lf_oTabToPay.Rows[0];
                                callaza_i_aDocumentItems = callaza_lf_oRowToPay.ItemArray;
                                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_lf_oTabToPay);

                                if (callaza_lf_dInvoicesSumInPartialPayment != 0)
                                {
                                    callaza_i_aDocumentItems.SetValue(callaza_lf_dInvoicesSumInPartialPayment.ToString(), 6);
                            }

                                callaza_lf_bPlatba = true;

                                if (!callaza_lf_bDataSuperDiscount)
                                {
                                    callaza_lf_sDocPaym = CALLAZA_m_VytvorDosluPlatbu(callaza_a_sFormTypeEx, callaza_lf_sTable);
                                }
                            }
                        }
                    }

                        // A payment was expected but none was created. Outside HESA mode the
                        // receipt is deleted and the throw rolls back. When no payment was
                        // expected, the receipt is still committed with an error link and the
                        // method returns true.
                        if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sDocPaym) && !callaza_lf_bDataSuperDiscount)
                        {
                            if (callaza_lf_bPlatba)
                            {
                            if (!callaza_a_bHESA)
                            {
                                    CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_DeleteParagon(Int32.Parse(callaza_a_sMaxID));

                                throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                            }
                            }
                            else
                            {
                                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                                {
                                    CALLAZA_m_ZapisChybovyLink(callaza_lf_sTable, callaza_lf_sDocEntr, callaza_a_sMaxID);

                                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_Commit);
                                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SaveParagonFAKT_04");
                                    CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", callaza_i_sFormName, callaza_i_sErrMsg);
                                    callaza_lf_bCommit = true;
                                }
                                else
                                {
                                    CALLAZA_m_ZapisChybovyLink(callaza_lf_sTable, callaza_lf_sDocEntr, callaza_a_sMaxID);
                                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SaveParagonFAKT_04");
                                    CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", callaza_i_sFormName, callaza_i_sErrMsg);
                                    callaza_lf_bCommit = true;
                                }
                            }
                        }
                        else if (!CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sDocPaym) | callaza_lf_bDataSuperDiscount)
                        {
                            if (!callaza_a_bHESA)
                            {
                                // An empty payment number, as with a full discount, is stored as
                                // NULL rather than as an empty literal.
                                callaza_lf_sUpdateReceiptNum = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_RCTN=" + (callaza_lf_sDocPaym == "" ? "NULL" : callaza_lf_sDocPaym) +
                                               " WHERE U_CALLAZA_OPRG=" + callaza_a_sMaxID;

                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lf_sUpdateReceiptNum, out callaza_i_sErrMsg))
                                {
                                    throw new Exception(callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg);
                                }
                                if (CALLAZA_sTabulka == "ODPI")
                                {
                                    // A down payment is created only for non-CZK receipts that are
                                    // either not partial or whose partial payment is completed,
                                    // and only when U_CALLAZA_PZF is "Y".
                                    if (CALLAZA.FiskalnyModul.CALLAZA_Mng_FM.MenaBlocku != "CZK")
                                    {
                                        if (!callaza_lf_bIsPartialPayment || (callaza_lf_bIsPartialPayment && callaza_lf_bCompletedPartialPayment))
                                        {                                              
                                            if (CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PZF"].ToString() == "Y")
                                            {                                                
                                                CALLAZA_m_CreateDownPayment(callaza_lf_sDocEntr);
                                            }
                                        }
                                    }
                                }
                            }
                            
                            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                            {
                                // The existing payment is updated only after the commit, outside
                                // the DI transaction.
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_Commit);                           
                                if (callaza_lf_bExists)
                                {
                                    callaza_lf_oPay.Update();
                                }                    
                    
                                callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_SaveParagonFAKT_03");
                                CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", callaza_i_sFormName, callaza_i_sErrMsg);
                                callaza_lf_bCommit = true;
                            }

                            // Indicator and transportation code are written to the document after
                            // the commit. A "dex" of "" or "0" is skipped, and when neither value
                            // is set the document is not updated.
                            Hashtable callaza_lf_oValues = new Hashtable();
                            if (callaza_lf_sTPBUPF != "")
                            {
                                callaza_lf_oValues.Add("Indicator", callaza_lf_sTPBUPF);
                            }
                            if (callaza_lf_sdex != "" && callaza_lf_sdex!="0")
                            {
                                callaza_lf_oValues.Add("TransportationCode", base.CALLAZA_m_ParseInt(callaza_lf_sdex));
                            }

                            if (callaza_lf_oValues.Count > 0)
                            {
                                CALLAZA_m_UpdateDoc(callaza_lf_sTable, callaza_lf_sDocEntr, callaza_lf_oValues);                    
                            }

                            if (callaza_lf_sTable == "ODLN" || callaza_lf_sTable == "ORDN")
                            {
                                int callaza_lf_iTypeDoc = 0;
                                bool callaza_lf_bGet = false;
                                // An exception from GetByKey is taken as missing permission (type
                                // 1). A false result without an exception gets the generic failure
                                // message.
                                if (callaza_lf_sTable == "ODLN")
                                {
                                    try
                                    {
                                        callaza_lf_bGet = ((Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oDeliveryNotes)).GetByKey(Int32.Parse(callaza_lf_sDocEntr));
                                    }
                                    catch (Exception)
                                    {
                                        callaza_lf_iTypeDoc = 1;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        callaza_lf_bGet = ((Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oReturns)).GetByKey(Int32.Parse(callaza_lf_sDocEntr));
                                    }
                                    catch (Exception)
                                    {
                                        callaza_lf_iTypeDoc = 1;
                                    }
                                }

                                if (callaza_lf_bGet == false || callaza_lf_iTypeDoc != 0)
                                {
                                    if (callaza_lf_sTable == "ODLN")
                                    {
                                        if (callaza_lf_iTypeDoc == 1)
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Nemáte oprávnenie na objekt Dodávka (oDeliveryNotes).\r\nZatvorenie dodávky sa nepodarilo.", 1, "OK", "", "");
                                        }
                                        else
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Zatvorenie dodávky sa nepodarilo.", 1, "OK", "", "");
                                        }
                                    }
                                    else
                                    {
                                        if (callaza_lf_iTypeDoc == 1)
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Nemáte oprávnenie na objekt Vrátené dodávky (oReturns).\r\nZatvorenie vrátenej dodávky sa nepodarilo.", 1, "OK", "", "");
                                        }
                                        else
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Zatvorenie vrátenej dodávky sa nepodarilo.", 1, "OK", "", "");
                                        }
                                    }
                                }
                            }

                            // The caller receives "table;DocEntry", e.g. "OINV;1045".
                            callaza_a_sDocID = callaza_lf_sTable + ";" + callaza_lf_sDocEntr;
                        }

                    // This message is shown only when no payment was made or expected, there is no
                    // full discount and HESA is off.
                    if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(callaza_lf_sDocPaym) && !callaza_lf_bDataSuperDiscount && !callaza_a_bHESA && !callaza_lf_bPlatba)
                    {                        
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "SaveParagon ::" + callaza_lf_sErrMsgX + "\r\n" + callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
                
            }
            catch (Exception ex)
            {
                // The rollback undoes everything done since StartTransaction. The error link is
                // written only when both the receipt id and the document are known.
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                }
                
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "SaveParagon ::" + ex.Message, 1, "", "", "");
                if (callaza_a_sMaxID != "" && callaza_lf_sDocEntr != "")
                {
                    CALLAZA_m_ZapisChybovyLink(callaza_lf_sTable, callaza_lf_sDocEntr, callaza_a_sMaxID);
                }
            }
            finally
            {
                // The row data table is released even when an error occurred.
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_lf_oTabItems);
            }

            return callaza_lf_bCommit;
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
            BubbleEvent = true;

            // Both message lists are rebuilt for each event. They are read in the finally block as
            // parallel lists: the same index refers to the same message.
            callaza_i_alErrMsg.Clear();
            callaza_i_alErrMsg2.Clear();

            bool callaza_l_bPrint = false;

            try
            {
                # region ACTION_SUCCESS

                if (pVal.ActionSuccess == true)
                {
                    # region BUTTON_1
                    // Besides button "1" in add or OK mode, either of the two flags alone lets
                    // this block run, so the save can be triggered by state left from an earlier
                    // event and not only by the click.
                    if (((pVal.ItemUID == "1") && (pVal.FormMode == (int)BoFormMode.fm_ADD_MODE)) ||
                        (((pVal.ItemUID == "1") && (pVal.FormMode == (int)BoFormMode.fm_OK_MODE)) || ((callaza_i_bHDzExistDokl == true) || (callaza_i_bHDAddOK == true))))
                    {
                        // The add-success flag is consumed once and turned into the update flag.
                        if (callaza_i_bHDAddOK == true)
                        {
                            callaza_i_bHDAddOK = false;
                            callaza_i_bHDAddUpdate = true;
                        }

                        // Saving and printing happen only when a receipt was requested. The
                        // request flag is reset in the finally block below.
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
                                if ((callaza_a_sFormTypeEx == "180") || (callaza_a_sFormTypeEx == "179"))
                                {
                                    callaza_l_bVP = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oVendorPayments", true);
                                }
                                else
                                {
                                    callaza_l_bVP = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oIncomingPayments", true);
                                }


                                // Without the payment-object permission the receipt is cancelled
                                // and nothing is saved.
                                if (callaza_l_bVP == false)
                                {
                                    CALLAZA_p_AddOn.CALLAZA_p_paragonZrusenie = true;
                                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_HandleFormHD_01");
                                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                }
                                else
                                {
                                    decimal callaza_l_dSumaNaUhradu = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.SumaNaUhradu);

                                    // True when the amount due has the sign expected for this form
                                    // type: positive for "180"/"179" (vendor-payment permission),
                                    // negative for any other type (incoming-payment permission).
                                    bool callaza_l_bCheckSumaNaUhradu = ((callaza_l_dSumaNaUhradu > 0) && ((callaza_a_sFormTypeEx == "180") || (callaza_a_sFormTypeEx == "179"))) ||
                                                                    ((callaza_l_dSumaNaUhradu < 0) && ((callaza_a_sFormTypeEx != "180") && (callaza_a_sFormTypeEx != "179")));

                                    decimal callaza_l_dVydane = (decimal)CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.Vydane);

                                    // The receipt is dropped when nothing was paid by card or
                                    // cash, when the due sign is expected but an amount was
                                    // returned, or when the due sign is unexpected and the
                                    // returned amount has the opposite sign to it.
                                    if ((Math.Abs(CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard + CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash) == 0) ||
                                        ((callaza_l_bCheckSumaNaUhradu == true) && (callaza_l_dVydane != 0)) ||
                                        ((callaza_l_bCheckSumaNaUhradu == false) && (callaza_l_dSumaNaUhradu > 0) && (callaza_l_dVydane < 0)) || 
                                        ((callaza_l_bCheckSumaNaUhradu == false) && (callaza_l_dSumaNaUhradu < 0) && (callaza_l_dVydane > 0)))
                                    {
                                        callaza_l_bPrint = false;

                                        // A zero payment against a zero amount due is still a
                                        // valid receipt, so printing is allowed again for that
                                        // case only.
                                        if ((CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard + CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash) == 0 && callaza_l_dSumaNaUhradu == 0)
                                        {
                                            callaza_l_bPrint = true;
                                        }
                                        else
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_p_paragonZrusenie = true;

                                            // The amount shown to the user is card + cash + the
                                            // second cash amount converted with the stored rate,
                                            // plus the returned amount. For example, 10 card, 5
                                            // cash, 0 converted and -2 returned gives 13.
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

                                        // The flag is consumed here, so it applies to this one
                                        // save only. When it is set, the receipt is saved but
                                        // printing is not started.
                                        if (callaza_i_bHESA == true)
                                        {
                                            callaza_i_bHESA = false;
                                            callaza_l_bHESA = true;
                                        }


                                        bool callaza_l_bResult = CALLAZA_m_SaveParagon(callaza_a_sFormTypeEx, callaza_a_sFormUID, callaza_a_sIsICT, ref callaza_l_htSercisSarze, out callaza_l_sDocID, out callaza_l_sMaxID, callaza_l_bHESA);

                                        string callaza_l_sFM_UID = "";

                                        if ((callaza_l_bResult == true) && (callaza_l_bHESA == false))
                                        {
                                            try
                                            {
                                                Hashtable callaza_l_htPrintParagon = new Hashtable();

                                                ArrayList callaza_l_alKodFiskalu = new ArrayList();


                                                callaza_l_htPrintParagon.Add("FormTypeEx", callaza_a_sFormTypeEx);
                                                callaza_l_htPrintParagon.Add("FormUID", callaza_a_sFormUID);
                                                callaza_l_htPrintParagon.Add("IsICT", callaza_a_sIsICT);

                                                callaza_l_htPrintParagon.Add("SercisSarze", callaza_l_htSercisSarze);
                                                callaza_l_htPrintParagon.Add("DocID", callaza_l_sDocID);
                                                callaza_l_htPrintParagon.Add("MaxID", callaza_l_sMaxID);
                                                // The fiscal module UID is always passed as an empty
                                                // string.
                                                callaza_l_htPrintParagon.Add("FM_UID", callaza_l_sFM_UID);
                                                // An empty list is passed for the fiscal codes.
                                                callaza_l_htPrintParagon.Add("KodFiskalu", callaza_l_alKodFiskalu);

                                                callaza_l_htPrintParagon.Add("CiastkaCash", CALLAZA_p_AddOn.CALLAZA_p_ciastkaCash);
                                                callaza_l_htPrintParagon.Add("CiastkaCard", CALLAZA_p_AddOn.CALLAZA_p_ciastkaCard);
                                                // The second cash amount is always passed to
                                                // printing as zero, even though it is counted in the
                                                // amount shown when the receipt is dropped.
                                                callaza_l_htPrintParagon.Add("CiastkaCashK", 0.00M);

                                                object callaza_l_oRowsData = CALLAZA_p_AddOn.CALLAZA_p_HDInfoClass.CALLAZA_m_GetHDValue(CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sFormTypeEx, CALLAZA_e_HDInfo.RowsData);
                                                callaza_l_htPrintParagon.Add("RowsData", callaza_l_oRowsData);


                                                // Printing runs on its own thread so the UI event
                                                // can return at once. Everything the thread needs
                                                // goes in one table, because a parameterized thread
                                                // start takes a single object.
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

                                // The receipt ID global is cleared after every save attempt that
                                // does not throw, including attempts that were refused or dropped.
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
                                // This always runs, whether the save succeeded or threw, so the
                                // same receipt is not saved or printed again on a later event.
                                callaza_FDSPR_bUlozitParagon = false;
                                CALLAZA_m_VynulujPremeneHDAdd();
                            }
                        }
                    }
                    #endregion
                }
                #endregion

                // This returns true whether or not a save took place. It returns false only if an
                // exception is thrown before this line.
                return true;
            }
            catch (Exception callaza_v_ex)
            {
                CALLAZA_m_VynulujGlobalnePremenne();
                throw callaza_v_ex;
            }
            finally
            {
                // A non-empty entry in the second list marks a rounding amount that did not match.
                // When more than one entry is non-empty, the amounts are joined into one line. For
                // example, "0.01" and "0.02" give "Nezhodujú sa sumy: 0.01, 0.02". When only one
                // entry is non-empty, its full text from the first list is used instead.
                if (callaza_i_alErrMsg.Count > 0)
                {
                    string callaza_l_sErrMsg = "";

                    if (callaza_i_alErrMsg.Count > 1)
                    {
                        int callaza_l_iCnt = 0;

                        for (int callaza_i = 0; callaza_i < callaza_i_alErrMsg2.Count; callaza_i++)
                        {
                            if (callaza_i_alErrMsg2[callaza_i].ToString() != "")
                            {
                                callaza_l_iCnt = callaza_l_iCnt + 1;
                            }
                        }
                        
                        if (callaza_l_iCnt > 1)
                        {
                            for (int callaza_i = 0; callaza_i < callaza_i_alErrMsg2.Count; callaza_i++)
                            {
                                if (callaza_i_alErrMsg2[callaza_i].ToString() != "")
                                {
                                    if (callaza_l_sErrMsg == "")
                                    {
                                        callaza_l_sErrMsg = "Nezhodujú sa sumy: ";
                                        callaza_l_sErrMsg += callaza_i_alErrMsg2[callaza_i].ToString();
                                    }
                                    else
                                    {
                                        callaza_l_sErrMsg += ", " + callaza_i_alErrMsg2[callaza_i].ToString();
                                    }
                                }
                            }

                            callaza_l_sErrMsg += "\nTieto sumy budú zapísané do zaokrúhľovacieho vyrovnania.";
                        }
                        else
                        {
                            for (int callaza_i = 0; callaza_i < callaza_i_alErrMsg2.Count; callaza_i++)
                            {
                                if (callaza_i_alErrMsg2[callaza_i].ToString() != "")
                                {
                                    callaza_l_sErrMsg = callaza_i_alErrMsg[callaza_i].ToString();
                                }
                            }
                        }


                        // This loop indexes the second list up to the count of the first list, so
                        // both lists must always have the same length. Messages without an amount
                        // are appended one per line.
                        for (int callaza_i = 0; callaza_i < callaza_i_alErrMsg.Count; callaza_i++)
                        {
                            if (callaza_i_alErrMsg2[callaza_i].ToString() == "")
                            {
                                if (callaza_l_sErrMsg != "")
                                {
                                    callaza_l_sErrMsg += "\n";
                                }

                                callaza_l_sErrMsg += callaza_i_alErrMsg[callaza_i].ToString();
                            }
                        }
                    }
                    else
                    {
                        // With a single message, its text is used as it stands, whatever the
                        // second list holds.
                        callaza_l_sErrMsg = callaza_i_alErrMsg[0].ToString();
                    }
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
            bool callaza_l_bResult = false;
            callaza_a_sDocID = "";
            callaza_a_sMaxID = "";

            try
            {
                // The accuracy settings are read again on every save, so changes to the company
                // settings take effect without a restart.
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("TotalsAccuracy", ref callaza_i_sSumDec);
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PriceAccuracy", ref callaza_i_sPriceDec);
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("AccuracyofQuantities", ref callaza_i_sQtyDec);
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("PercentageAccuracy", ref callaza_i_sPercentDec);

                callaza_i_iFMRoundingPrice = Convert.ToInt32(CALLAZA_m_ParseInt(callaza_i_sPriceDec));
                callaza_i_iFMRoundingQty = Convert.ToInt32(CALLAZA_m_ParseInt(callaza_i_sQtyDec));
                callaza_i_iFMRoundingPercent = Convert.ToInt32(CALLAZA_m_ParseInt(callaza_i_sPercentDec));

                // For CZK the total rounding is forced to zero decimals. For other currencies the
                // current value is kept.
                if (CALLAZA_Mng_FM.MenaBlocku == "CZK")
                {
                    callaza_i_iFMRoundingSum = 0;
                }

                // Form types "140" and "180" use the DOD save when the DPUZ setting is "Y". Every
                // other form type always uses the FAKT save.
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
            catch
            {
            }

            // If any step above throws, the result stays false, and the caller then starts no
            // printing.
            return callaza_l_bResult;
        }
        #endregion

        #endregion
    }
}
#pragma warning restore CS1591 // Chýbajúci komentár XML pre viditeľný verejný typ alebo člen

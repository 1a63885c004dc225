using SAPbouiCOM;
using System.Data;
using DataTable = System.Data.DataTable;
using System;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// This class is a plain holder of state for one register document. Its setters never validate,
    /// round or recompute anything, so totals such as the amount with VAT are not derived from the
    /// per-rate bases and taxes. Whoever changes one amount must update the related ones too.
    /// </summary>
    public class CALLAZA_HDInfoStruct
    {
        //Číslo pokladne
        private string callaza_i_sLCisPokl = "";

        //Typ formulára
        private string callaza_i_sFormTypeEx = "";
        //UID aktívneho formulára
        private string callaza_i_sFormUID = "";
        //Aktuálny režim formulára
        private string _sFormMode = "";
        //REF dokladu
        private string callaza_i_sREF = "";
        //Interné číslo dokladu
        private string callaza_i_sDocEntry = "";
        //Číslo dokladu
        private string callaza_i_sDocNum = "";
        //Číslovacia séria dokladu
        private string callaza_i_sSeries = "";
        //Používa sa funkcia IsICT
        private string callaza_i_sIsICT = "N";
        //Suma bez DPH
        private decimal callaza_i_dSumaBezDPH;
        //Suma varianty 0%
        private decimal callaza_i_dSumaZakl0;
        //Suma varianty 1. sadzba
        private decimal callaza_i_dSumaZakl1;
        //Suma varianty 2. sadzba
        private decimal callaza_i_dSumaZakl2;
        //Suma varianty 3. sadzba
        private decimal callaza_i_dSumaZakl3;
        //Suma varianty 4. sadzba
        private decimal callaza_i_dSumaZakl4;
        //Suma varianty 5. sadzba
        private decimal callaza_i_dSumaZakl5;
        //Suma dane
        private decimal callaza_i_dSumaDPH;
        //Suma dane 1. sadzba
        private decimal callaza_i_dSumaDPH1;
        //Suma dane 2. sadzba
        private decimal callaza_i_dSumaDPH2;
        //Suma dane 3. sadzba
        private decimal callaza_i_dSumaDPH3;
        //Suma dane 4. sadzba
        private decimal callaza_i_dSumaDPH4;
        //Suma dane 5. sadzba
        private decimal callaza_i_dSumaDPH5;
        //Suma s DPH
        private decimal callaza_i_dSumaSDPH;

        //Percento rabatu
        private decimal callaza_i_dRabatPerc;
        //Suma rabatu
        private decimal callaza_i_dRabatSuma;
        //Smer rabatu
        private string callaza_i_sRabatSmer = "0";

        //Doplňujúci výdavok
        private decimal callaza_i_dDodVyd;
        //Zálohová platba
        private decimal callaza_i_dZaloha;
        //Celková suma dokladu
        private decimal callaza_i_dDocTotal;
        /// <summary>
        /// This is a string companion to the decimal document total. The two are never synchronised
        /// by this class.
        /// </summary>
        private string callaza_i_sDocTotal_HIDE = "";
        private decimal callaza_i_dTotal_146;

        //Suma, ktorá sa má uhradiť
        private decimal callaza_i_dSumaNaUhradu;
        //Zaokrúhľovací rozdiel
        private decimal callaza_i_dHalieroveVyrovnanie;
        //Zaokrúhľovací rozdiel
        private decimal callaza_i_dZaokruhlovaciRozdiel;
        //Hotovostná platba
        private decimal callaza_i_dHotovost = -1;
        //Hotovostná platba - incremental - iba sumácia
        private decimal callaza_i_dHotovostK;
        //Vydané
        private decimal callaza_i_dVydane;
        //Vydané - incremental - iba sumácia
        private decimal callaza_i_dVydaneK;
        //Kód meny
        private string callaza_i_sKodMeny = "";
        //Meno pokladníka
        private string callaza_i_sPokladnik = "";

        //<!----------------------------------------------
        //Údaje z voliteľných aj pevných polí registračnej pokladne
        //FONDS PRGM
        //FM Form UID
        private string callaza_i_sFDPRGM_FormUID = "";
        //FM DIC(IČ DPH firma)
        private string callaza_i_sFDPRGM_CNUM = "";
        //FM Päta paragónu
        private string callaza_i_sFDPRGM_Footer = "";
        //FM Platidlá
        private string callaza_i_sFDPRGM_Platidla = "0;0;0;0;0;0";
        //FM Tlač paragónu - ak bol už tlačený
        private string callaza_i_sFDPRGM_Paragon = "N";
        //FM Dátum paragónu
        private DateTime callaza_i_dtFDPRGM_DatParagon = DateTime.Now;

        //FONDS - DLL
        //FD Mód pokladnice
        private int callaza_i_iFMMode;
        //FD Aktuálne ID Paragónu
        private int callaza_i_iParagonID;
        //FD Počet kliknutí na tlačidlo OK
        private int callaza_i_iPocetKliknutiOK = 0;
        //---------------------------------------------->!


        public string CALLAZA_p_LCisPokl
        {
            // The string identifiers here all default to an empty string rather than null, so
            // callers can read them without a null check.
            get { return callaza_i_sLCisPokl; }
            set { callaza_i_sLCisPokl = value; }
        }

        public string CALLAZA_p_FormTypeEx
        {
            get { return callaza_i_sFormTypeEx; }
            set { callaza_i_sFormTypeEx = value; }
        }

        public string CALLAZA_p_FormUID
        {
            get { return callaza_i_sFormUID; }
            set { callaza_i_sFormUID = value; }
        }

        public string p_FormMode
        {
            get { return _sFormMode; }
            set { _sFormMode = value; }
        }

        public string CALLAZA_p_REF
        {
            get { return callaza_i_sREF; }
            set { callaza_i_sREF = value; }
        }

        public string CALLAZA_p_DocEntry
        {
            get { return callaza_i_sDocEntry; }
            set { callaza_i_sDocEntry = value; }
        }

        public string CALLAZA_p_DocNum
        {
            get { return callaza_i_sDocNum; }
            set { callaza_i_sDocNum = value; }
        }

        public string CALLAZA_p_Series
        {
            get { return callaza_i_sSeries; }
            set { callaza_i_sSeries = value; }
        }
        public string CALLAZA_p_IsICT
        {
            // The flag is stored as a string and defaults to "N", not as a bool. Comparisons
            // elsewhere must match the exact letters used, including their case.
            get { return callaza_i_sIsICT; }
            set { callaza_i_sIsICT = value; }
        }

        public decimal CALLAZA_p_SumaBezDPH
        {
            get { return callaza_i_dSumaBezDPH; }
            set { callaza_i_dSumaBezDPH = value; }
        }

        public decimal CALLAZA_p_SumaZakl0
        {
            get { return callaza_i_dSumaZakl0; }
            set { callaza_i_dSumaZakl0 = value; }
        }

        public decimal CALLAZA_p_SumaZakl1
        {
            get { return callaza_i_dSumaZakl1; }
            set { callaza_i_dSumaZakl1 = value; }
        }

        public decimal CALLAZA_p_SumaZakl2
        {
            get { return callaza_i_dSumaZakl2; }
            set { callaza_i_dSumaZakl2 = value; }
        }

        public decimal CALLAZA_p_SumaZakl3
        {
            get { return callaza_i_dSumaZakl3; }
            set { callaza_i_dSumaZakl3 = value; }
        }

        public decimal CALLAZA_p_SumaZakl4
        {
            get { return callaza_i_dSumaZakl4; }
            set { callaza_i_dSumaZakl4 = value; }
        }
        public decimal CALLAZA_p_SumaZakl5
        {
            get { return callaza_i_dSumaZakl5; }
            set { callaza_i_dSumaZakl5 = value; }
        }
        public decimal CALLAZA_p_SumaDPH
        {
            get { return callaza_i_dSumaDPH; }
            set { callaza_i_dSumaDPH = value; }
        }

        public decimal CALLAZA_p_SumaDPH1
        {
            get { return callaza_i_dSumaDPH1; }
            set { callaza_i_dSumaDPH1 = value; }
        }

        public decimal CALLAZA_p_SumaDPH2
        {
            get { return callaza_i_dSumaDPH2; }
            set { callaza_i_dSumaDPH2 = value; }
        }

        public decimal CALLAZA_p_SumaDPH3
        {
            get { return callaza_i_dSumaDPH3; }
            set { callaza_i_dSumaDPH3 = value; }
        }

        public decimal CALLAZA_p_SumaDPH4
        {
            get { return callaza_i_dSumaDPH4; }
            set { callaza_i_dSumaDPH4 = value; }
        }
        public decimal CALLAZA_p_SumaDPH5
        {
            get { return callaza_i_dSumaDPH5; }
            set { callaza_i_dSumaDPH5 = value; }
        }
        public decimal CALLAZA_p_SumaSDPH
        {
            get { return callaza_i_dSumaSDPH; }
            set { callaza_i_dSumaSDPH = value; }
        }

        public decimal CALLAZA_p_RabatPerc
        {
            get { return callaza_i_dRabatPerc; }
            set { callaza_i_dRabatPerc = value; }
        }

        public decimal CALLAZA_p_RabatSuma
        {
            get { return callaza_i_dRabatSuma; }
            set { callaza_i_dRabatSuma = value; }
        }

        public string CALLAZA_p_RabatSmer
        {
            // The discount direction is kept as a string code with a default of "0". Any other
            // value has to match what the code reading it expects, because no validation happens
            // here.
            get { return callaza_i_sRabatSmer; }
            set { callaza_i_sRabatSmer = value; }
        }

        public decimal CALLAZA_p_DodVyd
        {
            get { return callaza_i_dDodVyd; }
            set { callaza_i_dDodVyd = value; }
        }

        public decimal CALLAZA_p_Zaloha
        {
            get { return callaza_i_dZaloha; }
            set { callaza_i_dZaloha = value; }
        }
        public decimal CALLAZA_p_DocTotal
        {
            get { return callaza_i_dDocTotal; }
            set { callaza_i_dDocTotal = value; }
        }
        public string CALLAZA_p_DocTotal_HIDE
        {
            get { return callaza_i_sDocTotal_HIDE; }
            set { callaza_i_sDocTotal_HIDE = value; }
        }
        public decimal CALLAZA_p_Total_146
        {
            get { return callaza_i_dTotal_146; }
            set { callaza_i_dTotal_146 = value; }
        }

        public decimal CALLAZA_p_SumaNaUhradu
        {
            get { return callaza_i_dSumaNaUhradu; }
            set { callaza_i_dSumaNaUhradu = value; }
        }

        public decimal CALLAZA_p_HalieroveVyrovnanie
        {
            get { return callaza_i_dHalieroveVyrovnanie; }
            set { callaza_i_dHalieroveVyrovnanie = value; }
        }

        public decimal CALLAZA_p_ZaokruhlovaciRozdiel
        {
            get { return callaza_i_dZaokruhlovaciRozdiel; }
            set { callaza_i_dZaokruhlovaciRozdiel = value; }
        }

        public decimal CALLAZA_p_Hotovost
        {
            // Unlike every other amount here, the backing field starts at -1 rather than 0. A
            // fresh instance can therefore be told apart from one where a cash amount of zero was
            // stored. Code that adds or compares this value must check for the -1 first, or a
            // total taken before any entry comes out one unit short.
            get { return callaza_i_dHotovost; }
            set { callaza_i_dHotovost = value; }
        }

        public decimal CALLAZA_p_HotovostK
        {
            // This value is only ever added to, according to the field comment, while
            // CALLAZA_p_Hotovost holds a single entered amount. It is never reset by this class,
            // so reusing an instance for a new document carries the old sum forward unless the
            // caller clears it.
            get { return callaza_i_dHotovostK; }
            set { callaza_i_dHotovostK = value; }
        }

        public decimal CALLAZA_p_Vydane
        {
            get { return callaza_i_dVydane; }
            set { callaza_i_dVydane = value; }
        }

        public decimal CALLAZA_p_VydaneK
        {
            // This is a running sum just like CALLAZA_p_HotovostK. It also needs clearing by the
            // caller between documents.
            get { return callaza_i_dVydaneK; }
            set { callaza_i_dVydaneK = value; }
        }

        public string CALLAZA_p_KodMeny
        {
            get { return callaza_i_sKodMeny; }
            set { callaza_i_sKodMeny = value; }
        }

        public string CALLAZA_p_Pokladnik
        {
            get { return callaza_i_sPokladnik; }
            set { callaza_i_sPokladnik = value; }
        }

        //---------------------------------------------
        //Delená platba
        private bool callaza_i_bPartialPayment = false;
        //Delená platba je ukončená
        private bool callaza_i_bPartialCompleted = false;
        //Suma delenej platby
        private decimal callaza_i_dPartialSum = 0;
        //---------------------------------------------

        public bool CALLAZA_p_PartialPayment
        {
            // The split-payment flags and sum all start false or 0. CALLAZA_p_PartialCompleted
            // only has meaning while this flag is true; nothing here keeps the two consistent, so
            // whoever sets them must do so in the right order.
            get { return callaza_i_bPartialPayment; }
            set { callaza_i_bPartialPayment = value; }
        }

        public bool CALLAZA_p_PartialCompleted
        {
            get { return callaza_i_bPartialCompleted; }
            set { callaza_i_bPartialCompleted = value; }
        }

        public decimal CALLAZA_p_PartialSum
        {
            // The split-payment sum starts at 0 and is not tied by this class to
            // CALLAZA_p_SumaNaUhradu or CALLAZA_p_Hotovost. Any check against the amount due has
            // to be done by the caller.
            get { return callaza_i_dPartialSum; }
            set { callaza_i_dPartialSum = value; }
        }

        private DataTable callaza_i_dtRowsData;

        public DataTable CALLAZA_p_RowsData
        {
            // There is no initializer, so this is null until a caller assigns a table. Readers
            // must check for null before touching rows or columns.
            get { return callaza_i_dtRowsData; }
            set { callaza_i_dtRowsData = value; }
        }

        //<!----------------------------------------------
        //Údaje z voliteľných aj pevných polí registračnej pokladne
        //FONDS PRGM

        //FM Mód pokladnice
        public int CALLAZA_p_FMMode
        {
            get { return callaza_i_iFMMode; }
            set { callaza_i_iFMMode = value; }
        }

        //FM Aktuálne ID Paragónu
        public int CALLAZA_p_ParagonID
        {
            get { return callaza_i_iParagonID; }
            set { callaza_i_iParagonID = value; }
        }

        //FM Počet kliknutí na tlačidlo OK
        public int CALLAZA_p_PocetKliknutiOK
        {
            get { return callaza_i_iPocetKliknutiOK; }
            set { callaza_i_iPocetKliknutiOK = value; }
        }

        //FM Form UID
        public string CALLAZA_p_FDPRGM_FormUID
        {
            get { return callaza_i_sFDPRGM_FormUID; }
            set { callaza_i_sFDPRGM_FormUID = value; }
        }
        //FM DIC(IČ DPH firma)
        public string CALLAZA_p_FDPRGM_CNUM
        {
            get { return callaza_i_sFDPRGM_CNUM; }
            set { callaza_i_sFDPRGM_CNUM = value; }
        }

        //FM Päta paragónu
        public string CALLAZA_p_FDPRGM_Footer
        {
            get { return callaza_i_sFDPRGM_Footer; }
            set { callaza_i_sFDPRGM_Footer = value; }
        }

        //FM Platidlá
        public string CALLAZA_p_FDPRGM_Platidla
        {
            // The default is six zeros separated by semicolons, so a new instance already holds a
            // six-part list. Anything that splits this string and reads by position expects
            // exactly six parts; storing a shorter string makes such indexing fail.
            get { return callaza_i_sFDPRGM_Platidla; }
            set { callaza_i_sFDPRGM_Platidla = value; }
        }

        //FM Tlač paragónu - ak bol už tlačený
        public string CALLAZA_p_FDPRGM_Paragon
        {
            // The default is "N". The comment on the field ties this flag to whether the receipt
            // has already been printed, so it should be set only once printing has actually
            // happened.
            get { return callaza_i_sFDPRGM_Paragon; }
            set { callaza_i_sFDPRGM_Paragon = value; }
        }

        //FM Dátum paragónu
        public DateTime CALLAZA_p_FDPRGM_DatParagon
        {
            // The default is taken from DateTime.Now when the instance is constructed, not when
            // the receipt is printed. An instance kept across midnight or reused for a later
            // document keeps the old date unless this is set again.
            get { return callaza_i_dtFDPRGM_DatParagon; }
            set { callaza_i_dtFDPRGM_DatParagon = value; }
        }
        //---------------------------------------------->!
    }

}

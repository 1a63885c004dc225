using System;


namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Class contains declaration of global variables used in whole Add-On
    /// </summary>
    public class CALLAZA_GlobalVars
    {

        // ***********************************************************************************
        // These are global variables you can use for your purpose in both Add-Ons
        // ***********************************************************************************

        //FormDataEvent Start - ak je True tak sa vytvara PRG , False okienko pre zadanie data a OK - v aplikacii
        public static bool callaza_FDPRG_bLinkedButton = false;

        // Prvotny OPKL s ktorym spustame PRG
        public static string callaza_FDPRG_sOPKLLinkedButton = "";

        /// <summary>
        /// Static fields are shared by every form of the add-on, so a value set by one form stays
        /// visible to the next until it is reset.
        /// </summary>
        public static bool callaza_FDPRG_bCloseForm = false;

        //toto si nazna vyplnit nazov PRG sPRG1 / ulozi sa
        public static string callaza_FDPRG_sPRG1 = "";

        //True = vytvori iba ORDN FALSE len FDPRG z formulara OPKL FALSE
        public static bool callaza_FDPRG_bCreateORDN = false;

        //tu sa nam bude zapisovat DocEntry vystavenej odpistovej poziadavky
        public static string callaza_FDPRG_sDocEntryODLN = "";
        /// <summary>
        /// Kept as a string like the DocEntry above, so an empty string here means no value has
        /// been set yet.
        /// </summary>
        public static string callaza_FDPRG_sIDPRG = "";

        /// <summary>
        /// Every string here starts as an empty string, not null, so callers can test for an empty
        /// string without a null check.
        /// </summary>
        public static string callaza_glo_sTitleForm = "";
        //FormDataEvent Stop
        //**************************************

        //Aplikacia DU
        public static Boolean bPriebeznaDU = false;
        /// <summary>
        /// The FZDU and FZMU groups hold the same kinds of values under separate fields, so filling
        /// one group never changes the other.
        /// </summary>
        public static string callaza_FZDU_sECISDU = ""; //EvidencneCislo DU
        public static string callaza_FZDU_sEZME = "";  //IDZaradeniaDavZmeny
        public static string callaza_FZDU_sCCISPK = "";  //CislosPokladnicenej
        public static string callaza_FZDU_sEDATOD = "";  //DatumOd
        public static string callaza_FZDU_sEDATDO = "";   //DatumDo
        public static string callaza_FZDU_sHPRED = "";     //NazovFinUradu
        public static string callaza_FDDU_sODUZ = "";       //OdberSluzby
        
        //Apliakcia MUM
        public static string callaza_FDMUM = "";


        //MUM
        public static string callaza_FZMU_sECISMU = ""; //EvidencneCislo MU
        public static string callaza_FZMU_sEZME = "";  //IDZaradeniaDavZmeny
        public static string callaza_FZMU_sCCISPK = "";  //CislosPokladnicenej
        public static string callaza_FZMU_sEDATOD = "";  //DatumOd
        public static string callaza_FZMU_sEDATDO = "";   //DatumDo
        public static string callaza_FZMU_sHPRED = "";     //NazovFinUradu
        public static string callaza_FDMU_sOMUZ = "";       //OdberSluzby
        /// <summary>
        /// This field holds a value of the same kind as FZMU_sCCISPK but is a separate field, so
        /// the two can differ.
        /// </summary>
        public static string callaza_FDMU_sCCISPK = "";     //CisloPokladnice


        //FormDataEvent Start - 2016.08.25
        public static string callaza_FDREGPO_sForm = ""; //uchovava info o nazvoch formularov
        /// <summary>
        /// These are set together with callaza_FDREGPO_sForm above and are read as one group.
        /// </summary>
        public static string callaza_FDREGPO_sDSC = ""; //zariadenie
        public static string callaza_FDREGPO_sSUB = "";  //subject
        public static string callaza_FDREGPO_sSUBC = "";  //subcode
        //FormDataEvent Stop

        public static bool callaza_glo_bZNP = false;
        /// <summary>
        /// Unlike the other flags this one starts true, so code that reads it before any form sets
        /// it sees true.
        /// </summary>
        public static bool callaza_FDSPR_bPrevzatie = true;
        public static string callaza_FDBLK_UID = "";
    }
}

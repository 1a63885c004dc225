// The add-on's menu object: maps the add-on's menu entries (Menu/REGPOKLADNA_<lng>.txt) to its forms and actions.
using System;
using CALLAZA.Base;
using CALLAZA.Base.Menu;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Turns the add-on's menu UIDs into forms to open or actions to run. It also holds the one
    /// parameter that the opened form reads.
    /// </summary>
    public class CALLAZA_SAPMENU : CALLAZA_Menu
    {
        private CALLAZA_AddOn callaza_i_clsAddOn = null; //Referencia na triedu Add-On
        /// <summary>
        /// This form name selects the message texts and is passed to every message box of this
        /// class.
        /// </summary>
        private string callaza_i_sFormName = "CALLAZA_SAPMENU";
        private string callaza_i_sErrMsg = string.Empty;
        //Parameter pre otvarany formular (storno Y/N, VKLAD/VYBER, KDPH, UID menu)
        private string callaza_i_sKodCiselnika = "";

        /// <summary>
        /// Vytvori instanciu menu aplikacie
        /// </summary>
        /// <param name="callaza_a_clsAddOn">Referencia na triedu Add-On</param>
        /// <param name="callaza_a_sMenuName">Nazov menu</param>
        public CALLAZA_SAPMENU(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sMenuName)
            : base(callaza_a_clsAddOn, callaza_a_sMenuName)
        {
            // The add-on reference is kept here as well and exposed to forms through
            // CALLAZA_p_AddOnRP.
            callaza_i_clsAddOn = callaza_a_clsAddOn;
        }

        /// <summary>
        /// Parameter zvolenej polozky menu, ktory cita otvarany formular (FVPRG, FDVV, FVKP, FZCIS).
        /// </summary>
        public string CALLAZA_p_KodCiselnika
        {
            get { return callaza_i_sKodCiselnika; }
            set { callaza_i_sKodCiselnika = value; }
        }

        public CALLAZA_AddOn CALLAZA_p_AddOnRP
        {
            get { return callaza_i_clsAddOn; }
        }

        /// <summary>
        /// Vybrana polozka menu Add-Onu: otvori formular, alebo vykona akciu.
        /// </summary>
        protected override void CALLAZA_m_MENU_CLICK_BeforeActionFALSE(ref SAPbouiCOM.MenuEvent pVal, out bool BubbleEvent)
        {
            // The host always goes on with its own menu handling.
            BubbleEvent = true;
            try
            {
                CALLAZA_m_HandleMenu(pVal.MenuUID);
            }
            catch (Exception ex)
            {
                // Any exception from the menu handling is shown in a message box instead of
                // reaching the host's event loop.
                callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
        }

        /// <summary>
        /// Priradenie UID menu -> formular (parameter, globalne priznaky pred otvorenim).
        /// </summary>
        /// <returns>true, ak UID patri Add-Onu</returns>
        public bool CALLAZA_m_HandleMenu(string callaza_a_sMenuUID)
        {
            string callaza_l_sForm = "";
            // The parameter is cleared on every call, so an entry that sets none (for example
            // Stav) does not pass on the previous entry's value.
            callaza_i_sKodCiselnika = "";

            // An unknown UID returns false so the caller can tell it is not the add-on's. Entries
            // that return true early open no form.
            switch (callaza_a_sMenuUID)
            {
                // Predajny den
                case "CALLAZA_RP_Prevzatie":
                    // Pokladnica uz prevzata (otvoreny zaznam @CALLAZA_POHOT): druhe prevzatie sa odmietne
                    if (callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_ExistujePrevzataP())
                    {
                        // A second takeover is refused with a message. True is still returned
                        // because the UID belongs to the add-on.
                        callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_HandleMenu_01"), 1, "", "", "");
                        return true;
                    }
                    // Takeover and handover open the same FDSPR form; this global flag tells them
                    // apart.
                    CALLAZA_GlobalVars.callaza_FDSPR_bPrevzatie = true;
                    callaza_l_sForm = "CALLAZA_FDSPR";
                    break;
                case "CALLAZA_RP_Odovzdanie":
                    CALLAZA_GlobalVars.callaza_FDSPR_bPrevzatie = false;
                    callaza_l_sForm = "CALLAZA_FDSPR";
                    break;
                case "CALLAZA_RP_Vklad":
                    callaza_i_sKodCiselnika = "VKLAD";
                    callaza_l_sForm = "CALLAZA_FDVV";
                    break;
                case "CALLAZA_RP_Vyber":
                    callaza_i_sKodCiselnika = "VYBER";
                    callaza_l_sForm = "CALLAZA_FDVV";
                    break;
                case "CALLAZA_RP_Stav":
                    callaza_l_sForm = "CALLAZA_FDSTAV";
                    break;
                case "CALLAZA_RP_Korekcia":
                    callaza_l_sForm = "CALLAZA_FDKOR";
                    break;

                // Uzavierky
                case "CALLAZA_RP_DUPriebezna":
                    // Interim and full closing share FDDUM; this flag chooses between them.
                    CALLAZA_GlobalVars.bPriebeznaDU = true;
                    callaza_l_sForm = "CALLAZA_FDDUM";
                    break;
                case "CALLAZA_RP_DUUplna":
                    CALLAZA_GlobalVars.bPriebeznaDU = false;
                    callaza_l_sForm = "CALLAZA_FDDUM";
                    break;
                case "CALLAZA_RP_DUPrehlad":
                    callaza_l_sForm = "CALLAZA_FVDU";
                    break;
                case "CALLAZA_RP_MUTlac":
                    CALLAZA_GlobalVars.callaza_FDMUM = "I";
                    callaza_l_sForm = "CALLAZA_FDMUM";
                    break;
                case "CALLAZA_RP_MUPrehlad":
                    callaza_l_sForm = "CALLAZA_FVMU";
                    break;

                // Pokladnicne doklady
                case "CALLAZA_RP_Doklady":
                    // FVPRG lists documents with "N" and cancellations (storno) with "Y".
                    callaza_i_sKodCiselnika = "N";
                    callaza_l_sForm = "CALLAZA_FVPRG";
                    break;
                case "CALLAZA_RP_Storno":
                    callaza_i_sKodCiselnika = "Y";
                    callaza_l_sForm = "CALLAZA_FVPRG";
                    break;
                case "CALLAZA_RP_ZatvorDodavky":
                    callaza_l_sForm = "CALLAZA_FVZD";
                    break;

                // Fiskalny modul
                case "CALLAZA_RP_PaskaVytv":
                    // FVKP receives the menu UID itself as its parameter.
                    callaza_i_sKodCiselnika = callaza_a_sMenuUID;
                    callaza_l_sForm = "CALLAZA_FVKP";
                    break;
                case "CALLAZA_RP_PaskaZobr":
                    callaza_l_sForm = "CALLAZA_FDBLK";
                    break;
                case "CALLAZA_RP_NastavCas":
                    // Setting the time needs no form; the work is done right here.
                    CALLAZA_m_NastavCas();
                    return true;

                // Sprava
                case "CALLAZA_RP_Servis":
                    callaza_l_sForm = "CALLAZA_FVSERVIS";
                    break;
                case "CALLAZA_RP_NastavPokl":
                    // FDREGPO is opened from the menu, not from a linked button.
                    CALLAZA_GlobalVars.callaza_FDPRG_bLinkedButton = false;
                    callaza_l_sForm = "CALLAZA_FDREGPO";
                    break;
                case "CALLAZA_RP_Deinit":
                    callaza_l_sForm = "CALLAZA_FDDEI";
                    break;
                case "CALLAZA_RP_Nastavenia":
                    callaza_l_sForm = "CALLAZA_FDNAS";
                    break;
                case "CALLAZA_RP_NastaveniaX":
                    callaza_l_sForm = "CALLAZA_FDNASX";
                    break;
                case "CALLAZA_RP_KDPH":
                    callaza_i_sKodCiselnika = "KDPH";
                    callaza_l_sForm = "CALLAZA_FZCIS";
                    break;
                case "CALLAZA_RP_ImportCis":
                    callaza_l_sForm = "CALLAZA_FDIC";
                    break;
                case "CALLAZA_RP_Licencia":
                    callaza_l_sForm = "CALLAZA_FDLIC";
                    break;
                case "CALLAZA_RP_DBGENER":
                    callaza_l_sForm = "CALLAZA_DBGENER";
                    break;
                default:
                    return false;
            }

            // The parameter and global flags must already be set at this point, because the form
            // reads them while it is being created.
            callaza_i_clsAddOn.CALLAZA_m_CreateForm(callaza_l_sForm, this);
            return true;
        }

        /// <summary>
        /// Nastavenie datumu a casu FM podla pocitaca (len s inicializovanym FM).
        /// </summary>
        private void CALLAZA_m_NastavCas()
        {
            // Without a fiscal module the time is not set, and the message explains why.
            if (callaza_i_clsAddOn.CALLAZA_p_RezimBezFM)
            {
                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_NastavCas_01");
                callaza_i_clsAddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                return;
            }
            callaza_i_clsAddOn.CALLAZA_p_Bussiness.CALLAZA_m_NastavCasFM();
        }
    }
}

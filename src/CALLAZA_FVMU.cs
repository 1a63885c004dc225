/*
 * Prefills dates and register, blocks button 3 until a register is known, and after a successful
 * press stores SQL filter fragments in the callaza_FZMU_* globals before creating CALLAZA_FZMU.
 * Loading also reads the fiscal module types from the business layer and sets the title and the
 * sales checkbox to match them.
 */
using System;
using SAPbouiCOM;
using CALLAZA.Base;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Filter dialog for the second closure list. It follows the same rules as CALLAZA_FVDU but
    /// writes the callaza_FZMU_* globals and opens CALLAZA_FZMU.
    /// </summary>
    public class CALLAZA_FVMU : Base.Form.CALLAZA_Form
    {
        /// <summary>
        /// Add-on passed to the constructor; both properties read through it.
        /// </summary>
        private CALLAZA_AddOn callaza_i_clsAddOn = null;

        #region Variables
        // -- Global -- //
        private string callaza_i_sFormName = "CALLAZA_FVMU";
        private string callaza_i_sErrMsg = String.Empty;
        // -- Local -- //
        private string callaza_i_sFCisPokl = "";
        #endregion

        #region Properties
        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }
        #endregion

        #region Constructor
        public CALLAZA_FVMU(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;
        }
        #endregion
                
        #region Events

        protected override void CALLAZA_m_FormLoadEvent()
        {
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }
        /// <summary>
        /// Runs after SAP applies the choice, so the stored value is the new register.
        /// </summary>
        protected override void CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            if (pVal.ItemUID == "CALLAZA_CCISPK")
            {
                callaza_i_sFCisPokl = this.CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted;
            }

            base.CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        /// <summary>
        /// A cancelled press never reaches SAP, and the combo is clicked so the user picks a
        /// register first.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            if (pVal.ItemUID == "3")
            {
                if (callaza_i_sFCisPokl == "")
                {
                    BubbleEvent = false;
                    this.CALLAZA_p_Items["CALLAZA_CCISPK"].CALLAZA_p_SboItem.Click();
                }
            }
            if (BubbleEvent) { base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent); }
        }
        /// <summary>
        /// Filters are built only for a press that SAP reports as successful.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            if (pVal.ItemUID == "3")
            {
                if (pVal.ActionSuccess)
                {
                    CALLAZA_m_SetGlobalVars();
                }
            }

            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Failures are shown in a message box and not thrown, so the dialog still opens with the
        /// items filled before the error.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                callaza_i_sFCisPokl = CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
                this.CALLAZA_p_Items["CALLAZA_EDATOD"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstDayOfCurrentMonthForSQL(false);
                this.CALLAZA_p_Items["CALLAZA_EDATDO"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(false);
                if (callaza_i_sFCisPokl != "")
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_CCISPK", callaza_i_sFCisPokl);
                }

                // The title and checkbox depend on what comes back. One type "2" picks title text
                // _02 and hides the sales checkbox. Two types pick title text _01. Any other
                // count, or a single type other than "2", keeps the designed title and checkbox.
                string[] sTyp = CALLAZA_p_Bussiness.CALLAZA_m_GetTypesFM();
                switch (sTyp.Length)
                {
                    case 1:
                        if (sTyp[0] == "2")
                        {
                            this.CALLAZA_p_SboForm.Title = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_LoadForm_02");
                            // The box is unchecked as well as hidden, so the sales value read on
                            // the press comes from an unticked box.
                            this.CALLAZA_p_Items["CALLAZA_HPRED"].CALLAZA_p_SboItem.Visible = false;
                            ((CheckBox)this.CALLAZA_p_Items["CALLAZA_HPRED"].CALLAZA_p_SboCheckBox).Checked = false;
                        }
                        break;
                    case 2: this.CALLAZA_p_SboForm.Title = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_LoadForm_01"); break;
                }
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
        }

        private void CALLAZA_m_SetGlobalVars()
        {
            // Cleared first, so no value from an earlier filter reaches CALLAZA_FZMU.
            CALLAZA_GlobalVars.callaza_FZMU_sECISMU = "";
            CALLAZA_GlobalVars.callaza_FZMU_sEZME = "";
            CALLAZA_GlobalVars.callaza_FZMU_sCCISPK = "";
            CALLAZA_GlobalVars.callaza_FZMU_sEDATOD = "";
            CALLAZA_GlobalVars.callaza_FZMU_sEDATDO = "";
            CALLAZA_GlobalVars.callaza_FZMU_sHPRED = "";

            try
            {
                //Pokladňa
                CALLAZA_GlobalVars.callaza_FZMU_sCCISPK = this.CALLAZA_p_Items["CALLAZA_CCISPK"].CALLAZA_p_ValueConverted;
                //Dátum od
                CALLAZA_GlobalVars.callaza_FZMU_sEDATOD = this.CALLAZA_p_Items["CALLAZA_EDATOD"].CALLAZA_p_ValueConverted;
                //Dátum do
                CALLAZA_GlobalVars.callaza_FZMU_sEDATDO = this.CALLAZA_p_Items["CALLAZA_EDATDO"].CALLAZA_p_ValueConverted;
                //Číslo uzávierky
                CALLAZA_GlobalVars.callaza_FZMU_sECISMU = this.CALLAZA_p_Items["CALLAZA_ECISMU"].CALLAZA_p_ValueConverted;
                // An unparsable closure number yields " AND 1=0", which gives an empty list. A
                // parsed long such as 7 yields " AND U_CALLAZA_NUZ=7".
                if (CALLAZA_GlobalVars.callaza_FZMU_sECISMU != "")
                {
                    long nCisMu;
                    CALLAZA_GlobalVars.callaza_FZMU_sECISMU = long.TryParse(CALLAZA_GlobalVars.callaza_FZMU_sECISMU, out nCisMu) ? " AND U_CALLAZA_NUZ=" + nCisMu : " AND 1=0";
                }
                //Zmena
                CALLAZA_GlobalVars.callaza_FZMU_sEZME = this.CALLAZA_p_Items["CALLAZA_EZME"].CALLAZA_p_ValueConverted;
                // Shift follows the same rule. "2" gives " AND U_CALLAZA_NZM=2", text such as "2a"
                // gives " AND 1=0", and an empty field adds no condition.
                if (CALLAZA_GlobalVars.callaza_FZMU_sEZME != "")
                {
                    long nZme;
                    CALLAZA_GlobalVars.callaza_FZMU_sEZME = long.TryParse(CALLAZA_GlobalVars.callaza_FZMU_sEZME, out nZme) ? " AND U_CALLAZA_NZM=" + nZme : " AND 1=0";
                }
                //Predaj
                CALLAZA_GlobalVars.callaza_FZMU_sHPRED = this.CALLAZA_p_Items["CALLAZA_HPRED"].CALLAZA_p_ValueConverted;
                // Case is ignored. Any value other than Y, empty included, adds no sales
                // condition.
                if (CALLAZA_GlobalVars.callaza_FZMU_sHPRED.ToUpper() == "Y")
                {
                    CALLAZA_GlobalVars.callaza_FZMU_sHPRED = " AND U_CALLAZA_PRED=N'Y'";
                }
                else
                {
                    CALLAZA_GlobalVars.callaza_FZMU_sHPRED = "";
                }

                // Opened only after all six globals hold their new values. Any exception above is
                // rethrown, and then no list form is created.
                CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FZMU", this);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}

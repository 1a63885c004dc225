/*
 * Prefills a filter dialog with a date range from the first day of the current month to today, and
 * with the add-on's register code. It then keeps that register code in a field as the user changes
 * the combo. Pressing button 3 is refused while no register is known, and the combo gets focus
 * instead. Once SAP reports the press as successful, the dialog reads every filter item and turns
 * closure number, shift and the sales flag into SQL condition fragments. It stores all six values
 * in CALLAZA_GlobalVars and only then creates CALLAZA_FZDU with this dialog as parent.
 */
using System;
using SAPbouiCOM;
using CALLAZA.Base;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Filter dialog for the closure list: collects register, date range, closure number, shift and
    /// a sales-only flag, and hands them to the CALLAZA_FZDU form through static fields on
    /// CALLAZA_GlobalVars.
    /// </summary>
    public class CALLAZA_FVDU : Base.Form.CALLAZA_Form
    {
        /// <summary>
        /// Add-on passed to the constructor. Both properties read through it, so they need a
        /// non-null add-on.
        /// </summary>
        private CALLAZA_AddOn callaza_i_clsAddOn = null;

        #region Variables
        // -- Global -- //
        private string callaza_i_sFormName = "CALLAZA_FVDU";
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
        public CALLAZA_FVDU(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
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
        /// Runs after SAP has applied the selection, so the converted combo value is already the
        /// newly chosen register.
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
        /// Setting BubbleEvent to false cancels the press before SAP acts on it, and clicking the
        /// combo moves the user to the missing register. The base handler runs only for presses
        /// that are let through.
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
        /// ActionSuccess is false for a press that was cancelled or failed, so filters are built
        /// and the list form is opened only after a real press of button 3.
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
        /// Errors are shown in a message box instead of being thrown, so the dialog still opens
        /// with whatever items were filled before the failure.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                callaza_i_sFCisPokl = CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
                this.CALLAZA_p_Items["CALLAZA_EDATOD"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstDayOfCurrentMonthForSQL(false);
                this.CALLAZA_p_Items["CALLAZA_EDATDO"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(false);
                // With no register from the add-on the combo stays as designed, and button 3 stays
                // blocked until the user picks one.
                if (callaza_i_sFCisPokl != "")
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_CCISPK", callaza_i_sFCisPokl);
                }
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
        }

        private void CALLAZA_m_SetGlobalVars()
        {
            // All six globals are cleared first, so a value from an earlier filter never carries
            // into this one, even for items not reached when a read throws partway through.
            CALLAZA_GlobalVars.callaza_FZDU_sECISDU = "";
            CALLAZA_GlobalVars.callaza_FZDU_sEZME = "";
            CALLAZA_GlobalVars.callaza_FZDU_sCCISPK = "";
            CALLAZA_GlobalVars.callaza_FZDU_sEDATOD = "";
            CALLAZA_GlobalVars.callaza_FZDU_sEDATDO = "";
            CALLAZA_GlobalVars.callaza_FZDU_sHPRED = "";

            try
            {
                //Pokladňa
                CALLAZA_GlobalVars.callaza_FZDU_sCCISPK = this.CALLAZA_p_Items["CALLAZA_CCISPK"].CALLAZA_p_ValueConverted;
                //Dátum od
                CALLAZA_GlobalVars.callaza_FZDU_sEDATOD = this.CALLAZA_p_Items["CALLAZA_EDATOD"].CALLAZA_p_ValueConverted;
                //Dátum do
                CALLAZA_GlobalVars.callaza_FZDU_sEDATDO = this.CALLAZA_p_Items["CALLAZA_EDATDO"].CALLAZA_p_ValueConverted;
                //Číslo uzávierky
                CALLAZA_GlobalVars.callaza_FZDU_sECISDU = this.CALLAZA_p_Items["CALLAZA_ECISDU"].CALLAZA_p_ValueConverted;
                // A non-numeric closure number becomes " AND 1=0", so the list comes back empty
                // instead of unfiltered. Only a parsed long is put into the SQL, so no raw text
                // reaches the query. For example, "15" gives " AND U_CALLAZA_NUZ=15".
                if (CALLAZA_GlobalVars.callaza_FZDU_sECISDU != "")
                {
                    long nCisDu;
                    // long.TryParse with default settings accepts surrounding spaces and a leading
                    // sign, so " 15 " gives " AND U_CALLAZA_NUZ=15" and "-2" gives " AND
                    // U_CALLAZA_NUZ=-2". A number beyond the long range fails to parse and yields
                    // " AND 1=0".
                    CALLAZA_GlobalVars.callaza_FZDU_sECISDU = long.TryParse(CALLAZA_GlobalVars.callaza_FZDU_sECISDU, out nCisDu) ? " AND U_CALLAZA_NUZ=" + nCisDu : " AND 1=0";
                }
                //Zmena
                CALLAZA_GlobalVars.callaza_FZDU_sEZME = this.CALLAZA_p_Items["CALLAZA_EZME"].CALLAZA_p_ValueConverted;
                // Same rule for the shift: "3" gives " AND U_CALLAZA_NZM=3", and text that is not
                // a number gives an empty result.
                if (CALLAZA_GlobalVars.callaza_FZDU_sEZME != "")
                {
                    long nZme;
                    CALLAZA_GlobalVars.callaza_FZDU_sEZME = long.TryParse(CALLAZA_GlobalVars.callaza_FZDU_sEZME, out nZme) ? " AND U_CALLAZA_NZM=" + nZme : " AND 1=0";
                }
                //Predaj
                CALLAZA_GlobalVars.callaza_FZDU_sHPRED = this.CALLAZA_p_Items["CALLAZA_HPRED"].CALLAZA_p_ValueConverted;
                // The check ignores case, so "y" also turns the sales filter on. Any other value,
                // empty included, adds no condition.
                if (CALLAZA_GlobalVars.callaza_FZDU_sHPRED.ToUpper() == "Y")
                {
                    CALLAZA_GlobalVars.callaza_FZDU_sHPRED = " AND U_CALLAZA_PRED=N'Y'";
                }
                else
                {
                    CALLAZA_GlobalVars.callaza_FZDU_sHPRED = "";
                }

                // Created last, so every global above is already in place when the list form is
                // built. An exception from any step is passed on to the caller, and then the form
                // is not created.
                CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FZDU", this);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        } 
        #endregion

    }
}

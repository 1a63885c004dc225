/*
 * Shows the payment-type totals read from the fiscal module and lets a user who enters the correct
 * password send corrections to them. On load, CALLAZA_m_PovodneHodnoty reads the totals into a
 * Hashtable, and CALLAZA_m_LoadForm copies each total into both an old field and a new field. The
 * password button shows a password field, and a matching entry enables the new-value fields.
 * Pressing item "1" in update mode makes CALLAZA_m_NoveHodnoty send new minus old for each payment
 * type, then clicks item "2". Each fiscal call picks the eKasa or the 2010 module, and the _TS
 * variant when terminal services are connected.
 */
using System;
using System.Collections;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Each override below does its own steps and then hands the event to the base CALLAZA_Form
    /// handler.
    /// </summary>
    public class CALLAZA_FDKOR : CALLAZA.Base.Form.CALLAZA_Form
    {
        #region "Variables"

        /// <summary>
        /// Add-on passed to the constructor. It supplies the business layer, the fiscal module
        /// objects, the register number and the message box used throughout the form.
        /// </summary>
        private CALLAZA_AddOn callaza_i_clsAddOn;
        /// <summary>
        /// callaza_i_bHESA becomes true once the correct password is entered, and it never resets
        /// while the form is open. After that the password button does nothing.
        /// </summary>
        private bool callaza_i_bHESA = false;
        /// <summary>
        /// True only between a successful CALLAZA_m_SetHESA and the next validation of
        /// CALLAZA_EHESA that is checked. The validation handler checks the entry only while this
        /// is set and clears it afterwards, whatever the result.
        /// </summary>
        private bool callaza_i_bValidateHESA = false;
        private string callaza_i_sFormName = "CALLAZA_FDKOR";
        private string callaza_i_sErrMsg = string.Empty;
        /// <summary>
        /// Expected password. CALLAZA_p_Bussiness.CALLAZA_m_GetHESA fills it each time the password
        /// button opens the field.
        /// </summary>
        private string callaza_i_sHESA = "";
        /// <summary>
        /// Last accepted password, starting empty. An entry equal to it is not checked, so
        /// re-validating the same text does not repeat the setup or the log entry.
        /// </summary>
        private string callaza_i_sHESAold = "";

        #endregion "Variables"

        #region "Constructor, Properties"

        /// <summary>
        /// Keeps its own typed reference to the add-on as well as passing it to the base form, for
        /// the properties below.
        /// </summary>
        public CALLAZA_FDKOR(
            CALLAZA_AddOn callaza_a_clsAddOn,
            string callaza_a_sFormName,
            object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            this.callaza_i_clsAddOn = callaza_a_clsAddOn;
        }

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return this.callaza_i_clsAddOn; }
        }
        /// <summary>
        /// Shortcut to the add-on's business layer, looked up on each access.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }
        #endregion "Constructor, Properties"


        /// <summary>
        /// Fills the fields before the base load handler runs.
        /// </summary>
        protected override void CALLAZA_m_FormLoadEvent()
        {
            this.CALLAZA_m_LoadForm();

            base.CALLAZA_m_FormLoadEvent();
        }


        /// <summary>
        /// When item "1" is pressed in update mode, the corrections go to the fiscal module and
        /// item "2" is clicked. For other items, or in any other mode, only the base handler runs.
        /// Exceptions from these steps are caught and ignored, so the base handler is still
        /// reached.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if(pVal.ItemUID == "1")
                {
                    if (pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {                        
                        // The method shows its own messages. Its return value is not used, so item
                        // "2" is clicked whatever the outcome.
                        CALLAZA_m_NoveHodnoty();

                        this.CALLAZA_p_Items["2"].CALLAZA_m_Click();
                    }                    
                }
            }
            catch { }

            base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Only the password button CALLAZA_BHESA is acted on after an item press. Every press
        /// still reaches the base handler.
        /// </summary>
        protected  override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            if(pVal.ItemUID == "CALLAZA_BHESA"){
                this.CALLAZA_m_SetHESA();
            }
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        /// <summary>
        /// Checks the password when CALLAZA_EHESA is validated. Example: if CALLAZA_m_GetHESA gave
        /// "abc", entering "abc" enables the new-value fields and logs it, while "abd" shows an
        /// error. Either way the field is hidden and emptied, so a failed attempt needs another
        /// press of the button.
        /// </summary>
        protected override void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            if(pVal.ItemUID == "CALLAZA_EHESA"){
                string callaza_l_sValue = this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, pVal.ItemUID).ToString();
                // An empty entry equals the initial empty callaza_i_sHESAold. Leaving the field
                // blank therefore skips the check and leaves the field shown with validation still
                // pending.
                if (callaza_i_bValidateHESA && callaza_l_sValue != callaza_i_sHESAold)
                {
                    if (callaza_l_sValue == callaza_i_sHESA)
                    {
                        callaza_i_sHESAold = callaza_i_sHESA;
                        this.callaza_i_bHESA = true;
                        this.CALLAZA_m_PrivilegedSetup();
                    }
                    else
                    {
                        this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_VALIDATE_BeforeActionFALSE_01");
                        this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, this.callaza_i_sErrMsg, 1, "", "", "");
                    }

                    callaza_i_bValidateHESA = false;

                    // Focus moves to CALLAZA_EHESAX first, so the password field no longer has
                    // focus when it is hidden below.
                    this.CALLAZA_p_SboForm.ActiveItem = "CALLAZA_EHESAX";

                    this.CALLAZA_p_Items["CALLAZA_LHESA"].CALLAZA_p_SboItem.Visible = false;
                    this.CALLAZA_p_Items["CALLAZA_EHESA"].CALLAZA_p_SboItem.Visible = false;
                    // Emptying the entry means the field starts blank the next time the button
                    // shows it.
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, pVal.ItemUID, "");
                }

            }
            base.CALLAZA_m_VALIDATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Shows the register number and captions, then fills both field columns from the fiscal
        /// module. Column 1 (EPLAx1) keeps the read value, and column 2 (EPLAx2) starts equal to
        /// it. An untouched row therefore yields a correction of zero in CALLAZA_m_NoveHodnoty.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            this.CALLAZA_p_Items["CALLAZA_EOPKL"].CALLAZA_p_ValueConverted = this.CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
            // Captions for payment types 4 to 6 come from the U_CALLAZA_PLA4 to 6 settings. Types
            // 1 and 2 use fixed captions.
            this.CALLAZA_p_Items["CALLAZA_LPLA4"].CALLAZA_p_SboStaticText.Caption = this.CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLA4"].ToString();
            this.CALLAZA_p_Items["CALLAZA_LPLA5"].CALLAZA_p_SboStaticText.Caption = this.CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLA5"].ToString();
            this.CALLAZA_p_Items["CALLAZA_LPLA6"].CALLAZA_p_SboStaticText.Caption = this.CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLA6"].ToString();

            System.Collections.Hashtable callaza_l_htOld = new System.Collections.Hashtable();

            // If the read fails, the payment fields are left unchanged.
            if (this.CALLAZA_m_PovodneHodnoty(ref callaza_l_htOld))
            {
                // The eKasa module keys its table by the GetValue constants, the other module by
                // the string keys "52" to "57". These match the keys CALLAZA_m_PovodneHodnoty
                // added. Payment type 3 (Sden_plat3, key "54") is read but has no field on this
                // form.
                if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    this.CALLAZA_p_Items["CALLAZA_EPLA11"].CALLAZA_p_ValueConverted = callaza_l_htOld[FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat1].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA21"].CALLAZA_p_ValueConverted = callaza_l_htOld[FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat2].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA41"].CALLAZA_p_ValueConverted = callaza_l_htOld[FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat4].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA51"].CALLAZA_p_ValueConverted = callaza_l_htOld[FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat5].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA61"].CALLAZA_p_ValueConverted = callaza_l_htOld[FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat6].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA12"].CALLAZA_p_ValueConverted = callaza_l_htOld[FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat1].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA22"].CALLAZA_p_ValueConverted = callaza_l_htOld[FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat2].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA42"].CALLAZA_p_ValueConverted = callaza_l_htOld[FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat4].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA52"].CALLAZA_p_ValueConverted = callaza_l_htOld[FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat5].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA62"].CALLAZA_p_ValueConverted = callaza_l_htOld[FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat6].ToString();
                }
                else
                {
                    this.CALLAZA_p_Items["CALLAZA_EPLA11"].CALLAZA_p_ValueConverted = callaza_l_htOld["52"].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA21"].CALLAZA_p_ValueConverted = callaza_l_htOld["53"].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA41"].CALLAZA_p_ValueConverted = callaza_l_htOld["55"].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA51"].CALLAZA_p_ValueConverted = callaza_l_htOld["56"].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA61"].CALLAZA_p_ValueConverted = callaza_l_htOld["57"].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA12"].CALLAZA_p_ValueConverted = callaza_l_htOld["52"].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA22"].CALLAZA_p_ValueConverted = callaza_l_htOld["53"].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA42"].CALLAZA_p_ValueConverted = callaza_l_htOld["55"].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA52"].CALLAZA_p_ValueConverted = callaza_l_htOld["56"].ToString();
                    this.CALLAZA_p_Items["CALLAZA_EPLA62"].CALLAZA_p_ValueConverted = callaza_l_htOld["57"].ToString();
                }
            }
        }

        /// <summary>
        /// Prepares the table with key "0" and one empty entry per payment type, then lets the
        /// fiscal module fill it. Returns true only when the read added no keys and
        /// CALLAZA_m_VyhodnotenieChybFM turns the error text into "0". Every other outcome returns
        /// false. A grown key count or an exception also shows a message box here.
        /// </summary>
        private bool CALLAZA_m_PovodneHodnoty(ref System.Collections.Hashtable callaza_a_htOld)
        {
            bool callaza_l_bReturn = false;

            try
            {
                // Clearing first lets the caller pass a table that is already filled, since
                // Hashtable.Add throws on a key that is still present.
                callaza_a_htOld.Clear();
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    // Key "0" is filled with the module's error text, which the success branch
                    // checks.
                    callaza_a_htOld.Add("0", "");
                    callaza_a_htOld.Add(FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat1, "");
                    callaza_a_htOld.Add(FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat2, "");
                    callaza_a_htOld.Add(FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat3, "");
                    callaza_a_htOld.Add(FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat4, "");
                    callaza_a_htOld.Add(FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat5, "");
                    callaza_a_htOld.Add(FiskalnyModul.Easypos.CALLAZA_EasyPoseKasa.GetValue.Sden_plat6, "");

                    // Key count before the read: 7 here, key "0" plus six payment types. If the
                    // call adds keys, the counts no longer match and the failure branch below
                    // runs.
                    int callaza_l_iCountOld = callaza_a_htOld.Count;
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref callaza_a_htOld);
                    }
                    else
                    {
                        // The terminal services variant also takes the exchange path, a file name
                        // of "kp_" plus the register number, and the loop time and attempt count
                        // from the add-on.
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref callaza_a_htOld, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "kp_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                    if (callaza_a_htOld.Count == callaza_l_iCountOld)
                    {
                        string callaza_l_sErr = callaza_a_htOld["0"].ToString();
                        string callaza_l_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_PovodneHodnoty_01");
                        // "0" from the error evaluation is the only success value. The same
                        // localized text is passed for both message arguments.
                        callaza_l_bReturn = CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(callaza_l_sErr, true, callaza_l_sErrMsg, callaza_l_sErrMsg) == "0";
                    }
                    else
                    {
                        this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_PovodneHodnoty_01");
                        this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, this.callaza_i_sErrMsg, 1, "", "",""); 
                    }
                }
                else
                {
                    // The other module gets the same layout with string keys, so the count is
                    // again 7.
                    callaza_a_htOld.Add("0", "");
                    callaza_a_htOld.Add("52", "");
                    callaza_a_htOld.Add("53", "");
                    callaza_a_htOld.Add("54", "");
                    callaza_a_htOld.Add("55", "");
                    callaza_a_htOld.Add("56", "");
                    callaza_a_htOld.Add("57", "");

                    int callaza_l_iCountOld = callaza_a_htOld.Count;
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref callaza_a_htOld);
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref callaza_a_htOld, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "kp_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                    if (callaza_a_htOld.Count == callaza_l_iCountOld)
                    {
                        string callaza_l_sErr = callaza_a_htOld["0"].ToString();
                        string callaza_l_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_PovodneHodnoty_01");
                        callaza_l_bReturn = CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(callaza_l_sErr, true, callaza_l_sErrMsg, callaza_l_sErrMsg) == "0";
                    }
                    else
                    {
                        this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_PovodneHodnoty_01");
                        this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, this.callaza_i_sErrMsg, 1, "", "", "");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the fiscal calls or from a missing key appear as a message box,
                // and the method returns false.
                this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, ex.Message, 1, "", "", "");
            }

            return callaza_l_bReturn;
        }

        /// <summary>
        /// Builds one signed difference per payment type (new column minus old column) and sends
        /// them as a correction to the fiscal module. The error text comes back in key "0" of a
        /// separate error table and is then evaluated.
        /// </summary>
        private bool CALLAZA_m_NoveHodnoty()
        {
            bool callaza_l_bReturn = false;

            try
            {
                System.Collections.Hashtable callaza_l_htOld = new System.Collections.Hashtable();
                System.Collections.Hashtable callaza_l_htErr = new System.Collections.Hashtable();
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    callaza_l_htErr.Add("0", "");
                }
                else
                {
                    callaza_l_htErr.Add("0", "");
                }
                int callaza_l_iCountErr = callaza_l_htErr.Count;
                ArrayList callaza_l_arPlatidla = new ArrayList();
                // The list has six entries in payment-type order 1 to 6. Example: old 100.00 in
                // CALLAZA_EPLA11 and new 120.50 in CALLAZA_EPLA12 give +20.50. Setting the new
                // value to 80 gives -20.00, so a correction can also lower a total.
                callaza_l_arPlatidla.Add(CALLAZA_m_ParseDecimal(this.CALLAZA_p_Items["CALLAZA_EPLA12"].CALLAZA_p_ValueConverted) - CALLAZA_m_ParseDecimal(this.CALLAZA_p_Items["CALLAZA_EPLA11"].CALLAZA_p_ValueConverted));
                callaza_l_arPlatidla.Add(CALLAZA_m_ParseDecimal(this.CALLAZA_p_Items["CALLAZA_EPLA22"].CALLAZA_p_ValueConverted) - CALLAZA_m_ParseDecimal(this.CALLAZA_p_Items["CALLAZA_EPLA21"].CALLAZA_p_ValueConverted));
                // Payment type 3 has no field on this form, so its slot is zero. Keeping the slot
                // holds types 4 to 6 in positions 4 to 6.
                callaza_l_arPlatidla.Add(decimal.Zero);
                callaza_l_arPlatidla.Add(CALLAZA_m_ParseDecimal(this.CALLAZA_p_Items["CALLAZA_EPLA42"].CALLAZA_p_ValueConverted) - CALLAZA_m_ParseDecimal(this.CALLAZA_p_Items["CALLAZA_EPLA41"].CALLAZA_p_ValueConverted));
                callaza_l_arPlatidla.Add(CALLAZA_m_ParseDecimal(this.CALLAZA_p_Items["CALLAZA_EPLA52"].CALLAZA_p_ValueConverted) - CALLAZA_m_ParseDecimal(this.CALLAZA_p_Items["CALLAZA_EPLA51"].CALLAZA_p_ValueConverted));
                callaza_l_arPlatidla.Add(CALLAZA_m_ParseDecimal(this.CALLAZA_p_Items["CALLAZA_EPLA62"].CALLAZA_p_ValueConverted) - CALLAZA_m_ParseDecimal(this.CALLAZA_p_Items["CALLAZA_EPLA61"].CALLAZA_p_ValueConverted));
                string callaza_l_sErr;
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        // An empty callaza_l_htOld is passed by reference, and the result text is
                        // read from callaza_l_htErr after the call.
                        this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.KorekciaPlatidiel("KP_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref callaza_l_htOld, callaza_l_arPlatidla, ref callaza_l_htErr, "", false);
                    }
                    else
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.KorekciaPlatidiel_TS("KP_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref callaza_l_htOld, callaza_l_arPlatidla, ref callaza_l_htErr, "", false, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                    callaza_l_sErr = callaza_l_htErr["0"].ToString();
                }
                else
                {
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.KorekciaPlatidiel("KP_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref callaza_l_htOld, callaza_l_arPlatidla, ref callaza_l_htErr, "", false);
                    }
                    else
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.KorekciaPlatidiel_TS("KP_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref callaza_l_htOld, callaza_l_arPlatidla, ref callaza_l_htErr, "", false, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                    callaza_l_sErr = callaza_l_htErr["0"].ToString();
                }

                string callaza_l_sChyba = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_NoveHodnoty_01");
                string callaza_l_sDruh = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_NoveHodnoty_02");
                // The evaluation receives the localized error and kind texts, and its result
                // string decides whether the success message is shown.
                string callaza_l_sRet = CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(callaza_l_sErr, true, callaza_l_sChyba, callaza_l_sDruh);

                // Both "0" and "1" count as an accepted correction. Any other result shows nothing
                // further from this method.
                if (callaza_l_sRet == "0" || callaza_l_sRet == "1")
                {
                    this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_NoveHodnoty_03");
                    this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, this.callaza_i_sErrMsg, 1, "", "", "");
                }
            }
            catch (Exception ex)
            {
                this.CALLAZA_p_AddOn.CALLAZA_m_MessageBox(this.callaza_i_sFormName, ex.Message, 1, "", "", "");
            }

            return callaza_l_bReturn;
        }

        /// <summary>
        /// Acts only before a correct password has been accepted, and only when CALLAZA_m_GetHESA
        /// returns true with the expected value. It arms validation, shows the label and field, and
        /// moves focus into the field so the next validate event checks the entry.
        /// </summary>
        private void CALLAZA_m_SetHESA()
        {
            if (!callaza_i_bHESA && this.CALLAZA_p_Bussiness.CALLAZA_m_GetHESA(out callaza_i_sHESA, true))
            {
                this.callaza_i_bValidateHESA = true;

                this.CALLAZA_p_Items["CALLAZA_LHESA"].CALLAZA_p_SboItem.Visible = true;
                this.CALLAZA_p_Items["CALLAZA_EHESA"].CALLAZA_p_SboItem.Visible = true;
                this.CALLAZA_p_SboForm.ActiveItem = "CALLAZA_EHESA";
            }
        }

        /// <summary>
        /// Reached only after a matching password. Enables the five new-value fields (payment types
        /// 1, 2, 4, 5 and 6) and writes a localized log line. Nothing in this form disables them
        /// again.
        /// </summary>
        private void CALLAZA_m_PrivilegedSetup()
        {
            CALLAZA_p_Items["CALLAZA_EPLA12"].CALLAZA_p_SboItem.Enabled = true;
            CALLAZA_p_Items["CALLAZA_EPLA22"].CALLAZA_p_SboItem.Enabled = true;
            CALLAZA_p_Items["CALLAZA_EPLA42"].CALLAZA_p_SboItem.Enabled = true;
            CALLAZA_p_Items["CALLAZA_EPLA52"].CALLAZA_p_SboItem.Enabled = true;
            CALLAZA_p_Items["CALLAZA_EPLA62"].CALLAZA_p_SboItem.Enabled = true;

            callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrivilegedSetup_01");
            CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", callaza_i_sFormName, callaza_i_sErrMsg);
        }

    }
}

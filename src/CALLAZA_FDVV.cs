/*
 * Records a cash movement for a cash register under the operation codes VKLAD and VYBER, and
 * prints it on a fiscal module. On load the form reads the register state and shows what is
 * available in cash and in three further payment types. It opens in update mode only when the
 * module's date check passes. Validation events keep the entered amounts in range, and the OK
 * press checks them again; once the form is in OK mode, CALLAZA_m_VkladVyber runs the save, which
 * calls CALLAZA_m_Zapis1POPRG, CALLAZA_m_Zapis2POPRG and CALLAZA_m_Zapis3POPRG in that order on
 * one shared row key. A coin-count form exchanges its totals through callaza_i_htParamGET and the
 * three GET flags, which are read back when this form is activated again. A separate HESA entry
 * switches on an elevated mode that exposes the operation combo box.
 */
using System;
using System.Collections;
using System.Globalization;

using SAPbobsCOM;
using SAPbouiCOM;

using CALLAZA.Base;
using CALLAZA.Base.Form;
using CALLAZA.Base.AddOn;
using CALLAZA.FiskalnyModul.Easypos;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Each overridden event hook sets BubbleEvent itself. The before-action press and validation
    /// hooks call the base hook only while BubbleEvent is still true, so a rejected press or value
    /// never reaches CALLAZA_Form. The other hooks always call the base: FORM_ACTIVATE does so
    /// first, the rest at the end.
    /// </summary>
    public class CALLAZA_FDVV : CALLAZA_Form
    {
        private CALLAZA_AddOn callaza_i_clsAddOn;
        /// <summary>
        /// Becomes true once a HESA entry has matched in the CALLAZA_EHESA validation. Nothing in
        /// this class sets it back to false, so the elevated mode lasts for the life of the form.
        /// While it is true, CALLAZA_m_SetHESA does nothing and CALLAZA_m_VkladVyber takes the
        /// operation from the combo box.
        /// </summary>
        private bool callaza_i_bHESA = false;
        /// <summary>
        /// Armed by CALLAZA_m_SetHESA and cleared by the first CALLAZA_EHESA validation that sees a
        /// changed value, so each press of the HESA button allows exactly one check of the entered
        /// value.
        /// </summary>
        private bool callaza_i_bValidateHESA = false;
        /// <summary>
        /// Set true when the sum button opens CALLAZA_FDGET. The FORM_ACTIVATE hook copies results
        /// only while it is false, and this class never sets it false again, so it can only be
        /// cleared through the public CALLAZA_p_ActivatedGET setter.
        /// </summary>
        private bool callaza_i_bActivatedGET = false;
        /// <summary>
        /// Set true only through the write-only setter. This class only resets it to false, either
        /// after copying the totals or when the coin-count form is opened again.
        /// </summary>
        private bool callaza_i_bSelectedGET = false;
        /// <summary>
        /// Same pattern for a cancelled coin-count form; the FORM_ACTIVATE hook only resets it and
        /// leaves the inputs as they were.
        /// </summary>
        private bool callaza_i_bCanceledGET = false;

        /// <summary>
        /// Key under which CALLAZA_Lang looks up this form's messages; it is also the first
        /// argument of every message box and log call here.
        /// </summary>
        private string callaza_i_sFormName = "CALLAZA_FDVV";
        private string callaza_i_sErrMsg = string.Empty;
        /// <summary>
        /// Used only when the form closes while its record is only established, to delete that
        /// record by the primary key item's value.
        /// </summary>
        private string callaza_i_sUserTableName = "CALLAZA_POPRG";

        /// <summary>
        /// Holds "VKLAD" or "VYBER" from the parent, or stays empty. It decides the title, which
        /// inputs are enabled, the validation rules, the sign of every amount and the account order
        /// used for posting.
        /// </summary>
        private string callaza_i_sKodOperacie = "";
        /// <summary>
        /// Copied from the add-on in CALLAZA_m_LoadForm, and only when both register numbers are
        /// non-empty. The save uses this copy for the selectAVV query, the print text, the
        /// references and the posting. The Zapis methods and the printed document names read
        /// CALLAZA_p_AddOn directly instead.
        /// </summary>
        private string callaza_i_sFCisPokl = "";
        private string callaza_i_sLCisPokl = "";
        /// <summary>
        /// Expected HESA value, fetched again by each CALLAZA_m_SetHESA call. callaza_i_sHESAold
        /// keeps the last accepted value, so entering it again unchanged is not checked a second
        /// time.
        /// </summary>
        private string callaza_i_sHESA = "";
        private string callaza_i_sHESAold = "";
        /// <summary>
        /// Operation currently in force; starts as "AF". The OK check and the validations reload it
        /// from the CALLAZA_COPER combo box, which CALLAZA_m_LoadForm sets to "AF".
        /// CALLAZA_m_VkladVyber forces "AF" unless the elevated mode is on.
        /// </summary>
        private string callaza_i_sOPER = "AF";

        /// <summary>
        /// Used in this class only to read CALLAZA_p_KodCiselnika in the constructor; stays null
        /// when the form was opened from CALLAZA_FDDUM.
        /// </summary>
        private CALLAZA_SAPMENU callaza_i_clsSAPMENU;
        /// <summary>
        /// Non-null only when CALLAZA_FDDUM opened this form. It then allows a zero sum on OK and
        /// prefills the inputs on load. When OK passes its checks, that form gets
        /// CALLAZA_p_SelectedVV set true and CALLAZA_p_CanceledVV set false.
        /// </summary>
        private CALLAZA_FDDUM callaza_i_clsFDDUM;

        /// <summary>
        /// Two-way parameter table with the coin-count form. CALLAZA_m_LoadForm seeds KEY, MINCOVKA
        /// "N" and PLAT456, and CALLAZA_m_MincovkaEURInit adds its own entries. CALLAZA_EP416S to
        /// CALLAZA_EP420S are read back on activation. MINCOVKA "Y" makes the OK check compare the
        /// sum and makes the save print the coin list separately.
        /// </summary>
        private Hashtable callaza_i_htParamGET = new Hashtable();

        /// <summary>
        /// Result of the module date check made in CALLAZA_m_LoadForm. While false, OK in update
        /// mode is blocked with callaza_i_sErrMsg_DatumFM, and the after-action save never runs. It
        /// starts true, so it stays true when register numbers are missing and no check is made.
        /// </summary>
        private bool callaza_i_bOK_DatumFM = true;
        private string callaza_i_sErrMsg_DatumFM = "";
        /// <summary>
        /// Register state filled by m_StavInfo. The keys read here are ERR, CasModulu, SHOT2, and
        /// the KP, VV and PLAT entries for payment types 4 to 6. The numeric ones are unboxed with
        /// a decimal cast, so they must hold decimal values.
        /// </summary>
        private Hashtable _htParamStav = new Hashtable();
        /// <summary>
        /// Company TotalsAccuracy setting as text. It is filled in CALLAZA_m_LoadForm and parsed to
        /// an int to round the cash figure returned by the fiscal module.
        /// </summary>
        private string callaza_i_sSumDec = "";

        /// <summary>
        /// Values handed over by CALLAZA_FDDUM. VV_PARAM gives the operation code; VV_VALUE, VV_HOT
        /// and VV_PLAT4 to VV_PLAT6 prefill the sum, cash and payment inputs.
        /// </summary>
        private Hashtable callaza_i_htParamVV = new Hashtable();

        // SQL strings for forms
        private string callaza_i_sSelectAVV = "";
        /// <summary>
        /// Statements 2 to 5 of the form's SQL source. Each keeps text placeholders such as
        /// "callaza_parameter2" or "callaza_parameter(cond)", which the Zapis methods replace with
        /// values before running it.
        /// </summary>
        private string callaza_i_sSelectVerifyPOPRG = "";
        private string callaza_i_sSelectUpdate1POPRG = "";
        private string callaza_i_sSelectUpdate2POPRG = "";
        private string callaza_i_sSelectUpdate3POPRG = "";
        /// <summary>
        /// The base constructor runs first and provides CALLAZA_p_ParentObject and
        /// CALLAZA_p_SqlSourceFileName, both read below.
        /// </summary>
        public CALLAZA_FDVV(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            // Must come before the SQL loading below. CALLAZA_p_Bussiness goes through
            // CALLAZA_p_AddOn, which returns this field, so using it earlier would dereference
            // null.
            callaza_i_clsAddOn = callaza_a_clsAddOn;
            if (CALLAZA_p_ParentObject != null)
            {
                // The form is opened either from the menu or from the CALLAZA_FDDUM form. The
                // operation code ("VKLAD" or "VYBER") comes from the menu's code list or from
                // VV_PARAM. Any other parent leaves the code empty, and then neither branch in
                // LoadForm enables an input field.
                switch (CALLAZA_p_ParentObject.GetType().FullName)
                {
                    case "CALLAZA.REGPOKLADNA.CALLAZA_SAPMENU":
                        callaza_i_clsSAPMENU = (CALLAZA_SAPMENU)CALLAZA_p_ParentObject;
                        callaza_i_sKodOperacie = callaza_i_clsSAPMENU.CALLAZA_p_KodCiselnika;
                        break;
                    case "CALLAZA.REGPOKLADNA.CALLAZA_FDDUM":
                        callaza_i_clsFDDUM = (CALLAZA_FDDUM)CALLAZA_p_ParentObject;
                        callaza_i_htParamVV = callaza_i_clsFDDUM.CALLAZA_p_ParamVV;
                        // VV_PARAM must be present. The Hashtable indexer returns null for a
                        // missing key, and ToString on that throws out of the constructor.
                        callaza_i_sKodOperacie = callaza_i_htParamVV["VV_PARAM"].ToString();
                        break;
                }
            }
            // Indexes 1 to 5 map in order onto callaza_i_sSelectAVV and the four POPRG statements.
            // The texts are loaded once per form instance and copied with Replace on each use, so
            // the stored versions keep their placeholders.
            callaza_i_sSelectAVV = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
            callaza_i_sSelectVerifyPOPRG = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 2);
            callaza_i_sSelectUpdate1POPRG = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 3);
            callaza_i_sSelectUpdate2POPRG = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 4);
            callaza_i_sSelectUpdate3POPRG = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 5);
        }

        #region Declarations
        public CALLAZA_AddOn CALLAZA_p_AddOn { get { return callaza_i_clsAddOn; } }
        /// <summary>
        /// Resolved through the add-on on every access rather than cached in this form.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness { get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; } }
        public string CALLAZA_p_KodOperacie { get { return callaza_i_sKodOperacie; } }
        /// <summary>
        /// Public so another form can read the table or replace it as a whole. After a replacement,
        /// the activation hook and the OK check read the new table.
        /// </summary>
        public Hashtable CALLAZA_p_ParamGET
        {
            get
            {
                return callaza_i_htParamGET;
            }

            set
            {
                callaza_i_htParamGET = value;
            }
        }
        public bool CALLAZA_p_ActivatedGET
        {
            get
            {
                return callaza_i_bActivatedGET;
            }

            set
            {
                callaza_i_bActivatedGET = value;
            }
        }
        /// <summary>
        /// Write-only, like CALLAZA_p_CanceledGET below. Another form reports its outcome here, and
        /// the FORM_ACTIVATE hook consumes it.
        /// </summary>
        public bool CALLAZA_p_SelectedGET
        {
            set
            {
                callaza_i_bSelectedGET = value;
            }
        }
        public bool CALLAZA_p_CanceledGET
        {
            set
            {
                callaza_i_bCanceledGET = value;
            }
        }
        #endregion
 
        #region Inherited Methods
        /// <summary>
        /// Loads the data before the base load event runs.
        /// </summary>
        protected override void CALLAZA_m_FormLoadEvent()
        {
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }
        /// <summary>
        /// Runs when this form becomes active again. Totals are copied only when a selection was
        /// reported and callaza_i_bActivatedGET was cleared from outside. The empty catch swallows
        /// any failure, for example a missing key, which can leave only the first fields filled.
        /// </summary>
        protected override void CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            base.CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
            try
            {
                if (callaza_i_bSelectedGET && !callaza_i_bActivatedGET)
                {
                    // Cleared before copying, so a later activation does not copy the same totals
                    // again.
                    callaza_i_bSelectedGET = false;

                    // CALLAZA_EP420S goes to the sum, CALLAZA_EP416S to cash, and CALLAZA_EP417S
                    // to CALLAZA_EP419S to payment types 4 to 6.
                    CALLAZA_p_Items["CALLAZA_ESUM"].CALLAZA_p_ValueConverted = callaza_i_htParamGET["CALLAZA_EP420S"].ToString();
                    CALLAZA_p_Items["CALLAZA_EHOT2"].CALLAZA_p_ValueConverted = callaza_i_htParamGET["CALLAZA_EP416S"].ToString();
                    CALLAZA_p_Items["CALLAZA_EPLA42"].CALLAZA_p_ValueConverted = callaza_i_htParamGET["CALLAZA_EP417S"].ToString();
                    CALLAZA_p_Items["CALLAZA_EPLA52"].CALLAZA_p_ValueConverted = callaza_i_htParamGET["CALLAZA_EP418S"].ToString();
                    CALLAZA_p_Items["CALLAZA_EPLA62"].CALLAZA_p_ValueConverted = callaza_i_htParamGET["CALLAZA_EP419S"].ToString();
                    // Marks the totals as coming from the coin list; the OK check and the save
                    // both test this entry.
                    callaza_i_htParamGET["MINCOVKA"] = "Y";
                }
                else if (callaza_i_bCanceledGET && !callaza_i_bActivatedGET)
                {
                    // A cancel only resets the flag; the inputs keep their values.
                    callaza_i_bCanceledGET = false;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Checks an OK press in update mode before SAP handles it. A press on another item, or OK
        /// in another mode, goes straight to the base hook. A failed check sets BubbleEvent false,
        /// which stops the press.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;

            if (pVal.ItemUID == "1" && pVal.FormMode == (int)BoFormMode.fm_UPDATE_MODE)
            {
                if (callaza_i_bOK_DatumFM)
                {
                    // All inputs are read together. DISP, HOT1 and PLA41 to PLA61 are the
                    // available amounts; SUM, HOT2 and PLA42 to PLA62 are the entered ones.
                    decimal callaza_l_dDISP = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EDISP"].CALLAZA_p_ValueConverted);
                    decimal callaza_l_dSUM = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_ESUM"].CALLAZA_p_ValueConverted);
                    decimal callaza_l_dHOT1 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EHOT1"].CALLAZA_p_ValueConverted);
                    decimal callaza_l_dPLA41 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EPLA41"].CALLAZA_p_ValueConverted);
                    decimal callaza_l_dPLA51 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EPLA51"].CALLAZA_p_ValueConverted);
                    decimal callaza_l_dPLA61 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EPLA61"].CALLAZA_p_ValueConverted);

                    decimal callaza_l_dHOT2 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EHOT2"].CALLAZA_p_ValueConverted);
                    decimal callaza_l_dPLA42 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EPLA42"].CALLAZA_p_ValueConverted);
                    decimal callaza_l_dPLA52 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EPLA52"].CALLAZA_p_ValueConverted);
                    decimal callaza_l_dPLA62 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EPLA62"].CALLAZA_p_ValueConverted);

                    callaza_i_sErrMsg = "";
                    callaza_i_sOPER = CALLAZA_p_Items["CALLAZA_COPER"].CALLAZA_p_ValueConverted;
                    // For "AF" and "FM" with any non-zero amount, the business layer must confirm
                    // that the fiscal module supports "VV". If it does not, BubbleEvent is false
                    // and all later checks are skipped. When every amount is zero, no support
                    // check is made.
                    if (callaza_i_sOPER == "AF" || callaza_i_sOPER == "FM")
                    {
                        if(callaza_l_dSUM != 0 || callaza_l_dHOT2 != 0 || callaza_l_dPLA42 != 0 || callaza_l_dPLA52 != 0 || callaza_l_dPLA62 != 0)
                        {
                            BubbleEvent = CALLAZA_p_Bussiness.CALLAZA_m_SupportedEP("VV");
                        }
                    }

                    if (BubbleEvent)
                    {
                        // The else-if chain reports at most one problem. VKLAD needs only a
                        // positive sum. Any other code, including an empty one, first needs a
                        // positive sum unless CALLAZA_FDDUM opened the form. It then needs a sum
                        // not above the available total, and each part not above its own available
                        // part; these last two checks are waived for "A-" and "A+". Example: with
                        // 100 available and a sum of 120 under "AF", message 03 is shown.
                        if (callaza_i_sKodOperacie == "VKLAD")
                        {
                            if (callaza_l_dSUM <= 0)
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_01");
                            }
                        }
                        else if (callaza_l_dSUM <= 0)
                        {
                            // With a CALLAZA_FDDUM parent, a zero or negative sum passes. The
                            // chain also ends here, so the two range checks below are not made for
                            // it.
                            if (callaza_i_clsFDDUM == null)
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_02");
                            }
                        }
                        else if (callaza_l_dSUM > callaza_l_dDISP)
                        {
                            if (callaza_i_sOPER != "A-" && callaza_i_sOPER != "A+")
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_03");
                            }
                        }
                        else if (callaza_l_dHOT2 > callaza_l_dHOT1 ||
                            callaza_l_dPLA42 > callaza_l_dPLA41 ||
                            callaza_l_dPLA52 > callaza_l_dPLA51 ||
                            callaza_l_dPLA62 > callaza_l_dPLA61)
                        {
                            if (callaza_i_sOPER != "A-" && callaza_i_sOPER != "A+")
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_06");
                            }
                        }

                        // Any message set above blocks the press and is shown once.
                        if (callaza_i_sErrMsg != "")
                        {
                            BubbleEvent = false;
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        }
                        // Runs only after the checks above passed, only when the totals came from
                        // the coin list, and only when TMIN is "Y". If the sum was changed after
                        // the count, for example 80 against a coin total of 75, the user is asked.
                        // An answer of 1 (the yes button, given first) continues and sets MINCOVKA
                        // to "N", so the save does not print the coin list separately. Any other
                        // answer stops the press.
                        if (BubbleEvent && callaza_i_htParamGET["MINCOVKA"].ToString() == "Y" && CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_TMIN") == "Y" && callaza_l_dSUM != CALLAZA_m_ParseDecimal(callaza_i_htParamGET["CALLAZA_EP420S"].ToString()))
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_05");
                            callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", "\r\n");
                            BubbleEvent = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") == 1;
                            if (BubbleEvent)
                            {
                                callaza_i_htParamGET["MINCOVKA"] = "N";
                            }
                        }
                    }

                    // Reports a selection to the CALLAZA_FDDUM parent before SAP processes the
                    // press, so the flags are set even if the later save fails.
                    if(BubbleEvent && callaza_i_clsFDDUM != null)
                    {
                        callaza_i_clsFDDUM.CALLAZA_p_SelectedVV = true;
                        callaza_i_clsFDDUM.CALLAZA_p_CanceledVV = false;
                    }
                }
                else
                {
                    // The date check failed on load, so OK in update mode is always blocked and
                    // the stored date message is shown.
                    BubbleEvent = false;
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg_DatumFM, 1, "", "", "");
                }
            }

            if (BubbleEvent)
            {
                base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
            }
        }
        /// <summary>
        /// Runs after SAP handled a press. OK leads to the save, the sum button opens the
        /// coin-count form, and the HESA button starts the HESA entry. The base hook runs for every
        /// item.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            switch (pVal.ItemUID)
            {
                case "1":
                    // The save runs only after OK has moved the form to OK mode, only when the
                    // module's date check passed, and only for a non-zero sum.
                    if (callaza_i_bOK_DatumFM && pVal.FormMode == (int)BoFormMode.fm_OK_MODE && CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_ESUM"].CALLAZA_p_ValueConverted) != 0)
                    {
                        CALLAZA_m_VkladVyber();
                    }
                    break;
                case "CALLAZA_NSUM":
                    // Records which button opened the coin-count form. The flags are reset so the
                    // activation hook waits for that form's new outcome.
                    callaza_i_htParamGET["KEY"] = pVal.ItemUID;
                    callaza_i_bActivatedGET = true;
                    callaza_i_bSelectedGET = false;
                    callaza_i_bCanceledGET = false;
                    // Opens CALLAZA_FDGET with this form as its parent object; that form reaches
                    // callaza_i_htParamGET through the public properties above.
                    CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                    break;
                case "CALLAZA_BHESA":
                    CALLAZA_m_SetHESA();
                    break;
            }

            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        /// <summary>
        /// Rejects a value before SAP accepts it. All amounts must be 0 or more, and upper limits
        /// apply only outside "A-" and "A+". An exception is swallowed and the result computed so
        /// far stands; if nothing was computed yet, that result is true.
        /// </summary>
        protected override void CALLAZA_m_VALIDATE_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            try
            {
                decimal callaza_l_dValue;
                switch (pVal.ItemUID)
                {
                    case "CALLAZA_ESUM":
                        callaza_l_dValue = CALLAZA_m_ParseDecimal(CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted);
                        // VYBER limits the sum to the range from 0 to the available total. For
                        // example, with 100 available, 100 passes and 100.01 fails. Other codes
                        // only require 0 or more.
                        if (callaza_i_sKodOperacie == "VYBER")
                        {
                            BubbleEvent = (callaza_l_dValue >= 0 && callaza_l_dValue <= CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EDISP"].CALLAZA_p_ValueConverted));
                        }
                        else
                        {
                            BubbleEvent = (callaza_l_dValue >= 0);
                        }
                        callaza_i_sOPER = CALLAZA_p_Items["CALLAZA_COPER"].CALLAZA_p_ValueConverted;
                        // The operation is read from the combo box here whether or not the
                        // elevated mode is on; "A-" and "A+" drop the upper limit.
                        if (callaza_i_sOPER == "A-" || callaza_i_sOPER == "A+")
                        {
                            BubbleEvent = (callaza_l_dValue >= 0);
                        }
                        break;

                    case "CALLAZA_EHOT2":
                    case "CALLAZA_EPLA42":
                    case "CALLAZA_EPLA52":
                    case "CALLAZA_EPLA62":
                        // A cash or payment input must lie between 0 and its own available value.
                        callaza_l_dValue = CALLAZA_m_ParseDecimal(CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted);
                        // Finds the matching "available" field by swapping the last character for
                        // "1". For example, "CALLAZA_EPLA42" becomes "CALLAZA_EPLA41".
                        BubbleEvent = (callaza_l_dValue >= 0 && callaza_l_dValue <= CALLAZA_m_ParseDecimal(CALLAZA_p_Items[pVal.ItemUID.Substring(0, pVal.ItemUID.Length - 1) + "1"].CALLAZA_p_ValueConverted));
                        callaza_i_sOPER = CALLAZA_p_Items["CALLAZA_COPER"].CALLAZA_p_ValueConverted;
                        if (callaza_i_sOPER == "A-" || callaza_i_sOPER == "A+")
                        {
                            BubbleEvent = (callaza_l_dValue >= 0);
                        }
                        break;
                }
            }
            catch
            {
            }
            if (BubbleEvent)
            {
                base.CALLAZA_m_VALIDATE_BeforeActionTRUE(ref pVal, out BubbleEvent);
            }
        }
        /// <summary>
        /// Runs after SAP handled a validation. For the entered cash and payment fields the sum is
        /// rebuilt from its parts; for the HESA field the entered value is checked.
        /// </summary>
        protected override void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            switch (pVal.ItemUID)
            {
                case "CALLAZA_EHOT2":
                case "CALLAZA_EPLA42":
                case "CALLAZA_EPLA52":
                case "CALLAZA_EPLA62":
                    // Runs only when the validation succeeded. It overwrites the sum field, so any
                    // typed sum is replaced: cash 50 with payments of 20, 0 and 5 gives 75.
                    if (pVal.ActionSuccess)
                    {
                        decimal callaza_l_dHOT2 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EHOT2"].CALLAZA_p_ValueConverted);
                        decimal callaza_l_dPLA42 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EPLA42"].CALLAZA_p_ValueConverted);
                        decimal callaza_l_dPLA52 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EPLA52"].CALLAZA_p_ValueConverted);
                        decimal callaza_l_dPLA62 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EPLA62"].CALLAZA_p_ValueConverted);

                        CALLAZA_p_Items["CALLAZA_ESUM"].CALLAZA_p_ValueConverted = (callaza_l_dHOT2 + callaza_l_dPLA42 + callaza_l_dPLA52 + callaza_l_dPLA62).ToString();
                    }
                    break;
                
                // Checks the entered HESA value once, right after CALLAZA_m_SetHESA requested it.
                // A match switches on the elevated mode and shows the operation choice. Either way
                // the field is hidden again and cleared. Focus is moved away first, because the
                // item that has focus cannot be hidden.
                case "CALLAZA_EHESA":
                    string callaza_l_sNewHESA = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, pVal.ItemUID).ToString();
                    // A value equal to the last accepted one is ignored, and the check stays armed
                    // for the next entry.
                    if (callaza_i_bValidateHESA && callaza_l_sNewHESA != callaza_i_sHESAold)
                    {
                        if (callaza_l_sNewHESA == callaza_i_sHESA)
                        {
                            callaza_i_sHESAold = callaza_i_sHESA;
                            callaza_i_bHESA = true;
                            // Called after callaza_i_bHESA is set. From then on, the save takes
                            // the operation from the combo box that this call shows.
                            CALLAZA_m_PrivilegedSetup();
                        }
                        else
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_VALIDATE_BeforeActionFALSE_01");
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        }
                        callaza_i_bValidateHESA = false;
                        CALLAZA_p_SboForm.ActiveItem = "CALLAZA_EOPRG@";
                        CALLAZA_p_Items["CALLAZA_LHESA"].CALLAZA_p_SboItem.Visible = false;
                        CALLAZA_p_Items["CALLAZA_EHESA"].CALLAZA_p_SboItem.Visible = false;
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, pVal.ItemUID, "");
                    }
                    break;
            }

            base.CALLAZA_m_VALIDATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        /// <summary>
        /// When the base data process reports that its record is only established, that row is
        /// deleted from CALLAZA_POPRG by the primary key item's value before the base close
        /// handling runs.
        /// </summary>
        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            if(CALLAZA_p_FormDataProcess.CALLAZA_p_RecordOnlyEstablished)
            {
                CALLAZA_p_FormDataProcess.CALLAZA_m_RecordDelete(callaza_i_sUserTableName, CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value);
            }

            base.CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Fills the form from the settings and the register state. Any failure, including a
        /// missing setting or a state value of another type, ends in the catch at the bottom. That
        /// catch shows the message and leaves the form as far as it got.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                string callaza_l_nadpis = "";
                string callaza_l_lText = "";

                // Captions of payment types 4 to 6 from the settings. The save reads them back
                // from these labels for the printed breakdown.
                string callaza_l_lPLA4 = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLA4"].ToString();
                string callaza_l_lPLA5 = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLA5"].ToString();
                string callaza_l_lPLA6 = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLA6"].ToString();

                // VKLAD enables only the sum field. VYBER enables the cash and three payment
                // fields instead, and the sum then follows from them through the after-validation
                // hook. Any other code enables none and leaves the title empty.
                switch (callaza_i_sKodOperacie)
                {
                    case "VKLAD":
                        callaza_l_nadpis = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_01");
                        callaza_l_lText = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_03");
                        CALLAZA_p_Items["CALLAZA_ESUM"].CALLAZA_p_SboItem.Enabled = true;

                        break;

                    case "VYBER":
                        callaza_l_nadpis = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_02");
                        callaza_l_lText = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_04");
                        CALLAZA_p_Items["CALLAZA_EHOT2"].CALLAZA_p_SboItem.Enabled = true;
                        CALLAZA_p_Items["CALLAZA_EPLA42"].CALLAZA_p_SboItem.Enabled = true;
                        CALLAZA_p_Items["CALLAZA_EPLA52"].CALLAZA_p_SboItem.Enabled = true;
                        CALLAZA_p_Items["CALLAZA_EPLA62"].CALLAZA_p_SboItem.Enabled = true;

                        break;
                }

                // Form title
                CALLAZA_p_SboForm.Title = callaza_l_nadpis;

                // Specific form items
                CALLAZA_p_Items["CALLAZA_LSUM"].CALLAZA_p_SboStaticText.Caption = callaza_l_lText;
                CALLAZA_p_Items["CALLAZA_LPLA4"].CALLAZA_p_SboStaticText.Caption = callaza_l_lPLA4;
                CALLAZA_p_Items["CALLAZA_LPLA5"].CALLAZA_p_SboStaticText.Caption = callaza_l_lPLA5;
                CALLAZA_p_Items["CALLAZA_LPLA6"].CALLAZA_p_SboStaticText.Caption = callaza_l_lPLA6;

                // Initial values: "0" for CALLAZA_EOPRG@, and "AF" in the operation combo box that
                // the elevated mode shows later.
                CALLAZA_p_Items["CALLAZA_EOPRG@"].CALLAZA_p_Value = "0";
                CALLAZA_p_Items["CALLAZA_COPER"].CALLAZA_p_Value = "AF";

                // Display initial data
                CALLAZA_p_Bussiness.CALLAZA_m_DisplayFM();

                // Parameters for MINCOVKA/FORM_GET
                callaza_i_htParamGET.Clear();
                // Hashtable.Add throws on a key that is already present, so the Clear just before
                // these calls must stay. PLAT456 is true only for VYBER.
                callaza_i_htParamGET.Add("KEY", "");
                callaza_i_htParamGET.Add("MINCOVKA", "N");
                callaza_i_htParamGET.Add("PLAT456", (callaza_i_sKodOperacie == "VYBER"));
                // Works on the same table through ref and adds the entries the coin-count form
                // uses.
                CALLAZA_p_Bussiness.CALLAZA_m_MincovkaEURInit(ref callaza_i_htParamGET);

                // Written into callaza_i_sSumDec through ref; it is read later when the module's
                // cash answer is rounded.
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("TotalsAccuracy", ref callaza_i_sSumDec);

                // Both register numbers are needed. Without them, the else branch shows message
                // 05, clears the default button and disables OK, so nothing can be saved from this
                // form.
                if (CALLAZA_p_AddOn.CALLAZA_p_FCisPokl != "" && CALLAZA_p_AddOn.CALLAZA_p_LCisPokl != "")
                {
                    callaza_i_sFCisPokl = CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
                    callaza_i_sLCisPokl = CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;

                    CALLAZA_p_Bussiness.m_StavInfo(ref _htParamStav);
                    // If reading the state fails, callaza_i_bOK_DatumFM becomes false, so the form
                    // opens in OK mode and OK saves nothing: it closes the form, or after a change
                    // shows the date error.
                    if (_htParamStav["ERR"].ToString() == "0")
                    {
                        // Checks CasModulu through CALLAZA_m_CompareDates. A failure text comes
                        // back in callaza_i_sErrMsg_DatumFM and is shown on a later OK.
                        callaza_i_bOK_DatumFM = CALLAZA_p_Bussiness.CALLAZA_m_CompareDates(_htParamStav["CasModulu"].ToString().Trim(), "", out callaza_i_sErrMsg_DatumFM, true);
                    }
                    else
                    {
                        callaza_i_bOK_DatumFM = false;
                    }

                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EOPKL", callaza_i_sFCisPokl);

                    // Each payment type's available amount is KP minus VV plus PLAT, and cash is
                    // SHOT2 minus the three. Example: SHOT2 500, KP14 100, VV14 20 and PLAT42 0
                    // give 80 for type 4. With 30 and 0 for types 5 and 6, cash is 500 - 80 - 30 -
                    // 0 = 390.
                    decimal callaza_l_dDISP = (decimal)_htParamStav["SHOT2"];
                    decimal callaza_l_dPLA41 = (decimal)_htParamStav["KP14"] - (decimal)_htParamStav["VV14"] + (decimal)_htParamStav["PLAT42"];
                    decimal callaza_l_dPLA51 = (decimal)_htParamStav["KP15"] - (decimal)_htParamStav["VV15"] + (decimal)_htParamStav["PLAT52"];
                    decimal callaza_l_dPLA61 = (decimal)_htParamStav["KP16"] - (decimal)_htParamStav["VV16"] + (decimal)_htParamStav["PLAT62"];
                    decimal callaza_l_dHOT1 = callaza_l_dDISP - callaza_l_dPLA41 - callaza_l_dPLA51 - callaza_l_dPLA61;

                    CALLAZA_p_Items["CALLAZA_EDISP"].CALLAZA_p_ValueConverted = callaza_l_dDISP.ToString();
                    CALLAZA_p_Items["CALLAZA_EHOT1"].CALLAZA_p_ValueConverted = callaza_l_dHOT1.ToString();
                    CALLAZA_p_Items["CALLAZA_EPLA41"].CALLAZA_p_ValueConverted = callaza_l_dPLA41.ToString();
                    CALLAZA_p_Items["CALLAZA_EPLA51"].CALLAZA_p_ValueConverted = callaza_l_dPLA51.ToString();
                    CALLAZA_p_Items["CALLAZA_EPLA61"].CALLAZA_p_ValueConverted = callaza_l_dPLA61.ToString();
                    // Entered amounts start at zero; a CALLAZA_FDDUM parent then overwrites them
                    // with its handed-over values.
                    CALLAZA_p_Items["CALLAZA_ESUM"].CALLAZA_p_ValueConverted = "0";
                    CALLAZA_p_Items["CALLAZA_EHOT2"].CALLAZA_p_ValueConverted = "0";
                    CALLAZA_p_Items["CALLAZA_EPLA42"].CALLAZA_p_ValueConverted = "0";
                    CALLAZA_p_Items["CALLAZA_EPLA52"].CALLAZA_p_ValueConverted = "0";
                    CALLAZA_p_Items["CALLAZA_EPLA62"].CALLAZA_p_ValueConverted = "0";

                    if (callaza_i_clsFDDUM != null)
                    {
                        CALLAZA_p_Items["CALLAZA_ESUM"].CALLAZA_p_ValueConverted = callaza_i_htParamVV["VV_VALUE"].ToString();
                        CALLAZA_p_Items["CALLAZA_EHOT2"].CALLAZA_p_ValueConverted = callaza_i_htParamVV["VV_HOT"].ToString();
                        CALLAZA_p_Items["CALLAZA_EPLA42"].CALLAZA_p_ValueConverted = callaza_i_htParamVV["VV_PLAT4"].ToString();
                        CALLAZA_p_Items["CALLAZA_EPLA52"].CALLAZA_p_ValueConverted = callaza_i_htParamVV["VV_PLAT5"].ToString();
                        CALLAZA_p_Items["CALLAZA_EPLA62"].CALLAZA_p_ValueConverted = callaza_i_htParamVV["VV_PLAT6"].ToString();
                    }

                    // Update mode lets OK go through the checks and then the save. In OK mode, the
                    // OK press runs no save.
                    if (callaza_i_bOK_DatumFM)
                    {
                        CALLAZA_m_ModeUpdate();
                    }
                    else
                    {
                        CALLAZA_m_ModeOk();
                    }
                }
                else
                {
                    // With item "1" disabled, neither the OK checks nor the save can start.
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_LoadForm_05");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                    CALLAZA_p_SboForm.DefButton = "";
                    CALLAZA_p_SboForm.Items.Item("1").Enabled = false;
                }
            }
            catch (Exception ex)
            {
                // Error message
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
        }

        /// <summary>
        /// Runs the whole deposit or withdrawal once the OK button has switched the form to OK
        /// mode. The order is: check rights, reserve and write the register row, print through the
        /// fiscal module, store the printer's answer on the row, then post an incoming payment or a
        /// journal entry and mark the row with the posted document. Each later step depends on the
        /// key and state left by the earlier one. Without the elevated mode (callaza_i_bHESA) the
        /// operation is always "AF", whatever the combo box shows.
        /// </summary>
        private void CALLAZA_m_VkladVyber()
        {
            try
            {
                if(callaza_i_bHESA)
                {
                    callaza_i_sOPER = CALLAZA_p_Items["CALLAZA_COPER"].CALLAZA_p_ValueConverted;
                }
                else
                {
                    callaza_i_sOPER = "AF";
                }

                string callaza_l_sMethodName = "";
                string callaza_l_sSelectAVV = callaza_i_sSelectAVV.Replace("callaza_parameter", callaza_i_sFCisPokl);
                // The query result decides two things for the whole run: whether posting rights
                // are checked, and whether a payment or journal entry is created at all. The
                // "callaza_parameter" placeholder is replaced by plain text, without quoting.
                bool callaza_l_bVVExist = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSelectAVV) == "Y";

                bool callaza_l_bMayAccessToMethod = true;
                // Rights are checked only for "AF" and "A+" when the selectAVV query returned "Y",
                // the same two conditions under which posting happens later. CALLAZA_p_DPUZ "Y"
                // selects the incoming payment here and in the posting; any other value selects
                // the journal entry.
                if(callaza_i_sOPER == "AF" || callaza_i_sOPER == "A+")
                {
                    if(callaza_l_bVVExist)
                    {
                        if(CALLAZA_p_Bussiness.CALLAZA_p_DPUZ == "Y")
                        {
                            callaza_l_bMayAccessToMethod = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oIncomingPayments", true);
                        }
                        else
                        {
                            callaza_l_bMayAccessToMethod = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oJournalEntries", true);
                        }
                    }
                }
                
                // Without rights, nothing is written or printed: only message 03 is shown, and the
                // form stays in OK mode.
                if (!callaza_l_bMayAccessToMethod)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_VkladVyber_03");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                }
                else
                {

                    decimal callaza_l_dSUM = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_ESUM"].CALLAZA_p_ValueConverted);
                    decimal callaza_l_dHOT2 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EHOT2"].CALLAZA_p_ValueConverted);
                    decimal callaza_l_dPLA42 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EPLA42"].CALLAZA_p_ValueConverted);
                    decimal callaza_l_dPLA52 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EPLA52"].CALLAZA_p_ValueConverted);
                    decimal callaza_l_dPLA62 = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EPLA62"].CALLAZA_p_ValueConverted);

                    // VYBER makes all five amounts negative. The signed values go to the register
                    // row, the fiscal module and the journal entry, while the incoming payment and
                    // the printed breakdown use absolute values. Example: withdrawing 75, of which
                    // 20 is in type 4, sends -75 and -20.
                    if (callaza_i_sKodOperacie == "VYBER")
                    {
                        callaza_l_dSUM *= (-1);
                        callaza_l_dHOT2 *= (-1);
                        callaza_l_dPLA42 *= (-1);
                        callaza_l_dPLA52 *= (-1);
                        callaza_l_dPLA62 *= (-1);
                    }
                    bool callaza_l_bSavingOK = false;
                    string callaza_l_sPOPRG_VV_ID_MAX = "";
                    string callaza_l_sPOPRG_VV_ID_MAXR = "";
                    // "FM" never reserves or writes a register row, so callaza_l_sPOPRG_VV_ID_MAX
                    // stays empty and the later row updates are skipped for it as well. For the
                    // other operations a failed reservation stops everything here, before anything
                    // is printed.
                    callaza_l_bSavingOK = (callaza_i_sOPER == "FM" || CALLAZA_m_Zapis1POPRG(ref callaza_l_sPOPRG_VV_ID_MAX, ref callaza_l_sPOPRG_VV_ID_MAXR, callaza_l_dSUM));
                    if (callaza_l_bSavingOK)
                    {
                        // Caps the note at 120 characters. Padding first keeps Substring within
                        // range, and Trim removes the padding again, so "abc" stays "abc".
                        string callaza_l_sPOZN = CALLAZA_p_Items["CALLAZA_EPOZ"].CALLAZA_p_ValueConverted.PadRight(120, ' ').Substring(0, 120).Trim();

                        // Defaults used when the fiscal module is not called. callaza_l_sPRGN "0"
                        // counts as printed. Cash 0, document total 0, document number "0" and an
                        // empty UID then go to the row unchanged.
                        decimal callaza_l_dHOTOVOST = 0;
                        decimal callaza_l_dDOKLADY = 0;
                        string callaza_l_sUID = "";

                        string callaza_l_sFiskalnyModulError = "";
                        string callaza_l_sFiskalnyModulRetDocNum = "0";
                        string callaza_l_sPRGN = "0";

                        // Only "AF" and "FM" talk to the fiscal module. "A+" and "A-" keep
                        // callaza_l_sPRGN at "0", which counts as a good result below, so they go
                        // straight to the row update and, for "A+", to the posting.
                        callaza_l_bSavingOK = (callaza_i_sOPER == "AF" || callaza_i_sOPER == "FM");
                        if (callaza_l_bSavingOK)
                        {
                            // The note becomes the first text line of the printed document; for
                            // eKasa, the breakdown may be added as the second.
                            ArrayList callaza_l_alTextNaDoklad = new ArrayList();
                            callaza_l_alTextNaDoklad.Add(callaza_l_sPOZN);

                            Hashtable callaza_l_htRes_VerifyExtendedR = new Hashtable();
                            Hashtable callaza_l_htRes_InfoOnResult = new Hashtable();
                            // The keys added here are the answers requested from the module. The
                            // reads after printing use exactly these keys, so both lists must
                            // change together.
                            if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                            {
                                callaza_l_htRes_InfoOnResult.Add("0", "");
                                callaza_l_htRes_InfoOnResult.Add(CALLAZA_EasyPoseKasa.GetValue.hotovost, "");
                                callaza_l_htRes_InfoOnResult.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_sum, "");
                                callaza_l_htRes_InfoOnResult.Add("36", "");
                                callaza_l_htRes_InfoOnResult.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_docs, "");
                                callaza_l_htRes_InfoOnResult.Add(CALLAZA_EasyPoseKasa.GetValue.Doklad, "");
                                callaza_l_htRes_InfoOnResult.Add("160", "");
                                callaza_l_htRes_InfoOnResult.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_plat4, "");
                                callaza_l_htRes_InfoOnResult.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_plat5, "");
                                callaza_l_htRes_InfoOnResult.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_plat6, "");
                            }
                            else
                            {
                                callaza_l_htRes_InfoOnResult.Add("0", "");
                                callaza_l_htRes_InfoOnResult.Add("119", "");
                                callaza_l_htRes_InfoOnResult.Add("60", "");
                                callaza_l_htRes_InfoOnResult.Add("152", "");
                                callaza_l_htRes_InfoOnResult.Add("50", "");
                                callaza_l_htRes_InfoOnResult.Add("66", "");
                                callaza_l_htRes_InfoOnResult.Add("160", "");
                                callaza_l_htRes_InfoOnResult.Add("55", "");
                                callaza_l_htRes_InfoOnResult.Add("56", "");
                                callaza_l_htRes_InfoOnResult.Add("57", "");
                            }

                            // With the coin-count list confirmed and the TMIN setting "Y", the
                            // main document is printed without its own text (the flag passed is
                            // !callaza_l_bPrintTwice) and the coin list is printed as a separate
                            // text document afterwards. In that case the payment breakdown below
                            // is not built at all.
                            bool callaza_l_bPrintTwice = (callaza_i_htParamGET["MINCOVKA"].ToString() == "Y" && CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_TMIN") == "Y");
                            string callaza_l_sPlat45 = "";
                            if (!callaza_l_bPrintTwice)
                            {
                                // The breakdown is built only when at least one payment type is
                                // non-zero.
                                if (callaza_l_dPLA42 != 0 || callaza_l_dPLA52 != 0 || callaza_l_dPLA62 != 0)
                                {
                                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                    {
                                        // For this device the breakdown is plain text lines
                                        // separated by "\r". It is run through
                                        // CALLAZA_m_FormatText and sent as a second text line, in
                                        // addition to the callaza_l_sPlat45 argument.
                                        callaza_l_sPlat45 = callaza_l_sPlat45 + "".PadRight(40, '-') + "\r";
                                        callaza_l_sPlat45 += "Z toho\r";

                                        // A cash line appears only when the absolute sum exceeds
                                        // the absolute payment total. Example: a sum of -75 with
                                        // payments of -20, 0 and -5 gives 75 - 25 = 50 on the cash
                                        // line. Each line is the label padded to 26, the amount
                                        // with two decimals padded to 10, a space and the currency
                                        // padded to 3. That makes 40 characters when label and
                                        // currency fit, the width of the dash rules.
                                        if (System.Math.Abs(callaza_l_dSUM) - System.Math.Abs(callaza_l_dPLA42 + callaza_l_dPLA52 + callaza_l_dPLA62) > 0)
                                        {
                                            callaza_l_sPlat45 = callaza_l_sPlat45 + "finančná hotovosť".PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(System.Math.Abs(callaza_l_dSUM) - System.Math.Abs(callaza_l_dPLA42 + callaza_l_dPLA52 + callaza_l_dPLA62), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                        }
                                        if (callaza_l_dPLA42 != 0)
                                        {
                                            callaza_l_sPlat45 = callaza_l_sPlat45 + CALLAZA_p_Items["CALLAZA_LPLA4"].CALLAZA_p_SboStaticText.Caption.PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(System.Math.Abs(callaza_l_dPLA42), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                        }
                                        if (callaza_l_dPLA52 != 0)
                                        {
                                            callaza_l_sPlat45 = callaza_l_sPlat45 + CALLAZA_p_Items["CALLAZA_LPLA5"].CALLAZA_p_SboStaticText.Caption.PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(System.Math.Abs(callaza_l_dPLA52), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                        }
                                        if (callaza_l_dPLA62 != 0)
                                        {
                                            callaza_l_sPlat45 = callaza_l_sPlat45 + CALLAZA_p_Items["CALLAZA_LPLA6"].CALLAZA_p_SboStaticText.Caption.PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(System.Math.Abs(callaza_l_dPLA62), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                        }

                                        callaza_l_sPlat45 = callaza_l_sPlat45 + "".PadRight(40, '-') + "\r";

                                        callaza_l_sPlat45 = CALLAZA_p_Bussiness.CALLAZA_m_FormatText(callaza_l_sPlat45);
                                        callaza_l_alTextNaDoklad.Add(callaza_l_sPlat45);
                                    }
                                    else //Easypos2014
                                    {
                                        // For the other device every line carries the "\x1b;T;"
                                        // prefix. The text is passed only as callaza_l_sPlat45 and
                                        // is not added to the document text list.
                                        callaza_l_sPlat45 += "\x1b;T;Z toho\r";

                                        // Same amounts, conditions and column widths as the eKasa
                                        // branch, but each line starts with the prefix.
                                        if (System.Math.Abs(callaza_l_dSUM) - System.Math.Abs(callaza_l_dPLA42 + callaza_l_dPLA52 + callaza_l_dPLA62) > 0)
                                        {
                                            callaza_l_sPlat45 = callaza_l_sPlat45 + "\x1b;T;" + "finančná hotovosť".PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(System.Math.Abs(callaza_l_dSUM) - System.Math.Abs(callaza_l_dPLA42 + callaza_l_dPLA52 + callaza_l_dPLA62), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                        }
                                        if (callaza_l_dPLA42 != 0)
                                        {
                                            callaza_l_sPlat45 = callaza_l_sPlat45 + "\x1b;T;" + CALLAZA_p_Items["CALLAZA_LPLA4"].CALLAZA_p_SboStaticText.Caption.PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(System.Math.Abs(callaza_l_dPLA42), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                        }
                                        if (callaza_l_dPLA52 != 0)
                                        {
                                            callaza_l_sPlat45 = callaza_l_sPlat45 + "\x1b;T;" + CALLAZA_p_Items["CALLAZA_LPLA5"].CALLAZA_p_SboStaticText.Caption.PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(System.Math.Abs(callaza_l_dPLA52), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                        }
                                        if (callaza_l_dPLA62 != 0)
                                        {
                                            callaza_l_sPlat45 = callaza_l_sPlat45 + "\x1b;T;" + CALLAZA_p_Items["CALLAZA_LPLA6"].CALLAZA_p_SboStaticText.Caption.PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(System.Math.Abs(callaza_l_dPLA62), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                        }

                                        callaza_l_sPlat45 = callaza_l_sPlat45 + "\x1b;T;" + "".PadRight(40, '-') + "\r";

                                        // For the 2016 variant, the line prefix is swapped for
                                        // another one and the whole block is wrapped in an opening
                                        // and a closing sequence.
                                        if (callaza_l_sPlat45 != "" && CALLAZA_p_AddOn.CALLAZA_p_IsVerFM2016)
                                        {
                                            callaza_l_sPlat45 = callaza_l_sPlat45.Replace("\x1b;T;", "\x1b;TN;");
                                            callaza_l_sPlat45 = "\x1b;SN\r" + callaza_l_sPlat45 + "\x1b;KN\r";
                                        }
                                    }
                                }
                            }

                            // Builds the print text for "VV" on register callaza_i_sFCisPokl from
                            // the text list, which now holds the note and, for eKasa, the
                            // breakdown.
                            string callaza_l_sTisk = CALLAZA_p_Bussiness.CALLAZA_m_PrepareU1U9("VV", callaza_i_sFCisPokl, callaza_l_alTextNaDoklad);

                            string callaza_l_sExceptionForm = "";
                            // The exception suffix is sent only to the eKasa module. It stays
                            // empty when CALLAZA_p_Vynimka is false.
                            if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                            {
                                string ep_exception = CALLAZA_p_AddOn.CALLAZA_p_Vynimka ? ";EXCEPTION=TRUE" : "";
                                callaza_l_sExceptionForm += ep_exception;
                            }

                            if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                            {
                                // Under a terminal services connection, the _TS variant is called
                                // with the add-on's path, loop time and attempt count; the other
                                // arguments are the same. The document is named "VV_" plus the
                                // second register number and gets the signed sum.
                                if(!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                                {
                                    CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.VkladVyber("VV_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref callaza_l_htRes_VerifyExtendedR, callaza_l_dSUM, callaza_l_sExceptionForm, ref callaza_l_htRes_InfoOnResult, callaza_l_sTisk, !callaza_l_bPrintTwice, callaza_l_sPlat45); // with login 160
                                }
                                else
                                {
                                    CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.VkladVyber_TS("VV_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref callaza_l_htRes_VerifyExtendedR, callaza_l_dSUM, callaza_l_sExceptionForm, ref callaza_l_htRes_InfoOnResult, callaza_l_sTisk, !callaza_l_bPrintTwice, callaza_l_sPlat45, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                                }
                            }
                            else //Easypos2014
                            {
                                // The other module takes the same call without the exception
                                // suffix.
                                if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                                {
                                    CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.VkladVyber("VV_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref callaza_l_htRes_VerifyExtendedR, callaza_l_dSUM, ref callaza_l_htRes_InfoOnResult, callaza_l_sTisk, !callaza_l_bPrintTwice, callaza_l_sPlat45); // with login 160
                                }
                                else
                                {
                                    CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.VkladVyber_TS("VV_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref callaza_l_htRes_VerifyExtendedR, callaza_l_dSUM, ref callaza_l_htRes_InfoOnResult, callaza_l_sTisk, !callaza_l_bPrintTwice, callaza_l_sPlat45, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                                }
                            }

                            if (callaza_l_bPrintTwice)
                            {
                                // Prepares the coin list from callaza_i_htParamGET and prints it
                                // as a text document named "MV_" plus the second register number,
                                // after the main document. The _TS variant is used again under
                                // terminal services.
                                ArrayList callaza_l_alMincovkaEUR = new ArrayList();
                                CALLAZA_p_Bussiness.CALLAZA_m_MincovkaEURPrepare(ref callaza_i_htParamGET, ref callaza_l_alMincovkaEUR);

                                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                {
                                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacText("MV_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_alMincovkaEUR);
                                    }
                                    else
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacText_TS("MV_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_alMincovkaEUR, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                                    }
                                }
                                else //Easypos2014
                                {
                                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacText("MV_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_alMincovkaEUR);
                                    }
                                    else
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacText_TS("MV_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_alMincovkaEUR, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                                    }
                                }

                            }

                            decimal callaza_l_dSDEN;
                            decimal callaza_l_dDOKL;
                            // Reads the printer's answer from the same keys that were requested.
                            // Cash is rounded to the company's TotalsAccuracy decimals.
                            // callaza_l_dDOKLADY is the sum of the two document totals. The three
                            // ParseDecimal calls whose results are not kept do not change any
                            // state.
                            if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                            {
                                callaza_l_sFiskalnyModulError = callaza_l_htRes_InfoOnResult["0"].ToString();
                                callaza_l_dHOTOVOST = CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(CALLAZA_m_ParseDecimal(callaza_l_htRes_InfoOnResult[CALLAZA_EasyPoseKasa.GetValue.hotovost].ToString()),CALLAZA_m_ParseInt(callaza_i_sSumDec));
                                callaza_l_dSDEN = CALLAZA_m_ParseDecimal(callaza_l_htRes_InfoOnResult[CALLAZA_EasyPoseKasa.GetValue.Sden_sum].ToString());
                                callaza_l_dDOKL = CALLAZA_m_ParseDecimal(callaza_l_htRes_InfoOnResult["36"].ToString());
                                callaza_l_sFiskalnyModulRetDocNum = callaza_l_htRes_InfoOnResult[CALLAZA_EasyPoseKasa.GetValue.Doklad].ToString();

                                callaza_l_sUID = callaza_l_htRes_InfoOnResult["160"].ToString();
                                CALLAZA_m_ParseDecimal(callaza_l_htRes_InfoOnResult[CALLAZA_EasyPoseKasa.GetValue.Sden_plat4].ToString());
                                CALLAZA_m_ParseDecimal(callaza_l_htRes_InfoOnResult[CALLAZA_EasyPoseKasa.GetValue.Sden_plat5].ToString());
                                CALLAZA_m_ParseDecimal(callaza_l_htRes_InfoOnResult[CALLAZA_EasyPoseKasa.GetValue.Sden_plat6].ToString());
                            }
                            else //Easypos2014
                            {
                                callaza_l_sFiskalnyModulError = callaza_l_htRes_InfoOnResult["0"].ToString();
                                callaza_l_dHOTOVOST = CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(CALLAZA_m_ParseDecimal(callaza_l_htRes_InfoOnResult["119"].ToString()), CALLAZA_m_ParseInt(callaza_i_sSumDec));
                                callaza_l_dSDEN = CALLAZA_m_ParseDecimal(callaza_l_htRes_InfoOnResult["60"].ToString());
                                callaza_l_dDOKL = CALLAZA_m_ParseDecimal(callaza_l_htRes_InfoOnResult["152"].ToString());
                                // Both "66" and "50" were requested above. The 2016 variant takes
                                // the document number from "66", other variants from "50".
                                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFM2016)
                                {
                                    callaza_l_sFiskalnyModulRetDocNum = callaza_l_htRes_InfoOnResult["66"].ToString();
                                }
                                else
                                {
                                    callaza_l_sFiskalnyModulRetDocNum = callaza_l_htRes_InfoOnResult["50"].ToString();
                                }

                                callaza_l_sUID = callaza_l_htRes_InfoOnResult["160"].ToString();
                                CALLAZA_m_ParseDecimal(callaza_l_htRes_InfoOnResult["55"].ToString());
                                CALLAZA_m_ParseDecimal(callaza_l_htRes_InfoOnResult["56"].ToString());
                                CALLAZA_m_ParseDecimal(callaza_l_htRes_InfoOnResult["57"].ToString());
                            }
                            callaza_l_dDOKLADY = callaza_l_dSDEN + callaza_l_dDOKL;

                            string callaza_l_sErrMsgFM = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_VkladVyber_04");
                            callaza_l_sMethodName = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_VkladVyber_05");
                            // Evaluates the module's error text. The returned code lands in
                            // callaza_l_sPRGN and decides the print status below; the message text
                            // and method name are passed for its message.
                            callaza_l_sPRGN = CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(callaza_l_sFiskalnyModulError, true, callaza_l_sErrMsgFM, callaza_l_sMethodName);
                        }
                        string callaza_l_CUR = "Y";
                        // "0" or "1" means printed, with status "Y". Any other code lets
                        // CALLAZA_m_DisplayLastRecordFM decide from the last module record: a
                        // return of 1 gives "U", anything else "N". "N" is still written to the
                        // row, but stops any posting.
                        if (callaza_l_sPRGN == "0" || callaza_l_sPRGN == "1")
                        {
                            callaza_l_CUR = "Y";
                        }
                        else
                        {
                            if (CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this, "VV", callaza_l_sFiskalnyModulError) == 1)
                                callaza_l_CUR = "U";
                            else
                                callaza_l_CUR = "N";
                        }

                        if (callaza_l_dSUM != 0)
                        {
                            // "FM" has no row, so the update is skipped and counts as done. The
                            // status goes to PRNT and the module's document number to PRGN. The
                            // document total goes to SDEN and the rounded cash to SKAS, together
                            // with the UID and the signed payment amounts.
                            callaza_l_bSavingOK = (callaza_i_sOPER == "FM" || CALLAZA_m_Zapis2POPRG(callaza_l_sPOPRG_VV_ID_MAX, callaza_l_CUR, callaza_l_sFiskalnyModulRetDocNum, callaza_l_dDOKLADY, callaza_l_dHOTOVOST, callaza_l_sUID, callaza_l_dPLA42, callaza_l_dPLA52, callaza_l_dPLA62));
                            // callaza_l_bSavingOK now carries the outcome of the row update. If
                            // that update fails, no payment or journal entry is built, even though
                            // the document has been printed.
                            if (callaza_l_CUR != "N")
                            {
                                bool callaza_l_bCommittingOK = false;
                                string callaza_l_sCommittedTransaction = "";
                                string callaza_l_sIDInternyZauctDoklad = "";

                                Hashtable callaza_l__htHead = new Hashtable();
                                Hashtable callaza_l__htLines = new Hashtable();

                                if (callaza_l_bSavingOK)
                                {
                                    // Only "AF" and "A+" post anything, and only when the
                                    // selectAVV query reported "Y" for this register. In every
                                    // other case callaza_l_bSavingOK turns false, so the
                                    // transaction block below is skipped and no message is shown.
                                    callaza_l_bSavingOK = (callaza_i_sOPER == "AF" || callaza_i_sOPER == "A+");
                                    if (callaza_l_bSavingOK && callaza_l_bVVExist)
                                    {
                                        // For an incoming payment, the cash account and the line
                                        // account swap with the code. VYBER uses
                                        // CALLAZA_p_UctKonVV as cash account and
                                        // CALLAZA_p_UctKonPO on the line; VKLAD uses the reverse.
                                        // Reference2 is "VV:-" or "VV:+". The amount is always
                                        // absolute, so only the accounts carry the direction.
                                        if (CALLAZA_p_Bussiness.CALLAZA_p_DPUZ == "Y")
                                        {
                                            CALLAZA_p_Bussiness.CALLAZA_m_PaymentPrepareHead(ref callaza_l__htHead);
                                            CALLAZA_p_Bussiness.CALLAZA_m_PaymentPrepareLine(0, ref callaza_l__htLines);

                                            if (callaza_i_sKodOperacie == "VYBER")
                                            {
                                                callaza_l__htHead["CashAccount"] = CALLAZA_p_AddOn.CALLAZA_p_UctKonVV;
                                                callaza_l__htHead["Reference2"] = "VV:-";
                                            }
                                            else
                                            {
                                                callaza_l__htHead["CashAccount"] = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;
                                                callaza_l__htHead["Reference2"] = "VV:+";
                                            }
                                            callaza_l__htHead["CashSum"] = System.Math.Abs(callaza_l_dSUM);
                                            callaza_l__htHead["ApplyVAT"] = "N";
                                            // The references name the register: for register 3
                                            // under VYBER, the remarks read "RP:3;VV:-". The
                                            // journal remarks use the note, or the form title when
                                            // the note is empty, cut to 50 characters with the
                                            // same pad-and-trim method.
                                            callaza_l__htHead["Reference1"] = "RP:" + callaza_i_sFCisPokl;
                                            callaza_l__htHead["Remarks"] = callaza_l__htHead["Reference1"].ToString() + ";" + callaza_l__htHead["Reference2"].ToString();
                                            callaza_l__htHead["JournalRemarks"] = (callaza_l_sPOZN == "" ? CALLAZA_p_SboForm.Title : callaza_l_sPOZN).PadRight(50, ' ').Substring(0, 50).Trim();
                                            callaza_l__htHead["Address"] = CALLAZA_p_Bussiness.CALLAZA_m_PaymentAddress() + callaza_i_sFCisPokl;

                                            // Line keys are the line number padded to three digits
                                            // plus the field name, so "000" addresses the single
                                            // line prepared by CALLAZA_m_PaymentPrepareLine(0).
                                            string callaza_l_sPostfix = "000";
                                            if (callaza_i_sKodOperacie == "VYBER")
                                            {
                                                callaza_l__htLines[callaza_l_sPostfix + "AccountCode"] = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;
                                            }
                                            else
                                            {
                                                callaza_l__htLines[callaza_l_sPostfix + "AccountCode"] = CALLAZA_p_AddOn.CALLAZA_p_UctKonVV;
                                            }
                                            callaza_l__htLines[callaza_l_sPostfix + "SumPaid"] = System.Math.Abs(callaza_l_dSUM);
                                            callaza_l__htLines[callaza_l_sPostfix + "Decription"] = (CALLAZA_p_SboForm.Title + " " + callaza_l_sPOZN).PadRight(250, ' ').Substring(0, 250).Trim();

                                            callaza_l__htHead["LinesCount"] = 1;
                                        }
                                        else
                                        {
                                            // A journal entry gets two lines. Line "000" debits
                                            // CALLAZA_p_UctKonPO against CALLAZA_p_UctKonVV, and
                                            // line "001" credits CALLAZA_p_UctKonVV against
                                            // CALLAZA_p_UctKonPO, both with the signed sum. So
                                            // VKLAD 75 gives a debit and a credit of 75, while
                                            // VYBER 75 puts -75 on both lines instead of swapping
                                            // the accounts.
                                            CALLAZA_p_Bussiness.CALLAZA_m_JournalEntryPrepareHead(ref callaza_l__htHead);

                                            if (callaza_i_sKodOperacie == "VYBER")
                                            {
                                                callaza_l__htHead["Reference2"] = "VV:-";
                                            }
                                            else
                                            {
                                                callaza_l__htHead["Reference2"] = "VV:+";
                                            }
                                            callaza_l__htHead["Reference"] = "RP:" + callaza_i_sFCisPokl;
                                            callaza_l__htHead["Memo"] = (callaza_l_sPOZN == "" ? CALLAZA_p_SboForm.Title : callaza_l_sPOZN).PadRight(50, ' ').Substring(0, 50).Trim();

                                            int callaza_l_i = 0;
                                            // The counter builds the postfix: 0 gives "000" and 1
                                            // gives "001". LinesCount becomes the counter plus
                                            // one, here 2.
                                            string callaza_l_sPostfix = callaza_l_i.ToString().PadLeft(3, '0');
                                            CALLAZA_p_Bussiness.CALLAZA_m_JournalEntryPrepareLine(callaza_l_i, ref callaza_l__htLines);
                                            callaza_l__htLines[callaza_l_sPostfix + "AccountCode"] = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;
                                            callaza_l__htLines[callaza_l_sPostfix + "ContraAccount"] = CALLAZA_p_AddOn.CALLAZA_p_UctKonVV;
                                            callaza_l__htLines[callaza_l_sPostfix + "Debit"] = callaza_l_dSUM;
                                            callaza_l__htLines[callaza_l_sPostfix + "LineMemo"] = (callaza_l_sPOZN == "" ? CALLAZA_p_SboForm.Title : callaza_l_sPOZN).PadRight(50, ' ').Substring(0, 50).Trim();
                                            callaza_l_i++;
                                            callaza_l_sPostfix = callaza_l_i.ToString().PadLeft(3, '0');
                                            CALLAZA_p_Bussiness.CALLAZA_m_JournalEntryPrepareLine(callaza_l_i, ref callaza_l__htLines);
                                            callaza_l__htLines[callaza_l_sPostfix + "AccountCode"] = CALLAZA_p_AddOn.CALLAZA_p_UctKonVV;
                                            callaza_l__htLines[callaza_l_sPostfix + "ContraAccount"] = CALLAZA_p_AddOn.CALLAZA_p_UctKonPO;
                                            callaza_l__htLines[callaza_l_sPostfix + "Credit"] = callaza_l_dSUM;
                                            callaza_l__htLines[callaza_l_sPostfix + "LineMemo"] = (callaza_l_sPOZN == "" ? CALLAZA_p_SboForm.Title : callaza_l_sPOZN).PadRight(50, ' ').Substring(0, 50).Trim();

                                            callaza_l__htHead["LinesCount"] = (callaza_l_i + 1);
                                        }
                                    }
                                    else
                                    {
                                        callaza_l_bSavingOK = false;
                                    }
                                }

                                if (callaza_l_bSavingOK)
                                {
                                    // This transaction covers only the posting and the
                                    // CALLAZA_m_Zapis3POPRG update, so those two commit or roll
                                    // back together. The row written by CALLAZA_m_Zapis1POPRG was
                                    // committed earlier, and the CALLAZA_m_Zapis2POPRG update ran
                                    // outside this transaction. A rollback here therefore leaves
                                    // both in place, and the printed document as well.
                                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();
                                    if (CALLAZA_p_Bussiness.CALLAZA_p_DPUZ == "Y")
                                    {
                                        callaza_l_bCommittingOK = CALLAZA_p_Bussiness.CALLAZA_m_PaymentAdd("IN", callaza_i_sFCisPokl, out callaza_l_sCommittedTransaction, callaza_l__htHead, callaza_l__htLines, out callaza_l_sIDInternyZauctDoklad, CALLAZA_p_AddOn.p_DefaultBranch);
                                    }
                                    else
                                    {
                                        callaza_l_bCommittingOK = CALLAZA_p_Bussiness.CALLAZA_m_JournalEntryAdd(callaza_i_sFCisPokl, out callaza_l_sCommittedTransaction, callaza_l__htHead, callaza_l__htLines, out callaza_l_sIDInternyZauctDoklad);
                                    }

                                    if (callaza_l_bCommittingOK)
                                    {
                                        // Links the row to the new document only after the posting
                                        // succeeded; if this update fails, the posting is rolled
                                        // back too.
                                        callaza_l_bCommittingOK = CALLAZA_m_Zapis3POPRG(callaza_l_sPOPRG_VV_ID_MAX, callaza_l_sIDInternyZauctDoklad);
                                    }

                                    if (callaza_l_bCommittingOK)
                                    {
                                        if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_Commit);
                                        }

                                        // After the commit, the register state is read again and
                                        // shown with the same formulas as on load. The PLA and HOT
                                        // variables are reused to hold the new available values,
                                        // and the inputs go back to zero. The form is then put in
                                        // OK mode, a success message is shown and the form closes.
                                        CALLAZA_p_Bussiness.m_StavInfo(ref _htParamStav);

                                        decimal callaza_l_dDISP = (decimal)_htParamStav["SHOT2"];
                                        callaza_l_dPLA42 = (decimal)_htParamStav["KP14"] - (decimal)_htParamStav["VV14"] + (decimal)_htParamStav["PLAT42"];
                                        callaza_l_dPLA52 = (decimal)_htParamStav["KP15"] - (decimal)_htParamStav["VV15"] + (decimal)_htParamStav["PLAT52"];
                                        callaza_l_dPLA62 = (decimal)_htParamStav["KP16"] - (decimal)_htParamStav["VV16"] + (decimal)_htParamStav["PLAT62"];
                                        callaza_l_dHOT2 = callaza_l_dDISP - callaza_l_dPLA42 - callaza_l_dPLA52 - callaza_l_dPLA62;

                                        CALLAZA_p_Items["CALLAZA_EPLA41"].CALLAZA_p_ValueConverted = callaza_l_dPLA42.ToString();
                                        CALLAZA_p_Items["CALLAZA_EPLA51"].CALLAZA_p_ValueConverted = callaza_l_dPLA52.ToString();
                                        CALLAZA_p_Items["CALLAZA_EPLA61"].CALLAZA_p_ValueConverted = callaza_l_dPLA62.ToString();
                                        CALLAZA_p_Items["CALLAZA_EHOT1"].CALLAZA_p_ValueConverted = callaza_l_dHOT2.ToString();
                                        CALLAZA_p_Items["CALLAZA_EDISP"].CALLAZA_p_ValueConverted = callaza_l_dDISP.ToString();
                                        CALLAZA_p_Items["CALLAZA_EPLA42"].CALLAZA_p_ValueConverted = "0";
                                        CALLAZA_p_Items["CALLAZA_EPLA52"].CALLAZA_p_ValueConverted = "0";
                                        CALLAZA_p_Items["CALLAZA_EPLA62"].CALLAZA_p_ValueConverted = "0";
                                        CALLAZA_p_Items["CALLAZA_EHOT2"].CALLAZA_p_ValueConverted = "0";
                                        CALLAZA_p_Items["CALLAZA_ESUM"].CALLAZA_p_ValueConverted = "0";

                                        CALLAZA_m_ModeOk();

                                        if (callaza_l_bVVExist)
                                        {
                                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_VkladVyber_01");
                                        }
                                        else
                                        {
                                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_VkladVyber_06");
                                        }
                                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");

                                        // Closing runs this form's close hook, which deletes the
                                        // row only if the base process still reports its record as
                                        // only established.
                                        CALLAZA_p_SboForm.Close();
                                    }
                                    else
                                    {
                                        // On failure, the posting and the CALLAZA_m_Zapis3POPRG
                                        // update are rolled back. The message ends with the text
                                        // returned in callaza_l_sCommittedTransaction, and the
                                        // form stays open in OK mode.
                                        if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                                        }

                                        CALLAZA_m_ModeOk();

                                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_VkladVyber_02");
                                        callaza_i_sErrMsg = callaza_i_sErrMsg + "\n" + callaza_l_sCommittedTransaction;
                                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the save rolls back a transaction that is still open and shows
                // the exception message after a fixed prefix.
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                }

                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Vyskytla sa chyba: " + ex.Message, 1, "", "", "");
            }
        }

        /// <summary>
        /// Reserves a row in the register table for this "VV" record and writes the header values,
        /// inside its own committed transaction. On success callaza_a_sMaxID holds the key that
        /// Zapis2 and Zapis3 later update. On any failure the transaction is rolled back, a message
        /// is shown and the method returns false. The reserve step throws instead of returning
        /// false, so the catch handles it.
        /// </summary>
        private bool CALLAZA_m_Zapis1POPRG(ref string callaza_a_sMaxID, ref string callaza_a_sMaxIDR, decimal callaza_a_dSUM)
        {
            bool callaza_l_bRetVal = false;

            try
            {
                string callaza_l_sSelect = "";
                string callaza_l_sGroup = "";
                bool callaza_l_bTryINSERT = false;

                // The condition text becomes "(VV)" here. Once the key is known, it becomes
                // "(VV)[17]" for key 17; it appears in the error message.
                string callaza_l_sCondition = "(%par1%)%par2%";
                callaza_l_sCondition = callaza_l_sCondition.Replace("%par1%", "VV");
                callaza_l_sCondition = callaza_l_sCondition.Replace("%par2%", "");

                string callaza_l_sErrMsg_Zapis1POPRG_01 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Zapis1POPRG_01");

                // All four counts are passed as zero. CALLAZA_m_AllocateRecords returns the
                // reserved key through callaza_a_sMaxID and an error text through
                // callaza_i_sErrMsg.
                int callaza_l_iAdditionalAllocLength = 0;
                int callaza_l_iWasAllocLength = 0;
                int callaza_l_iWillBeAllocRecords = 0;
                int callaza_l_iOverwrittedDisabledRecords = 0;

                bool callaza_l_bAllocatedRecordOk =  CALLAZA_p_Bussiness.CALLAZA_m_AllocateRecords(callaza_l_iAdditionalAllocLength,
                                                                                callaza_l_iWasAllocLength,
                                                                                callaza_l_iWillBeAllocRecords,
                                                                                callaza_l_iOverwrittedDisabledRecords,
                                                                                callaza_l_sCondition,
                                                                                out callaza_a_sMaxID,
                                                                                out callaza_i_sErrMsg);
                if (callaza_l_bAllocatedRecordOk)
                {
                    // Restricts the updates to this register pair. With key 17 and registers 3 and
                    // 1, the condition placeholder becomes "17 AND U_CALLAZA_OPKL=3 AND
                    // U_CALLAZA_LPKL=1"; the values are inserted as plain text.
                    callaza_l_sGroup = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl +
                                    " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;

                    // The verify query receives the reserved key and both register numbers in its
                    // three placeholders.
                    callaza_l_sSelect = callaza_i_sSelectVerifyPOPRG.Replace("callaza_parameter2", callaza_a_sMaxID);
                    callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                    callaza_l_sSelect = callaza_l_sSelect.Replace("callaza_parameter4", CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);

                    callaza_l_sCondition = callaza_l_sCondition + "[" + callaza_a_sMaxID + "]";
                    callaza_l_sErrMsg_Zapis1POPRG_01 = callaza_l_sErrMsg_Zapis1POPRG_01.Replace("%par1%", callaza_l_sCondition);

                    callaza_l_bTryINSERT = true;
                }
                else
                {
                    // A failed reservation is thrown with its own message and shown by the catch;
                    // no transaction is open at this point.
                    throw new Exception(callaza_i_sErrMsg);
                }
                if (callaza_l_bTryINSERT)
                {
                    // The transaction opens before the verification, so the verification and the
                    // header update commit together. An exception before the commit rolls both
                    // back in the catch.
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();

                    // Verifies the reserved row with the condition and the verify query;
                    // callaza_a_sMaxIDR is returned from it.
                    bool callaza_l_bAllocatedRecordOK = CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_l_sCondition,
                                                                                    "0",
                                                                                    callaza_l_sSelect,
                                                                                    callaza_a_sMaxID,
                                                                                    out callaza_a_sMaxIDR,
                                                                                    out callaza_i_sErrMsg);
                    if (!callaza_l_bAllocatedRecordOK)
                    {
                        throw new Exception(callaza_i_sErrMsg);
                    }
                    else
                    {
                        string callaza_l_sSQL = callaza_i_sSelectUpdate1POPRG.Replace("callaza_parameter(cond)", callaza_a_sMaxID + callaza_l_sGroup);

                        callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_CURR)", CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                        // The same signed amount fills the sum, value, converted and cash columns.
                        // The invariant culture is used, so the decimal separator does not
                        // depend on the machine settings.
                        callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_SUM)", callaza_a_dSUM.ToString(CultureInfo.InvariantCulture));
                        callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_SUMV)", callaza_a_dSUM.ToString(CultureInfo.InvariantCulture));
                        callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_SUMC)", callaza_a_dSUM.ToString(CultureInfo.InvariantCulture));
                        callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_CASH)", callaza_a_dSUM.ToString(CultureInfo.InvariantCulture));
                        // The issuing user, CALLAZA_p_UPGR and CALLAZA_p_VerFM complete the header
                        // values.
                        callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_USER)", CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true, ""));
                        callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_UPGR)", CALLAZA_p_Bussiness.CALLAZA_p_UPGR.ToString());
                        callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_VFM)", CALLAZA_p_AddOn.CALLAZA_p_VerFM);

                        bool callaza_l_bExecSQLCommand = CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sSQL, out callaza_i_sErrMsg);
                        if (!callaza_l_bExecSQLCommand)
                        {
                            // The message names the row condition, such as "(VV)[17]", followed by
                            // the database error on a new line.
                            throw new Exception(callaza_l_sErrMsg_Zapis1POPRG_01 + "\r\n" + callaza_i_sErrMsg);
                        }

                        // Commits the verification and the header; only after this does the method
                        // report success, so the caller continues with a saved row.
                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_Commit);

                        callaza_l_bRetVal = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Rolls back only when the failure came after StartTransaction.
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                }

                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }

            return callaza_l_bRetVal;
        }
        /// <summary>
        /// Writes the fiscal module's answer onto the row reserved by CALLAZA_m_Zapis1POPRG, found
        /// by its key together with both register numbers. It opens no transaction of its own. A
        /// failed command is turned into an exception, shown in a message box and reported as
        /// false.
        /// </summary>
        private bool CALLAZA_m_Zapis2POPRG(string callaza_a_sMaxID, string callaza_a_sPRNT,string callaza_a_sPRGN, decimal callaza_a_dSumDen, decimal callaza_a_dDISP, string callaza_a_sFM_UID, decimal callaza_a_dPlat4, decimal callaza_a_dPlat5, decimal callaza_a_dPlat6)
        {
            bool callaza_l_bRetVal = false;

            try
            {
                string callaza_l_sGroup = "";

                string callaza_l_sCondition = "(%par1%)%par2%";
                callaza_l_sCondition = callaza_l_sCondition.Replace("%par1%", "VV");
                callaza_l_sCondition = callaza_l_sCondition.Replace("%par2%", "");

                string callaza_l_sErrMsg_Zapis2POPRG_01 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Zapis2POPRG_01");

                callaza_l_sGroup = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl +
                                " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;

                // The condition is built only for the error message, for example "(VV)[17]".
                callaza_l_sCondition = callaza_l_sCondition + "[" + callaza_a_sMaxID + "]";
                callaza_l_sErrMsg_Zapis2POPRG_01 = callaza_l_sErrMsg_Zapis2POPRG_01.Replace("%par1%", callaza_l_sCondition);

                string callaza_l_sSQL = callaza_i_sSelectUpdate2POPRG.Replace("callaza_parameter(cond)", callaza_a_sMaxID + callaza_l_sGroup);
                callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_PRNT)", callaza_a_sPRNT);
                callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_PRGN)", callaza_a_sPRGN);
                // Decimals use the invariant culture, so 1234.5 is written as "1234.5" on any
                // machine.
                callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_SDEN)", callaza_a_dSumDen.ToString(CultureInfo.InvariantCulture));
                callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_SKAS)", callaza_a_dDISP.ToString(CultureInfo.InvariantCulture));
                callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_UID)", callaza_a_sFM_UID);
                callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_PLA4)", callaza_a_dPlat4.ToString(CultureInfo.InvariantCulture));
                callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_PLA5)", callaza_a_dPlat5.ToString(CultureInfo.InvariantCulture));
                callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_PLA6)", callaza_a_dPlat6.ToString(CultureInfo.InvariantCulture));

                bool callaza_l_bExecSQLCommand = CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sSQL, out callaza_i_sErrMsg);
                if (!callaza_l_bExecSQLCommand)
                {
                    throw new Exception(callaza_l_sErrMsg_Zapis2POPRG_01 + "\r\n" + callaza_i_sErrMsg);
                }

                callaza_l_bRetVal = true;
            }
            catch (Exception ex)
            {
                // The exception is shown here and not rethrown, so the caller only sees false.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }

            return callaza_l_bRetVal;
        }
        /// <summary>
        /// Stores the posted document's internal id in RCTN and the CALLAZA_p_DPUZ setting in DPD,
        /// so the row records which kind of document was posted. It runs inside the caller's
        /// transaction, and a false result makes the caller roll back the posting.
        /// </summary>
        private bool CALLAZA_m_Zapis3POPRG(string callaza_a_sMaxID, string callaza_a_sIDZauct)
        {
            bool callaza_l_bRetVal = false;

            try
            {
                string callaza_l_sGroup = "";

                string callaza_l_sCondition = "(%par1%)%par2%";
                callaza_l_sCondition = callaza_l_sCondition.Replace("%par1%", "VV");
                callaza_l_sCondition = callaza_l_sCondition.Replace("%par2%", "");

                string callaza_l_sErrMsg_Zapis3POPRG_01 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Zapis3POPRG_01");

                callaza_l_sGroup = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl +
                                " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;

                callaza_l_sCondition = callaza_l_sCondition + "[" + callaza_a_sMaxID + "]";
                callaza_l_sErrMsg_Zapis3POPRG_01 = callaza_l_sErrMsg_Zapis3POPRG_01.Replace("%par1%", callaza_l_sCondition);

                string callaza_l_sSQL = callaza_i_sSelectUpdate3POPRG.Replace("callaza_parameter(cond)", callaza_a_sMaxID + callaza_l_sGroup);
                callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_RCTN)", callaza_a_sIDZauct);
                callaza_l_sSQL = callaza_l_sSQL.Replace("callaza_parameter(U_CALLAZA_DPD)", CALLAZA_p_Bussiness.CALLAZA_p_DPUZ);

                bool callaza_l_bExecSQLCommand = CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sSQL, out callaza_i_sErrMsg);

                if (!callaza_l_bExecSQLCommand)
                {
                    throw new Exception(callaza_l_sErrMsg_Zapis3POPRG_01 + "\r\n" + callaza_i_sErrMsg);
                }

                callaza_l_bRetVal = true;
            }
            catch (Exception ex)
            {
                // The exception is shown here; the false result then makes the caller roll back
                // the posting.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }

            return callaza_l_bRetVal;
        }
        
        /// <summary>
        /// Starts the HESA entry only when the elevated mode is off and CALLAZA_m_GetHESA supplies
        /// the expected value. The label and field are shown and the field gets focus; the check
        /// itself waits for that field's after-validation hook.
        /// </summary>
        private void CALLAZA_m_SetHESA()
        {
            if (!callaza_i_bHESA && CALLAZA_p_Bussiness.CALLAZA_m_GetHESA(out callaza_i_sHESA, true))
            {
                callaza_i_bValidateHESA = true;
                CALLAZA_p_Items["CALLAZA_LHESA"].CALLAZA_p_SboItem.Visible = true;
                CALLAZA_p_Items["CALLAZA_EHESA"].CALLAZA_p_SboItem.Visible = true;
                CALLAZA_p_SboForm.ActiveItem = "CALLAZA_EHESA";
            }
        }

        /// <summary>
        /// Shows the operation label and combo box, resets callaza_i_sOPER to "AF" and writes
        /// message 01 to the add-on log. The combo box value itself is not changed here.
        /// </summary>
        private void CALLAZA_m_PrivilegedSetup()
        {
            CALLAZA_p_Items["CALLAZA_LOPER"].CALLAZA_p_SboItem.Visible = true;
            CALLAZA_p_Items["CALLAZA_COPER"].CALLAZA_p_SboItem.Visible = true;
            callaza_i_sOPER = "AF";

            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PrivilegedSetup_01");
            CALLAZA_p_AddOn.CALLAZA_m_LogMsgWrite("   ", callaza_i_sFormName, callaza_i_sErrMsg);
        }
        #endregion
    }
}

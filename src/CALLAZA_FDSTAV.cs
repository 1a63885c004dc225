/*
 * Shows the register's status, cash and revenue values from the business layer and starts
 * follow-up actions through the shared CALLAZA_FDGET dialog. CALLAZA_m_LoadForm fills the fields
 * from _htParamStav and keeps a DictionaryEntry snapshot in callaza_i_oParam1. Each action button
 * fills callaza_i_htParamGET, sets KEY to its item ID, raises callaza_i_bActivatedGET and opens
 * the dialog with this form as parent. When the form is activated with the selected flag set and
 * the activated flag cleared, a CALLAZA_BTM request prints text built by CALLAZA_m_TlacMincovky. A
 * selection from the other buttons triggers nothing here.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Every override calls the base handler: the activation handler before its own work, the load
    /// and item-press handlers after.
    /// </summary>
    public class CALLAZA_FDSTAV : CALLAZA.Base.Form.CALLAZA_Form
    {
        #region "Variables"

        private CALLAZA_AddOn callaza_i_clsAddOn;

        /// <summary>
        /// Working copy of the status values from the last load. The two zero buttons rebuild it
        /// from the snapshot in callaza_i_oParam1 instead of asking the register again.
        /// </summary>
        private System.Collections.Hashtable _htParamStav = new System.Collections.Hashtable();
        /// <summary>
        /// Snapshot of _htParamStav as DictionaryEntry items, taken at the end of each load that
        /// had a register number. It stays null if no such load has run.
        /// </summary>
        private object[] callaza_i_oParam1;

        private string callaza_i_sFormName = "CALLAZA_FDSTAV";
        private string callaza_i_sErrMsg = string.Empty;
        /// <summary>
        /// Parameter table shared with the CALLAZA_FDGET dialog through CALLAZA_p_ParamGET. Its key
        /// "KEY" holds the item ID of the button that opened the dialog.
        /// </summary>
        private System.Collections.Hashtable callaza_i_htParamGET = new System.Collections.Hashtable();

        /// <summary>
        /// Set when a button opens the dialog. It must be false again before the activation handler
        /// acts on either flag, and this class sets it false only through the public setter.
        /// </summary>
        private bool callaza_i_bActivatedGET = false;
        /// <summary>
        /// Selected and canceled become true only through the write-only properties below. They are
        /// cleared when a button opens the dialog or when the activation handler consumes them.
        /// </summary>
        private bool callaza_i_bSelectedGET = false;
        private bool callaza_i_bCanceledGET = false;

        #endregion "Variables"


        #region "Constructor, Properties"

        public CALLAZA_FDSTAV(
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
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return this.CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }
        /// <summary>
        /// Read and write access lets other code change or replace the table this form later prints
        /// from.
        /// </summary>
        public System.Collections.Hashtable CALLAZA_p_ParamGET
        {
            get { return this.callaza_i_htParamGET; }
            set { this.callaza_i_htParamGET = value; }
        }
        public bool CALLAZA_p_ActivatedGET
        {
            get { return this.callaza_i_bActivatedGET; }
            set { this.callaza_i_bActivatedGET = value; }
        }
        public bool CALLAZA_p_SelectedGET
        {
            set { this.callaza_i_bSelectedGET = value; }
        }
        public bool CALLAZA_p_CanceledGET
        {
            set { this.callaza_i_bCanceledGET = value; }
        }
        #endregion "Constructor, Properties"


        /// <summary>
        /// First load: false selects the full initialisation branch of CALLAZA_m_LoadForm.
        /// </summary>
        protected override void CALLAZA_m_FormLoadEvent()
        {
            this.CALLAZA_m_LoadForm(false);

            base.CALLAZA_m_FormLoadEvent();
        }

        /// <summary>
        /// Runs when focus returns from the child dialog. callaza_i_bActivatedGET must already be
        /// false for either branch to run, so a confirmed count is printed once per confirmation.
        /// </summary>
        protected override void CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            base.CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref pVal, out BubbleEvent);

            try
            {
                // A selection is handled before a cancellation. If both flags are set, only the
                // selected flag is cleared in this pass.
                if (this.callaza_i_bSelectedGET & !this.callaza_i_bActivatedGET)
                {
                    this.callaza_i_bSelectedGET = false;

                    if (this.callaza_i_htParamGET["KEY"].ToString() == "CALLAZA_BTM")
                    {
                        // MINCOVKA is set to "Y" in the same table that CALLAZA_m_TlacMincovky
                        // passes to CALLAZA_m_MincovkaEURPrepare.
                        this.callaza_i_htParamGET["MINCOVKA"] = "Y";
                        this.CALLAZA_m_TlacMincovky();
                    }
                }
                else if (this.callaza_i_bCanceledGET & !this.callaza_i_bActivatedGET)
                {
                    this.callaza_i_bCanceledGET = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// Each button fills callaza_i_htParamGET and opens the shared CALLAZA_FDGET dialog.
        /// Refresh reloads in place without opening it.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                bool callaza_l_bParamEmpty = false;
                System.Collections.DictionaryEntry callaza_l_DictEntry;

                switch (pVal.ItemUID)
                {
                    // Both zero buttons rebuild _htParamStav from the snapshot, so the dialog
                    // starts from the values of the last load. The snapshot exists only after a
                    // load that had a register number.
                    case "CALLAZA_NHOT":
                        //nulove hodnoty
                        this._htParamStav.Clear();
                        for (int i = 0; i < callaza_i_oParam1.Length; i++)
                        {
                            callaza_l_DictEntry = (DictionaryEntry)callaza_i_oParam1.GetValue(i);
                            this._htParamStav.Add(callaza_l_DictEntry.Key, callaza_l_DictEntry.Value);
                        }
                        // After this assignment callaza_i_htParamGET and _htParamStav are the same
                        // object. The KEY written below therefore lands in _htParamStav, and a
                        // later CALLAZA_BTM Clear empties it until the next load fills it again.
                        callaza_i_htParamGET = this._htParamStav;
                        callaza_l_bParamEmpty = true;
                        break;
                    case "CALLAZA_NTRZ":
                        //nulove hodnoty
                        this._htParamStav.Clear();
                        for (int i = 0; i < callaza_i_oParam1.Length; i++)
                        {
                            callaza_l_DictEntry = (DictionaryEntry)callaza_i_oParam1.GetValue(i);
                            this._htParamStav.Add(callaza_l_DictEntry.Key, callaza_l_DictEntry.Value);
                        }
                        callaza_i_htParamGET = this._htParamStav;
                        callaza_l_bParamEmpty = true;
                        break;
                    // Starts a fresh table with KEY and MINCOVKA "N", then lets
                    // CALLAZA_m_MincovkaEURInit add its initial entries.
                    case "CALLAZA_BTM":
                        this.callaza_i_htParamGET.Clear();
                        this.callaza_i_htParamGET.Add("KEY", "");
                        this.callaza_i_htParamGET.Add("MINCOVKA", "N");
                        this.CALLAZA_p_Bussiness.CALLAZA_m_MincovkaEURInit(ref callaza_i_htParamGET);
                        callaza_l_bParamEmpty = true;
                        break;
                    case "CALLAZA_BREF":
                        this.CALLAZA_m_LoadForm(true);
                        callaza_l_bParamEmpty = false;
                        break;
                }

                // Resetting the selected and canceled flags drops any answer left from an earlier
                // dialog before the new one opens.
                if (callaza_l_bParamEmpty)
                {
                    this.callaza_i_htParamGET["KEY"] = pVal.ItemUID;
                    this.callaza_i_bActivatedGET = true;
                    this.callaza_i_bSelectedGET = false;
                    this.callaza_i_bCanceledGET = false;
                    this.CALLAZA_p_AddOn.CALLAZA_m_CreateForm(
                        "CALLAZA_FDGET",
                        this,
                        true);
                }
            }
            catch { }
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// A first load (false) writes the register number, module version, default status text and
        /// zeros, while a refresh (true) skips that and freezes the form instead. Both paths read
        /// the status only when a register number is set, then write the values into the fields and
        /// take the snapshot.
        /// </summary>
        private void CALLAZA_m_LoadForm(bool callaza_a_bRefresh)
        {
            try
            {
                if (!callaza_a_bRefresh)
                {
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ECISPK", this.CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EVFM", this.CALLAZA_p_AddOn.CALLAZA_p_VerFM);
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESTAV", CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_LoadForm_01"));
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EHOT", "0");
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EHOTF", "0");
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ETRZ", "0");
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ETRZF", "0");
                }
                else
                {
                    this.CALLAZA_p_SboForm.Freeze(true);
                }

                // Without a register number nothing is read, and the snapshot keeps its earlier
                // value or stays null.
                if (this.CALLAZA_p_AddOn.CALLAZA_p_FCisPokl != "")
                {
                    this.CALLAZA_p_Bussiness.m_StavInfo(ref this._htParamStav);

                    // Status "Y" selects text 02. Any other value shows the default text 01, the
                    // same text as on first load.
                    if (this._htParamStav["status"].ToString() == "Y")
                    {
                        this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_LoadForm_02");
                    }
                    else
                    {
                        this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_LoadForm_01");
                    }
                    this.CALLAZA_p_Items["CALLAZA_ESTAV"].CALLAZA_p_ValueConverted = this.callaza_i_sErrMsg;
                    this.callaza_i_sErrMsg = "";

                    // SHOT1 and TRZBA1 are written through the item wrapper's converted value.
                    // SHOT2 and TRZBA2 are written through CALLAZA_m_SetItemValue after
                    // CALLAZA_m_ConvertNumberSqlToSap, so the two pairs take different formatting
                    // paths.
                    decimal callaza_l_dHot1 = this.CALLAZA_m_ParseDecimal(this._htParamStav["SHOT1"].ToString());
                    this.CALLAZA_p_Items["CALLAZA_EHOT"].CALLAZA_p_ValueConverted = callaza_l_dHot1.ToString();


                    decimal callaza_l_dTrzba1 = this.CALLAZA_m_ParseDecimal(this._htParamStav["TRZBA1"].ToString());
                    this.CALLAZA_p_Items["CALLAZA_ETRZ"].CALLAZA_p_ValueConverted = callaza_l_dTrzba1.ToString();

                    decimal callaza_l_dHot2 = this.CALLAZA_m_ParseDecimal(this._htParamStav["SHOT2"].ToString());
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EHOTF", this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_l_dHot2.ToString()));

                    decimal callaza_l_dTrzba2 = this.CALLAZA_m_ParseDecimal(this._htParamStav["TRZBA2"].ToString());
                    this.CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ETRZF", this.CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_l_dTrzba2.ToString()));


                    // Hashtable.CopyTo fills the array with DictionaryEntry values, which the zero
                    // buttons cast back. The array is sized to the current count, so it holds
                    // every key.
                    this.callaza_i_oParam1 = new object[this._htParamStav.Count];
                    this._htParamStav.CopyTo(this.callaza_i_oParam1, 0);
                }

                this.CALLAZA_m_ModeOk();

                // Every Freeze(true) from the refresh branch is matched here or in the catch
                // block, so an exception does not leave the form frozen.
                if (callaza_a_bRefresh)
                {
                    this.CALLAZA_p_SboForm.Freeze(false);
                    this.CALLAZA_p_SboForm.Update();
                }
            }
            catch (System.Exception ex)
            {
                if (callaza_a_bRefresh)
                {
                    this.CALLAZA_p_SboForm.Freeze(false);
                }
                throw ex;
            }
        }

        /// <summary>
        /// Builds the print lines in this order: a title with a leading space, the "%%%UC;" line,
        /// the lines CALLAZA_m_MincovkaEURPrepare adds from callaza_i_htParamGET, an empty line and
        /// an issuer line. It sends them under the document name "KM_" plus the register number.
        /// Exceptions are rethrown to the activation handler, whose empty catch ends them.
        /// </summary>
        private void CALLAZA_m_TlacMincovky()
        {
            try
            {
                //Temp Vars
                ArrayList callaza_l_arTlac = new ArrayList();


                callaza_l_arTlac.Add(" " + CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_TlacMincovky_01"));

                callaza_l_arTlac.Add("%%%UC;");

                this.CALLAZA_p_Bussiness.CALLAZA_m_MincovkaEURPrepare(ref this.callaza_i_htParamGET, ref callaza_l_arTlac);

                callaza_l_arTlac.Add("");
                this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(this.callaza_i_sFormName, "CALLAZA_m_TlacMincovky_02");
                // The issuer text from CALLAZA_m_VratVystavitela is appended after the localized
                // label with one space between them.
                this.callaza_i_sErrMsg = this.callaza_i_sErrMsg + " " + this.CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true, "");
                callaza_l_arTlac.Add(" " + this.callaza_i_sErrMsg);

                if (this.CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacText("KM_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_arTlac);
                    }
                    else
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacText_TS("KM_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_arTlac, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                }
                else
                {
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacText("KM_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_arTlac);
                    }
                    else
                    {
                        this.CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacText_TS("KM_" + this.CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_arTlac, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

    }
}

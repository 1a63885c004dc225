/*
 * Collects filter criteria for a list of receipts and opens the list form CALLAZA_FZPRG with them.
 * Choosing a register in CALLAZA_COPKL reloads the second combo, CALLAZA_CLPKL, from a select that
 * is filtered by that register, and selects its first value. Pressing item "3" is blocked until a
 * register is chosen. Once the press goes through, the form's controls are turned into a Hashtable
 * of raw values, SQL condition fragments and a title suffix. CALLAZA_FZPRG receives this form as
 * its parent and reads that table through CALLAZA_p_ParamFZPRG.
 */
using System;
using System.Collections;

using CALLAZA.Base.AddOn;
using CALLAZA.Base.Form;
using SAPbouiCOM;
using SAPbobsCOM;

namespace CALLAZA.REGPOKLADNA
{
	public class CALLAZA_FVPRG: CALLAZA.Base.Form.CALLAZA_Form
	{
        private CALLAZA_AddOn callaza_i_clsAddOn;
        /// <summary>
        /// Cached in CALLAZA_m_LoadForm and null before it runs; the register combo handler refills
        /// it through this reference.
        /// </summary>
        private ComboBox callaza_i_sboComboBoxLPKL;
        
        /// <summary>
        /// Assigned only in the constructor, and only when the parent is a CALLAZA_SAPMENU.
        /// </summary>
        private CALLAZA_SAPMENU _clsSAPMENU;
        private string callaza_i_sFormName = "CALLAZA_FVPRG";
        private string callaza_i_sErrMsg = string.Empty;
        private string _sFVPRG_Storno = "N";
        /// <summary>
        /// Chosen register code; an empty string means none is chosen, and then the press of item
        /// "3" is refused.
        /// </summary>
        private string callaza_i_sFCisPokl = "";
        /// <summary>
        /// Value of the second combo; only a value that parses as a long becomes a filter.
        /// </summary>
        private string callaza_i_sLCisPokl = "";
        /// <summary>
        /// Rebuilt on every press of item "3" by CALLAZA_m_SetGlobalVarsFVPRG.
        /// </summary>
        private Hashtable _htParamFZPRG = new Hashtable();
        private string callaza_i_sSelectVV_LPKL = "";
		
		public CALLAZA_FVPRG( CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, Object callaza_a_ParentObject)
			: base( callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
		{
            callaza_i_clsAddOn = callaza_a_clsAddOn;
            // The storno mode is taken from the parent only when this form is opened from
            // CALLAZA_SAPMENU; otherwise it stays "N".
            if (CALLAZA_p_ParentObject != null && CALLAZA_p_ParentObject.GetType().FullName == "CALLAZA.REGPOKLADNA.CALLAZA_SAPMENU")
            {
                _clsSAPMENU = (CALLAZA_SAPMENU)CALLAZA_p_ParentObject;
                _sFVPRG_Storno = _clsSAPMENU.CALLAZA_p_KodCiselnika; 
            }
            // Select number 91 is the source for the second combo, and it contains the placeholder
            // "callaza_parameter" that is filled with the chosen register.
            callaza_i_sSelectVV_LPKL = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 91);
        }
        
        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }

        /// <summary>
        /// Returns the same Hashtable instance every time, so a reader holding it sees each later
        /// rebuild.
        /// </summary>
        public Hashtable CALLAZA_p_ParamFZPRG
        {
            get { return _htParamFZPRG; }
        }

		protected override void CALLAZA_m_FormLoadEvent()
        {
            // The controls are filled before the base load handler runs.
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }

		protected override void CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                switch (pVal.ItemUID)
                { 
                    // A register change reloads the second combo with only the values of that
                    // register, then selects its first entry.
                    case "CALLAZA_COPKL":
                         callaza_i_sFCisPokl = CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted;
                    
                         // Single quotes are doubled before the value goes into the SQL text, so
                         // A'1 becomes A''1.
                         string selectVV_LPKLMOD = callaza_i_sSelectVV_LPKL.Replace("callaza_parameter", (callaza_i_sFCisPokl ?? "").Replace("'", "''"));
                         CALLAZA_m_SetItemValidValuesDB(callaza_i_sboComboBoxLPKL, selectVV_LPKLMOD, true);

                         // If the select returns no rows, Item(0) throws; the catch below shows
                         // the message and leaves the combo empty.
                         CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_CLPKL", callaza_i_sboComboBoxLPKL.ValidValues.Item(0).Value);
                        break;
                    case "CALLAZA_CLPKL":
                        callaza_i_sLCisPokl = CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted;
                        break;
                }
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
            // The base handler still runs after a caught error, and it sets BubbleEvent.
            base.CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            BubbleEvent = true;
            // Without a register the press is cancelled and focus moves to the register combo, so
            // the list form never opens with no register.
            if (pVal.ItemUID == "3" && callaza_i_sFCisPokl == "")
            {
                BubbleEvent = false;
                CALLAZA_p_Items["CALLAZA_COPKL"].CALLAZA_p_SboItem.Click(BoCellClickType.ct_Regular);
            }
            if (BubbleEvent)
            {
                // Runs only when the press was not cancelled; a cancelled press keeps BubbleEvent
                // false and skips the base handler.
                base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
            }
        }

		protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            if (pVal.ItemUID == "3")
            {
                // The parameters must be filled before the list form is created, because it
                // receives this form as its parent and reads CALLAZA_p_ParamFZPRG from it.
                CALLAZA_m_SetGlobalVarsFVPRG();
                CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FZPRG", this);
            }
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        private void CALLAZA_m_LoadForm()
        {
            try
            {
                // The add-on's current register becomes the default, so item "3" works at once
                // when the add-on already has one.
                callaza_i_sFCisPokl = CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
                callaza_i_sboComboBoxLPKL = (ComboBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_CLPKL").Specific;

                // Both the from date and the to date start at today, which limits the list to a
                // single day.
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDATOD", CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSAP());
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDATDO", CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSAP());

                if (callaza_i_sFCisPokl != "")
                {
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_COPKL", callaza_i_sFCisPokl);
                }
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
        }

        /// <summary>
        /// Every key is first added with an empty value, so the list form always finds all twelve
        /// keys, even when no filter applies. Clear is required because Add throws on a key that
        /// already exists.
        /// </summary>
        private void CALLAZA_m_SetGlobalVarsFVPRG()
        {
            EditText oEdit=null;
            _htParamFZPRG.Clear();
            _htParamFZPRG.Add("FVPRG_Storno", _sFVPRG_Storno);
            _htParamFZPRG.Add("FVPRG_TitleForm", "");
            _htParamFZPRG.Add("FVPRG_ECISBL", "");
            _htParamFZPRG.Add("FVPRG_EDATOD", "");
            _htParamFZPRG.Add("FVPRG_EDATDO", "");
            _htParamFZPRG.Add("FVPRG_CCISPK", "");
            _htParamFZPRG.Add("FVPRG_LPKL", "");
            _htParamFZPRG.Add("FVPRG_HCANC", "");
            _htParamFZPRG.Add("FVPRG_OPRN", "");
            _htParamFZPRG.Add("FVPRG_OPRNN", "");
            _htParamFZPRG.Add("FVPRG_OFMN", "");
            _htParamFZPRG.Add("FVPRG_OSAPN", "");
                       
            try
            {
                oEdit = (EditText)CALLAZA_p_SboForm.Items.Item("CALLAZA_ECISBL").Specific;
                long receiptNumber;
                // Same rule for the receipt number: text that does not parse as a long, such as
                // "12a" or a value beyond the long range, drops the filter instead of raising an
                // error, and " 42 " becomes " AND U_CALLAZA_PRGN=42".
                if (oEdit.String != "" && long.TryParse(oEdit.String.Trim(), out receiptNumber))
                {
                    _htParamFZPRG["FVPRG_ECISBL"] = " AND U_CALLAZA_PRGN=" + receiptNumber.ToString();
                }

                oEdit = (EditText)CALLAZA_p_SboForm.Items.Item("CALLAZA_EDATOD").Specific;
                // The dates are passed as raw text, not as SQL fragments, so the list form must
                // build their conditions itself.
                _htParamFZPRG["FVPRG_EDATOD"] = oEdit.String;

                oEdit = (EditText)CALLAZA_p_SboForm.Items.Item("CALLAZA_EDATDO").Specific;
                _htParamFZPRG["FVPRG_EDATDO"] = oEdit.String;

                if (callaza_i_sFCisPokl != "")
                {
                    // The register is passed as a raw value, unlike the fragments built for the
                    // other filters.
                    _htParamFZPRG["FVPRG_CCISPK"] = callaza_i_sFCisPokl;
                }

                long lPokl;
                // A second-combo value of "7" gives " AND U_CALLAZA_LPKL=7"; a value that does not
                // parse leaves "".
                if (callaza_i_sLCisPokl != "" && long.TryParse(callaza_i_sLCisPokl.Trim(), out lPokl))
                {
                    _htParamFZPRG["FVPRG_LPKL"] = " AND U_CALLAZA_LPKL=" + lPokl.ToString();
                }

                // An unchecked box leaves the key empty, so cancelled receipts are not filtered
                // out; the box only narrows the list.
                if (((CheckBox)CALLAZA_p_SboForm.Items.Item("CALLAZA_HCANC").Specific).Checked)
                {
                    _htParamFZPRG["FVPRG_HCANC"] = " AND U_CALLAZA_CANC='Y'";
                }

                // CALLAZA_OALL sets only a title and adds no condition. Each later option sets its
                // own key and overwrites the title, so if several report Selected, the last one
                // checked here decides the title.
                if (((OptionBtn)CALLAZA_p_SboForm.Items.Item("CALLAZA_OALL").Specific).Selected)
                {
                    _htParamFZPRG["FVPRG_TitleForm"] =  " - všetky";
                }     
                if (((OptionBtn)CALLAZA_p_SboForm.Items.Item("CALLAZA_OPRN").Specific).Selected)
                { 
                    _htParamFZPRG["FVPRG_OPRN"] = " AND (U_CALLAZA_ZAUC='Y' OR U_CALLAZA_ZAUC='U') AND (U_CALLAZA_PRNT='Y' OR U_CALLAZA_PRNT='U')";
                    _htParamFZPRG["FVPRG_TitleForm"] = " - vybavené";
                }
                if (((OptionBtn)CALLAZA_p_SboForm.Items.Item("CALLAZA_OPRNN").Specific).Selected)
                {
                    _htParamFZPRG["FVPRG_OPRNN"] = " AND (U_CALLAZA_ZAUC='N' OR U_CALLAZA_PRNT='N')";
                    _htParamFZPRG["FVPRG_TitleForm"] = " - nevybavené";
                }
                if (((OptionBtn)CALLAZA_p_SboForm.Items.Item("CALLAZA_OFMN").Specific).Selected)
                {
                    _htParamFZPRG["FVPRG_OFMN"] = " AND U_CALLAZA_PRNT='N'";
                    _htParamFZPRG["FVPRG_TitleForm"] = " - nevybavené: nevytlačené z FM";
                }
                if (((OptionBtn)CALLAZA_p_SboForm.Items.Item("CALLAZA_OSAPN").Specific).Selected)
                {
                    _htParamFZPRG["FVPRG_OSAPN"] = " AND U_CALLAZA_ZAUC='N'";
                    _htParamFZPRG["FVPRG_TitleForm"] = " - nevybavené: nezaúčtované v SAP";
                }
            }
            catch (Exception ex)
            {
                // The exception leaves this method and reaches the item-press handler, which has
                // no catch around this call, so CALLAZA_FZPRG is not created.
                throw ex;
            }  
        }
	}
}

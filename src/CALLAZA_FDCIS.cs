/*
 * Edits one entry of an add-on code list in a dialog opened from a CALLAZA_FZCIS form, whose flags
 * and values drive it. At load, the opener's PressedADD or PressedMODIFY flag decides whether the
 * form starts in add mode or loads the entry named by its IDCiselnik through SQL query 2 in update
 * mode. For the list code KDPH, loading also shows pane 1 and fills two tax group combos from
 * queries 91 and 92. Pressing item 1 writes the entry to the user table built from the add-on
 * prefix and the list code, refreshes the opener and sets it to OK mode. It then resets the
 * opener's flag and ID and closes the form. Validate and combo events flag changed items, because
 * inserts pass CALLAZA_p_ItemsChanged while updates pass all items.
 */
using System;
using SAPbouiCOM;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Trieda spracovania fazy Uzly pre prevzaté číselníky naviazané na kód podniku
    /// </summary>
    /// <remarks></remarks>
    public class CALLAZA_FDCIS : CALLAZA.Base.Form.CALLAZA_Form
    {
        #region 'INTERNAL VARIABLES'

        CALLAZA_AddOn callaza_i_clsAddOn;
        bool callaza_i_bPressedKDP;
        bool callaza_i_bPressedKOP;
        /// <summary>
        /// The opener; its KodCiselnika, IDCiselnik and Pressed flags are read throughout, and the
        /// flags and ID are written back after a successful save.
        /// </summary>
        CALLAZA_FZCIS callaza_i_clsFZCIS;

        string callaza_i_sFormName = "CALLAZA_FDCIS";
        string callaza_i_sErrMsg = string.Empty;

        /// <summary>
        /// Built at load as "CALLAZA_" + add-on prefix + list code and used by both insert and
        /// update; with prefix RP and code KDPH it is CALLAZA_RPKDPH.
        /// </summary>
        string callaza_i_sUserTableName = "";

        /// <summary>
        /// SQL texts read in the constructor from the form's SQL source; they are filled only for
        /// the KDPH list code.
        /// </summary>
        string callaza_i_sSelectPocet = "";
        string callaza_i_sSelectPolozky = "";
        string callaza_i_sSelectVV_OVTG_O = "";
        string callaza_i_sSelectVV_OVTG_I = "";

        #endregion

        #region 'CONSTRUCTOR'

        /// <summary>
        /// Konstruktor objektu formuláru 
        /// </summary>
        /// <param name="callaza_a_clsAddOn">Objekt AddOnfilter</param>
        /// <param name="callaza_a_sFormName">reťazec - meno formulára</param>
        /// <param name="callaza_a_ParentObject">objekt Parent Formulára</param>
        /// <remarks></remarks>
        public CALLAZA_FDCIS(CALLAZA_AddOn callaza_a_clsAddOn
        , string callaza_a_sFormName
        , object callaza_a_ParentObject) : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            // Order matters: the selects read the list code from the parent object, so the parent
            // has to be resolved first.
            CALLAZA_m_SettingParentObjects();
            CALLAZA_m_SettingFormSelects();
        }

        /// <summary>
        /// Zistiť a nastaviť objekt formulárU, ktorý je procedúru spustil
        /// </summary>
        /// <remarks></remarks>
        private void CALLAZA_m_SettingParentObjects()
        {
            // Only a CALLAZA_FZCIS opener is kept; with any other opener the parent stays null and
            // loading the form throws.
            if (CALLAZA_p_ParentObject != null)
            {
                if (CALLAZA_p_ParentObject.GetType().FullName == "CALLAZA.REGPOKLADNA.CALLAZA_FZCIS")
                {
                    callaza_i_clsFZCIS = (CALLAZA_FZCIS)CALLAZA_p_ParentObject;
                }
            }
        }

        /// <summary>
        /// Nastaví SQL formulára na základe kódu číselnika
        /// </summary>
        private void CALLAZA_m_SettingFormSelects()
        {

            if (callaza_i_clsFZCIS != null)
            {
                // Query 2 later loads the entry in update mode, while queries 91 and 92 feed the
                // two tax group combos.
                if (CALLAZA_p_ParentFormFZCIS.CALLAZA_p_KodCiselnika == "KDPH")
                {
                    callaza_i_sSelectPocet = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
                    callaza_i_sSelectPolozky = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 2);
                    callaza_i_sSelectVV_OVTG_O = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 91);
                    callaza_i_sSelectVV_OVTG_I = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 92);
                }
            }
        }

        #endregion

        #region 'PROPERTIES'

        /// <summary>
        /// objekt AddOn
        /// </summary>
        /// <value></value>
        /// <returns>objekt AddOn</returns>
        /// <remarks></remarks>
        public CALLAZA_AddOn CALLAZA_p_AddOn { get { return callaza_i_clsAddOn; } }

        /// <summary>
        /// objekt Bussiness
        /// </summary>
        /// <value></value>
        /// <returns>objekt Bussiness</returns>
        /// <remarks></remarks>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness { get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; } }

        /// <summary>
        /// objekt formulára Parent - fáza Uzly
        /// </summary>
        /// <value></value>
        /// <returns>objekt FZPCIS</returns>
        /// <remarks></remarks>
        public CALLAZA_FZCIS CALLAZA_p_ParentFormFZCIS { get { return callaza_i_clsFZCIS; } }

        /// <summary>
        /// Stlacene DPH
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public bool CALLAZA_p_PressedKDP { get { return callaza_i_bPressedKDP; } set { callaza_i_bPressedKDP = value; } }

        /// <summary>
        /// Pressed flag for the input tax group combo, paired with CALLAZA_p_PressedKDP.
        /// </summary>
        public bool CALLAZA_p_PressedKOP { get { return callaza_i_bPressedKOP; } set { callaza_i_bPressedKOP = value; } }

        #endregion

        #region 'EVENT HANDLERS'

        protected override void CALLAZA_m_FormLoadEvent()
        {
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }

        protected override void CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {

            // zapísanie informácie o zmene do kolekcie - Add mode
            if (pVal.ItemUID.IndexOf("CALLAZA_M", 0) < 0)
            {
                // Every item whose UID does not contain "CALLAZA_M" is flagged as changed, so a
                // later insert includes it.
                CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
            }

            if (pVal.ItemUID == "CALLAZA_CKDP" || pVal.ItemUID == "CALLAZA_CKOP")
            {
                // The combo's selected value is looked up in its valid values to get both value
                // and description; the value goes to CALLAZA_EKDP or CALLAZA_EKOP and the
                // description to the matching item ending in N.
                var lc_objIno = CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_SboComboBox.ValidValues.Item(CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueConverted);
                if (pVal.ItemUID == "CALLAZA_CKDP")
                {
                    CALLAZA_p_Items["CALLAZA_EKDP"].CALLAZA_p_ValueConverted = lc_objIno.Value;
                    CALLAZA_p_Items["CALLAZA_EKDPN"].CALLAZA_p_ValueConverted = lc_objIno.Description;

                }
                else
                {
                    CALLAZA_p_Items["CALLAZA_EKOP"].CALLAZA_p_ValueConverted = lc_objIno.Value;
                    CALLAZA_p_Items["CALLAZA_EKOPN"].CALLAZA_p_ValueConverted = lc_objIno.Description;

                }
            }


            base.CALLAZA_m_COMBO_SELECT_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        protected override void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // zapísanie informácie o zmene do kolekcie - Add mode
            if (pVal.ItemUID.IndexOf("CALLAZA_M", 0) < 0)
            {
                CALLAZA_p_Items[pVal.ItemUID].CALLAZA_p_ValueChanged = true;
            }

            base.CALLAZA_m_VALIDATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // Item 1 is the form's standard confirm button, handled before its action so the save
            // can close the form itself. A save is tried only when the opener's flag matches the
            // form mode, such as PressedADD with add mode; any other pairing just lets the base
            // handler run.
            if (pVal.ItemUID == "1")
            {
                if (CALLAZA_p_ParentFormFZCIS.CALLAZA_p_PressedADD && pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    CALLAZA_m_ADDCiselnik();
                }
                else if (CALLAZA_p_ParentFormFZCIS.CALLAZA_p_PressedMODIFY && pVal.FormMode == (int)SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                {
                    CALLAZA_m_MODIFYCiselnik();

                }
            }

            base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }


        #endregion

        #region 'METHODS'

        /// <summary>
        /// Nahrať formulár
        /// </summary>
        /// <remarks></remarks>
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                // nastaviť Tool Bar
                CALLAZA_m_SwitchToolBarIcons(false, false, false, false, false, false);
                // For KDPH the form shows pane 1 and fills both combos before any record values
                // are loaded into the items.
                if (CALLAZA_p_ParentFormFZCIS.CALLAZA_p_KodCiselnika == "KDPH")
                {
                    CALLAZA_p_SboForm.PaneLevel = 1;
                    CALLAZA_m_SetVV_OVTG("CALLAZA_CKDP");
                    CALLAZA_m_SetVV_OVTG("CALLAZA_CKOP");
                }

                // používateľská tabuľka číselníka podľa id formulára Parent FZCIS
                callaza_i_sUserTableName = "CALLAZA_" + CALLAZA_p_AddOn.CALLAZA_p_AddOnPrefix + CALLAZA_p_ParentFormFZCIS.CALLAZA_p_KodCiselnika;

                // MODIFY is checked before ADD, so when both flags are set the form opens in
                // update mode; with neither set, the form loads with no mode change.
                if (CALLAZA_p_ParentFormFZCIS.CALLAZA_p_PressedMODIFY)
                {
                    // The opener's entry ID replaces the placeholder in query 2, and the resulting
                    // record fills the form's items.
                    string ls_query = callaza_i_sSelectPolozky.Replace("callaza_parameter", CALLAZA_p_ParentFormFZCIS.CALLAZA_p_IDCiselnik);
                    CALLAZA_p_FormDataSupply.CALLAZA_m_SetItemsValuesFromRecord(ls_query);
                    CALLAZA_m_ModeUpdate();
                }
                else if (CALLAZA_p_ParentFormFZCIS.CALLAZA_p_PressedADD)
                {
                    CALLAZA_m_ModeAdd();
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        private void CALLAZA_m_ADDCiselnik()
        {

            string lc_sResult = "";
            // A failed mandatory check shows the returned text and leaves the form open without
            // writing.
            if (CALLAZA_p_FormDataProcess.CALLAZA_m_TestMandatoryItems(out lc_sResult))
            {
                try
                {
                    CALLAZA.Base.Record.CALLAZA_RecordResult lc_clsRecordResult;
                    string lc_sIDCiselnik = "";
                    // The insert passes only CALLAZA_p_ItemsChanged and no additive values; the
                    // new key comes back through lc_sIDCiselnik.
                    lc_clsRecordResult = CALLAZA_p_FormDataProcess.CALLAZA_m_RecordInsert(callaza_i_sUserTableName, out lc_sIDCiselnik, CALLAZA_p_ItemsChanged, (CALLAZA.Base.Form.CALLAZA_AdditiveValues)null);

                    if (lc_clsRecordResult.CALLAZA_p_IsError)
                    {
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName
                          , lc_clsRecordResult.CALLAZA_p_ErrorDescription
                          , 1, "", "", "");
                        // On error the opener's flag and ID stay set, so pressing item 1 again
                        // retries the insert.
                        return;
                    }
                    else
                    {
                        //nová hodnota do "code" pre dany číselník
                        CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value = lc_sIDCiselnik;

                        // s cieľom aby sa refreshla matika
                        CALLAZA_p_ParentFormFZCIS.CALLAZA_m_Refresh();
                        // v parent formulári nastaviť režim OK
                        CALLAZA_p_ParentFormFZCIS.CALLAZA_m_ModeOk();
                    }
                    // nastaviť premennú na pôvodnú hodnotu
                    CALLAZA_p_ParentFormFZCIS.CALLAZA_p_PressedADD = false;
                    // The opener's flag and ID are reset only after a successful insert, because
                    // the error branch has already returned.
                    CALLAZA_p_ParentFormFZCIS.CALLAZA_p_IDCiselnik = "";
                    CALLAZA_p_SboForm.Close();


                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, lc_sResult
                , 1, "", "", "");
            }
        }
        private void CALLAZA_m_MODIFYCiselnik()
        {

            string lc_sResult = "";
            // The key is taken from the opener before the mandatory check, so the update targets
            // the entry that was loaded.
            CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value = CALLAZA_p_ParentFormFZCIS.CALLAZA_p_IDCiselnik;

            if (CALLAZA_p_FormDataProcess.CALLAZA_m_TestMandatoryItems(out lc_sResult))
            {
                try
                {
                    // Clearing first stops additive values from an earlier failed attempt from
                    // being sent twice on a retry.
                    CALLAZA_p_AdditiveValues.Clear();
                    // Passes the list code as table "CALLAZA_" + code and field "U_CALLAZA_" +
                    // code with the record key.
                    CALLAZA_p_AdditiveValues.CALLAZA_m_Add(
                      "CALLAZA_" + CALLAZA_p_ParentFormFZCIS.CALLAZA_p_KodCiselnika
                      , callaza_i_sUserTableName
                      , "U_CALLAZA_" + CALLAZA_p_ParentFormFZCIS.CALLAZA_p_KodCiselnika
                      , CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value);

                    CALLAZA.Base.Record.CALLAZA_RecordResult lc_clsRecordResult;

                    // Unlike the insert, the update passes every item in CALLAZA_p_Items plus the
                    // additive value, keyed by the primary key item.
                    lc_clsRecordResult =
                        CALLAZA_p_FormDataProcess.CALLAZA_m_RecordUpdate(callaza_i_sUserTableName
                                                                 , CALLAZA_p_PrimaryKeyItem.CALLAZA_p_Value
                                                                 , CALLAZA_p_Items
                                                                 , CALLAZA_p_AdditiveValues);

                    if (lc_clsRecordResult.CALLAZA_p_IsError)
                    {
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName
                          , lc_clsRecordResult.CALLAZA_p_ErrorDescription
                          , 1, "", "", "");
                        // On error the flags stay set, so the user can correct values and press
                        // item 1 again.
                        return;
                    }
                    else
                    {
                        // s cieľom aby sa refreshla matika
                        CALLAZA_p_ParentFormFZCIS.CALLAZA_m_Refresh();
                        // v parent formulári nastaviť režim OK
                        CALLAZA_p_ParentFormFZCIS.CALLAZA_m_ModeOk();

                    }
                    // nastaviť premennú na pôvodnú hodnotu
                    CALLAZA_p_ParentFormFZCIS.CALLAZA_p_PressedMODIFY = false;
                    CALLAZA_p_ParentFormFZCIS.CALLAZA_p_IDCiselnik = "";
                    CALLAZA_p_SboForm.Close();


                }
                catch (System.Exception ex)
                {
                    throw ex;

                }
            }
            else
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, lc_sResult
                  , 1, "", "", "");
            }

        }

        private void CALLAZA_m_SetVV_OVTG(string callaza_a_sItemUID)
        {
            try
            {
                string lc_sSelect;
                if (callaza_a_sItemUID == "CALLAZA_CKDP")
                {
                    // The output combo uses tax category "O" and field U_CALLAZA_KDP; the input
                    // combo uses "I" and U_CALLAZA_KOP.
                    lc_sSelect = callaza_i_sSelectVV_OVTG_O.Replace("callaza_parameter1", "O");
                    lc_sSelect = lc_sSelect.Replace("callaza_parameter2", "U_CALLAZA_KDP");

                }
                else
                {
                    lc_sSelect = callaza_i_sSelectVV_OVTG_I.Replace("callaza_parameter1", "I");
                    lc_sSelect = lc_sSelect.Replace("callaza_parameter2", "U_CALLAZA_KOP");

                }
                // Fills the given combo's valid values from the finished query; errors are shown
                // as a message and loading continues.
                CALLAZA_m_SetItemValidValuesDB((SAPbouiCOM.ComboBox)CALLAZA_p_SboForm.Items.Item(callaza_a_sItemUID).Specific, lc_sSelect, true);

            }
            catch (System.Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }

        }

        private void CALLAZA_m_HandleOVTG(string callaza_a_sItemUID)
        {
        }
        #endregion

    }
}

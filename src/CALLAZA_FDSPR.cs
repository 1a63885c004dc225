/*
 * Runs one form that either opens a cash register shift (an opening cash amount) or closes it (a
 * counted closing amount checked against the expected cash). On load it reads the fiscal module
 * serial number, looks up the register number with it, and uses the global flag
 * CALLAZA_GlobalVars.callaza_FDSPR_bPrevzatie to pick the opening or closing layout. In opening
 * mode, button "3" inserts a new row into [@CALLAZA_POHOT] and can print a receipt. In closing
 * mode, button "5" computes the expected cash, and button "4" writes the closing values into the
 * row whose ID is shown in CALLAZA_EOHOT and can print a receipt. The coin-count form
 * CALLAZA_FDGET is opened with this form as parent; the hashtable ParamGET and the three GET flags
 * carry its result back, and the FORM_ACTIVATE handler applies it.
 */
using System;
using System.Collections;
using SAPbouiCOM;
using CALLAZA.Base;
using CALLAZA.Base.Form;
using CALLAZA.Base.AddOn;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Prevzatie pokladnice a odovzdanie pokladnice.
    /// </summary>
    public class CALLAZA_FDSPR : CALLAZA_Form
    {
        /// <summary>
        /// Set once in the constructor; every business, menu, message and fiscal module call goes
        /// through it.
        /// </summary>
        private CALLAZA_AddOn callaza_i_clsAddOn;

        /// <summary>
        /// Stays 0 unless changed elsewhere; UpdateHotovost writes it as U_CALLAZA_ODUZ=(value+1).
        /// </summary>
        private int callaza_i_iIDDU = 0; //MaxID pokladnice
        /// <summary>
        /// Filled by NaplnItem from the cash-sum query and written to U_CALLAZA_SPU when the
        /// register is closed.
        /// </summary>
        private decimal callaza_i_dSPU = Decimal.Zero; //Suma v pokladnici
        private decimal callaza_i_dEHV = Decimal.Zero; //Eurova hodnota voucherov
        /// <summary>
        /// Computed in NaplnItem as opening amount plus the cash sum, e.g. EVST 100.00 and sum
        /// 250.50 give 350.50; shown in CALLAZA_EPVYS and saved as U_CALLAZA_PVYS.
        /// </summary>
        private decimal callaza_i_dEPVYS = Decimal.Zero; //Predpokladana hotovost

        private string callaza_i_sFormName = "CALLAZA_FDSPR";
        private string callaza_i_sErrMsg = String.Empty;
        /// <summary>
        /// Starts true, so closing the form does not warn until button "5" clears it;
        /// UpdateHotovost sets it back to true before closing the form.
        /// </summary>
        private bool callaza_i_bOdovzdanaP = true; //Ci je pokladnica korektne odovzdana

        /// <summary>
        /// Found in FormLoadEvent from the serial number and put unescaped into the max-ID query,
        /// the cash-sum query and the INSERT.
        /// </summary>
        private string callaza_i_sFCisPokl = ""; //Cislo pokladnice

        /// <summary>
        /// Set to true when CALLAZA_FDGET is opened. While it stays true, the ACTIVATE handler
        /// ignores the Selected and Canceled flags.
        /// </summary>
        private bool callaza_i_bActivatedGET = false;
        private bool callaza_i_bSelectedGET = false;
        private bool callaza_i_bCanceledGET = false;
        /// <summary>
        /// Shared with the coin-count form. "KEY" holds the button UID that opened it, "MINCOVKA"
        /// is "Y" once a count was applied, and "CALLAZA_EP420S" holds the counted total that is
        /// read back.
        /// </summary>
        private Hashtable callaza_i_htParamGET = new Hashtable();

        /// <summary>
        /// SQL templates from the XML source. Their placeholders are filled with string Replace, so
        /// the values are pasted into the text and not passed as parameters.
        /// </summary>
        private string callaza_i_sSelectPokl = "";
        private string callaza_i_sSelectMaxID = "";
        private string callaza_i_sSelectPol = "";
        /// <summary>
        /// This template uses the numbered placeholders callaza_parameter1..3, which NaplnItem
        /// replaces one by one.
        /// </summary>
        private string callaza_i_sSelectSumHot = "";

        public CALLAZA_FDSPR(CALLAZA_AddOn callaza_a_clsAddOn,
                            string callaza_a_sFormName,
                            object callaza_a_ParentObject): base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            // Must be assigned before the template reads below, because CALLAZA_p_Bussiness
            // reaches the business object through this field.
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            callaza_i_sSelectPokl = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1); //Vyber pokladnice
            callaza_i_sSelectMaxID = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 2); //Vyber max. ID tohto dna
            callaza_i_sSelectPol = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 3); //Vyber data suply hotovosti
            // Index 8 is read after 1, 2 and 3; the indices refer to entries in the XML file, not
            // to their order there.
            callaza_i_sSelectSumHot = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 8); //Suma hotovosti v pokladnici
        }

        #region "properties"

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        /// <summary>
        /// Goes through the add-on on every access and does not cache the business object.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get
            {
                return CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
            }
        }

        /// <summary>
        /// The setter swaps the whole table, so FormLoadEvent's Clear and Add then act on whichever
        /// table is current.
        /// </summary>
        public Hashtable CALLAZA_p_ParamGET
        {
            get { return callaza_i_htParamGET; }
            set { callaza_i_htParamGET = value; }
        }

        public bool CALLAZA_p_ActivatedGET
        {
            get { return callaza_i_bActivatedGET; }
            set { callaza_i_bActivatedGET = value; }
        }

        /// <summary>
        /// Write-only; only the ACTIVATE handler and the button handler read the field.
        /// </summary>
        public bool CALLAZA_p_SelectedGET
        {
            set { callaza_i_bSelectedGET = value; }
        }

        public bool CALLAZA_p_CanceledGET
        {
            set { callaza_i_bCanceledGET = value; }
        }
        #endregion

        /// <summary>
        /// The fiscal module is read before the form mode is chosen, because both modes need the
        /// register number found from the serial number.
        /// </summary>
        protected override void CALLAZA_m_FormLoadEvent()
        {
            //Nacitane hodnoty zapisane na FM
            try
            {
                Hashtable callaza_l_htFMReadedValues = new Hashtable();
                string callaza_l_sFModuleSN = "";

                // Two fiscal module variants offer the same read calls. The _TS variants are used
                // under Terminal Services and take a path, the file name "sn_" + local register
                // number, a poll interval and an attempt count.
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa == true)
                {
                    // Key "7" must be present before the read, because the value is read back with
                    // ToString; if the module leaves it untouched, the serial number stays empty.
                    callaza_l_htFMReadedValues.Add("7", ""); // MF_SN

                    if (CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected() == false)
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref callaza_l_htFMReadedValues);
                    else
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref callaza_l_htFMReadedValues, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "sn_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());

                    callaza_l_sFModuleSN = callaza_l_htFMReadedValues["7"].ToString(); // MF_SN
                }
                else
                {
                    callaza_l_htFMReadedValues.Add("7", ""); // MF_SN

                    if (CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected() == false)
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref callaza_l_htFMReadedValues);
                    else
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref callaza_l_htFMReadedValues, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "sn_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());

                    callaza_l_sFModuleSN = callaza_l_htFMReadedValues["7"].ToString(); // MF_SN
                }

                //SQL prikaz
                string callaza_l_sSql1 = callaza_i_sSelectPokl.Replace("callaza_parameter", CALLAZA_m_EscapeSql(callaza_l_sFModuleSN)); //Vyber pokladnice
                // Only the first value of the first row is used; the serial number was escaped in
                // the line above, so a quote in it cannot break the query text.
                callaza_i_sFCisPokl = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSql1);

                //Naplnenie poli
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESN", callaza_l_sFModuleSN);
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ECISPK", callaza_i_sFCisPokl);
            }
            catch (Exception ex)
            {
                // Rethrowing sends any fiscal module or lookup failure to the caller, so the mode
                // setup below does not run.
                throw ex;
            }

            // Clearing resets the coin-count state for this form: no button yet, and "N" means no
            // counted total has been applied.
            callaza_i_htParamGET.Clear();
            callaza_i_htParamGET.Add("KEY", "");
            callaza_i_htParamGET.Add("MINCOVKA", "N");


            //Mincovka EUR
            CALLAZA_p_Bussiness.CALLAZA_m_MincovkaEURInit(ref callaza_i_htParamGET);

            //spustim prevzatie/odovzdanie podla nastavenia CALLAZA_FDSPR_Prevzatie
            if (CALLAZA_GlobalVars.callaza_FDSPR_bPrevzatie == true)
            {
                // Opening mode hides the closing-count button; the else branch hides the
                // opening-count button, so only one coin-count path is offered.
                CALLAZA_p_Items["CALLAZA_NVYS"].CALLAZA_p_SboItem.Visible = false;
                CALLAZA_m_LoadPrevzatie();
            }
            else
            {
                CALLAZA_p_Items["CALLAZA_NVST"].CALLAZA_p_SboItem.Visible = false;
                CALLAZA_m_LoadOdovzdanie();
            }


            // The base load runs last, after the items are filled and enabled.
            base.CALLAZA_m_FormLoadEvent();
        }

        /// <summary>
        /// Base runs first; the coin-count result is applied only when the child form is no longer
        /// marked active and has reported a selection or a cancel.
        /// </summary>
        protected override void CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            base.CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref pVal, out BubbleEvent);

            try
            {
                //resp. po stalaceni ENTER na okne Mince, ktore je potom zatvorene, tento form 
                //dostane event ACTIVATE
                if (callaza_i_bSelectedGET == true && callaza_i_bActivatedGET == false)
                {
                    // Cleared at once, so that a later ACTIVATE (for example after a refresh
                    // caused by printing) does not apply the same count twice.
                    callaza_i_bSelectedGET = false; //hned to resetujem, v tlaci dole by mohol byt refresh
                    if (callaza_i_htParamGET["KEY"].ToString() == "CALLAZA_NVST")
                    {
                        // The counted total becomes the opening amount, and Save is enabled just
                        // as when the field is edited by hand.
                        CALLAZA_p_Items["CALLAZA_EVST"].CALLAZA_p_ValueConverted = callaza_i_htParamGET["CALLAZA_EP420S"].ToString();
                        callaza_i_htParamGET["MINCOVKA"] = "Y";
                        CALLAZA_p_Bussiness.CALLAZA_m_EnableItem(CALLAZA_p_SboForm, "3"); //Enable button Ulozit
                    }
                    else if (callaza_i_htParamGET["KEY"].ToString() == "CALLAZA_NVYS")
                    {
                        CALLAZA_p_Items["CALLAZA_EVYS"].CALLAZA_p_ValueConverted = callaza_i_htParamGET["CALLAZA_EP420S"].ToString();
                        callaza_i_htParamGET["MINCOVKA"] = "Y";
                        // Same difference as in VALIDATE: e.g. counted 340.00 against expected
                        // 350.50 gives CALLAZA_EROZ -10.50. Values go through the SAP-to-SQL
                        // number conversion before parsing.
                        decimal callaza_l_dEPVYS = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPVYS").ToString()));
                        decimal callaza_l_dEVYS = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EVYS").ToString()));
                        decimal callaza_l_dEROZ = callaza_l_dEVYS - callaza_l_dEPVYS;
                        CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EROZ", CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_l_dEROZ.ToString()));
                        // Enables Close only after a difference has been computed.
                        CALLAZA_p_Bussiness.CALLAZA_m_EnableItem(CALLAZA_p_SboForm, "4"); //Enable button Uzavriet
                    }
                }
                else if (callaza_i_bCanceledGET == true && callaza_i_bActivatedGET == false)
                {
                    // A cancel only resets the flag; the fields and MINCOVKA stay as they were.
                    callaza_i_bCanceledGET = false;
                }
            }
            catch { }
        }

        protected override void CALLAZA_m_GOT_FOCUS_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            #region "Zapamatanie si itemu, ktory ma Focus"
            try
            {
                // Items whose UID contains "CALLAZA_M" are never stored as focused; the count
                // check skips forms whose item collection is still empty.
                if (CALLAZA_p_Items.Count > 0 && pVal.ItemUID.IndexOf("CALLAZA_M") < 0)
                {
                    CALLAZA_p_FocusedItem = CALLAZA_p_Items[pVal.ItemUID];
                }
            }
            catch { }
            #endregion

            base.CALLAZA_m_GOT_FOCUS_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// A successful validation of either amount field turns on its button. For the closing
        /// amount it also recomputes the difference.
        /// </summary>
        protected override void CALLAZA_m_VALIDATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                switch (pVal.ItemUID)
                {
                    case "CALLAZA_EVST":
                        if (pVal.ActionSuccess == true)
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_EnableItem(CALLAZA_p_SboForm, "3"); //Enable button Ulozit
                        }
                        break;
                    case "CALLAZA_EVYS":
                        if (pVal.ActionSuccess == true)
                        {
                            // Closing amount minus expected cash, e.g. 360.00 - 350.50 = 9.50
                            // written to CALLAZA_EROZ; an empty expected field is parsed by
                            // CALLAZA_m_ParseDecimal.
                            decimal callaza_l_dEVYS = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EVYS").ToString()));
                            decimal callaza_l_dEPVYS = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPVYS").ToString()));
                            decimal callaza_l_dEROZ = callaza_l_dEVYS - callaza_l_dEPVYS;
                            CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EROZ", CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_l_dEROZ.ToString()));
                            CALLAZA_p_Bussiness.CALLAZA_m_EnableItem(CALLAZA_p_SboForm, "4"); //Enable button Uzavriet
                        }
                        break;
                }
            }
            catch { }

            base.CALLAZA_m_VALIDATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Before Save ("3") or Close ("4") runs, asks for confirmation if the amount typed in the
        /// field differs from the last coin-count total.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            //Eventy zbytocne blokuje vo Function ActionSuccess
            BubbleEvent = true;

            #region "Varovne hlasenie pri lubovolnom pocte Eur minci a pociatocnym stave v pokladnici"
            try
            {
                bool callaza_l_bControl = false;
                decimal callaza_l_dEP420S = Decimal.Zero;
                string callaza_l_sErrMsg = "";
                switch (pVal.ItemUID)
                {
                    case "3": //CALLAZA_NVST
                        callaza_l_bControl = true;
                        // Reads the field's converted value, which is compared with the stored
                        // coin-count total parsed the same way.
                        callaza_l_dEP420S = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EVST"].CALLAZA_p_ValueConverted);
                        callaza_l_sErrMsg = "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_01";
                        break;
                    case "4": //CALLAZA_NVYS
                        callaza_l_bControl = true;
                        callaza_l_dEP420S = CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EVYS"].CALLAZA_p_ValueConverted);
                        callaza_l_sErrMsg = "CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE_02";
                        break;
                    default:
                        break;
                }

                // The warning needs all five conditions: a Save or Close button, an applied count
                // ("Y"), both settings U_CALLAZA_TPOP and U_CALLAZA_TMIN set to "Y", and a
                // different amount. E.g. count 120.00 and field 125.00 show it.
                if (callaza_l_bControl == true
                    && callaza_i_htParamGET["MINCOVKA"].ToString() == "Y"
                    &&
                    CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_TPOP") == "Y" && CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_TMIN") == "Y"
                    && callaza_l_dEP420S != CALLAZA_m_ParseDecimal(callaza_i_htParamGET["CALLAZA_EP420S"].ToString()))
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, callaza_l_sErrMsg);
                    // The %par1% marker in the language text becomes a line break.
                    callaza_i_sErrMsg = callaza_i_sErrMsg.Replace("%par1%", Environment.NewLine);
                    // Only answer 1 (Yes) lets the press go on; No sets BubbleEvent false, so the
                    // action is blocked and the base handler is skipped.
                    BubbleEvent = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") == 1;
                    if (BubbleEvent == true)
                    {
                        // After Yes, MINCOVKA goes back to "N", so the receipt prints the single
                        // amount line and not the coin breakdown, which no longer matches the
                        // amount.
                        callaza_i_htParamGET["MINCOVKA"] = "N";
                    }
                }
            }
            catch { }
            #endregion

            //volam dedenu metodu
            if (BubbleEvent == true)
            {
                base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
            }


        }

        /// <summary>
        /// Runs the action of a button only after SAP reports the press succeeded.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                if (pVal.ActionSuccess == true)
                {
                    switch (pVal.ItemUID)
                    {
                        case "3": //CALLAZA_NVST
                            // Saving the opening amount is followed by loading the extended menu;
                            // closing is followed by unloading it.
                            CALLAZA_m_UlozHotovost();
                            //Tu budem premiestnovat tlacidla na podnabidke v handler-y
                            CALLAZA_p_AddOn.CALLAZA_p_Menu.CALLAZA_m_LoadCallazaExtendedMenu();
                            break;
                        case "4": //CALLAZA_NVYS
                            CALLAZA_m_UpdateHotovost();
                            //Tu budem premiestnovat tlacidla na podnabidke v handler-y
                            CALLAZA_p_AddOn.CALLAZA_p_Menu.CALLAZA_m_UnLoadCallazaExtendedMenu();
                            break;
                        case "5": //Button Naplnit
                            // The form is frozen while the fields are filled; finally unfreezes it
                            // even if the fill throws.
                            CALLAZA_p_SboForm.Freeze(true);
                            try
                            {
                                CALLAZA_m_NaplnItem();
                            }
                            finally
                            {
                                CALLAZA_p_SboForm.Freeze(false);
                            }

                            //Enable/Disable items
                            try
                            {
                                // Fill can be run only once. The closing amount field is enabled
                                // for input afterwards, even if no open row was found.
                                CALLAZA_p_Bussiness.CALLAZA_m_DisableItem(CALLAZA_p_SboForm, "5");
                                CALLAZA_p_Bussiness.CALLAZA_m_EnableItem(CALLAZA_p_SboForm, "CALLAZA_EVYS", true);
                            }
                            catch { }
                            // From here, closing the form without pressing "4" shows the warning.
                            callaza_i_bOdovzdanaP = false;
                            break;
                        case "CALLAZA_NVST": 
                            // KEY records which count button was pressed, so the ACTIVATE handler
                            // knows which amount field gets the total.
                            callaza_i_htParamGET["KEY"] = pVal.ItemUID;
                            callaza_i_bActivatedGET = true;
                            callaza_i_bSelectedGET = false;
                            callaza_i_bCanceledGET = false;
                            CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                            break;
                        case "CALLAZA_NVYS":
                            callaza_i_htParamGET["KEY"] = pVal.ItemUID;
                            callaza_i_bActivatedGET = true;
                            callaza_i_bSelectedGET = false;
                            callaza_i_bCanceledGET = false;
                            CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from saving, filling or closing are shown to the user and not rethrown;
                // the base handler still runs afterwards.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1);
            }

            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
            return;
        }

        /// <summary>
        /// Only warns; the close is not cancelled, so calculated but unsaved closing sums are lost.
        /// </summary>
        protected override void CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            #region "Upozornenie pred zatvaranim okna, ze pokladnica nebola odovzdana"
            try
            {
                if (CALLAZA_GlobalVars.callaza_FDSPR_bPrevzatie == false && callaza_i_bOdovzdanaP == false)
                {
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Sumy boli vypočítané, pokladnica však nebola odovzdaná!", 1);
                }    
            }
            catch { }
            #endregion

            base.CALLAZA_m_FORM_CLOSE_BeforeActionFALSE(ref pVal, out BubbleEvent);
            return;
        }

        #region "Metody form-u"

        /// <summary>
        /// Zdvojenie apostrofov v textovej hodnote pre SQL prikaz
        /// </summary>
        private static string CALLAZA_m_EscapeSql(string callaza_a_sValue)
        {
            // Null becomes an empty string and each apostrophe is doubled, e.g. O'Brien becomes
            // O''Brien, for use inside quoted SQL literals.
            return callaza_a_sValue == null ? "" : callaza_a_sValue.Replace("'", "''");
        }

        /// <summary>
        /// Nacitanie hodnot pri odovzdani pokladnice
        /// </summary>
        private void CALLAZA_m_LoadOdovzdanie()
        {
            try
            {

                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EUSO", CALLAZA_p_AddOn.CALLAZA_p_SboCompany.UserName);

                // The register number is pasted in without escaping. A result of "" or "0" means
                // no open row, and the form data is then not loaded.
                string callaza_l_sSql2 = callaza_i_sSelectMaxID.Replace("callaza_parameter", callaza_i_sFCisPokl); //Vyber max. ID tohto dna
                string callaza_l_sMaX_ID = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSql2);
                if (callaza_l_sMaX_ID != "" && callaza_l_sMaX_ID != "0")
                {
                    callaza_l_sSql2 = callaza_i_sSelectPol.Replace("callaza_parameter", callaza_l_sMaX_ID); //Vyber data suply hotovosti
                    // Loads the open row through the form data supply and positions it on the
                    // first record.
                    CALLAZA_p_FormDataSupply.CALLAZA_m_GetDataSupply(callaza_l_sSql2);
                    CALLAZA_p_FormDataSupply.CALLAZA_m_MoveFirst();
                }

                //Enable/Disable items
                ArrayList callaza_l_aItemsIDForEnable = new ArrayList();
                callaza_l_aItemsIDForEnable.Add("CALLAZA_EVST");
                callaza_l_aItemsIDForEnable.Add("CALLAZA_EVYS");
                // Both amount fields stay disabled until button "5" computes the expected cash.
                CALLAZA_m_SwitchItemsEnable(callaza_l_aItemsIDForEnable, false);
                CALLAZA_p_Bussiness.CALLAZA_m_EnableItem(CALLAZA_p_SboForm, "5");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Nacitanie hodnot pri prevzati pokladnice
        /// </summary>
        private void CALLAZA_m_LoadPrevzatie()
        {
            try
            {
                // Date, time, user and local currency are shown for the opening; the closing
                // amount field is disabled in this mode.
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDATE", CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSAP());
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ETIME", CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentTimeForSAP());
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EUSP", CALLAZA_p_AddOn.CALLAZA_p_SboCompany.UserName);
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ELC", CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency); //Lokalna mena
                //Disable items
                CALLAZA_p_Bussiness.CALLAZA_m_DisableItem(CALLAZA_p_SboForm, "CALLAZA_EVYS");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Ulozenie hotovosti(prevzatei)
        /// </summary>
        private void CALLAZA_m_UlozHotovost()
        {
            try
            {
                decimal callaza_l_dEVST = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EVST").ToString()));
                if (callaza_l_dEVST >= Decimal.Zero)
                {
                    // New ID = current maximum + 1, padded to 8 digits for Code and Name, e.g.
                    // maximum 41 gives "00000042", and U_CALLAZA_OHOT is written as (41+1).
                    int callaza_l_iLastID = CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord("SELECT MAX(U_CALLAZA_OHOT) FROM [@CALLAZA_POHOT]"));
                    string callaza_l_sInsert = "INSERT INTO [@CALLAZA_POHOT] (Code,Name,U_CALLAZA_OHOT,U_CALLAZA_OPKL,U_CALLAZA_DAPR,U_CALLAZA_TIPR,U_CALLAZA_SCPR,U_CALLAZA_VST,U_CALLAZA_USP,U_CALLAZA_LC) VALUES ('";
                    callaza_l_sInsert = callaza_l_sInsert + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_DoplnStringZlava0(callaza_l_iLastID + 1, 8) + "','" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_DoplnStringZlava0(callaza_l_iLastID + 1, 8) + "',(" + callaza_l_iLastID.ToString() + "+1),";
                    // The opening amount uses decimal.ToString with the current culture; the user
                    // name and currency are escaped and sent as N'' Unicode literals.
                    callaza_l_sInsert = callaza_l_sInsert + callaza_i_sFCisPokl + ",'" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratDnesDatumInt() + "'," + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratAktualnyCasInt().ToString() + "," + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratSekundy() + "," + callaza_l_dEVST.ToString() + ",N'" + CALLAZA_m_EscapeSql(CALLAZA_p_AddOn.CALLAZA_p_SboCompany.UserName) + "',N'" + CALLAZA_m_EscapeSql(CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency) + "')";
                    CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sInsert);

                    // Printing happens only when U_CALLAZA_TPOP is "Y". The coin breakdown is used
                    // only if U_CALLAZA_TMIN is "Y" and a count was applied; otherwise one amount
                    // line padded to 17 characters is printed.
                    if (CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_TPOP") == "Y")
                    {
                        bool callaza_l_bTlacIfMin = (CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_TMIN") == "Y");
                        ArrayList callaza_l_aPrintBuffer = new ArrayList();
                        callaza_l_aPrintBuffer.Add(" " + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UlozHotovost_01"));
                        callaza_l_aPrintBuffer.Add("%%%UC;");
                        if (callaza_l_bTlacIfMin && callaza_i_htParamGET["MINCOVKA"].ToString() == "Y")
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_MincovkaEURPrepare(ref callaza_i_htParamGET, ref callaza_l_aPrintBuffer);
                        }
                        else
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UlozHotovost_03");
                            callaza_l_aPrintBuffer.Add(" " + callaza_i_sErrMsg + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EVST"].CALLAZA_p_ValueConverted), 2).PadLeft(17) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                        }                        
                        // An empty line separates the amounts from the issuer line.
                        callaza_l_aPrintBuffer.Add("");
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UlozHotovost_02");
                        callaza_i_sErrMsg = callaza_i_sErrMsg + " " + CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true);
                        callaza_l_aPrintBuffer.Add(" " + callaza_i_sErrMsg);

                        if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa == true)
                        {
                            if (CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected() == false)
                                CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacText("MP_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_aPrintBuffer);
                            else
                                CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacText_TS("MP_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_aPrintBuffer, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                        }
                        else
                        {
                            if (CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected() == false)
                                CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacText("MP_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_aPrintBuffer);
                            else
                                CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacText_TS("MP_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_aPrintBuffer, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                        }
                    }

                    //Zatvorim form
                    CALLAZA_p_SboForm.Close();

                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Pokladnica číslo " + callaza_i_sFCisPokl + " bola úspešne prevzatá.", 1);
                }
                else
                {
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Nemožno prevziať pokladnicu so zápornou hotovosťou!", 1);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Naplnenie Itemu CALLAZA_EVYS
        /// </summary>
        private void CALLAZA_m_NaplnItem()
        {
            try
            {
                string callaza_l_sSql2 = callaza_i_sSelectMaxID.Replace("callaza_parameter", callaza_i_sFCisPokl); //Vyber max. ID tohto dna
                string callaza_l_sMaX_ID = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSql2);
                if (callaza_l_sMaX_ID != "" && callaza_l_sMaX_ID != "0")
                {
                    // Reads the opening amount as the base of the expected cash.
                    callaza_i_dEPVYS = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EVST").ToString()));
                    string callaza_l_sDAOD = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDATE").ToString(), false, CALLAZA_p_AddOn.CALLAZA_p_SboCompany);
                    // Date and seconds come from the loaded row's fields and fill placeholders 2
                    // and 3, with the register number as placeholder 1.
                    string callaza_l_sSEC = CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESEC").ToString()).ToString();
                    callaza_l_sSql2 = callaza_i_sSelectSumHot.Replace("callaza_parameter1", callaza_i_sFCisPokl);
                    callaza_l_sSql2 = callaza_l_sSql2.Replace("callaza_parameter2", callaza_l_sDAOD);
                    callaza_l_sSql2 = callaza_l_sSql2.Replace("callaza_parameter3", callaza_l_sSEC);
                    string callaza_l_sSum_Hotovost = CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(callaza_l_sSql2);
                    callaza_i_dSPU = CALLAZA_m_ParseDecimal(callaza_l_sSum_Hotovost);
                    // The += also stores the total in the field, so UpdateHotovost saves the same
                    // expected value that is shown.
                    string callaza_l_sPVYS = (callaza_i_dEPVYS += callaza_i_dSPU).ToString();
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPVYS", CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_l_sPVYS));
                    // The raw query result is shown as the cash sum, converted from SQL to SAP
                    // number format.
                    CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESPU", CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSqlToSap(callaza_l_sSum_Hotovost));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Uzavretie hotovosti(odovzdanie)
        /// </summary>
        private void CALLAZA_m_UpdateHotovost()
        {
            try
            {
                string callaza_l_sUpdate = "UPDATE [@CALLAZA_POHOT] SET U_CALLAZA_DAOD='" + CALLAZA_p_Bussiness.CALLAZA_m_GetCurrentDateForSQL(true) + "',U_CALLAZA_TIOD=" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratAktualnyCasInt().ToString() + ",U_CALLAZA_SCOD=" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratSekundy() + ",U_CALLAZA_VYS=";
                // The closing amount and the difference are read again from the form, while the
                // cash sum, voucher value and expected cash come from the fields set by NaplnItem;
                // the voucher value stays zero unless set elsewhere.
                callaza_l_sUpdate = callaza_l_sUpdate + CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EVYS").ToString()) + ",U_CALLAZA_SPU=" + callaza_i_dSPU.ToString() + ",U_CALLAZA_HV=" + callaza_i_dEHV.ToString() + ",U_CALLAZA_PVYS=" + callaza_i_dEPVYS.ToString() + ",U_CALLAZA_ROZ=" + CALLAZA_p_Bussiness.CALLAZA_m_ConvertNumberSapToSql(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EROZ").ToString()) + ",U_CALLAZA_ODUZ=(" + callaza_i_iIDDU.ToString() + "+1),U_CALLAZA_USO=N'" + CALLAZA_m_EscapeSql(CALLAZA_p_AddOn.CALLAZA_p_SboCompany.UserName) + "' WHERE U_CALLAZA_OHOT=";
                callaza_l_sUpdate = callaza_l_sUpdate + CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EOHOT").ToString()).ToString();
                CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_l_sUpdate);

                //Tlac dokladu
                if (CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_TPOP") == "Y")
                {
                    bool callaza_l_bTlacIfMin = (CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_TMIN") == "Y");
                    ArrayList callaza_l_aPrintBuffer = new ArrayList();
                    callaza_l_aPrintBuffer.Add(" " + CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UpdateHotovost_01"));
                    callaza_l_aPrintBuffer.Add("%%%UC;");
                    // Same receipt layout as the opening receipt, but built from the closing
                    // amount and sent to the "MO_" target.
                    if (callaza_l_bTlacIfMin && callaza_i_htParamGET["MINCOVKA"].ToString() == "Y")
                    {
                        CALLAZA_p_Bussiness.CALLAZA_m_MincovkaEURPrepare(ref callaza_i_htParamGET, ref callaza_l_aPrintBuffer);
                    }
                    else
                    {
                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UpdateHotovost_03");
                        callaza_l_aPrintBuffer.Add(" " + callaza_i_sErrMsg + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(CALLAZA_m_ParseDecimal(CALLAZA_p_Items["CALLAZA_EVYS"].CALLAZA_p_ValueConverted), 2).PadLeft(17) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                    }
                    callaza_l_aPrintBuffer.Add("");
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UpdateHotovost_02");
                    callaza_i_sErrMsg = callaza_i_sErrMsg + " " + CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true);
                    callaza_l_aPrintBuffer.Add(" " + callaza_i_sErrMsg);

                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa == true)
                    {
                        if (CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected() == false)
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacText("MO_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_aPrintBuffer);
                        else
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacText_TS("MO_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_aPrintBuffer, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                    else
                    {
                        if (CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected() == false)
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacText("MO_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_aPrintBuffer);
                        else
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacText_TS("MO_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_aPrintBuffer, CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                }

                //Disable item - vynulovanie policka
                CALLAZA_p_Bussiness.CALLAZA_m_EnableItem(CALLAZA_p_SboForm, "4"); //Disable button Uzavriet
                //Zobrazi hlasenie o uspesnom odovzdani
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Pokladnica bola úspešne odovzdaná.", 1);
                // Set before Close, so the close handler does not show the warning about an
                // unsaved closing.
                callaza_i_bOdovzdanaP = true;
                //Zatvorim form
                CALLAZA_p_SboForm.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}

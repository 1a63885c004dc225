/*
 * Lists records in the matrix CALLAZA_MODUZ from an SQL query whose filters come from global
 * variables. A click on Col0 remembers a row. The CALLAZA_BC button then calls KopiaDU on a fiscal
 * module object with that row's Col2 value, and a double click opens CALLAZA_FDDU for the row. The
 * CALLAZA_BZU button and CALLAZA_m_ReadDZ fill the shared hashtable callaza_i_htParamGET and open
 * CALLAZA_FDGET. On the next activation, its KEY picks reading fiscal values (CALLAZA_m_ReadDZ) or
 * writing them to a newly allocated record (CALLAZA_m_WriteDZ).
 */
namespace CALLAZA.REGPOKLADNA
{
    using CALLAZA.Base;
    using CALLAZA.Base.Form;

    using System; // pre using Exception
    using System.Data; // pre using DataTable
    using DataTable = System.Data.DataTable;
    using System.Collections; // pre using Hashtable
  
    using SAPbouiCOM;

    using Matrix = SAPbouiCOM.Matrix;

    /// <summary>
    /// The clicked row, the two pairs of flags and callaza_i_htParamGET are the state shared
    /// between the event handlers and the forms this one opens.
    /// </summary>
    public class CALLAZA_FZDU : CALLAZA_Form
    {
        /// <summary>
        /// Both CALLAZA_p_AddOn and CALLAZA_p_Bussiness read through this field, so nothing that
        /// touches them may run before the constructor sets it.
        /// </summary>
        CALLAZA_AddOn callaza_i_clsAddOn;

        /// <summary>
        /// Passed to CALLAZA_Lang and CALLAZA_m_MessageBox together with a message key, and sent to
        /// CALLAZA_FDGET as FORMTYPE.
        /// </summary>
        private string callaza_i_sFormName = "CALLAZA_FZDU";
        /// <summary>
        /// Holds the last looked-up message text, and also receives error text from business-layer
        /// calls through out parameters in CALLAZA_m_Zapis1PODUZ.
        /// </summary>
        private string callaza_i_sErrMsg = string.Empty;

        /// <summary>
        /// Set true by CALLAZA_m_DetailRiadka when it opens CALLAZA_FDDU. This class never clears
        /// it, so the reload branch of the activation handler waits until the public property sets
        /// it false.
        /// </summary>
        private bool callaza_i_bZauctActivated = false;
        /// <summary>
        /// Set true only through the public setter. Together with a false
        /// callaza_i_bZauctActivated, it makes the next activation clear and reload the matrix.
        /// </summary>
        private bool callaza_i_bZauctSelected = false;

        /// <summary>
        /// Matrix row last clicked in Col0; -1 until then. CALLAZA_BC refuses to act while it is
        /// not positive.
        /// </summary>
        private int callaza_i_iRow = -1;

        /// <summary>
        /// Set true before CALLAZA_FDGET is opened. The activation handler acts on the selected or
        /// canceled flag only once this is false again, which happens only through
        /// CALLAZA_p_ActivatedGET.
        /// </summary>
        private bool callaza_i_bActivatedGET = false;
        private bool callaza_i_bSelectedGET = false;
        private bool callaza_i_bCanceledGET = false;
        /// <summary>
        /// Parameters exchanged with CALLAZA_FDGET: KEY names the request, the activation handler
        /// proceeds only when OK is "Y", and the CALLAZA_EP entries carry values. After
        /// CALLAZA_m_ReadDZ it also holds every fetched fiscal field under keys of the form
        /// "500;&lt;number&gt;;&lt;field&gt;".
        /// </summary>
        private Hashtable callaza_i_htParamGET = new Hashtable();

        /// <summary>
        /// SQL texts 1 to 5 from the source file, in the order of these five fields; each contains
        /// named placeholders that are replaced by plain string substitution before use.
        /// </summary>
        private string callaza_i_sSelectList = "";
        private string callaza_i_sSelectVerifyPODUZ = "";
        private string callaza_i_sSelectUpdate1PODUZ = "";
        private string callaza_i_sSelectDokl = "";
        private string callaza_i_sSelectZapisLink = "";

        /// <summary>
        /// Hands all three arguments to CALLAZA_Form. The add-on must be stored before the SQL
        /// lookups below, because CALLAZA_p_Bussiness reads it.
        /// </summary>
        public CALLAZA_FZDU(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject) : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            // The texts are read once here, so every later use works from these stored copies.
            callaza_i_sSelectList = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
            callaza_i_sSelectVerifyPODUZ = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 2);
            callaza_i_sSelectUpdate1PODUZ = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 3);
            callaza_i_sSelectDokl = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 4);
            callaza_i_sSelectZapisLink = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 5);
        }

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get
            {
                return callaza_i_clsAddOn;
            }
        }

        /// <summary>
        /// Business layer of the add-on, used here for SQL reads, commands and filling or clearing
        /// matrices.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get
            {
                return CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
            }
        }

        /// <summary>
        /// Public so other code can clear the flag that CALLAZA_m_DetailRiadka sets, which unblocks
        /// the reload on activation.
        /// </summary>
        public bool CALLAZA_p_ZauctActivated
        {
            get
            {
                return callaza_i_bZauctActivated;
            }
            set
            {
                callaza_i_bZauctActivated = value;
            }
        }

        public bool CALLAZA_p_ZauctSelected
        {
            set
            {
                callaza_i_bZauctSelected = value;
            }
        }

        /// <summary>
        /// Setting replaces the whole table, so a holder of the old table no longer shares state
        /// with this form.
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
        /// Write-only. A true value is consumed by the next activation once callaza_i_bActivatedGET
        /// is false.
        /// </summary>
        public bool CALLAZA_p_SelectedGET
        {
            set
            {
                callaza_i_bSelectedGET = value;
            }
        }

        /// <summary>
        /// Write-only. The activation handler only resets it, doing no other work for a canceled
        /// request.
        /// </summary>
        public bool CALLAZA_p_CanceledGET
        {
            set
            {
                callaza_i_bCanceledGET = value;
            }
        }

        //  Udalosť: 0      Po vytvoreni formulara (po uspesnom nacitani zo XML suboru)
        protected override void CALLAZA_m_FormLoadEvent()
        {
            // CALLAZA_m_LoadForm rethrows its exceptions, so a failed query leaves the load event
            // before the base handler runs.
            CALLAZA_m_LoadForm();
            base.CALLAZA_m_FormLoadEvent();
        }

        //  Udalosť: 4      Po zmene rozmeru formulara
        protected override void CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Any failure is ignored so the base resize handler is always reached.
                CALLAZA_p_Matrixes["CALLAZA_MODUZ"].CALLAZA_p_SboMatrix.AutoResizeColumns();
            }
            catch
            {
            }
            base.CALLAZA_m_FORM_RESIZE_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        //  Udalosť: 18     Po aktivovani formulara (je vyvolavana aj v pripade, ked pouzivatel prepne medzi novootvorenym formularom a blokujucim modalnym)
        protected override void CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // Unlike the other handlers here, the base handler runs first, so BubbleEvent is
            // already set when the flags are checked.
            base.CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref pVal, out BubbleEvent);

            try
            {
                // The branches are exclusive and checked in this order: a pending matrix reload
                // wins over a pending CALLAZA_FDGET result. Each flag is reset before its work so
                // a later activation does not repeat it.
                if (callaza_i_bZauctSelected && !callaza_i_bZauctActivated)
                {
                    callaza_i_bZauctSelected = false;

                    SAPbouiCOM.Form callaza_k_FrmSource = CALLAZA_p_SboForm;

                    // Freezing stops redraws while the matrix is emptied and refilled; Update
                    // repaints once afterwards.
                    callaza_k_FrmSource.Freeze(true);
                    CALLAZA_p_Bussiness.CALLAZA_m_SetMatrixClear(callaza_k_FrmSource, "CALLAZA_MODUZ");
                    CALLAZA_m_LoadForm();
                    callaza_k_FrmSource.Freeze(false);
                    callaza_k_FrmSource.Update();
                }
                else if (callaza_i_bSelectedGET && !callaza_i_bActivatedGET)
                {
                    callaza_i_bSelectedGET = false;
                    // KEY "CALLAZA_BZUR" comes from the CALLAZA_BZU button and leads to reading
                    // fiscal values. Any other KEY, such as the "CALLAZA_BZUW" set by
                    // CALLAZA_m_ReadDZ, leads to writing them. A missing key gives null, ToString
                    // throws, and the catch below discards it silently.
                    if (callaza_i_htParamGET["KEY"].ToString() == "CALLAZA_BZUR")
                    {
                        if (callaza_i_htParamGET["OK"].ToString() == "Y")
                        {
                            // EP701 starts as "0" and is passed on as the number whose fiscal
                            // fields are read.
                            CALLAZA_m_ReadDZ(callaza_i_htParamGET["CALLAZA_EP701"].ToString());
                        }
                    }
                    else
                    {
                        if (callaza_i_htParamGET["OK"].ToString() == "Y")
                        {
                            CALLAZA_m_WriteDZ(callaza_i_htParamGET["CALLAZA_EP801"].ToString());
                        }
                    }
                }
                else if (callaza_i_bCanceledGET && !callaza_i_bActivatedGET)
                {
                    callaza_i_bCanceledGET = false;
                }
            }
            catch
            {
            }
        }

        //  Udalosť: 6      Kliknutie na objekt formulara (ak je jeho SingleClick property=true)
        protected override void CALLAZA_m_CLICK_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // Only data rows (Row > 0) in Col0 count; clicks elsewhere keep the previously
                // remembered row.
                if (pVal.Row > 0 && pVal.ItemUID == "CALLAZA_MODUZ" && pVal.ColUID == "Col0")
                {
                    callaza_i_iRow = pVal.Row;
                }
            }
            catch
            {
            }
            base.CALLAZA_m_CLICK_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }

        //  Udalosť: 7      Dvojklik na objekt formulara
        protected override void CALLAZA_m_DOUBLE_CLICK_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            // Row 0 is excluded, so only double clicks on data rows open the detail form.
            if (pVal.ItemUID == "CALLAZA_MODUZ" && pVal.Row > 0)
            {
                CALLAZA_m_DetailRiadka(ref pVal);
            }
            base.CALLAZA_m_DOUBLE_CLICK_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }

        //  Udalosť:10      Udalosť na kliknutie na PushButton alebo Picture
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            try
            {
                // For CALLAZA_BC the checks run in order: a row must have been clicked, its Col8
                // must be "N", and its Col3 must equal CALLAZA_p_FCisPokl. Each failed step shows
                // its own message key (_01, _02, _03).
                switch (pVal.ItemUID)
                {
                    case "CALLAZA_BC":
                        if (callaza_i_iRow > 0)
                        {
                            if (CALLAZA_p_Matrixes["CALLAZA_MODUZ"].CALLAZA_m_GetCellValue("Col8", callaza_i_iRow) == "N")
                            {
                                if (CALLAZA_p_Matrixes["CALLAZA_MODUZ"].CALLAZA_m_GetCellValue("Col3", callaza_i_iRow) == CALLAZA_p_AddOn.CALLAZA_p_FCisPokl)
                                {
                                    CALLAZA_m_KopiaDU();
                                }
                                else
                                {
                                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE_03");
                                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                }
                            }
                            else
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE_02");
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                            }
                        }
                        else
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE_01");
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                        }
                        break;
                    case "CALLAZA_BZU":
                        // The table is cleared first because Hashtable.Add throws on an existing
                        // key. OK starts as "N", so the activation handler acts only if it becomes
                        // "Y" before the next activation.
                        callaza_i_htParamGET.Clear();
                        callaza_i_htParamGET.Add("KEY", "CALLAZA_BZUR");
                        // FORM carries this form's UniqueID and FORMTYPE its name, alongside the
                        // request key.
                        callaza_i_htParamGET.Add("FORM", CALLAZA_p_SboForm.UniqueID);
                        callaza_i_htParamGET.Add("FORMTYPE", callaza_i_sFormName);
                        callaza_i_htParamGET.Add("OK", "N");
                        callaza_i_htParamGET.Add("CALLAZA_EP701", "0");

                        // callaza_i_bActivatedGET stays true while the request is pending, and the
                        // result flags are reset so a stale result from an earlier request is not
                        // acted on.
                        callaza_i_bActivatedGET = true;
                        callaza_i_bSelectedGET = false;
                        callaza_i_bCanceledGET = false;

                        CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                        break;
                }
            }
            catch
            {
            }
            // The base handler runs after the try, so it is reached even when the button handling
            // above failed.
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        /// <summary>
        /// Sets the two buttons from the add-on mode and fills CALLAZA_MODUZ. CALLAZA_BC is
        /// disabled when CALLAZA_p_RezimBezFM is true. CALLAZA_BZU is hidden when
        /// CALLAZA_p_IsVerFMeKasa is true and otherwise follows the same rule as CALLAZA_BC.
        /// Callers that reload clear the matrix first.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                CALLAZA_p_SboForm.Items.Item("CALLAZA_BC").Enabled = !CALLAZA_p_AddOn.CALLAZA_p_RezimBezFM;

                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_BZU").Visible = false;
                }
                else
                {
                    CALLAZA_p_SboForm.Items.Item("CALLAZA_BZU").Enabled = !CALLAZA_p_AddOn.CALLAZA_p_RezimBezFM;
                }

                // Placeholders are replaced literally by the global filter values. Placeholder 4
                // receives CALLAZA_FZDU_sECISDU, CALLAZA_FZDU_sEZME and CALLAZA_FZDU_sHPRED joined
                // with no separator.
                string callaza_k_sSelect = callaza_i_sSelectList.Replace("callaza_parameter1", CALLAZA_GlobalVars.callaza_FZDU_sCCISPK);
                callaza_k_sSelect = callaza_k_sSelect.Replace("callaza_parameter2", CALLAZA_GlobalVars.callaza_FZDU_sEDATOD);
                callaza_k_sSelect = callaza_k_sSelect.Replace("callaza_parameter3", CALLAZA_GlobalVars.callaza_FZDU_sEDATDO);
                callaza_k_sSelect = callaza_k_sSelect.Replace("callaza_parameter4", CALLAZA_GlobalVars.callaza_FZDU_sECISDU + CALLAZA_GlobalVars.callaza_FZDU_sEZME + CALLAZA_GlobalVars.callaza_FZDU_sHPRED);

                CALLAZA_p_Bussiness.CALLAZA_m_SetMatrixFromDataSupply(CALLAZA_p_SboForm, "CALLAZA_MODUZ", callaza_k_sSelect);
            }
            catch (Exception ex)
            {
                // Rethrown to the caller: the activation handler swallows it, CALLAZA_m_WriteDZ
                // shows it, and on load it leaves the event.
                throw (ex);
            }
        }

        /// <summary>
        /// Copies the double-clicked row into the form's bound data sources, stores its
        /// S_CALLAZA_ODUZ value in CALLAZA_GlobalVars.callaza_FDDU_sODUZ, and opens CALLAZA_FDDU
        /// with this form as caller.
        /// </summary>
        private void CALLAZA_m_DetailRiadka(ref ItemEvent pVal)
        {
            try
            {
                Matrix callaza_k_oMatrix = (Matrix)CALLAZA_p_SboForm.Items.Item(pVal.ItemUID).Specific;

                // GetLineData loads the row's cell values into the data sources bound to the
                // matrix columns; the read of S_CALLAZA_ODUZ below depends on this step.
                callaza_k_oMatrix.GetLineData(pVal.Row);

                CALLAZA_GlobalVars.callaza_FDDU_sODUZ = CALLAZA_p_SboForm.DataSources.UserDataSources.Item("S_CALLAZA_ODUZ").ValueEx;

                CALLAZA_p_CallerForm = this;

                callaza_i_bZauctActivated = true;// true znamena, ze forma sa zavolala maticou
                // Clearing the selected flag stops an older pending reload from firing on the next
                // activation.
                callaza_i_bZauctSelected = false;

                CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDDU", this);
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Sends the remembered row's Col2 value and the text "CD_" + CALLAZA_p_LCisPokl to
        /// CALLAZA_p_FiskalnyModuleKasa when CALLAZA_p_IsVerFMeKasa is true, otherwise to
        /// CALLAZA_p_FiskalnyModul2010. Under a terminal services connection, the _TS variant also
        /// gets the path, loop time and attempt count from the add-on. It relies on callaza_i_iRow,
        /// which the CALLAZA_BC handler checked to be positive.
        /// </summary>
        public void CALLAZA_m_KopiaDU()
        {
            try
            {
                string callaza_l_sNUZ = CALLAZA_p_Matrixes["CALLAZA_MODUZ"].CALLAZA_m_GetCellValue("Col2", callaza_i_iRow);

                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.KopiaDU("CD_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_sNUZ);
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.KopiaDU_TS("CD_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_sNUZ,
                                                                        CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(),
                                                                        CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(),
                                                                        CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                }
                else
                {
                    if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.KopiaDU("CD_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_sNUZ);
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.KopiaDU_TS("CD_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_l_sNUZ,
                                                                       CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(),
                                                                        CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(),
                                                                        CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Reads the fiscal module's stored fields for number a_sNUZ. Unless field 64 reports -1,
        /// it rebuilds callaza_i_htParamGET as a CALLAZA_BZUW request and opens CALLAZA_FDGET with
        /// it. Errors are shown in a message box rather than rethrown.
        /// </summary>
        public void CALLAZA_m_ReadDZ(string a_sNUZ)
        {
            try
            {
                /* Samotne nacitanie udajov z fiskalneho modulu */
                Hashtable callaza_k_htFiscalInfo = new Hashtable();

                // Each key names a value to fetch: the plain key "0" and "500;<a_sNUZ>;<field>"
                // for each field. Values start empty and are filled in place by the fiscal module
                // call, which takes the table by ref. For a_sNUZ "12", the first field key is
                // "500;12;0".
                callaza_k_htFiscalInfo.Add("0", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";0", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";1", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";7", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";8", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";5", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";70", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";40", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";41", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";42", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";44", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";45", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";47", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";48", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";50", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";51", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";65", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";62", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";63", "");
                callaza_k_htFiscalInfo.Add("500;" + a_sNUZ + ";64", "");

                // Only CALLAZA_p_FiskalnyModul2010 is used here. Its _TS variant takes "RU_" +
                // CALLAZA_p_LCisPokl, where copies use the "CD_" prefix.
                if (!CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                {
                    CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref callaza_k_htFiscalInfo);
                }
                else
                {
                    CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref callaza_k_htFiscalInfo,
                                                                                      CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(),
                                                                                      "RU_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl,
                                                                                      CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(),
                                                                                      CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                }

                // -1 from CALLAZA_m_ParseDecimal on field 64 is treated as a failed read; any
                // other value, 0 included, lets the request go on.
                if (CALLAZA_m_ParseDecimal(callaza_k_htFiscalInfo["500;" + a_sNUZ + ";64"].ToString()) == -1)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ReadDZ_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                }
                else
                {
                    // EP802 to EP805 start as "" or "0". CALLAZA_m_Zapis1PODUZ reads them back as
                    // the date and the hour, minute and second parts.
                    callaza_i_htParamGET.Clear();
                    callaza_i_htParamGET.Add("KEY", "CALLAZA_BZUW");
                    callaza_i_htParamGET.Add("FORM", CALLAZA_p_SboForm.UniqueID);
                    callaza_i_htParamGET.Add("FORMTYPE", callaza_i_sFormName);
                    callaza_i_htParamGET.Add("OK", "N");
                    callaza_i_htParamGET.Add("CALLAZA_EP801", a_sNUZ);
                    callaza_i_htParamGET.Add("CALLAZA_EP802", "");
                    callaza_i_htParamGET.Add("CALLAZA_EP803", "0");
                    callaza_i_htParamGET.Add("CALLAZA_EP804", "0");
                    callaza_i_htParamGET.Add("CALLAZA_EP805", "0");
                    // The (int) cast truncates toward zero, so 7.9 becomes 7.
                    callaza_i_htParamGET.Add("CALLAZA_EP806", (int)CALLAZA_m_ParseDecimal(callaza_k_htFiscalInfo["500;" + a_sNUZ + ";63"].ToString()));
                    callaza_i_htParamGET.Add("CALLAZA_EP807", CALLAZA_m_ParseDecimal(callaza_k_htFiscalInfo["500;" + a_sNUZ + ";0"].ToString()));
                    callaza_i_htParamGET.Add("CALLAZA_EP808", CALLAZA_m_ParseDecimal(callaza_k_htFiscalInfo["500;" + a_sNUZ + ";1"].ToString()));

                    // Every fetched field, key "0" included, is copied under its own key. None
                    // equals KEY, FORM, FORMTYPE, OK or a CALLAZA_EP key, so Add cannot hit a
                    // duplicate.
                    foreach (DictionaryEntry callaza_k_de in callaza_k_htFiscalInfo)
                    {
                        callaza_i_htParamGET.Add(callaza_k_de.Key, callaza_k_de.Value);
                    }

                    // Same flag reset as for CALLAZA_BZU, so a confirmed result reaches the
                    // activation handler's write branch.
                    callaza_i_bActivatedGET = true;
                    callaza_i_bSelectedGET = false;
                    callaza_i_bCanceledGET = false;

                    CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                }
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
        }

        /// <summary>
        /// Stores the fiscal values through CALLAZA_m_Zapis1PODUZ, then links every row returned by
        /// query 4 for CALLAZA_p_FCisPokl to the new record and reloads the matrix. If the store
        /// returns false, its message has already been shown and nothing else runs.
        /// </summary>
        public void CALLAZA_m_WriteDZ(string a_sNUZ)
        {
            try
            {
                string callaza_k_sMaxID = "";
                if (CALLAZA_m_Zapis1PODUZ(a_sNUZ, ref callaza_k_sMaxID))
                {
                    string callaza_k_sSelect = callaza_i_sSelectDokl.Replace("callaza_parameter", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                    DataTable callaza_k_dtbDuby = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_k_sSelect);
                    // The record id is put into the link template once. Each row then gets its own
                    // copy with its oprg value, because the template keeps the OPRG placeholder.
                    // For id 17 and oprg 5, that row's command carries 17 and 5.
                    string callaza_k_sUpdate = callaza_i_sSelectZapisLink.Replace("callaza_parameter(ODUZ)", callaza_k_sMaxID);
                    foreach (DataRow callaza_k_drDoklad in callaza_k_dtbDuby.Rows)
                    {
                        callaza_k_sSelect = callaza_k_sUpdate.Replace("callaza_parameter(OPRG)", callaza_k_drDoklad["oprg"].ToString());
                        // A thrown error ends the loop and skips the success message and the
                        // reload; the catch shows its text.
                        CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_k_sSelect);
                    }
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_WriteDZ_01");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");

                    // Same freeze, clear, reload and repaint sequence as the activation handler
                    // uses.
                    CALLAZA_p_SboForm.Freeze(true);
                    CALLAZA_p_Bussiness.CALLAZA_m_SetMatrixClear(CALLAZA_p_SboForm, "CALLAZA_MODUZ");
                    CALLAZA_m_LoadForm();
                    CALLAZA_p_SboForm.Freeze(false);
                    CALLAZA_p_SboForm.Update();
                }
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }
        }

        /// <summary>
        /// Allocates a new record, checks it with query 2, and fills it through update template 3
        /// with values from callaza_i_htParamGET; the new id comes back in callaza_a_sMaxID.
        /// Returns true only when the update command succeeds. Any failure, including a missing
        /// table key, is shown in a message box and returns false.
        /// </summary>
        private bool CALLAZA_m_Zapis1PODUZ(string a_sNUZ, ref string callaza_a_sMaxID)
        {
            bool callaza_k_bRetVal = false;

            try
            {
                string callaza_k_sSelect = "";
                string callaza_k_sCond = "";
                bool callaza_k_bExistRecord = false;

                string callaza_k_sErrMsgHead = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Zapis1PODUZ_01");

                // On success callaza_a_sMaxID holds the new id. Otherwise the business layer's
                // message is thrown and shown by the catch below.
                if (CALLAZA_p_Bussiness.CALLAZA_m_AllocateRecordsPODUZ(out callaza_a_sMaxID, out callaza_i_sErrMsg))
                {

                    callaza_k_sCond = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;

                    callaza_k_sSelect = callaza_i_sSelectVerifyPODUZ.Replace("callaza_parameter2", callaza_a_sMaxID);
                    callaza_k_sSelect = callaza_k_sSelect.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);

                    // Set only here, after a successful allocation.
                    callaza_k_bExistRecord = true;
                }
                else
                {
                    throw (new Exception(callaza_i_sErrMsg));
                }

                if (callaza_k_bExistRecord)
                {
                    // The allocated row is checked with the filled query 2 before any value is
                    // written.
                    if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOKPODUZ(callaza_k_sSelect, callaza_a_sMaxID, out callaza_i_sErrMsg))
                    {
                        throw (new Exception(callaza_i_sErrMsg));
                    }

                    // These keys exist only if CALLAZA_m_ReadDZ filled the table for the same
                    // a_sNUZ. A missing key gives null, and ToString then throws into the catch
                    // below.
                    string callaza_k_sGT2 = callaza_i_htParamGET["500;" + a_sNUZ + ";0"].ToString();
                    string callaza_k_sGT3 = callaza_i_htParamGET["500;" + a_sNUZ + ";1"].ToString();
                    string callaza_k_sDS0 = callaza_i_htParamGET["500;" + a_sNUZ + ";7"].ToString();
                    string callaza_k_sDS1 = callaza_i_htParamGET["500;" + a_sNUZ + ";8"].ToString();
                    string callaza_k_sDS2 = callaza_i_htParamGET["500;" + a_sNUZ + ";5"].ToString();
                    string callaza_k_sDS3 = callaza_i_htParamGET["500;" + a_sNUZ + ";40"].ToString();
                    string callaza_k_sDS4 = callaza_i_htParamGET["500;" + a_sNUZ + ";41"].ToString();
                    string callaza_k_sDS5 = callaza_i_htParamGET["500;" + a_sNUZ + ";44"].ToString();
                    string callaza_k_sDS6 = callaza_i_htParamGET["500;" + a_sNUZ + ";47"].ToString();
                    string callaza_k_sDS7 = callaza_i_htParamGET["500;" + a_sNUZ + ";50"].ToString();
                    string callaza_k_sDV0 = callaza_i_htParamGET["500;" + a_sNUZ + ";42"].ToString();
                    string callaza_k_sDV1 = callaza_i_htParamGET["500;" + a_sNUZ + ";45"].ToString();
                    string callaza_k_sDV2 = callaza_i_htParamGET["500;" + a_sNUZ + ";48"].ToString();
                    string callaza_k_sDV3 = callaza_i_htParamGET["500;" + a_sNUZ + ";51"].ToString();
                    string callaza_k_sOST = callaza_i_htParamGET["500;" + a_sNUZ + ";65"].ToString();
                    string callaza_k_sDSF = callaza_i_htParamGET["500;" + a_sNUZ + ";70"].ToString();
                    string callaza_k_sNPRG = callaza_i_htParamGET["500;" + a_sNUZ + ";63"].ToString();
                    string callaza_k_sCISD = callaza_i_htParamGET["500;" + a_sNUZ + ";62"].ToString();

                    // Storno is the negated sum of fields 7, 8 and 5; for example 10, 2.5 and 0
                    // give -12.5.
                    decimal callaza_k_dStorno = -1 * (CALLAZA_m_ParseDecimal(callaza_k_sDS0) + CALLAZA_m_ParseDecimal(callaza_k_sDS1) + CALLAZA_m_ParseDecimal(callaza_k_sDS2));
                    // Each written DS1 to DS4 value sums a field pair: 41+42, 44+45, 47+48 and
                    // 50+51. DS0 receives field 40 unchanged.
                    decimal callaza_k_dDV1 = CALLAZA_m_ParseDecimal(callaza_k_sDS4) + CALLAZA_m_ParseDecimal(callaza_k_sDV0);
                    decimal callaza_k_dDV2 = CALLAZA_m_ParseDecimal(callaza_k_sDS5) + CALLAZA_m_ParseDecimal(callaza_k_sDV1);
                    decimal callaza_k_dDV3 = CALLAZA_m_ParseDecimal(callaza_k_sDS6) + CALLAZA_m_ParseDecimal(callaza_k_sDV2);
                    decimal callaza_k_dDV4 = CALLAZA_m_ParseDecimal(callaza_k_sDS7) + CALLAZA_m_ParseDecimal(callaza_k_sDV3);
                    // Convert.ToInt32 rounds a decimal to the nearest integer with ties to even,
                    // so 2.5 gives 2 and 3.5 gives 4. It throws OverflowException outside the
                    // Int32 range.
                    int callaza_k_iNPRG = Convert.ToInt32(CALLAZA_m_ParseDecimal(callaza_k_sNPRG));
                    int callaza_k_iCISD = Convert.ToInt32(CALLAZA_m_ParseDecimal(callaza_k_sCISD));
                    string callaza_k_sDATE = callaza_i_htParamGET["CALLAZA_EP802"].ToString();
                    // Hour, minute and second are padded to two characters each: "9", "5" and "7"
                    // give "090507", split below into TIME "0905" and SEC "07". PadLeft never
                    // shortens, so a part longer than two characters shifts the split.
                    string callaza_k_sTIME = callaza_i_htParamGET["CALLAZA_EP803"].ToString().PadLeft(2, '0') + callaza_i_htParamGET["CALLAZA_EP804"].ToString().PadLeft(2, '0') + callaza_i_htParamGET["CALLAZA_EP805"].ToString().PadLeft(2, '0');
                    // UID is the date text followed by the number from field 62 padded to five
                    // digits; for example, 42 adds "00042".
                    string callaza_k_sUID = callaza_k_sDATE + callaza_k_iCISD.ToString().PadLeft(5, '0');

                    // The id and the condition share one placeholder: with id 17 and
                    // CALLAZA_p_FCisPokl 3, it becomes "17 AND U_CALLAZA_OPKL=3".
                    string callaza_k_sUpdate = callaza_i_sSelectUpdate1PODUZ.Replace("callaza_parameter(cond)", callaza_a_sMaxID + callaza_k_sCond);
                    // Each placeholder includes its closing parenthesis, so "(U_CALLAZA_RVDU)"
                    // never matches inside "(U_CALLAZA_RVDU2)" and the order of replacements does
                    // not matter.
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_GT2)", callaza_k_sGT2);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_GT3)", callaza_k_sGT3);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_DS0)", callaza_k_sDS3);
                    // Computed decimals use the invariant culture, so their separator is a point
                    // under any locale; raw table values are inserted as the fiscal module
                    // returned them.
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_DS1)", callaza_k_dDV1.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_DS2)", callaza_k_dDV2.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_DS3)", callaza_k_dDV3.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_DS4)", callaza_k_dDV4.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_DV1)", callaza_k_sDV0);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_DV2)", callaza_k_sDV1);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_DV3)", callaza_k_sDV2);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_DV4)", callaza_k_sDV3);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_STOR)", callaza_k_dStorno.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_DSF)", callaza_k_sDSF);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_CISD)", callaza_k_iCISD.ToString());
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_NUZ)", a_sNUZ);
                    // Fixed values: NZM becomes the SQL literal NULL, the RDDU, RZDU and RVDU
                    // fields are zero, and PRED is "N".
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_NZM)", "NULL");
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_NPRG)", callaza_k_iNPRG.ToString());
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_HVDU)", callaza_k_sOST);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_RDDU)", "0");
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_RZDU0)", "0");
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_RZDU1)", "0");
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_RZDU2)", "0");
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_RZDU3)", "0");
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_RZDU4)", "0");
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_RVDU)", "0");
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_RVDU2)", "0");
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_RVDU3)", "0");
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_RVDU4)", "0");
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_PRED)", "N");
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_USER)", CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true, ""));
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_LC)", CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_VFM)", CALLAZA_p_AddOn.CALLAZA_p_VerFM);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_UID)", callaza_k_sUID);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_UPGR)", CALLAZA_p_Bussiness.CALLAZA_p_UPGR.ToString());
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_DPD)", CALLAZA_p_Bussiness.CALLAZA_p_DPUZ);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_DATE)", callaza_k_sDATE);
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_TIME)", callaza_k_sTIME.Substring(0, 4));
                    callaza_k_sUpdate = callaza_k_sUpdate.Replace("callaza_parameter(U_CALLAZA_SEC)", callaza_k_sTIME.Substring(4, 2));

                    // The error text is prefixed with the localized header fetched at the start.
                    if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_k_sUpdate, out callaza_i_sErrMsg))
                    {
                        throw (new Exception(callaza_k_sErrMsgHead + "\r\n" + callaza_i_sErrMsg));
                    }

                    callaza_k_bRetVal = true;
                }
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
            }

            // Stays false on every path except a successful update command.
            return (callaza_k_bRetVal);
        }
    }
}

/*
 * Runs the cash register's daily closure on the fiscal device and records it in PODUZ. Item "3"
 * starts either the interim DX report or, once CALLAZA_m_EnabledDZ and the two check stages pass
 * or are accepted, the full DZ report. Both paths read the register's differences with one SQL
 * template and print through the EasyPos or FM2010/FM2016 module. On a good device result they
 * write the header inside a company transaction; when CALLAZA_m_DisplayLastRecordFM returns 1, the
 * values go to CALLAZA_FDGET instead. The full closure can pause for CALLAZA_FDVV or
 * CALLAZA_FZPRG, and the activate handler resumes it through flags those forms set.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using CALLAZA.Base.AddOn;
using CALLAZA.Base.Form;
using CALLAZA.FiskalnyModul.Easypos;

namespace CALLAZA.REGPOKLADNA
{
    /// <summary>
    /// Form that runs the interim (DX) or full (DZ) daily closure for the cash register in
    /// callaza_i_sFCisPokl. It returns here through form activation after the CALLAZA_FDVV,
    /// CALLAZA_FDGET and CALLAZA_FZPRG dialogs.
    /// </summary>
    public class CALLAZA_FDDUM : CALLAZA_Form
    {
        #region Variables

        /// <summary>
        /// Assigned from the constructor argument. Every property of this form reaches the company,
        /// the fiscal modules and the business layer through this field, so nothing that uses
        /// CALLAZA_p_Bussiness can run before it is set.
        /// </summary>
        private CALLAZA_AddOn callaza_i_clsAddOn;
        /// <summary>
        /// Used as the lookup key for localized texts in CALLAZA_m_GetErrMsgForm and as the caller
        /// name for every message box. It is also passed to CALLAZA_FDGET as FORMTYPE, so renaming
        /// it changes which texts are found and what the dialog receives.
        /// </summary>
        private string callaza_i_sFormName = "CALLAZA_FDDUM";
        /// <summary>
        /// Shared scratch text. Business calls write into it as an out parameter, and several
        /// methods then show it in a message box. Each call overwrites it, so a value that must
        /// outlive another business call has to be copied to a local first.
        /// </summary>
        private string callaza_i_sErrMsg = string.Empty;
        /// <summary>
        /// Register number, copied from the add-on in CALLAZA_m_LoadForm and pasted as plain text
        /// into most SQL templates. It stays empty until the form has loaded, so the closure
        /// methods assume the load event has already run.
        /// </summary>
        private string callaza_i_sFCisPokl = "";
        #region Variables pre zavolaný formulár CALLAZA_FDVV
        /// <summary>
        /// Input table for CALLAZA_FDVV, reached through CALLAZA_p_ParamVV. It is cleared and
        /// refilled each time the withdrawal dialog is about to open, with the keys KEY, VV_PARAM,
        /// VV_VALUE, VV_HOT and VV_PLAT4 to VV_PLAT6.
        /// </summary>
        private Hashtable callaza_i_htParamVV = new Hashtable();
        /// <summary>
        /// Set from outside by CALLAZA_FDVV. The activate handler reads it and clears it once, so
        /// the closure resumes only one time per confirmation.
        /// </summary>
        private bool callaza_i_bSelectedVV = false;
        /// <summary>
        /// Set from outside when CALLAZA_FDVV is cancelled. The activate handler only clears it, so
        /// a cancel ends the full closure with nothing printed or written.
        /// </summary>
        private bool callaza_i_bCanceledVV = false;
        /// <summary>
        /// Set when the user agreed to close despite failed checks under setting SPAR 4. After the
        /// closure is recorded, it triggers CALLAZA_m_RestoreSPAR.
        /// </summary>
        private bool callaza_i_bRestoreSPAR = false;
        /// <summary>
        /// Cleared by CALLAZA_m_EnabledDZ when the previous day is still open. The full closure
        /// then skips the withdrawal dialog and goes straight to printing.
        /// </summary>
        private bool callaza_i_bVyberEnabled = true;
        #endregion Variables pre zavolaný formulár CALLAZA_FDVV
        /// <summary>
        /// Set by CALLAZA_FZPRG when it closes, so the pre-closure checks run again on the next
        /// activation.
        /// </summary>
        private bool callaza_i_bReturnFromFZPRG = false;
        /// <summary>
        /// Holds the result of the latest second-stage check. CALLAZA_m_KontrolaPredDU resets it to
        /// false before checking, and the activate handler reassigns it after CALLAZA_FZPRG
        /// returns.
        /// </summary>
        private bool callaza_i_bKontrola2 = false;
        #region Variables pre zavolaný formulár CALLAZA_FDGET
        /// <summary>
        /// The complete input for CALLAZA_FDGET. It is rebuilt in each of the four fallback blocks
        /// of the two closure methods, and only the DZ blocks add the Korekt table.
        /// </summary>
        private Hashtable callaza_i_htParamGET = new Hashtable();
        /// <summary>
        /// Set to true just before CALLAZA_FDGET is created. The public getter and setter let other
        /// forms read and change it; this class does not read it itself.
        /// </summary>
        private bool callaza_i_bActivatedGET = false;
        /// <summary>
        /// Cleared here together with the cancel flag before every CALLAZA_FDGET opening. Outside
        /// code can change both only through the write-only properties below.
        /// </summary>
        private bool callaza_i_bSelectedGET = false;
        private bool callaza_i_bCanceledGET = false;
        #endregion Variables pre zavolaný formulár CALLAZA_FDGET
        /// <summary>
        /// Register state that CALLAZA_Bussiness.m_StavInfo fills by reference. The keys read here
        /// are SHOT1, SHOT2, PHOT2, CasModulu, KP14 to KP16, VV14 to VV16 and PLAT42, PLAT52,
        /// PLAT62. Most are unboxed with (decimal) casts, so each must hold a boxed decimal. A
        /// missing key yields null, and unboxing null throws.
        /// </summary>
        private Hashtable _htParamStav = new Hashtable();
        /// <summary>
        /// Holds the TotalsAccuracy setting as text. It is parsed to int each time
        /// CALLAZA_m_KontrolaPredDU2 rounds the two cash sums.
        /// </summary>
        private string callaza_i_sSumDec = "";
        /// <summary>
        /// Input for CALLAZA_FZPRG. The reference never changes; only its contents are cleared and
        /// refilled in CALLAZA_m_KontrolaPredDU. It is exposed through the read-only
        /// CALLAZA_p_ParamFZPRG.
        /// </summary>
        private Hashtable _htParamFZPRG = new Hashtable();
        /// <summary>
        /// Setting U_CALLAZA_NZR is "Y" here. Differences are then recorded but not posted, and the
        /// header is written with ZAUC "N".
        /// </summary>
        private bool callaza_i_bNeZauctRozdiely = false;

        #region Selects
        /// <summary>
        /// These fields hold raw SQL text loaded once in the constructor. Callers fill placeholders
        /// with String.Replace, which replaces every ordinal match, and then run the result. Values
        /// enter as literal text, which is why the write methods format decimals with the invariant
        /// culture and pass NZM through CALLAZA_m_NumericOrNull first.
        /// </summary>
        private string callaza_i_sSelectPocDokl = "";
        private string callaza_i_sSelectDokl = "";
        private string callaza_i_sSelectZapisLink = "";
        private string callaza_i_sSelectNonZAUCT = "";
        private string callaza_i_sSelectOpenODLNORDN = "";
        private string callaza_i_sSelectVerifyPODUZ = "";
        private string callaza_i_sSelectUpdate1PODUZ = "";
        private string callaza_i_sSelectUpdate2PODUZ = "";
        private string callaza_i_sSelectVerifyPOPRG = "";
        private string callaza_i_sSelectUpdate1POPRG = "";
        private string callaza_i_sSelectUpdate2POPRG = "";
        private string callaza_i_sSelectUpdate3POPRG = "";
        private string callaza_i_sSelectRozdielVydavok = "";
        private string _sSelectZaokr5c = "";
        #endregion Selects
        #endregion Variables

        #region Constructors

        /// <summary>
        /// The base constructor runs first with the same three arguments. The body then loads
        /// fourteen SQL templates, each by its index in CALLAZA_p_SqlSourceFileName. Changing the
        /// numbering in that file changes which SQL each method runs.
        /// </summary>
        public CALLAZA_FDDUM(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, object callaza_a_ParentObject)
            : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            // This must come before the template loads, because CALLAZA_p_Bussiness reads this
            // field. Moving it below them would make every CALLAZA_m_GetSelectFromXml call
            // dereference null.
            callaza_i_clsAddOn = callaza_a_clsAddOn;
            
            callaza_i_sSelectPocDokl = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 3);
            callaza_i_sSelectDokl = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 4);
            callaza_i_sSelectZapisLink = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 6);
            callaza_i_sSelectNonZAUCT = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 9);
            callaza_i_sSelectOpenODLNORDN = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 10);
            callaza_i_sSelectVerifyPODUZ = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 12);
            callaza_i_sSelectUpdate1PODUZ = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 13);
            callaza_i_sSelectUpdate2PODUZ = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 14);
            callaza_i_sSelectVerifyPOPRG = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 15);
            callaza_i_sSelectUpdate1POPRG = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 16);
            callaza_i_sSelectUpdate2POPRG = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 17);
            callaza_i_sSelectUpdate3POPRG = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 18);
            callaza_i_sSelectRozdielVydavok = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 19);
            this._sSelectZaokr5c = this.CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(this.CALLAZA_p_SqlSourceFileName, 31);
        }
        #endregion Constructors

        #region Properties

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get
            {
                return callaza_i_clsAddOn;
            }
        }

        /// <summary>
        /// Read through the add-on on every access instead of being cached. It therefore follows
        /// whatever business object the add-on holds at that moment.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get
            {
                return CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
            }
        }
        #region Properties pre zavolaný formulár CALLAZA_FDVV

        #region Vstup

        /// <summary>
        /// The setter lets another form swap in a new table.
        /// CALLAZA_m_UplnaDennaUzavierkaEP2010Check clears and refills whichever table is current
        /// when it opens CALLAZA_FDVV.
        /// </summary>
        public Hashtable CALLAZA_p_ParamVV
        {
            get
            {
                return callaza_i_htParamVV;
            }
            set
            {
                callaza_i_htParamVV = value;
            }
        }
        #endregion Vstup
        #region Výstup

        /// <summary>
        /// Write-only. Setting it to true is the only way the full closure resumes after the
        /// withdrawal dialog, because the activate handler is the sole reader.
        /// </summary>
        public bool CALLAZA_p_SelectedVV
        {
            set
            {
                callaza_i_bSelectedVV = value;
            }
        }

        public bool CALLAZA_p_CanceledVV
        {
            set
            {
                callaza_i_bCanceledVV = value;
            }
        }
        #endregion Výstup
        #endregion Properties pre zavolaný formulár CALLAZA_FDVV
        /// <summary>
        /// Write-only. CALLAZA_FZPRG sets it on closing, and the next activation of this form
        /// consumes it and reruns the second-stage checks.
        /// </summary>
        public bool CALLAZA_p_ReturnFromFZPRG
        {
            set
            {
                callaza_i_bReturnFromFZPRG = value;
            }
        }
        #region Properties pre zavolaný formulár CALLAZA_FDGET

        #region Vstup

        /// <summary>
        /// Read and replaceable from outside, so CALLAZA_FDGET can take the values that the
        /// fallback blocks prepare. The key names must match what that dialog reads.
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
        #endregion Vstup
        #region Výstup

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
        #endregion Výstup
        #endregion Properties pre zavolaný formulár CALLAZA_FDGET
        /// <summary>
        /// Getter only. Callers can change the table's contents but cannot replace the table
        /// itself.
        /// </summary>
        public Hashtable CALLAZA_p_ParamFZPRG
        {
            get
            {
                return _htParamFZPRG;
            }
        }
        #endregion Properties

        #region Methods
        #region PROTECTED

        /// <summary>
        /// CALLAZA_m_LoadForm runs before the base load logic, so the register number, the shown
        /// date, time and register, and the NZR setting are ready first. LoadForm rethrows its
        /// exceptions, so a failure there skips the base call.
        /// </summary>
        protected override void CALLAZA_m_FormLoadEvent()
        {
            CALLAZA_m_LoadForm();

            base.CALLAZA_m_FormLoadEvent();
        }

        /// <summary>
        /// The base handler runs first and assigns BubbleEvent, as the out parameter requires. The
        /// two resume paths are then checked in a fixed order: CALLAZA_FDVV first, then
        /// CALLAZA_FZPRG. Any exception is swallowed, so activation itself never fails; the closure
        /// methods show their own errors.
        /// </summary>
        protected override void CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            base.CALLAZA_m_FORM_ACTIVATE_BeforeActionFALSE(ref pVal, out BubbleEvent);
            try
            {
                #region Formulár CALLAZA_FDVV
                if (callaza_i_bSelectedVV)
                {
                    // The flag is cleared before the closure runs, not after. An activation that
                    // arrives while the closure is still working, or after it has thrown,
                    // therefore cannot start it a second time.
                    callaza_i_bSelectedVV = false;

                    #region Zápis záznamu o hlavičke dennej uzávierky do PODUZ.
                    // Re-reads the register state, because the user's choice in CALLAZA_FDVV may
                    // have changed it. The check runs again with bVyber false so that the dialog
                    // is not shown a second time.
                    CALLAZA_p_Bussiness.m_StavInfo(ref _htParamStav);
                    
                    // When called with false, a non-zero SHOT2 leads straight to
                    // CALLAZA_m_UplnaDennaUzavierkaEP2010 followed by m_PrenosHotPoDU. A zero
                    // SHOT2 leads to the closure alone. A failed clock check stops both.
                    CALLAZA_m_UplnaDennaUzavierkaEP2010Check(false);
                    #endregion Zápis záznamu o hlavičke dennej uzávierky do PODUZ.
                }
                else if (callaza_i_bCanceledVV)
                {
                    // A cancel only resets the flag. No state from the aborted attempt needs
                    // undoing, because nothing was printed or written before the dialog opened.
                    callaza_i_bCanceledVV = false;
                }
                #endregion Formulár CALLAZA_FDVV
                #region Formulár CALLAZA_FZPRG

                if (callaza_i_bReturnFromFZPRG)
                {
                    // Cleared first, so the recheck runs once per return from CALLAZA_FZPRG. The
                    // closure itself does not start here; the user presses item "3" again, and
                    // that runs both check stages anew.
                    callaza_i_bReturnFromFZPRG = false;

                    // Unposted documents may have been handled in CALLAZA_FZPRG, so the
                    // second-stage checks run again. Their result is only stored.
                    CALLAZA_p_Bussiness.m_StavInfo(ref _htParamStav);
                    // m_StavInfo must run before this call, because CALLAZA_m_KontrolaPredDU2
                    // reads SHOT1 from _htParamStav. Skipping the refresh would compare against
                    // the state from before the documents were handled.
                    callaza_i_bKontrola2 = this.CALLAZA_m_KontrolaPredDU2();
                }
                #endregion Formulár CALLAZA_FZPRG
            }
            catch
            { }
        }

        /// <summary>
        /// Only item "3" is handled here. The base handler runs after the closure code with the
        /// same event, so BubbleEvent comes from the base class.
        /// </summary>
        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref SAPbouiCOM.ItemEvent pVal, out bool BubbleEvent)
        {
            #region Spracovanie udalostí
            if (pVal.ItemUID == "3") // tlačidlo Spustiť
            {
                // The interim closure skips the register-state checks. The full closure needs
                // CALLAZA_m_EnabledDZ to allow it, and otherwise the form is closed with item "2".
                if (CALLAZA_GlobalVars.bPriebeznaDU || CALLAZA_m_EnabledDZ())
                {
                    // CALLAZA_m_EnabledDZ runs before the checks. It can clear
                    // callaza_i_bVyberEnabled for this press, and the withdrawal decision in the
                    // full closure depends on that flag.
                    if (!CALLAZA_GlobalVars.bPriebeznaDU)
                    {
                        // The full closure starts only when the first-stage check returns true.
                        // When that check opens CALLAZA_FZPRG instead, it returns false, and
                        // nothing more happens until the user presses the button again.
                        if (CALLAZA_m_KontrolaPredDU()) CALLAZA_m_UplnaDennaUzavierkaEP2010Check(true);
                    }
                    else
                    {
                        // The interim path neither checks for unposted documents nor compares cash
                        // sums. It goes straight to the DX print.
                        CALLAZA_m_PriebeznaDennaUzavierka();
                    }
                }
                else
                {
                    CALLAZA_p_SboForm.Items.Item("2").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                }
            }
            #endregion Spracovanie udalostí
            
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }
        #endregion PROTECTED
        #region PRIVATE

        /// <summary>
        /// Fills the shown fields and reads the settings the closure needs. Any exception is
        /// rethrown, so a load failure reaches the caller of the form load event.
        /// </summary>
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                // The number comes from the add-on rather than the form. Every SQL template filled
                // later uses this value, so it must be set before either closure path runs.
                callaza_i_sFCisPokl = CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;

                // Uskutočnené operácie, ktoré súvisia s načítaním zobrazovaných údajov z predchádzajúceho formulára.
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EDATE", CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(0, 0, "15"));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_ETIME", CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(0, 0, "16"));
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_EOPKL", callaza_i_sFCisPokl);
                
                // Zobrazenie aktuálnych dokladov na fiškálnej pamäti.
                CALLAZA_p_Bussiness.CALLAZA_m_DisplayFM();

                // TotalsAccuracy gives the number of decimals for the cash-sum comparison in
                // CALLAZA_m_KontrolaPredDU2. It is parsed as int, so an empty value gives 0.
                CALLAZA_p_Bussiness.CALLAZA_m_GetAdminInfo("TotalsAccuracy", ref callaza_i_sSumDec);

                // Only an exact "Y" switches off posting of differences. Any other value,
                // including an empty one, leaves posting on.
                callaza_i_bNeZauctRozdiely = this.CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_NZR") == "Y";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region CALLAZA_m_PriebeznaDennaUzavierka
        private void CALLAZA_m_PriebeznaDennaUzavierka()
        {
            // sSQL is reused for each query. dtDocuments is declared outside the try so the
            // finally block can release it in every outcome.
            string sSQL;
            DataTable dtDocuments = null;
            try
            {
                // All totals start at zero and keep that value when the query returns no rows. The
                // header then records zero differences.
                int iDocsFM = 0;
                decimal dHVFM = 0;
                decimal dRZAKL0 = 0, dRZAKL1 = 0, dRZAKL2 = 0, dRZAKL3 = 0, dRZAKL4 = 0, dRZAKL5 = 0;
                decimal dRVAT = 0, dRVAT2 = 0, dRVAT3 = 0, dRVAT4 = 0, dRVAT5 = 0;

                #region Prepare data
                // This template uses the plain placeholder "callaza_parameter". The register
                // number replaces every occurrence of it.
                sSQL = callaza_i_sSelectPocDokl.Replace("callaza_parameter", callaza_i_sFCisPokl);
                dtDocuments = this.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sSQL);
                if (dtDocuments.Rows.Count > 0)
                {
                    // Only the first row is read. The column names cnt, hvfm, rzakl0 to rzakl5,
                    // rvat and rvat2 to rvat5 must exist in the result, because the DataRow
                    // indexer throws ArgumentException for an unknown column.
                    iDocsFM = this.CALLAZA_m_ParseInt(dtDocuments.Rows[0]["cnt"].ToString());
                    dHVFM = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["hvfm"].ToString());
                    dRZAKL0 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rzakl0"].ToString());
                    dRZAKL1 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rzakl1"].ToString());
                    dRZAKL2 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rzakl2"].ToString());
                    dRZAKL3 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rzakl3"].ToString());
                    dRZAKL4 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rzakl4"].ToString());
                    dRZAKL5 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rzakl5"].ToString());
                    dRVAT = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rvat"].ToString());
                    dRVAT2 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rvat2"].ToString());
                    dRVAT3 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rvat3"].ToString());
                    dRVAT4 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rvat4"].ToString());
                    dRVAT5 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rvat5"].ToString());
                }
                #endregion Prepare data
                #region Peridoc investment

                ArrayList alInvoices = new ArrayList();
                // Builds the extra print lines for the DX report. alInvoices starts empty, so only
                // what CALLAZA_m_PrepareU1U9 adds is used.
                string sIDS_DS = this.CALLAZA_p_Bussiness.CALLAZA_m_PrepareU1U9("DX", callaza_i_sFCisPokl, alInvoices);
                #endregion Peridoc investment
                #region Fiscal module

                string sDoklad = "";
                string sFM_Err;
                Hashtable htPostData = new Hashtable();
                Hashtable htResult = new Hashtable();

                // The two device families use different key sets for the same figures. Each branch
                // seeds, reads and forwards its own keys, and CALLAZA_m_Zapis1PODUZ mirrors the
                // same split.
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    // The keys are seeded with empty text and passed by reference to the print
                    // call, which fills them. The reads below index these same keys. A key missing
                    // from the table gives null from the Hashtable indexer, and the ToString call
                    // on it throws NullReferenceException.
                    htPostData.Add("20", "");
                    htPostData.Add("21", "");
                    htPostData.Add("22", "");
                    htPostData.Add("24", "");
                    htPostData.Add("26", "");
                    htPostData.Add("28", "");
                    htPostData.Add("30", "");
                    htPostData.Add("32", "");
                    htPostData.Add("34", "");
                    htPostData.Add("36", "");
                    htPostData.Add("38", "");
                    htPostData.Add("40", "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_z0, "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_z1, "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_z2, "");
                    htPostData.Add("71", "");
                    htPostData.Add("74", "");
                    htPostData.Add("77", "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_d1, "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_d2, "");
                    htPostData.Add("72", "");
                    htPostData.Add("75", "");
                    htPostData.Add("78", "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_hv, "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_docs, "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_docs2, "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.DUdocs, "");

                    // These are the two result keys read after the print: "0" goes to sFM_Err and
                    // "160" goes to sDoklad.
                    htResult.Add("0", "");
                    htResult.Add("160", "");

                    // The terminal-services variant takes the same report name, for example "DX_3"
                    // for local register "3". It also receives the values of CALLAZA_m_GetPath_TS,
                    // CALLAZA_m_GetTimeLoop_TS and CALLAZA_m_GetAttemptNumber_TS.
                    if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacUzavierkaFM("DX_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, "DX", ref htPostData, ref htResult, sIDS_DS);
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacUzavierkaFM_TS("DX_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, "DX", ref htPostData, ref htResult, sIDS_DS, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }

                    sFM_Err = htResult["0"].ToString();
                    sDoklad = htResult["160"].ToString();

                    string sErrMsg1 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PriebeznaDennaUzavierka_01");
                    string sErrMsg2 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PriebeznaDennaUzavierka_02");
                    // The interim closure always passes true as the second argument. The full
                    // closure passes the DU flag decoded from the device's error register instead.
                    string sVyhodnotenie = this.CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(sFM_Err, true, sErrMsg1, sErrMsg2);

                    if (sVyhodnotenie == "0" || sVyhodnotenie == "1") // Fiškálny proces prebehol úspešne alebo došlo k duplicite fiškálneho kódu DU
                    {
                        // The transaction opens only after the device has reported success, so a
                        // failed print leaves the database unchanged. The header allocation and
                        // write both run inside it.
                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();

                        string sIDS_PODUZ = "";
                        // "Y" marks the header as interim. Unlike the full closure, this path
                        // writes only the first header part: it links no documents, posts no
                        // differences and does not call CALLAZA_m_Zapis2PODUZ.
                        if (this.CALLAZA_m_Zapis1PODUZ("Y", ref sIDS_PODUZ, ref htPostData, ref htResult, iDocsFM, dHVFM, dRVAT, dRVAT2, dRVAT3, dRVAT4, dRZAKL0, dRZAKL1, dRZAKL2, dRZAKL3, dRZAKL4, dRVAT5, dRZAKL5))
                        {
                            // Commit happens only if the transaction is still open; the
                            // InTransaction check guards against calling EndTransaction when
                            // nothing is open. The success message follows the commit, so it
                            // appears only once the header is stored.
                            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                            {
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                            }
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Priebežná denná uzávierka bola úspešne vykonaná." + "\r\n" + "Rozdiely: Suma=" + this.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dHVFM, 2) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency + "   Základ=" + this.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dRZAKL0 + dRZAKL1 + dRZAKL2 + dRZAKL3 + dRZAKL4, 2) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency + "   DPH=" + this.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dRVAT + dRVAT2 + dRVAT3 + dRVAT4, 2) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency, 1);
                        }
                        else
                        {
                            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                            {
                                // CALLAZA_m_Zapis1PODUZ returns false after showing its own
                                // message, so only the rollback remains to be done here.
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                            }
                        }
                        // The form closes after both the commit and the rollback. Starting another
                        // closure needs a fresh form.
                        this.CALLAZA_p_SboForm.Close();
                    }
                    else if (this.CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this, "DX", sFM_Err) == 1)
                    {
                        // The table is cleared first because Hashtable.Add throws
                        // ArgumentException on a duplicate key, and the table may still hold keys
                        // from an earlier fallback.
                        this.CALLAZA_p_ParamGET.Clear();
                        this.CALLAZA_p_ParamGET.Add("KEY", "DX");
                        this.CALLAZA_p_ParamGET.Add("FORM", this.CALLAZA_p_SboForm.UniqueID);
                        this.CALLAZA_p_ParamGET.Add("FORMTYPE", this.callaza_i_sFormName);
                        this.CALLAZA_p_ParamGET.Add("SelectVerifyPODUZ", this.callaza_i_sSelectVerifyPODUZ);
                        this.CALLAZA_p_ParamGET.Add("SelectUpdate1PODUZ", this.callaza_i_sSelectUpdate1PODUZ);
                        this.CALLAZA_p_ParamGET.Add("SelectDokl", this.callaza_i_sSelectDokl);
                        this.CALLAZA_p_ParamGET.Add("SelectZapisLink", this.callaza_i_sSelectZapisLink);
                        // The device count is passed on as the next number. For example, a DUdocs
                        // value of "17" becomes 18, and a Sden_docs value of "41" becomes 42.
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP601", this.CALLAZA_m_ParseInt(htPostData[CALLAZA_EasyPoseKasa.GetValue.DUdocs].ToString()) + 1); // iDocsPRGDUN
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP602", this.CALLAZA_m_ParseInt(htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_docs].ToString()) + 1); // iDocsODUZN
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP603", this.CALLAZA_m_ParseDecimal(htPostData["20"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP604", this.CALLAZA_m_ParseDecimal(htPostData["21"].ToString()));
                        // The EasyPos key set has no keys for EP605 to EP607 or EP614 to EP617, so
                        // these are sent as zero. The non-EasyPos branch fills them from its own
                        // keys.
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP605", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP606", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP607", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP608", this.CALLAZA_m_ParseDecimal(htPostData["36"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP609", this.CALLAZA_m_ParseDecimal(htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_z0].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP610", this.CALLAZA_m_ParseDecimal(htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_z1].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP611", this.CALLAZA_m_ParseDecimal(htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_d1].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP612", this.CALLAZA_m_ParseDecimal(htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_z2].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP613", this.CALLAZA_m_ParseDecimal(htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_d2].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP614", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP615", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP616", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP617", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP618", sDoklad);
                        // CALLAZA_FDGET shows and stores rate 5 (EP619 base, EP620 VAT) too; the device does not report it here.
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP619", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP620", decimal.Zero);
                        // NZM is taken from the form item and passed through
                        // CALLAZA_m_NumericOrNull. Text that is not numeric makes that method
                        // throw FormatException. The outer catch then shows the error, and
                        // CALLAZA_FDGET never opens.
                        string sNZM = this.CALLAZA_p_Items["CALLAZA_ENZM"].CALLAZA_p_ValueConverted;
                        sNZM = this.CALLAZA_m_NumericOrNull(sNZM);
                        // The device value goes in as the device returned it. The register
                        // differences below are turned into text with the current culture, whereas
                        // CALLAZA_m_Zapis1PODUZ formats the same values with the invariant
                        // culture.
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_HVDU", htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_hv].ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_NPRG", iDocsFM.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RDDU", dHVFM.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU0", dRZAKL0.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU1", dRZAKL1.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU2", dRZAKL2.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU3", dRZAKL3.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU4", dRZAKL4.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU5", dRZAKL5.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU", dRVAT.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU2", dRVAT2.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU3", dRVAT3.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU4", dRVAT4.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU5", dRVAT5.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_NZM", sNZM);
                        // The header flag matches what the direct path writes: "Y" for DX here and
                        // "N" in the two DZ fallbacks.
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_PRED", "Y");
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_USER", this.CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true));
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_LC", CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_VFM", CALLAZA_p_AddOn.CALLAZA_p_VerFM);
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_UPGR", CALLAZA_p_Bussiness.CALLAZA_p_UPGR.ToString());

                        // These flags are set before the dialog opens, so CALLAZA_FDGET starts
                        // with a clean result state.
                        this.CALLAZA_p_ActivatedGET = true;
                        this.CALLAZA_p_SelectedGET = false;
                        this.CALLAZA_p_CanceledGET = false;
                        
                        // Zobrazenie formulára CALLAZA_FDGET
                        CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                    }
                    else
                    {
                        // This is the case where the device result was neither a success nor
                        // something CALLAZA_m_DisplayLastRecordFM asked to review. The form closes
                        // without writing anything.
                        this.CALLAZA_p_SboForm.Close();
                    }
                }
                else // Iná verzia fiškálnych pamätí (FM2010, FM2016).
                {
                    // Key set for the FM2010 and FM2016 devices. It must match what
                    // CALLAZA_m_Zapis1PODUZ reads in its non-EasyPos branch.
                    htPostData.Add("20", "");
                    htPostData.Add("21", "");
                    htPostData.Add("22", "");
                    htPostData.Add("32", "");
                    htPostData.Add("26", "");
                    htPostData.Add("40", "");
                    htPostData.Add("41", "");
                    htPostData.Add("43", "");
                    htPostData.Add("45", "");
                    htPostData.Add("47", "");
                    htPostData.Add("42", "");
                    htPostData.Add("44", "");
                    htPostData.Add("46", "");
                    htPostData.Add("48", "");
                    htPostData.Add("49", "");
                    htPostData.Add("152", "");
                    htPostData.Add("50", "");
                    htPostData.Add("51", "");
                    htPostData.Add("63", "");

                    // Only the two result keys read below are seeded; the other device values come
                    // back through htPostData.
                    htResult.Add("0", "");
                    htResult.Add("160", "");

                    if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacUzavierkaFM("DX_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, "DX", ref htPostData, ref htResult, sIDS_DS);
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacUzavierkaFM_TS("DX_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, "DX", ref htPostData, ref htResult, sIDS_DS, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                    // These lines mirror the EasyPos branch. From here on the two branches differ
                    // only in which htPostData keys feed the header and the dialog.
                    sFM_Err = htResult["0"].ToString();
                    sDoklad = htResult["160"].ToString();

                    string sErrMsg1 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PriebeznaDennaUzavierka_01");
                    string sErrMsg2 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_PriebeznaDennaUzavierka_02");
                    string sVyhodnotenie = this.CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(sFM_Err, true, sErrMsg1, sErrMsg2);

                    if (sVyhodnotenie == "0" || sVyhodnotenie == "1") // Fiškálny proces prebehol úspešne alebo došlo k duplicite fiškálneho kódu DU
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();

                        string sIDS_PODUZ = "";
                        if (this.CALLAZA_m_Zapis1PODUZ("Y", ref sIDS_PODUZ, ref htPostData, ref htResult, iDocsFM, dHVFM, dRVAT, dRVAT2, dRVAT3, dRVAT4, dRZAKL0, dRZAKL1, dRZAKL2, dRZAKL3, dRZAKL4, dRVAT5, dRZAKL5))
                        {
                            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                            {
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                            }
                            // This success text sums all six bases and all five VAT amounts, each
                            // shown with two decimals and followed by the local currency code.
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Priebežná denná uzávierka bola úspešne vykonaná." + "\r\n" + "Rozdiely: Suma=" + this.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dHVFM, 2) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency + "   Základ=" + this.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dRZAKL0 + dRZAKL1 + dRZAKL2 + dRZAKL3 + dRZAKL4 + dRZAKL5, 2) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency + "   DPH=" + this.CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dRVAT + dRVAT2 + dRVAT3 + dRVAT4 + dRVAT5, 2) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency, 1);
                        }
                        else
                        {
                            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                            {
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                            }
                        }
                        this.CALLAZA_p_SboForm.Close();
                    }
                    else if (this.CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this, "DX", sFM_Err) == 1)
                    {
                        this.CALLAZA_p_ParamGET.Clear();
                        this.CALLAZA_p_ParamGET.Add("KEY", "DX");
                        this.CALLAZA_p_ParamGET.Add("FORM", this.CALLAZA_p_SboForm.UniqueID);
                        this.CALLAZA_p_ParamGET.Add("FORMTYPE", this.callaza_i_sFormName);
                        this.CALLAZA_p_ParamGET.Add("SelectVerifyPODUZ", this.callaza_i_sSelectVerifyPODUZ);
                        this.CALLAZA_p_ParamGET.Add("SelectUpdate1PODUZ", this.callaza_i_sSelectUpdate1PODUZ);
                        this.CALLAZA_p_ParamGET.Add("SelectDokl", this.callaza_i_sSelectDokl);
                        this.CALLAZA_p_ParamGET.Add("SelectZapisLink", this.callaza_i_sSelectZapisLink);
                        // In this family the counters come from keys "63" and "50". As in the
                        // EasyPos branch, each is raised by one, so "17" becomes 18.
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP601", this.CALLAZA_m_ParseInt(htPostData["63"].ToString()) + 1); // iDocsPRGDUN
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP602", this.CALLAZA_m_ParseInt(htPostData["50"].ToString()) + 1); // iDocsODUZN
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP603", this.CALLAZA_m_ParseDecimal(htPostData["20"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP604", this.CALLAZA_m_ParseDecimal(htPostData["21"].ToString()));
                        // Unlike EasyPos, this family reports values for EP605 to EP607 and EP614
                        // to EP617, so every field up to EP617 is filled from a device key.
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP605", this.CALLAZA_m_ParseDecimal(htPostData["22"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP606", this.CALLAZA_m_ParseDecimal(htPostData["32"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP607", this.CALLAZA_m_ParseDecimal(htPostData["26"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP608", this.CALLAZA_m_ParseDecimal(htPostData["152"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP609", this.CALLAZA_m_ParseDecimal(htPostData["40"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP610", this.CALLAZA_m_ParseDecimal(htPostData["41"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP611", this.CALLAZA_m_ParseDecimal(htPostData["42"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP612", this.CALLAZA_m_ParseDecimal(htPostData["43"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP613", this.CALLAZA_m_ParseDecimal(htPostData["44"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP614", this.CALLAZA_m_ParseDecimal(htPostData["45"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP615", this.CALLAZA_m_ParseDecimal(htPostData["46"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP616", this.CALLAZA_m_ParseDecimal(htPostData["47"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP617", this.CALLAZA_m_ParseDecimal(htPostData["48"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP618", sDoklad);
                        // CALLAZA_FDGET shows and stores rate 5 (EP619 base, EP620 VAT) too; the device does not report it here.
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP619", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP620", decimal.Zero);
                        string sNZM = this.CALLAZA_p_Items["CALLAZA_ENZM"].CALLAZA_p_ValueConverted;
                        sNZM = this.CALLAZA_m_NumericOrNull(sNZM);
                        // The device value for U_CALLAZA_HVDU is read from key "49" here, where
                        // the EasyPos branch uses Sden_hv.
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_HVDU", htPostData["49"].ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_NPRG", iDocsFM.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RDDU", dHVFM.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU0", dRZAKL0.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU1", dRZAKL1.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU2", dRZAKL2.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU3", dRZAKL3.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU4", dRZAKL4.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU5", dRZAKL5.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU", dRVAT.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU2", dRVAT2.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU3", dRVAT3.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU4", dRVAT4.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU5", dRVAT5.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_NZM", sNZM);
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_PRED", "Y");
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_USER", this.CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true));
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_LC", CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_VFM", CALLAZA_p_AddOn.CALLAZA_p_VerFM);
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_UPGR", CALLAZA_p_Bussiness.CALLAZA_p_UPGR.ToString());

                        this.CALLAZA_p_ActivatedGET = true;
                        this.CALLAZA_p_SelectedGET = false;
                        this.CALLAZA_p_CanceledGET = false;
                        
                        // Zobrazenie formulára CALLAZA_FDGET
                        CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                    }
                    else
                    {
                        this.CALLAZA_p_SboForm.Close();
                    }
                }
                #endregion Fiscal module
            }
            catch (Exception ex)
            {
                // The rollback runs only if a transaction is open. Exceptions thrown before
                // StartTransaction, or after the commit, therefore do not call EndTransaction.
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1);
            }
            finally
            {
                // The table is released in every outcome, including after a message box or the
                // opening of CALLAZA_FDGET.
                this.CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtDocuments);
            }
        }
        #endregion CALLAZA_m_PriebeznaDennaUzavierka

        #region CALLAZA_m_UplnaDennaUzavierkaEP2010Check
        /// <summary>
        /// Entry to the full closure. It computes the cash in the drawer, checks the device clock,
        /// and either asks for the withdrawal amount in CALLAZA_FDVV or closes directly.
        /// </summary>
        private void CALLAZA_m_UplnaDennaUzavierkaEP2010Check(bool callaza_a_bVyber)
        {
            try
            {
                // htHodnoty starts empty, and this method never adds to it. It reaches
                // CALLAZA_FDGET as the Korekt table only when the closure falls back to that
                // dialog.
                Hashtable htHodnoty = new Hashtable();
                #region Kontrola startovacieho stavu a výber
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    #region Verzia FM_EasyPos
                    // The unboxing casts throw if m_StavInfo has not filled these keys with
                    // decimals. Every caller therefore refreshes _htParamStav before calling this
                    // method.
                    decimal dSHOT2 = (decimal)_htParamStav["SHOT2"];
                    // Each non-cash payment figure is KP minus VV plus PLAT. For example, KP14 =
                    // 50, VV14 = 10 and PLAT42 = 5 give 45.
                    decimal dVstupPlatba4 = (decimal)_htParamStav["KP14"] - (decimal)_htParamStav["VV14"] + (decimal)_htParamStav["PLAT42"];
                    decimal dVstupPlatba5 = (decimal)_htParamStav["KP15"] - (decimal)_htParamStav["VV15"] + (decimal)_htParamStav["PLAT52"];
                    decimal dVstupPlatba6 = (decimal)_htParamStav["KP16"] - (decimal)_htParamStav["VV16"] + (decimal)_htParamStav["PLAT62"];
                    // Cash held by the device without the three other payment types. For example,
                    // SHOT2 = 300 with payment figures 45, 0 and 15 gives 240, which the dialog
                    // receives as VV_HOT.
                    decimal dHotFM = dSHOT2 - dVstupPlatba4 - dVstupPlatba5 - dVstupPlatba6;

                    // The device clock text, trimmed, is compared with an empty second argument.
                    // When the check fails, the reason arrives in callaza_i_sErrMsg and the method
                    // returns before printing anything.
                    if (!this.CALLAZA_p_Bussiness.CALLAZA_m_CompareDates(_htParamStav["CasModulu"].ToString().Trim(), "", out callaza_i_sErrMsg))
                    {
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1);
                        return;
                    }

                    // With nothing in the drawer, no withdrawal is asked for and no cash is
                    // transferred, so only the closure runs.
                    if (dSHOT2 == decimal.Zero)
                    {
                        CALLAZA_m_UplnaDennaUzavierkaEP2010(dSHOT2, htHodnoty);
                    }
                    else
                    {
                        #region Voľba hodnôt pre celodennú uzávierku
                        // When the dialog is allowed, the method returns here. The closure
                        // continues from the activate handler once CALLAZA_FDVV sets SelectedVV.
                        if (callaza_a_bVyber && callaza_i_bVyberEnabled)
                        {
                            // The table is cleared before Add, which would throw on keys left from
                            // an earlier opening. VV_VALUE carries the full SHOT2, and VV_HOT
                            // carries the cash part computed above.
                            this.CALLAZA_p_ParamVV.Clear();
                            this.CALLAZA_p_ParamVV.Add("KEY", "");
                            this.CALLAZA_p_ParamVV.Add("VV_PARAM", "VYBER");
                            this.CALLAZA_p_ParamVV.Add("VV_VALUE", dSHOT2);
                            this.CALLAZA_p_ParamVV.Add("VV_HOT", dHotFM);
                            this.CALLAZA_p_ParamVV.Add("VV_PLAT4", dVstupPlatba4);
                            this.CALLAZA_p_ParamVV.Add("VV_PLAT5", dVstupPlatba5);
                            this.CALLAZA_p_ParamVV.Add("VV_PLAT6", dVstupPlatba6);

                            // Both result flags are reset before the dialog opens, so a value left
                            // from an earlier run cannot resume or cancel this one.
                            this.CALLAZA_p_SelectedVV = false;
                            this.CALLAZA_p_CanceledVV = false;

                            // Zobrazenie formulára CALLAZA_FDVV
                            CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDVV", this, true);
                            return;
                        }
                        #endregion Voľba hodnôt pre celodennú uzávierku
                        else
                        {
                            #region Uplnadenna uzavierka na EasyPos fiskálnej pamäti
                            // The closure shows its own errors and returns normally, so
                            // m_PrenosHotPoDU runs after it whichever way the closure ended.
                            CALLAZA_m_UplnaDennaUzavierkaEP2010(dSHOT2, htHodnoty);
                            #endregion Uplnadenna uzavierka na EasyPos fiskálnej pamäti
                            #region Prenos hotovosti pre zaučtovanie v SAP až po vykonaní DU.
                            // Both methods receive the full SHOT2 and the same empty htHodnoty
                            // table.
                            m_PrenosHotPoDU(dSHOT2, htHodnoty);
                            #endregion Prenos hotovosti pre zaučtovanie v SAP až po vykonaní DU.
                        }
                    }
                    #endregion Verzia FM_EasyPos
                }
                else
                {
                    #region Iná verzia fm ako EasyPos (napr. FM2010)
                    // This computation and flow are the same as in the EasyPos branch. The device
                    // family matters only inside the methods called from here.
                    decimal dSHOT2 = (decimal)_htParamStav["SHOT2"];
                    decimal dVstupPlatba4 = (decimal)_htParamStav["KP14"] - (decimal)_htParamStav["VV14"] + (decimal)_htParamStav["PLAT42"];
                    decimal dVstupPlatba5 = (decimal)_htParamStav["KP15"] - (decimal)_htParamStav["VV15"] + (decimal)_htParamStav["PLAT52"];
                    decimal dVstupPlatba6 = (decimal)_htParamStav["KP16"] - (decimal)_htParamStav["VV16"] + (decimal)_htParamStav["PLAT62"];
                    decimal dHotFM = dSHOT2 - dVstupPlatba4 - dVstupPlatba5 - dVstupPlatba6;

                    if (!this.CALLAZA_p_Bussiness.CALLAZA_m_CompareDates(_htParamStav["CasModulu"].ToString().Trim(), "", out callaza_i_sErrMsg))
                    {
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1);
                        return;
                    }

                    if (dSHOT2 == decimal.Zero)
                    {
                        CALLAZA_m_UplnaDennaUzavierkaEP2010(dSHOT2, htHodnoty);
                    }
                    else
                    {
                        #region Voľba hodnôt pre celodennú uzávierku
                        if (callaza_a_bVyber && callaza_i_bVyberEnabled)
                        {
                            this.CALLAZA_p_ParamVV.Clear();
                            this.CALLAZA_p_ParamVV.Add("KEY", "");
                            this.CALLAZA_p_ParamVV.Add("VV_PARAM", "VYBER");
                            this.CALLAZA_p_ParamVV.Add("VV_VALUE", dSHOT2);
                            this.CALLAZA_p_ParamVV.Add("VV_HOT", dHotFM);
                            this.CALLAZA_p_ParamVV.Add("VV_PLAT4", dVstupPlatba4);
                            this.CALLAZA_p_ParamVV.Add("VV_PLAT5", dVstupPlatba5);
                            this.CALLAZA_p_ParamVV.Add("VV_PLAT6", dVstupPlatba6);

                            this.CALLAZA_p_SelectedVV = false;
                            this.CALLAZA_p_CanceledVV = false;

                            // Zobrazenie formulára CALLAZA_FDVV
                            CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDVV", this, true);
                            return;
                        }
                        #endregion Voľba hodnôt pre celodennú uzávierku
                        else
                        {
                            #region Uplnadenna uzavierka na 2010 fiskálnej pamäti
                            CALLAZA_m_UplnaDennaUzavierkaEP2010(dSHOT2, htHodnoty);
                            #endregion Uplnadenna uzavierka na 2010 fiskálnej pamäti
                            #region Prenos hotovosti pre zaučtovanie v SAP až po vykonaní DU.
                            m_PrenosHotPoDU(dSHOT2, htHodnoty);
                            #endregion Prenos hotovosti pre zaučtovanie v SAP až po vykonaní DU.
                        }
                    }
                    #endregion Iná verzia fm ako EasyPos (napr. FM2010)
                }
                #endregion Kontrola startovacieho stavu a výber
            }
            catch (Exception ex)
            {
                // A failed cast or a device error anywhere in the check ends up here as a single
                // message; the form stays open.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1);
            }
        }
        #endregion CALLAZA_m_UplnaDennaUzavierkaEP2010Check

        #region CALLAZA_m_UplnaDennaUzavierkaEP2010

        /// <summary>
        /// Full DZ closure. It reads the differences, decides whether they can be posted, prints
        /// DZ, and on success writes the header, links the register's documents to it, commits,
        /// posts the differences and writes the second header part. Otherwise it hands the values
        /// to CALLAZA_FDGET or closes the form.
        /// </summary>
        private void CALLAZA_m_UplnaDennaUzavierkaEP2010(decimal callaza_a_dHotFM, Hashtable callaza_a_htHodnoty)
        {
            string sSQL;
            DataTable dtDocuments = null;
            DataTable dtDocumentsOP = null;
            try
            {
                int iDocsFM = 0;
                decimal dHVFM = 0;
                decimal dRZAKL0 = 0, dRZAKL1 = 0, dRZAKL2 = 0, dRZAKL3 = 0, dRZAKL4 = 0, dRZAKL5 = 0;
                decimal dRVAT = 0, dRVAT2 = 0, dRVAT3 = 0, dRVAT4 = 0, dRVAT5 = 0;

                #region Prepare data

                // This is the same differences query as in the interim closure. If it returns no
                // rows, every difference stays zero.
                sSQL = callaza_i_sSelectPocDokl.Replace("callaza_parameter", callaza_i_sFCisPokl);
                dtDocuments = this.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sSQL);
                if (dtDocuments.Rows.Count > 0)
                {
                    iDocsFM = this.CALLAZA_m_ParseInt(dtDocuments.Rows[0]["cnt"].ToString());
                    dHVFM = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["hvfm"].ToString());
                    dRZAKL0 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rzakl0"].ToString());
                    dRZAKL1 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rzakl1"].ToString());
                    dRZAKL2 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rzakl2"].ToString());
                    dRZAKL3 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rzakl3"].ToString());
                    dRZAKL4 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rzakl4"].ToString());
                    dRZAKL5 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rzakl5"].ToString());
                    dRVAT = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rvat"].ToString());
                    dRVAT2 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rvat2"].ToString());
                    dRVAT3 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rvat3"].ToString());
                    dRVAT4 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rvat4"].ToString());
                    dRVAT5 = this.CALLAZA_m_ParseDecimal(dtDocuments.Rows[0]["rvat5"].ToString());
                }

                // dDisparity stays zero unless p_Zaokr5c is set. It counts toward bRozdiely and is
                // passed to CALLAZA_m_ZauctujRozdiely.
                decimal dDisparity = 0;
                if (this.CALLAZA_p_Bussiness.p_Zaokr5c)
                {
                    // This template uses named placeholders. The plain "callaza_parameter" used by
                    // the other templates would not match here.
                    sSQL = this._sSelectZaokr5c.Replace("callaza_parameter(OPKL)", callaza_i_sFCisPokl);
                    // The second named placeholder takes the account from CALLAZA_p_UctKonPO. The
                    // first value of the result is parsed as the rounding disparity.
                    sSQL = sSQL.Replace("callaza_parameter(UcetHO)", this.CALLAZA_p_AddOn.CALLAZA_p_UctKonPO);
                    dDisparity = CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(sSQL));
                }

                #endregion Prepare data

                #region Klasifikácia základov a DPH pre rozdielové doklady

                // The flag starts as true. It can only turn false when posting is on and at least
                // one difference exists.
                bool bCreateRozdOR = true;
                // Any single non-zero value among the thirteen is enough. For example, dRVAT2 =
                // 0.05 with all other values zero makes this true.
                bool bRozdiely = dHVFM != decimal.Zero || dRZAKL0 != decimal.Zero || dRZAKL1 != decimal.Zero || dRZAKL2 != decimal.Zero || dRZAKL3 != decimal.Zero || dRZAKL4 != decimal.Zero || dRZAKL5 != decimal.Zero || dRVAT != decimal.Zero || dRVAT2 != decimal.Zero || dRVAT3 != decimal.Zero || dRVAT4 != decimal.Zero || dRVAT5 != decimal.Zero || dDisparity != decimal.Zero;
                if (!callaza_i_bNeZauctRozdiely)
                {
                    if (bRozdiely)
                    {
                        // A missing right to create journal entries leaves bCreateRozdOR false.
                        // Posting is then skipped, and message 07 is shown after the closure.
                        bCreateRozdOR = this.CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oJournalEntries", false);
                    }
                }

                // The flag is true unless some non-zero VAT difference lacks its settings. It is
                // checked only when posting is on and permission was granted.
                bool bSablOR = true;
                if (!callaza_i_bNeZauctRozdiely)
                {
                    // For each non-zero VAT rate n, both settings U_CALLAZA_V{n}U and
                    // U_CALLAZA_V{n}K must be non-empty. For example, dRVAT3 = -0.02 with an empty
                    // U_CALLAZA_V3K turns this flag false, leading to message 08 later.
                    if (!(dRVAT == decimal.Zero && dRVAT2 == decimal.Zero && dRVAT3 == decimal.Zero && dRVAT4 == decimal.Zero && dRVAT5 == decimal.Zero))
                    {
                        if (bCreateRozdOR)
                        {
                            if (dRVAT != decimal.Zero)
                            {
                                if (CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V1U"].ToString() == "" || CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V1K"].ToString() == "")
                                {
                                    bSablOR = false;
                                }
                            }
                            if (dRVAT2 != decimal.Zero)
                            {
                                if (CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V2U"].ToString() == "" || CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V2K"].ToString() == "")
                                {
                                    bSablOR = false;
                                }
                            }
                            if (dRVAT3 != decimal.Zero)
                            {
                                if (CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V3U"].ToString() == "" || CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V3K"].ToString() == "")
                                {
                                    bSablOR = false;
                                }
                            }
                            if (dRVAT4 != decimal.Zero)
                            {
                                if (CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V4U"].ToString() == "" || CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V4K"].ToString() == "")
                                {
                                    bSablOR = false;
                                }
                            }
                            if (dRVAT5 != decimal.Zero)
                            {
                                if (CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V5U"].ToString() == "" || CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V5K"].ToString() == "")
                                {
                                    bSablOR = false;
                                }
                            }
                        }
                    }
                }
                #endregion Klasifikácia základov a DPH pre rozdielové doklady

                #region Zisti, či sa má po DU začať nová sada

                // The number of closure copies to print after a successful DZ. Zero or less prints
                // none.
                int iPDU = this.CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_PDU"));

                #endregion Zisti, či sa má po DU začať nová sada

                #region Perodic investments

                ArrayList alInvoices = new ArrayList();
                // DZ extra lines are built for the full report in the same way as the DX lines,
                // starting from an empty list.
                string sIDS_DS = this.CALLAZA_p_Bussiness.CALLAZA_m_PrepareU1U9("DZ", callaza_i_sFCisPokl, alInvoices);

                #endregion Perodic investments

                #region Fiscal module

                string sDoklad = "";
                // Closure number later used for the copies and for posting the differences. Each
                // device family fills it differently below.
                int iDUdocs;
                string sFM_Err = "";
                
                Hashtable htPostData = new Hashtable();
                Hashtable htResult = new Hashtable();

                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    htPostData.Add("20", "");
                    htPostData.Add("21", "");
                    htPostData.Add("22", "");
                    htPostData.Add("24", "");
                    htPostData.Add("26", "");
                    htPostData.Add("28", "");
                    htPostData.Add("30", "");
                    htPostData.Add("32", "");
                    htPostData.Add("34", "");
                    htPostData.Add("36", "");
                    htPostData.Add("38", "");
                    htPostData.Add("40", "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_z0, "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_z1, "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_z2, "");
                    htPostData.Add("71", "");
                    htPostData.Add("74", "");
                    htPostData.Add("77", "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_d1, "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_d2, "");
                    htPostData.Add("72", "");
                    htPostData.Add("75", "");
                    htPostData.Add("78", "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_hv, "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_docs, "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_docs2, "");
                    htPostData.Add(CALLAZA_EasyPoseKasa.GetValue.DUdocs, "");

                    if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        // The report name carries the local register number, for example "DZ_3".
                        // The terminal-services variant also receives the path, loop and attempt
                        // values.
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacUzavierkaFM("DZ_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, "DZ", ref htPostData, ref htResult, sIDS_DS);
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.TlacUzavierkaFM_TS("DZ_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, "DZ", ref htPostData, ref htResult, sIDS_DS, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                    
                    // These keys are seeded after the print call, for the read-back call that
                    // follows. The values read into iDUdocs, sFM_Err and sDoklad come from that
                    // read-back.
                    htResult.Add("0", "");
                    htResult.Add("1", "");
                    htResult.Add("160", "");
                    htResult.Add(CALLAZA_EasyPoseKasa.GetValue.DUdocs, "");
                    if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref htResult);
                    }
                    else
                    {
                        // The terminal-services read-back uses the prefix "dd_" with the local
                        // register number.
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref htResult, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "dd_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                    iDUdocs = this.CALLAZA_m_ParseInt(htResult[CALLAZA_EasyPoseKasa.GetValue.DUdocs].ToString());
                    sFM_Err = htResult["0"].ToString();
                    string sErrCode2 = htResult["1"].ToString();
                    sDoklad = htResult["160"].ToString();

                    Hashtable htError_DU = new Hashtable();
                    // The error register text is converted into a table. Its "DU" entry goes
                    // through bool.Parse, which accepts only true or false in any letter case and
                    // throws FormatException otherwise; the outer catch then shows the error.
                    htError_DU = CALLAZA_EasyPoseKasa.VratHodnotyZRegFM(sErrCode2);
                    bool bVratennyErrCode_DU = bool.Parse(htError_DU["DU"].ToString());

                    string sErrMsg1 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_05");
                    string sErrMsg2 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_06");
                    string sVyhodnotenie = this.CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(sFM_Err, bVratennyErrCode_DU, sErrMsg1, sErrMsg2);

                    if (sVyhodnotenie == "0" || sVyhodnotenie == "1") // Fiškálny proces prebehol úspešne alebo došlo k duplicite fiškálneho kódu DU
                    {
                        // Copies are printed before the transaction opens. CALLAZA_m_KopiaDU
                        // rethrows its errors, so a failing copy lands in the outer catch, and the
                        // header is then not written.
                        if (iPDU > 0)
                        {
                            // EasyPos copies are keyed by the closure number with a_bUID false.
                            // The other family passes the document identifier with true.
                            this.CALLAZA_m_KopiaDU(iDUdocs.ToString(), iPDU, false);
                        }

                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();

                        string sIDS_PODUZ = "";
                        // "N" marks the header as a full closure. This also makes
                        // CALLAZA_m_Zapis1PODUZ take the closure number from the post-print
                        // results.
                        if (this.CALLAZA_m_Zapis1PODUZ("N", ref sIDS_PODUZ, ref htPostData, ref htResult, iDocsFM, dHVFM, dRVAT, dRVAT2, dRVAT3, dRVAT4, dRZAKL0, dRZAKL1, dRZAKL2, dRZAKL3, dRZAKL4, dRVAT5, dRZAKL5))
                        {
                            // Each document row returned for the register is linked to the new
                            // header through its "oprg" value. The links run in the same
                            // transaction as the header, so both reach the commit together.
                            sSQL = callaza_i_sSelectDokl.Replace("callaza_parameter", callaza_i_sFCisPokl);
                            dtDocumentsOP = this.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sSQL);

                            // The header ID is substituted once, outside the loop. Only the
                            // per-row "oprg" value changes inside it; for example, header 57 and
                            // row 812 fill both placeholders of one statement.
                            string sSelectZapisLink = callaza_i_sSelectZapisLink.Replace("callaza_parameter(ODUZ)", sIDS_PODUZ);
                            foreach (DataRow drDocOP in dtDocumentsOP.Rows)
                            {
                                sSQL = sSelectZapisLink.Replace("callaza_parameter(OPRG)", drDocOP["oprg"].ToString());
                                this.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sSQL);
                            }

                            // The commit comes before posting the differences. The header and the
                            // links stay stored even if posting fails, and in that case
                            // CALLAZA_m_Zapis2PODUZ is not called.
                            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                            {
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                            }

                            #region Zaúčtovanie rozdielov
                            string sSql2check_PODUZ = "";
                            // GCODE stays "NULL" on every path of this method; PERFORMED changes
                            // only when posting produced a check text.
                            string GCODE = "NULL";
                            string PERFORMED = "NULL";
                            string sCISD_DU = "";
                            bool bZauctRozdiely = false;
                            // With posting on, the differences are posted only when permission and
                            // templates are both present. With NZR set to "Y", posting is skipped
                            // but counted as done, so the second header part is still written.
                            if (!callaza_i_bNeZauctRozdiely)
                            {
                                if (bCreateRozdOR)
                                {
                                    if (bSablOR)
                                    {
                                        // dtDocuments is passed by reference together with the
                                        // disparity and the closure number as text.
                                        // sSql2check_PODUZ and sCISD_DU come back for the message
                                        // and for the PERFORMED value.
                                        bZauctRozdiely = this.CALLAZA_p_Bussiness.CALLAZA_m_ZauctujRozdiely(ref dtDocuments, dDisparity, iDUdocs.ToString(), ref sSql2check_PODUZ, out sCISD_DU);
                                    }
                                }
                            }
                            else
                            {
                                bZauctRozdiely = true;
                            }

                            #endregion Zaúčtovanie rozdielov
                            // SPAR is restored only when the user accepted closing despite failed
                            // checks. This happens after the posting attempt, whatever its result.
                            if (callaza_i_bRestoreSPAR)
                            {
                                this.CALLAZA_p_Bussiness.CALLAZA_m_RestoreSPAR();
                            }

                            if (bZauctRozdiely)
                            {
                                // An empty check text leads to message 01 with both IDs as NULL.
                                // Otherwise message 02 is shown with the check text appended, and
                                // PERFORMED takes sCISD_DU, or NULL when that is empty.
                                if (sSql2check_PODUZ == "")
                                {
                                    GCODE = "NULL";
                                    PERFORMED = "NULL";
                                    sErrMsg1 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_01");
                                }
                                else
                                {
                                    GCODE = "NULL";
                                    PERFORMED = sCISD_DU == "" ? "NULL" : sCISD_DU;
                                    sErrMsg1 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_02");
                                    sErrMsg1 = sErrMsg1 + "\n" + sSql2check_PODUZ;
                                }
                                // Zápis druhej časti záznamu o hlavičke dennej uzávierky do PODUZ.
                                this.CALLAZA_m_Zapis2PODUZ(sIDS_PODUZ, GCODE, PERFORMED, bRozdiely);
                                // The message is chosen even when CALLAZA_m_Zapis2PODUZ fails.
                                // That method shows its own error first, so the user then sees two
                                // boxes.
                                this.callaza_i_sErrMsg = sErrMsg1;
                            }
                            else if (!bCreateRozdOR)
                            {
                                // Order of the fallback messages: a missing permission wins over
                                // missing templates, and a failed posting with both present gets
                                // message 03 with the check text.
                                this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_07");
                            }
                            else if (!bSablOR)
                            {
                                this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_08");
                            }
                            else
                            {
                                #region Chybové hlásenie
                                this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_03");
                                this.callaza_i_sErrMsg = this.callaza_i_sErrMsg + "\n" + sSql2check_PODUZ;
                                #endregion Chybové hlásenie
                            }
                            // A single box reports the result of the whole full closure, whether
                            // posting succeeded, was skipped or failed.
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, this.callaza_i_sErrMsg, 1);
                        }
                        else
                        {
                            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                            {
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                            }
                        }
                        // The form closes after a commit and after a rollback alike.
                        this.CALLAZA_p_SboForm.Close();
                    }
                    else if (this.CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this, "DZ", sFM_Err) == 1)
                    {
                        // With no cash there were no corrections, so CALLAZA_FDGET receives an
                        // empty Korekt table.
                        if (callaza_a_dHotFM == decimal.Zero)
                        {
                            callaza_a_htHodnoty.Clear();
                        }

                        // The table is cleared before Add because leftover keys from an earlier
                        // fallback would make Add throw.
                        this.CALLAZA_p_ParamGET.Clear();
                        this.CALLAZA_p_ParamGET.Add("KEY", "DZ");
                        this.CALLAZA_p_ParamGET.Add("FORM", this.CALLAZA_p_SboForm.UniqueID);
                        this.CALLAZA_p_ParamGET.Add("FORMTYPE", this.callaza_i_sFormName);
                        this.CALLAZA_p_ParamGET.Add("SelectVerifyPODUZ", this.callaza_i_sSelectVerifyPODUZ);
                        this.CALLAZA_p_ParamGET.Add("SelectUpdate1PODUZ", this.callaza_i_sSelectUpdate1PODUZ);
                        this.CALLAZA_p_ParamGET.Add("SelectDokl", this.callaza_i_sSelectDokl);
                        this.CALLAZA_p_ParamGET.Add("SelectZapisLink", this.callaza_i_sSelectZapisLink);
                        // The table itself is put in by reference. The Clear above, when cash is
                        // zero, therefore takes effect in what CALLAZA_FDGET receives.
                        this.CALLAZA_p_ParamGET.Add("Korekt", callaza_a_htHodnoty);
                        // The closure counters from htPostData are raised by one. For example,
                        // DUdocs "17" becomes 18.
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP601", this.CALLAZA_m_ParseInt(htPostData[CALLAZA_EasyPoseKasa.GetValue.DUdocs].ToString()) + 1); // iDocsPRGDUN
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP602", this.CALLAZA_m_ParseInt(htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_docs].ToString()) + 1); // iDocsODUZN
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP603", this.CALLAZA_m_ParseDecimal(htPostData["20"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP604", this.CALLAZA_m_ParseDecimal(htPostData["21"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP605", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP606", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP607", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP608", this.CALLAZA_m_ParseDecimal(htPostData["36"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP609", this.CALLAZA_m_ParseDecimal(htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_z0].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP610", this.CALLAZA_m_ParseDecimal(htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_z1].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP611", this.CALLAZA_m_ParseDecimal(htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_d1].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP612", this.CALLAZA_m_ParseDecimal(htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_z2].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP613", this.CALLAZA_m_ParseDecimal(htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_d2].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP614", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP615", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP616", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP617", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP618", sDoklad);
                        // CALLAZA_FDGET shows and stores rate 5 (EP619 base, EP620 VAT) too; the device does not report it here.
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP619", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP620", decimal.Zero);
                        string sNZM = this.CALLAZA_p_Items["CALLAZA_ENZM"].CALLAZA_p_ValueConverted;
                        sNZM = this.CALLAZA_m_NumericOrNull(sNZM);
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_HVDU", htPostData[CALLAZA_EasyPoseKasa.GetValue.Sden_hv].ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_NPRG", iDocsFM.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RDDU", dHVFM.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU0", dRZAKL0.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU1", dRZAKL1.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU2", dRZAKL2.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU3", dRZAKL3.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU4", dRZAKL4.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU5", dRZAKL5.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU", dRVAT.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU2", dRVAT2.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU3", dRVAT3.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU4", dRVAT4.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU5", dRVAT5.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_NZM", sNZM);
                        // "N" marks these values as a full closure, matching the flag the direct
                        // path writes.
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_PRED", "N");
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_USER", this.CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true));
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_LC", CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_VFM", CALLAZA_p_AddOn.CALLAZA_p_VerFM);
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_UPGR", CALLAZA_p_Bussiness.CALLAZA_p_UPGR.ToString());

                        this.CALLAZA_p_ActivatedGET = true;
                        this.CALLAZA_p_SelectedGET = false;
                        this.CALLAZA_p_CanceledGET = false;
                        
                        // Zobrazenie formulára CALLAZA_FDGET
                        CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                    }
                    else
                    {
                        this.CALLAZA_p_SboForm.Close();
                    }
                }
                else // Iná verzia fiškálnych pamätí (FM2010, FM2016).
                {
                    // This is the same key set as the interim closure uses for this family.
                    // CALLAZA_m_Zapis1PODUZ reads exactly these keys in its non-EasyPos branch.
                    htPostData.Add("20", "");
                    htPostData.Add("21", "");
                    htPostData.Add("22", "");
                    htPostData.Add("32", "");
                    htPostData.Add("26", "");
                    htPostData.Add("40", "");
                    htPostData.Add("41", "");
                    htPostData.Add("43", "");
                    htPostData.Add("45", "");
                    htPostData.Add("47", "");
                    htPostData.Add("42", "");
                    htPostData.Add("44", "");
                    htPostData.Add("46", "");
                    htPostData.Add("48", "");
                    htPostData.Add("49", "");
                    htPostData.Add("152", "");
                    htPostData.Add("50", "");
                    htPostData.Add("51", "");
                    htPostData.Add("63", "");

                    // FM2016 prints and then reads back four result keys, among them "63". EP2010
                    // seeds three result keys before the print and does no read-back.
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFM2016)
                    {
                        if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacUzavierkaFM("DZ_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, "DZ", ref htPostData, ref htResult, sIDS_DS);
                        }
                        else
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacUzavierkaFM_TS("DZ_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, "DZ", ref htPostData, ref htResult, sIDS_DS, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                        }

                        htResult.Add("0", "");
                        htResult.Add("1", "");
                        htResult.Add("160", "");
                        htResult.Add("63", "");
                        if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref htResult);
                        }
                        else
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref htResult, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "dd_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                        }
                    }
                    else // EP_2010
                    {
                        htResult.Add("0", "");
                        htResult.Add("1", "");
                        htResult.Add("160", "");

                        if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacUzavierkaFM("DZ_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, "DZ", ref htPostData, ref htResult, sIDS_DS);
                        }
                        else
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.TlacUzavierkaFM_TS("DZ_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, "DZ", ref htPostData, ref htResult, sIDS_DS, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                        }
                    }

                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFM2016)
                    {
                        // FM2016 reports the closure number after the print. EP2010 takes it from
                        // the pre-print values plus one; for example, "17" becomes 18.
                        iDUdocs = this.CALLAZA_m_ParseInt(htResult["63"].ToString());
                    }
                    else
                    {
                        iDUdocs = this.CALLAZA_m_ParseInt(htPostData["63"].ToString());
                        iDUdocs++; // Vzhľadom k tomu, že EP verzia 2010 do DOCNUM uloží doklad v poradí predateným DU (DU_VV).
                    }
                    sFM_Err = htResult["0"].ToString();
                    string sErrCode2 = htResult["1"].ToString();
                    sDoklad = htResult["160"].ToString();

                    Hashtable htError_DU = new Hashtable();
                    // Both FM2016 and EP2010 decode the error register with the EasyPos2010
                    // module's method.
                    htError_DU = CALLAZA_EasyPos2010.VratHodnotyZRegFM(sErrCode2);
                    bool bVratennyErrCode_DU = bool.Parse(htError_DU["DU"].ToString());

                    string sErrMsg1 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_05");
                    string sErrMsg2 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_06");
                    string sVyhodnotenie = this.CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(sFM_Err, bVratennyErrCode_DU, sErrMsg1, sErrMsg2);

                    if (sVyhodnotenie == "0" || sVyhodnotenie == "1") // Fiškálny proces prebehol úspešne alebo došlo k duplicite fiškálneho kódu DU
                    {
                        if (iPDU > 0)
                        {
                            // For this family, copies are keyed by the document identifier from
                            // key "160" and go through the OB path.
                            this.CALLAZA_m_KopiaDU(sDoklad, iPDU, true);
                        }

                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();

                        string sIDS_PODUZ = "";
                        // From here to the end of this block, the flow is the same as in the
                        // EasyPos branch: header, document links, commit, posting, SPAR restore,
                        // second header part and one result message.
                        if (this.CALLAZA_m_Zapis1PODUZ("N", ref sIDS_PODUZ, ref htPostData, ref htResult, iDocsFM, dHVFM, dRVAT, dRVAT2, dRVAT3, dRVAT4, dRZAKL0, dRZAKL1, dRZAKL2, dRZAKL3, dRZAKL4, dRVAT5, dRZAKL5))
                        {
                            sSQL = callaza_i_sSelectDokl.Replace("callaza_parameter", callaza_i_sFCisPokl);
                            dtDocumentsOP = this.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sSQL);

                            string sSelectZapisLink = callaza_i_sSelectZapisLink.Replace("callaza_parameter(ODUZ)", sIDS_PODUZ);
                            foreach (DataRow drDocOP in dtDocumentsOP.Rows)
                            {
                                sSQL = sSelectZapisLink.Replace("callaza_parameter(OPRG)", drDocOP["oprg"].ToString());
                                this.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sSQL);
                            }

                            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                            {
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                            }

                            #region Zaúčtovanie rozdielov
                            string sSql2check_PODUZ = "";
                            string GCODE = "NULL";
                            string PERFORMED = "NULL";
                            string sCISD_DU = "";
                            bool bZauctRozdiely = false;
                            if (!callaza_i_bNeZauctRozdiely)
                            {
                                if (bCreateRozdOR)
                                {
                                    if (bSablOR)
                                    {
                                        bZauctRozdiely = this.CALLAZA_p_Bussiness.CALLAZA_m_ZauctujRozdiely(ref dtDocuments, dDisparity, iDUdocs.ToString(), ref sSql2check_PODUZ, out sCISD_DU);
                                    }
                                }
                            }
                            else
                            {
                                bZauctRozdiely = true;
                            }

                            #endregion Zaúčtovanie rozdielov
                            if (callaza_i_bRestoreSPAR)
                            {
                                this.CALLAZA_p_Bussiness.CALLAZA_m_RestoreSPAR();
                            }

                            if (bZauctRozdiely)
                            {
                                if (sSql2check_PODUZ == "")
                                {
                                    GCODE = "NULL";
                                    PERFORMED = "NULL";
                                    sErrMsg1 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_01");
                                }
                                else
                                {
                                    GCODE = "NULL";
                                    PERFORMED = sCISD_DU == "" ? "NULL" : sCISD_DU;
                                    sErrMsg1 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_02");
                                    sErrMsg1 = sErrMsg1 + "\n" + sSql2check_PODUZ;
                                }
                                // Zápis druhej časti záznamu o hlavičke dennej uzávierky do PODUZ.
                                this.CALLAZA_m_Zapis2PODUZ(sIDS_PODUZ, GCODE, PERFORMED, bRozdiely);
                                this.callaza_i_sErrMsg = sErrMsg1;
                            }
                            else if (!bCreateRozdOR)
                            {
                                this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_07");
                            }
                            else if (!bSablOR)
                            {
                                this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_08");
                            }
                            else
                            {
                                #region Chybové hlásenie
                                this.callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_UplnaDennaUzavierka_03");
                                this.callaza_i_sErrMsg = this.callaza_i_sErrMsg + "\n" + sSql2check_PODUZ;
                                #endregion Chybové hlásenie
                            }
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, this.callaza_i_sErrMsg, 1);
                        }
                        else
                        {
                            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                            {
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                            }
                        }
                        this.CALLAZA_p_SboForm.Close();
                    }
                    else if (this.CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this, "DZ", sFM_Err) == 1)
                    {
                        // With zero cash, CALLAZA_FDGET again receives an empty Korekt table, as
                        // in the EasyPos fallback.
                        if (callaza_a_dHotFM == decimal.Zero)
                        {
                            callaza_a_htHodnoty.Clear();
                        }

                        this.CALLAZA_p_ParamGET.Clear();
                        this.CALLAZA_p_ParamGET.Add("KEY", "DZ");
                        this.CALLAZA_p_ParamGET.Add("FORM", this.CALLAZA_p_SboForm.UniqueID);
                        this.CALLAZA_p_ParamGET.Add("FORMTYPE", this.callaza_i_sFormName);
                        this.CALLAZA_p_ParamGET.Add("SelectVerifyPODUZ", this.callaza_i_sSelectVerifyPODUZ);
                        this.CALLAZA_p_ParamGET.Add("SelectUpdate1PODUZ", this.callaza_i_sSelectUpdate1PODUZ);
                        this.CALLAZA_p_ParamGET.Add("SelectDokl", this.callaza_i_sSelectDokl);
                        this.CALLAZA_p_ParamGET.Add("SelectZapisLink", this.callaza_i_sSelectZapisLink);
                        this.CALLAZA_p_ParamGET.Add("Korekt", callaza_a_htHodnoty);
                        // The counters for this family come from keys "63" and "50", each raised
                        // by one.
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP601", this.CALLAZA_m_ParseInt(htPostData["63"].ToString()) + 1); // iDocsPRGDUN
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP602", this.CALLAZA_m_ParseInt(htPostData["50"].ToString()) + 1); // iDocsODUZN
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP603", this.CALLAZA_m_ParseDecimal(htPostData["20"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP604", this.CALLAZA_m_ParseDecimal(htPostData["21"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP605", this.CALLAZA_m_ParseDecimal(htPostData["22"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP606", this.CALLAZA_m_ParseDecimal(htPostData["32"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP607", this.CALLAZA_m_ParseDecimal(htPostData["26"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP608", this.CALLAZA_m_ParseDecimal(htPostData["152"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP609", this.CALLAZA_m_ParseDecimal(htPostData["40"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP610", this.CALLAZA_m_ParseDecimal(htPostData["41"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP611", this.CALLAZA_m_ParseDecimal(htPostData["42"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP612", this.CALLAZA_m_ParseDecimal(htPostData["43"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP613", this.CALLAZA_m_ParseDecimal(htPostData["44"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP614", this.CALLAZA_m_ParseDecimal(htPostData["45"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP615", this.CALLAZA_m_ParseDecimal(htPostData["46"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP616", this.CALLAZA_m_ParseDecimal(htPostData["47"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP617", this.CALLAZA_m_ParseDecimal(htPostData["48"].ToString()));
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP618", sDoklad);
                        // CALLAZA_FDGET shows and stores rate 5 (EP619 base, EP620 VAT) too; the device does not report it here.
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP619", decimal.Zero);
                        this.CALLAZA_p_ParamGET.Add("CALLAZA_EP620", decimal.Zero);
                        string sNZM = this.CALLAZA_p_Items["CALLAZA_ENZM"].CALLAZA_p_ValueConverted;
                        sNZM = this.CALLAZA_m_NumericOrNull(sNZM);
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_HVDU", htPostData["49"].ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_NPRG", iDocsFM.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RDDU", dHVFM.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU0", dRZAKL0.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU1", dRZAKL1.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU2", dRZAKL2.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU3", dRZAKL3.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU4", dRZAKL4.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RZDU5", dRZAKL5.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU", dRVAT.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU2", dRVAT2.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU3", dRVAT3.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU4", dRVAT4.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_RVDU5", dRVAT5.ToString());
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_NZM", sNZM);
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_PRED", "N");
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_USER", this.CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true));
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_LC", CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_VFM", CALLAZA_p_AddOn.CALLAZA_p_VerFM);
                        this.CALLAZA_p_ParamGET.Add("U_CALLAZA_UPGR", CALLAZA_p_Bussiness.CALLAZA_p_UPGR.ToString());

                        this.CALLAZA_p_ActivatedGET = true;
                        this.CALLAZA_p_SelectedGET = false;
                        this.CALLAZA_p_CanceledGET = false;
                        
                        // Zobrazenie formulára CALLAZA_FDGET
                        CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                    }
                    else
                    {
                        this.CALLAZA_p_SboForm.Close();
                    }
                }
                #endregion Fiscal module
            }
            catch (Exception ex)
            {
                // This catch covers the device calls, the parsing and the database writes. A
                // transaction still open at the time of the exception is rolled back before the
                // message.
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1);
            }
            finally
            {
                // Both tables are released in every outcome. dtDocumentsOP is filled only after a
                // successful header write.
                this.CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtDocuments);
                this.CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtDocumentsOP);
            }
        }

        #endregion CALLAZA_m_UplnaDennaUzavierkaEP2010
        #region CALLAZA_m_KontrolaPredDU
        /// <summary>
        /// First-stage check before the full closure. Unposted documents send the user to
        /// CALLAZA_FZPRG and return false, and the check is repeated when that form closes.
        /// </summary>
        private bool CALLAZA_m_KontrolaPredDU()
        {
            // It returns true only when no unposted documents exist and the second stage accepts.
            // In every other outcome it returns false.
            bool bReturn = false;

            DataTable dt = null;
            try
            {
                // The stored second-stage result is reset before checking, so a result from an
                // earlier press cannot carry over.
                this.callaza_i_bKontrola2 = false;

                // Kontrola, či nie je nejaký nezaúčtovaný doklad, ktorý bráni v spustení DU.
                string sSQL = callaza_i_sSelectNonZAUCT.Replace("callaza_parameter1", callaza_i_sFCisPokl);
                dt = this.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sSQL);
                // An empty result means no document blocks the closure. Only then is the state
                // refreshed and the second stage run.
                if (dt.Rows.Count == 0)
                {
                    // The state is read only when no unposted documents exist, because
                    // CALLAZA_m_KontrolaPredDU2 and the closure both depend on it.
                    CALLAZA_p_Bussiness.m_StavInfo(ref _htParamStav);
                    bReturn = CALLAZA_m_KontrolaPredDU2();
                    this.callaza_i_bKontrola2 = bReturn;
                }
                else
                {
                    // Clear comes first because the Add calls below would throw on leftover keys.
                    // Every key is seeded with empty text, and the keys that matter are then set
                    // through the indexer.
                    this.CALLAZA_p_ParamFZPRG.Clear();
                    this.CALLAZA_p_ParamFZPRG.Add("FVPRG_Storno", "N");
                    this.CALLAZA_p_ParamFZPRG.Add("FVPRG_TitleForm", "");
                    this.CALLAZA_p_ParamFZPRG.Add("FVPRG_ECISBL", "");
                    this.CALLAZA_p_ParamFZPRG.Add("FVPRG_EDATOD", "");
                    this.CALLAZA_p_ParamFZPRG.Add("FVPRG_EDATDO", "");
                    this.CALLAZA_p_ParamFZPRG.Add("FVPRG_CCISPK", "");
                    this.CALLAZA_p_ParamFZPRG.Add("FVPRG_LPKL", "");
                    this.CALLAZA_p_ParamFZPRG.Add("FVPRG_HCANC", "");
                    this.CALLAZA_p_ParamFZPRG.Add("FVPRG_OPRN", "");
                    this.CALLAZA_p_ParamFZPRG.Add("FVPRG_OPRNN", "");
                    this.CALLAZA_p_ParamFZPRG.Add("FVPRG_OFMN", "");
                    this.CALLAZA_p_ParamFZPRG.Add("FVPRG_OSAPN", "");
                    // The first and last rows give the date range. The range is therefore correct
                    // only if the query returns the rows ordered by date.
                    this.CALLAZA_p_ParamFZPRG["FVPRG_EDATOD"] = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSqlToSap(dt.Rows[0]["U_CALLAZA_DATE"].ToString());
                    this.CALLAZA_p_ParamFZPRG["FVPRG_EDATDO"] = CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSqlToSap(dt.Rows[dt.Rows.Count - 1]["U_CALLAZA_DATE"].ToString());
                    this.CALLAZA_p_ParamFZPRG["FVPRG_CCISPK"] = callaza_i_sFCisPokl;
                    // Narrows CALLAZA_FZPRG to documents not yet posted (ZAUC 'N').
                    this.CALLAZA_p_ParamFZPRG["FVPRG_OPRNN"] = " AND U_CALLAZA_ZAUC='N'";
                    this.CALLAZA_p_ParamFZPRG["FVPRG_TitleForm"] = " - nevybavené: nezaúčtované v SAP";

                    // Reset before opening, so only the flag that CALLAZA_FZPRG sets on closing
                    // triggers the recheck.
                    callaza_i_bReturnFromFZPRG = false;

                    // Zobrazenie formulára CALLAZA_FZPRG.
                    CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FZPRG", this);
                }
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1);
            }
            finally
            {
                this.CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dt);
            }

            return bReturn;
        }
        /// <summary>
        /// Second-stage check. It counts unposted documents and open ODLN and ORDN documents and
        /// compares the cash sums. It returns true when all counts are zero and the sums match.
        /// Otherwise it lists every problem in one message and lets the user close anyway only
        /// under setting SPAR 4.
        /// </summary>
        private bool CALLAZA_m_KontrolaPredDU2()
        {
            bool bReturn = false;

            DataTable dtZaloha = null;
            DataTable dtOJDN = null;
            DataTable dtDocumentsODLN = null;
            DataTable dtDocumentsORDN = null;
            try
            {
                int iCountOJDN = 0;
                int iCountZalohaODLN = 0;
                int iCountZalohaORDN = 0;

                decimal dDenSum = 0;
                decimal dHotSum = 0;

                string sSQL;

                // This is the same query as the first stage. Here it runs again because, after
                // CALLAZA_FZPRG, some documents may still be unposted.
                sSQL = callaza_i_sSelectNonZAUCT.Replace("callaza_parameter1", callaza_i_sFCisPokl);
                dtOJDN = this.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sSQL);
                iCountOJDN = dtOJDN.Rows.Count;

                // The open-document template is filled twice, once with "ODLN" and once with
                // "ORDN". The register number replaces "callaza_parameter1" before the table name
                // replaces "callaza_parameter2".
                sSQL = callaza_i_sSelectOpenODLNORDN.Replace("callaza_parameter1", callaza_i_sFCisPokl);
                sSQL = sSQL.Replace("callaza_parameter2", "ODLN");
                dtDocumentsODLN = this.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sSQL);
                iCountZalohaODLN = dtDocumentsODLN.Rows.Count;

                sSQL = callaza_i_sSelectOpenODLNORDN.Replace("callaza_parameter1", callaza_i_sFCisPokl);
                sSQL = sSQL.Replace("callaza_parameter2", "ORDN");
                dtDocumentsORDN = this.CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sSQL);
                iCountZalohaORDN = dtDocumentsORDN.Rows.Count;

                // SHOT1 from the register state is compared with the cash the device reports. A
                // device read failure throws from CALLAZA_m_GetSumHotFM, and the catch below then
                // returns false.
                dDenSum = (decimal)_htParamStav["SHOT1"];
                dHotSum = this.CALLAZA_m_GetSumHotFM();

                // Both sums pass through CALLAZA_m_ZaokruhliMatematicky with the same decimals
                // count from TotalsAccuracy, so they are compared only to that many decimal
                // places.
                bool bHotSum = CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(dHotSum, this.CALLAZA_m_ParseInt(callaza_i_sSumDec)) == CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(dDenSum, this.CALLAZA_m_ParseInt(callaza_i_sSumDec));
                int iRozdielVydavok = 0;
                // Both conditions must hold. Even one open document, or a sum mismatch alone,
                // leads to the message branch.
                if ((iCountOJDN + iCountZalohaODLN + iCountZalohaORDN) == 0 && bHotSum)
                {
                    bReturn = true;
                }
                else
                {
                    string sErrMsg = "";
                    string sMsg = "";
                    string sMsg1 = "";
                    string sMsg2 = "";
                    string sMsg3 = "";
                    string sMsg4 = "";

                    #region Chybové hlásenie
                    // Each problem adds its own section, listing date and number per document. A
                    // line break is inserted only between sections, never before the first.
                    if (iCountOJDN > 0)
                    {
                        sMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_KontrolaPredDU_01");
                        foreach (DataRow dr in dtOJDN.Rows)
                        {
                            sMsg = sMsg + "\r\n" + CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSqlToSap(dr["U_CALLAZA_DATE"].ToString()) + "   " + dr["U_CALLAZA_PRGN"].ToString();
                        }
                        sErrMsg = sErrMsg + sMsg;
                    }

                    if (iCountZalohaODLN > 0)
                    {
                        sErrMsg = sErrMsg + (sErrMsg == "" ? "" : "\r\n");
                        sMsg1 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_KontrolaPredDU_02");
                        foreach (DataRow dr in dtDocumentsODLN.Rows)
                        {
                            sMsg1 = sMsg1 + "\r\n" + CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSqlToSap(dr["U_CALLAZA_DATE"].ToString()) + "   " + dr["DocNum"].ToString();
                        }
                        sErrMsg = sErrMsg + sMsg1;
                    }

                    if (iCountZalohaORDN > 0)
                    {
                        sErrMsg = sErrMsg + (sErrMsg == "" ? "" : "\r\n");
                        sMsg2 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_KontrolaPredDU_03");
                        foreach (DataRow dr in dtDocumentsORDN.Rows)
                        {
                            sMsg2 = sMsg2 + "\r\n" + CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateSqlToSap(dr["U_CALLAZA_DATE"].ToString()) + "   " + dr["DocNum"].ToString();
                        }
                        sErrMsg = sErrMsg + sMsg2;
                    }

                    if (!bHotSum)
                    {
                        sErrMsg = sErrMsg + (sErrMsg == "" ? "" : "\r\n");
                        sMsg3 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_KontrolaPredDU_04");
                        // Both sums are shown with six decimals, so the user also sees differences
                        // that the rounded comparison counted.
                        sMsg3 = sMsg3 + "\r\n" + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dDenSum, 6) + "   " + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(dHotSum, 6);
                        sErrMsg = sErrMsg + sMsg3;

                        // The extra count is queried only when the sums differ. A non-zero result
                        // adds one more line with that number.
                        sSQL = callaza_i_sSelectRozdielVydavok.Replace("callaza_parameter1", callaza_i_sFCisPokl);
                        iRozdielVydavok = this.CALLAZA_m_ParseInt(CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(sSQL));
                        if (iRozdielVydavok != 0)
                        {
                            sErrMsg = sErrMsg + (sErrMsg == "" ? "" : "\r\n");
                            sMsg4 = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_KontrolaPredDU_05");
                            sMsg4 = sMsg4 + iRozdielVydavok.ToString();
                            sErrMsg = sErrMsg + sMsg4;
                        }
                    }
                    #endregion Chybové hlásenie
                    // Under SPAR 4 the user may close despite the problems: answering Yes, button
                    // 1, returns true and marks SPAR for restoring after the closure. Any other
                    // setting shows the message with a single button and returns false.
                    if (this.CALLAZA_m_ParseDecimal(this.CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_SPAR")) == 4)
                    {
                        callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_KontrolaPredDU_08");
                        bReturn = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, sErrMsg + "\r\n" + callaza_i_sErrMsg, 2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") == 1;
                        callaza_i_bRestoreSPAR = bReturn;
                    }
                    else
                    {
                        callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_KontrolaPredDU_09");
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, sErrMsg + "\r\n" + callaza_i_sErrMsg, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1);
            }
            finally
            {
                this.CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtZaloha);
                this.CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtOJDN);
                this.CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtDocumentsODLN);
                this.CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtDocumentsORDN);
            }

            return bReturn;
        }

        #endregion CALLAZA_m_KontrolaPredDU

        #region CALLAZA_m_GetSumHotFM
        /// <summary>
        /// Reads the cash the device holds, using one key per device family. It throws when that
        /// value cannot be read, so callers get no silent zero.
        /// </summary>
        private decimal CALLAZA_m_GetSumHotFM()
        {
            decimal d = 0;
            try
            {
                Hashtable htCollection = new Hashtable();
                int iCountKeys = 0;
                
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    #region Verzia FM_EasyPoz
                    // Exactly one key is seeded, and its count is remembered, so the check below
                    // can tell whether the device call kept the table as expected.
                    htCollection.Add(CALLAZA_EasyPoseKasa.GetValue.hotovost, "");
                    iCountKeys = htCollection.Count;

                    if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        // A local read failure empties the table instead of throwing. The count
                        // check below then turns that into the localized error. The
                        // terminal-services call is not wrapped, so its exceptions pass straight
                        // through.
                        try
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref htCollection);
                        }
                        catch
                        {
                            htCollection.Clear();
                        }
                    }
                    else
                    {
                        // The terminal-services read uses the prefix "ho_" with the local register
                        // number.
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref htCollection, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "ho_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                    #endregion Verzia FM_EasyPos
                }
                else
                {
                    #region Iná verzia než FM_EasyPos (EP_2010, FM2016)
                    htCollection.Add("119", "");
                    iCountKeys = htCollection.Count;

                    if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        try
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref htCollection);
                        }
                        catch
                        {
                            htCollection.Clear();
                        }
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref htCollection, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "ho_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                    #endregion Iná verzia než FM_EasyPos (EP_2010, FM2016)
                }

                // Kontrola, či sa naozaj naplnili požadované kľúče v hashovacej tabuľke.
                if (htCollection.Count != iCountKeys)
                {
                    // Any count other than one, including zero after a failed local read, is
                    // reported as a read failure rather than parsed.
                    throw new Exception(CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_GetSumHotFM_01"));
                }

                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    #region Verziea FM_EasyPos
                    // The device text is parsed to decimal through CALLAZA_m_ParseDecimal for each
                    // family's key.
                    d = CALLAZA_m_ParseDecimal(htCollection[CALLAZA_EasyPoseKasa.GetValue.hotovost].ToString());
                    #endregion Verziea FM_EasyPos
                }
                else
                {
                    #region Iná verzia než FM_EasyPos (EP_2010, FM2016)
                    d = CALLAZA_m_ParseDecimal(htCollection["119"].ToString());
                    #endregion Iná verzia než FM_EasyPos (EP_2010, FM2016)
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return d;
        }
        #endregion CALLAZA_m_GetSumHotFM

        #region CALLAZA_m_Zapis1PODUZ
        /// <summary>
        /// Writes the first part of a closure header. It reserves a PODUZ ID, verifies the
        /// reservation, fills the update template from the device values and the register
        /// differences, and runs it. It returns false after showing the error, and the callers then
        /// roll back the transaction they opened. The reserved ID comes back through
        /// callaza_a_sMaxID.
        /// </summary>
        private bool CALLAZA_m_Zapis1PODUZ(string callaza_a_sPRED, ref string callaza_a_sMaxID, ref Hashtable callaza_a_htHodnotyPred, ref Hashtable callaza_a_htHodnotyPo, int callaza_a_iPocetPRG, decimal callaza_a_dHVFM, decimal callaza_a_dRVAT, decimal callaza_a_dRVAT2, decimal callaza_a_dRVAT3, decimal callaza_a_dRVAT4, decimal callaza_a_dRZAKL0, decimal callaza_a_dRZAKL1, decimal callaza_a_dRZAKL2, decimal callaza_a_dRZAKL3, decimal callaza_a_dRZAKL4, decimal callaza_a_dRVAT5, decimal callaza_a_dRZAKL5)
        {
            bool bReturn = false;

            try
            {
                string sCOND = "";
                string sCOND2 = "";
                bool bAllocatedRecordOK_PODUZ = false;
                // The error text is fetched before any work, so the write failure below can prefix
                // it to the database message.
                string sMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Zapis1PODUZ_01");

                #region Pridelovanie autonumber ID (DocCode a LogInst) v PODUZ
                // Rezervácia ID v PODUZ.
                if (this.CALLAZA_p_Bussiness.CALLAZA_m_AllocateRecordsPODUZ(out callaza_a_sMaxID, out callaza_i_sErrMsg))
                {
                    // This condition ties the update to the register's own row. It is appended
                    // after the ID in the template's cond placeholder.
                    sCOND2 = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
                    // The verify template gets the reserved ID and the register number.
                    // CALLAZA_m_AllocatedRecordOKPODUZ then checks that this transaction did not
                    // reserve the ID elsewhere.
                    sCOND = callaza_i_sSelectVerifyPODUZ.Replace("callaza_parameter2", callaza_a_sMaxID);
                    sCOND = sCOND.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                    bAllocatedRecordOK_PODUZ = true;
                }
                else
                {
                    throw new Exception(callaza_i_sErrMsg);
                }

                // Kontrola, či sa v aktuálnej transakcií nerezervovalo ID na viacerých miestach.
                if (bAllocatedRecordOK_PODUZ)
                {
                    if (!this.CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOKPODUZ(sCOND, callaza_a_sMaxID, out callaza_i_sErrMsg))
                    {
                        throw new Exception(callaza_i_sErrMsg);
                    }
                }
                #endregion Pridelovanie autonumber ID (DocCode a LogInst) v PODUZ

                #region Príprava na zápis
                // Here NZM is read through CALLAZA_m_GetItemValue on the form, while the fallback
                // blocks read it from CALLAZA_p_Items. Both pass it through
                // CALLAZA_m_NumericOrNull before it reaches SQL.
                string sNZM = this.CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ENZM").ToString();
                sNZM = this.CALLAZA_m_NumericOrNull(sNZM);

                // These defaults stay "0" only for fields that a branch does not assign. P5 and D5
                // have no default because each branch sets them.
                string sGT2 = "0";
                string sGT3 = "0";
                string sDZPRG_S1 = "0";
                string sDZPRG_S2 = "0";
                string sDZPRG_S3 = "0";
                string sDZPRG_P0 = "0";
                string sDZPRG_P1 = "0";
                string sDZPRG_P2 = "0";
                string sDZPRG_P3 = "0";
                string sDZPRG_P4 = "0";
                string sDZPRG_P5;
                string sDZPRG_D1 = "0";
                string sDZPRG_D2 = "0";
                string sDZPRG_D3 = "0";
                string sDZPRG_D4 = "0";
                string sDZPRG_D5;
                string sDOKL_HVFM = "0";
                string sDFISK_FM = "0";
                string sDodDoklad = "";
                int iKOLDOK_FM;
                int iDodRoz;
                int iPOP_FM;
                #region Verzia FM_EasyPos
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    sGT2 = callaza_a_htHodnotyPred["20"].ToString();
                    sGT3 = callaza_a_htHodnotyPred["21"].ToString();
                    // EasyPos has no values for S1 to S3, so the STOR value computed below is zero
                    // for this family.
                    sDZPRG_S1 = "0";
                    sDZPRG_S2 = "0";
                    sDZPRG_S3 = "0";
                    sDZPRG_P0 = callaza_a_htHodnotyPred[CALLAZA_EasyPoseKasa.GetValue.Sden_z0].ToString();
                    sDZPRG_P1 = callaza_a_htHodnotyPred[CALLAZA_EasyPoseKasa.GetValue.Sden_z1].ToString();
                    sDZPRG_P2 = callaza_a_htHodnotyPred[CALLAZA_EasyPoseKasa.GetValue.Sden_z2].ToString();
                    sDZPRG_P3 = callaza_a_htHodnotyPred["71"].ToString();
                    sDZPRG_P4 = callaza_a_htHodnotyPred["74"].ToString();
                    // Rate 5 values come from keys "77" and "78" on EasyPos. The other family
                    // writes "0" for both.
                    sDZPRG_P5 = callaza_a_htHodnotyPred["77"].ToString();
                    sDZPRG_D1 = callaza_a_htHodnotyPred[CALLAZA_EasyPoseKasa.GetValue.Sden_d1].ToString();
                    sDZPRG_D2 = callaza_a_htHodnotyPred[CALLAZA_EasyPoseKasa.GetValue.Sden_d2].ToString();
                    sDZPRG_D3 = callaza_a_htHodnotyPred["72"].ToString();
                    sDZPRG_D4 = callaza_a_htHodnotyPred["75"].ToString();
                    sDZPRG_D5 = callaza_a_htHodnotyPred["78"].ToString();
                    sDOKL_HVFM = callaza_a_htHodnotyPred[CALLAZA_EasyPoseKasa.GetValue.Sden_hv].ToString();
                    sDFISK_FM = callaza_a_htHodnotyPred["36"].ToString();
                    iKOLDOK_FM = this.CALLAZA_m_ParseInt(callaza_a_htHodnotyPred[CALLAZA_EasyPoseKasa.GetValue.Sden_docs].ToString());
                    iDodRoz = this.CALLAZA_m_ParseInt(callaza_a_htHodnotyPred[CALLAZA_EasyPoseKasa.GetValue.Sden_docs2].ToString());
                    // A full closure takes the closure count from the post-print results; an
                    // interim one takes it from the pre-print values.
                    if (callaza_a_sPRED == "N")
                    {
                        iPOP_FM = this.CALLAZA_m_ParseInt(callaza_a_htHodnotyPo[CALLAZA_EasyPoseKasa.GetValue.DUdocs].ToString());
                    }
                    else
                    {
                        iPOP_FM = this.CALLAZA_m_ParseInt(callaza_a_htHodnotyPred[CALLAZA_EasyPoseKasa.GetValue.DUdocs].ToString());
                    }
                    // The document identifier always comes from the post-print results. Key "160"
                    // must therefore be present in the results table on every path.
                    sDodDoklad = callaza_a_htHodnotyPo["160"].ToString();
                }
                #endregion Verzia FM_EasyPos
                #region Iná verzia než FM_EasyPos (EP_2010, FM2016)
                else
                {
                    sGT2 = callaza_a_htHodnotyPred["20"].ToString();
                    sGT3 = callaza_a_htHodnotyPred["21"].ToString();
                    sDZPRG_S1 = callaza_a_htHodnotyPred["22"].ToString();
                    sDZPRG_S2 = callaza_a_htHodnotyPred["32"].ToString();
                    sDZPRG_S3 = callaza_a_htHodnotyPred["26"].ToString();
                    sDZPRG_P0 = callaza_a_htHodnotyPred["40"].ToString();
                    sDZPRG_P1 = callaza_a_htHodnotyPred["41"].ToString();
                    sDZPRG_P2 = callaza_a_htHodnotyPred["43"].ToString();
                    sDZPRG_P3 = callaza_a_htHodnotyPred["45"].ToString();
                    sDZPRG_P4 = callaza_a_htHodnotyPred["47"].ToString();
                    sDZPRG_P5 = "0";
                    sDZPRG_D1 = callaza_a_htHodnotyPred["42"].ToString();
                    sDZPRG_D2 = callaza_a_htHodnotyPred["44"].ToString();
                    sDZPRG_D3 = callaza_a_htHodnotyPred["46"].ToString();
                    sDZPRG_D4 = callaza_a_htHodnotyPred["48"].ToString();
                    sDZPRG_D5 = "0";
                    sDOKL_HVFM = callaza_a_htHodnotyPred["49"].ToString();
                    sDFISK_FM = callaza_a_htHodnotyPred["152"].ToString();
                    iKOLDOK_FM = this.CALLAZA_m_ParseInt(callaza_a_htHodnotyPred["50"].ToString());
                    iDodRoz = this.CALLAZA_m_ParseInt(callaza_a_htHodnotyPred["51"].ToString());
                    // Only FM2016 in a full closure reads key "63" after the print. EP2010, and
                    // every interim closure of this family, use the pre-print value plus one.
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFM2016 && callaza_a_sPRED == "N")
                    {
                        iPOP_FM = this.CALLAZA_m_ParseInt(callaza_a_htHodnotyPo["63"].ToString());
                    }
                    else
                    {
                        iPOP_FM = this.CALLAZA_m_ParseInt(callaza_a_htHodnotyPred["63"].ToString());
                        iPOP_FM++; // Vzhľadom k tomu, že EP verzia 2010 do DOCNUM uloží doklad v poradí predateným DU (DU_VV).
                    }
                    sDodDoklad = callaza_a_htHodnotyPo["160"].ToString();
                }
                #endregion Iná verzia než FM_EasyPos (EP_2010, FM2016)
                
                // STOR is the negated sum of the three S values. For example, S1 = 10, S2 = 2.5
                // and S3 = 0 give -12.5.
                decimal dDZPRG_KP = (this.CALLAZA_m_ParseDecimal(sDZPRG_S1) + this.CALLAZA_m_ParseDecimal(sDZPRG_S2) + this.CALLAZA_m_ParseDecimal(sDZPRG_S3)) * decimal.MinusOne;
                // Each DS value adds the rate's base and its VAT. For example, P1 = 100 and D1 =
                // 20 give 120.
                decimal dDZPRG_DS1 = this.CALLAZA_m_ParseDecimal(sDZPRG_P1) + this.CALLAZA_m_ParseDecimal(sDZPRG_D1);
                decimal dDZPRG_DS2 = this.CALLAZA_m_ParseDecimal(sDZPRG_P2) + this.CALLAZA_m_ParseDecimal(sDZPRG_D2);
                decimal dDZPRG_DS3 = this.CALLAZA_m_ParseDecimal(sDZPRG_P3) + this.CALLAZA_m_ParseDecimal(sDZPRG_D3);
                decimal dDZPRG_DS4 = this.CALLAZA_m_ParseDecimal(sDZPRG_P4) + this.CALLAZA_m_ParseDecimal(sDZPRG_D4);
                decimal dDZPRG_DS5 = this.CALLAZA_m_ParseDecimal(sDZPRG_P5) + this.CALLAZA_m_ParseDecimal(sDZPRG_D5);
                
                #endregion Príprava na zápis

                #region Zápis hlavičky dennej uzávierky
                // The cond placeholder becomes the ID followed by the register condition; for
                // example, ID 57 and register 2 give "57 AND U_CALLAZA_OPKL=2".
                sCOND = callaza_i_sSelectUpdate1PODUZ.Replace("callaza_parameter(cond)", callaza_a_sMaxID + sCOND2);
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_GT2)", sGT2);
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_GT3)", sGT3);
                // DS0 and the DV values are inserted exactly as the device returned them. Only the
                // sums computed here and the register differences are formatted in this method.
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_DS0)", sDZPRG_P0);
                // The invariant culture is used, so the decimal separator does not depend on the
                // machine settings.
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_DS1)", dDZPRG_DS1.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_DS2)", dDZPRG_DS2.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_DS3)", dDZPRG_DS3.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_DS4)", dDZPRG_DS4.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_DS5)", dDZPRG_DS5.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_DV1)", sDZPRG_D1);
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_DV2)", sDZPRG_D2);
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_DV3)", sDZPRG_D3);
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_DV4)", sDZPRG_D4);
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_DV5)", sDZPRG_D5);
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_STOR)", dDZPRG_KP.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_DSF)", sDFISK_FM);
                // The stored number is the device document count plus one. For example, a count of
                // 41 gives "42".
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_CISD)", (iKOLDOK_FM + 1).ToString());
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_NUZ)", (iPOP_FM).ToString());
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_NZM)", sNZM);
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_NPRG)", callaza_a_iPocetPRG.ToString());
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_HVDU)", sDOKL_HVFM);
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_RDDU)", callaza_a_dHVFM.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_RZDU0)", callaza_a_dRZAKL0.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_RZDU1)", callaza_a_dRZAKL1.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_RZDU2)", callaza_a_dRZAKL2.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_RZDU3)", callaza_a_dRZAKL3.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_RZDU4)", callaza_a_dRZAKL4.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_RZDU5)", callaza_a_dRZAKL5.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_RVDU)", callaza_a_dRVAT.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_RVDU2)", callaza_a_dRVAT2.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_RVDU3)", callaza_a_dRVAT3.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_RVDU4)", callaza_a_dRVAT4.ToString(CultureInfo.InvariantCulture));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_RVDU5)", callaza_a_dRVAT5.ToString(CultureInfo.InvariantCulture));
                // PRED tells interim ("Y") from full ("N") headers. The same value chose where
                // iPOP_FM came from above.
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_PRED)", callaza_a_sPRED);
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_USER)", CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true));
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_LC)", CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_VFM)", CALLAZA_p_AddOn.CALLAZA_p_VerFM);
                // UID holds the device document identifier read from key "160".
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_UID)", sDodDoklad);
                sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_UPGR)", CALLAZA_p_Bussiness.CALLAZA_p_UPGR.ToString());

                // Zápis do PODUZ.
                if (!this.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sCOND, out callaza_i_sErrMsg))
                {
                    // The database error is appended below the localized text, so the box shows
                    // which write failed and why.
                    throw new Exception(sMsg + "\r\n" + callaza_i_sErrMsg);
                }
                
                #endregion Zápis hlavičky dennej uzávierky

                bReturn = true;
            }
            catch (Exception ex)
            {
                // Every failure in this method, whether allocation, verify, parsing or write, is
                // shown here. The caller only sees false.
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1);
            }

            return bReturn;
        }
        #endregion CALLAZA_m_Zapis1PODUZ

        #region CALLAZA_m_Zapis2PODUZ
        /// <summary>
        /// Writes the second header part after posting: it receives the two IDs, the DPUZ value
        /// from the business layer, and the ZAUC flag. It returns false after showing its own
        /// error.
        /// </summary>
        private bool CALLAZA_m_Zapis2PODUZ(string callaza_a_sMaxID, string callaza_a_sID_ORCT, string callaza_a_sID_OJDT, bool callaza_a_bRozdiely)
        {
            bool bReturn = false;

            try
            {
                string sCOND;
                string sMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Zapis2PODUZ_01");
                // The same register condition as in the first part, so the update reaches only the
                // row reserved for this register.
                sCOND = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl;
                string sStr = callaza_i_sSelectUpdate2PODUZ.Replace("callaza_parameter(cond)", callaza_a_sMaxID + sCOND);
                // The first ID fills the U_CALLAZA_HVFM placeholder and the second fills
                // U_CALLAZA_RVAT. In the full closure these receive GCODE and PERFORMED, either
                // "NULL" or the posted document number.
                sStr = sStr.Replace("callaza_parameter(U_CALLAZA_HVFM)", callaza_a_sID_ORCT);
                sStr = sStr.Replace("callaza_parameter(U_CALLAZA_RVAT)", callaza_a_sID_OJDT);
                sStr = sStr.Replace("callaza_parameter(U_CALLAZA_DPD)", CALLAZA_p_Bussiness.CALLAZA_p_DPUZ);
                // ZAUC is "N" only when differences exist and NZR is set. For example, zero
                // differences under NZR still give "Y".
                sStr = sStr.Replace("callaza_parameter(U_CALLAZA_ZAUC)", callaza_a_bRozdiely && this.callaza_i_bNeZauctRozdiely ? "N" : "Y");


                if (!this.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sStr, out callaza_i_sErrMsg))
                {
                    throw new Exception(sMsg + "\r\n" + callaza_i_sErrMsg);
                }

                bReturn = true;
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1);
            }

            return bReturn;
        }
        #endregion CALLAZA_m_Zapis2PODUZ

        #region CALLAZA_m_KopiaDU
        /// <summary>
        /// Prints callaza_a_iPocet copies of the closure. The loop stops when the OB path reports
        /// an error code other than "0".
        /// </summary>
        private void CALLAZA_m_KopiaDU(string callaza_a_sKey, int callaza_a_iPocet, bool a_bUID)
        {
            try
            {
                // Only the key "FM_Err" is seeded. The loop reads it after each copy to decide
                // whether to go on.
                Hashtable htResult = new Hashtable();
                htResult.Add("FM_Err", "");
                for (int i = 0; i < callaza_a_iPocet; i++)
                {
                    if (!a_bUID)
                    {
                        if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                        {
                            // The EasyPos copy uses the prefix "CD_" with the local register
                            // number and the closure number as its key.
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.KopiaDU("CD_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sKey);
                        }
                        else
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.KopiaDU_TS("CD_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, callaza_a_sKey, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                        }
                    }
                    else
                    {
                        // The OB path sends the text "CQ;" followed by the key, and its result is
                        // expected in htResult.
                        this.CALLAZA_p_Bussiness.CALLAZA_m_FM_OB("OB", "CQ;" + callaza_a_sKey, ref htResult);
                    }
                    if (htResult["FM_Err"].ToString() != "0")
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion CALLAZA_m_KopiaDU

        #region CALLAZA_m_EnabledDZ
        /// <summary>
        /// Decides whether DZ may run, from the device's document count and the date of its last
        /// document. Along the way it can disable the withdrawal dialog, ask about an empty
        /// register, or refuse outright. Exceptions are rethrown to the button handler.
        /// </summary>
        private bool CALLAZA_m_EnabledDZ()
        {
            bool bReturn = false;

            try
            {
                int iCountKeys;
                Hashtable htCollection = new Hashtable();
                
                #region Overenie či je kasa prázdna.
                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                {
                    #region Verzia FM_EasyPoz
                    // Three keys are seeded, and their count is remembered for the check below.
                    htCollection.Add("0", "");
                    htCollection.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_docs2, "");
                    htCollection.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_date, "");
                    iCountKeys = htCollection.Count;

                    if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM(ref htCollection);
                    }
                    else
                    {
                        // The terminal-services read uses the prefix "do_" with the local register
                        // number.
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.NacitajHodnotyZapisaneNaFM_TS(ref htCollection, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "do_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                    #endregion Verzia FM_EasyPos
                }
                else
                {
                    #region Iná verzia než FM_EasyPos (EP_2010, FM2016)
                    htCollection.Add("0", "");
                    htCollection.Add("51", "");
                    htCollection.Add("61", "");
                    iCountKeys = htCollection.Count;

                    if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM(ref htCollection);
                    }
                    else
                    {
                        CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.NacitajHodnotyZapisaneNaFM_TS(ref htCollection, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), "do_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                    }
                    #endregion Iná verzia než FM_EasyPos (EP_2010, FM2016)
                }
                #endregion Overenie či je kasa prázdna.

                // Kontrola, či sa naozaj naplnili požadované kľúče v hashovacej tabuľke.
                if (htCollection.Count == iCountKeys)
                {
                    // Each family has its own keys for the document count and for the last
                    // document's date.
                    int iDocNum;
                    string sDateFM;
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        iDocNum = this.CALLAZA_m_ParseInt(htCollection[CALLAZA_EasyPoseKasa.GetValue.Sden_docs2].ToString());
                        sDateFM = htCollection[CALLAZA_EasyPoseKasa.GetValue.Sden_date].ToString();
                    }
                    else
                    {
                        iDocNum = this.CALLAZA_m_ParseInt(htCollection["51"].ToString());
                        sDateFM = htCollection["61"].ToString();
                    }
                    // The device date is expected as "dd.MM.yyyy HH:mm:ss": characters 0 to 9 hold
                    // the date and 11 to 18 the time. Text shorter than 19 characters makes
                    // Substring throw, and that exception is rethrown to the caller.
                    string sDate = sDateFM.Substring(0, 10);
                    string sTime = sDateFM.Substring(11, 8);
                    // In a custom format the dots are literal, so today's date is written the same
                    // way as the device date whatever the current culture.
                    string sDate2 = DateTime.Now.ToString("dd.MM.yyyy");
                    bool bAllow = true;
                    
                    #region Editácia možnosti vykonania DZ podľa posledného dokladu na fiškálnej pamäti.
                    // A last document dated today at 23:59:59 blocks the closure. Any other time
                    // today lets it continue with the withdrawal dialog still enabled.
                    if (sDate == sDate2 && sTime == "23:59:59")
                    {
                        // Today already made DZ
                        bAllow = false;
                        callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_EnabledDZ_01");
                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1);
                    }
                    else if (sDate != sDate2 && iDocNum > 0)
                    {
                        // Previous day is still open
                        this.callaza_i_bVyberEnabled = false;
                    }
                    #endregion Editácia možnosti vykonania DZ podľa posledného dokladu na fiškálnej pamäti.

                    // A register with no documents asks Yes/No, and only Yes, button 1, allows the
                    // closure. An earlier date with documents skips this question because its
                    // count is above zero.
                    if (bAllow && iDocNum == 0)
                    {
                        // The cash is empty
                        callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_EnabledDZ_02");
                        bAllow = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 2, CALLAZA_p_Bussiness.CALLAZA_p_MessageYes, CALLAZA_p_Bussiness.CALLAZA_p_MessageNo, "") == 1;
                    }
                    bReturn = bAllow;

                }
                else
                {
                    // When the count of keys differs from the three seeded, the device read is
                    // treated as failed and the closure is refused.
                    callaza_i_sErrMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_EnabledDZ_03");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return bReturn;
        }
        #endregion CALLAZA_m_EnabledDZ

        #region CALLAZA_m_Zapis1POPRG

        /// <summary>
        /// Reserves a POPRG ID labelled "(KP)" and inserts one record with the given sum and three
        /// payment figures. The verify and the insert run in a transaction of their own, which this
        /// method commits or rolls back.
        /// </summary>
        private bool CALLAZA_m_Zapis1POPRG(ref string callaza_a_sMaxID, ref string callaza_a_sMaxIDR, decimal callaza_a_dSUM, decimal callaza_a_dPlat4, decimal callaza_a_dPlat5, decimal callaza_a_dPlat6)
        {
            bool bReturn = false;

            try
            {
                string sCOND = "";
                string sCOND2 = "";
                bool bAllocatedRecordOK_PODUZ = false;
                // Aktuálny FormCount, Pane a Row.
                string sId = "(%par1%)%par2%";
                // The label becomes "(KP)" and is used in the allocation and in the error text.
                sId = sId.Replace("%par1%", "KP");
                sId = sId.Replace("%par2%", "");
                string sMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Zapis1POPRG_01");

                #region Pridelovanie autonumber ID (DocCode a LogInst) v PODUZ
                
                #region if (CALLAZA_p_Bussiness.p_bPOPRG)
                // All four positions are passed as zero to the allocator, together with the label.
                int FUID = 0;
                int PANE = 0;
                int ROW = 0;
                int ICOL = 0;

                // Rezervácia ID v tabuľke PODUZ.
                if (this.CALLAZA_p_Bussiness.CALLAZA_m_AllocateRecords(FUID, PANE, ROW, ICOL, sId, out callaza_a_sMaxID, out callaza_i_sErrMsg))
                {
                    // Both the register number and the local register number limit the update to
                    // this register's row.
                    sCOND2 = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;
                    sCOND = callaza_i_sSelectVerifyPOPRG.Replace("callaza_parameter2", callaza_a_sMaxID);
                    sCOND = sCOND.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                    sCOND = sCOND.Replace("callaza_parameter4", CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
                    // The label gets the reserved ID appended; for example, ID 57 makes
                    // "(KP)[57]", which is put into the error text.
                    sId = sId + "[" + callaza_a_sMaxID + "]";
                    sMsg = sMsg.Replace("%par1%", sId);
                    bAllocatedRecordOK_PODUZ = true;
                }
                else
                {
                    throw new Exception(callaza_i_sErrMsg);
                }
                #endregion of (CALLAZA_p_Bussiness.p_bPOPRG)
                #endregion Pridelovanie autonumber ID (DocCode a LogInst) v PODUZ

                if (bAllocatedRecordOK_PODUZ)
                {
                    // The transaction opens only after a successful reservation. A failed
                    // reservation throws before it, and nothing is left open.
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();
                    #region if (CALLAZA_p_Bussiness.p_bPOPRG)
                    // Kontrola, či sa v aktuálnej transakcií nerezervovalo ID na viacerých miestach (FormMode, ItemUID, DocCode, LogInst, ...).
                    if (!this.CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(sId, "0", sCOND, callaza_a_sMaxID, out callaza_a_sMaxIDR, out callaza_i_sErrMsg))
                    {
                        throw new Exception(callaza_i_sErrMsg);
                    }
                    #endregion of if (CALLAZA_p_Bussiness.p_bPOPRG)

                    #region Update 1 (insert) PODUZ v jednotlivých AutonumID.
                    #region if (CALLAZA_p_AddOn.CALLAZA_p_bPOPRG)
                    sCOND = callaza_i_sSelectUpdate1POPRG.Replace("callaza_parameter(cond)", callaza_a_sMaxID + sCOND2);
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_CURR)", CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                    // The same sum fills SUM, SUMV, SUMC and CASH, each formatted with the
                    // invariant culture.
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_SUM)", callaza_a_dSUM.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_SUMV)", callaza_a_dSUM.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_SUMC)", callaza_a_dSUM.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_CASH)", callaza_a_dSUM.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_PLA4)", callaza_a_dPlat4.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_PLA5)", callaza_a_dPlat5.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_PLA6)", callaza_a_dPlat6.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_USER)", CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_UPGR)", CALLAZA_p_Bussiness.CALLAZA_p_UPGR.ToString());
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_VFM)", CALLAZA_p_AddOn.CALLAZA_p_VerFM);
                    if (!this.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sCOND, out callaza_i_sErrMsg))
                    {
                        throw new Exception(sMsg + "\r\n" + callaza_i_sErrMsg);
                    }
                    #endregion if (CALLAZA_p_AddOn.CALLAZA_p_bPOPRG)
                    #endregion Update 1 (insert) PODUZ v jednotlivých AutonumID.
                    // Commit follows the insert directly. Any exception before it rolls back in
                    // the catch.
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);

                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1);
            }

            return bReturn;
        }
        #endregion CALLAZA_m_Zapis1POPRG

        #region CALLAZA_m_Zapis2POPRG
        /// <summary>
        /// Fills the second part of a POPRG record: the posted and printed flags, the day's sum and
        /// the register sum. It returns false after showing its own error.
        /// </summary>
        private bool CALLAZA_m_Zapis2POPRG(string callaza_a_sMaxID, string callaza_a_sZAUC, string callaza_a_sPRNT, decimal callaza_a_dSumDen, decimal callaza_a_dDISP)
        {
            bool bReturn = false;
            try
            {
                string sCOND2 = "";
                // Aktuálny FormCount, Pane a Row.
                string sId = "(%par1%)%par2%";
                // The label becomes "(VV)" plus the ID in brackets; for example, ID 57 gives
                // "(VV)[57]" in the error text.
                sId = sId.Replace("%par1%", "VV");
                sId = sId.Replace("%par2%", "");
                string sMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_Zapis2POPRG_02");
                sCOND2 = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;
                sId = sId + "[" + callaza_a_sMaxID + "]";
                sMsg = sMsg.Replace("%par1%", sId);

                string sStr = callaza_i_sSelectUpdate2POPRG.Replace("callaza_parameter(cond)", callaza_a_sMaxID + sCOND2);
                sStr = sStr.Replace("callaza_parameter(U_CALLAZA_ZAUC)", callaza_a_sZAUC);
                sStr = sStr.Replace("callaza_parameter(U_CALLAZA_PRNT)", callaza_a_sPRNT);
                // SDEN and SKAS are formatted with the invariant culture, so the SQL gets a dot as
                // the decimal separator.
                sStr = sStr.Replace("callaza_parameter(U_CALLAZA_SDEN)", callaza_a_dSumDen.ToString(CultureInfo.InvariantCulture));
                sStr = sStr.Replace("callaza_parameter(U_CALLAZA_SKAS)", callaza_a_dDISP.ToString(CultureInfo.InvariantCulture));
                if (!this.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sStr, out callaza_i_sErrMsg))
                {
                    throw new Exception(sMsg + "\r\n" + callaza_i_sErrMsg);
                }

                bReturn = true;
            }
            catch (Exception ex)
            {
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1);
            }

            return bReturn;
        }
        #endregion CALLAZA_m_Zapis2POPRG

        #region m_PrenosHotPoDU
        /// <summary>
        /// Moves the drawer cash after the closure. It writes a POPRG record with the full SHOT2
        /// and the three payment figures, builds the extra print lines, prints the operation on the
        /// device, and records the device result in the second part of that record. Errors are
        /// rethrown to CALLAZA_m_UplnaDennaUzavierkaEP2010Check.
        /// </summary>
        private void m_PrenosHotPoDU(decimal a_dHotFM, Hashtable a_htHodnoty)
        {
            try
            {
                #region Úprava prenosu hotovosti pre zaučtovanie v SAP
                // These are the same three payment figures as in the check method, read again from
                // the current _htParamStav.
                decimal dVstupPlatba4 = (decimal)_htParamStav["KP14"] - (decimal)_htParamStav["VV14"] + (decimal)_htParamStav["PLAT42"];
                decimal dVstupPlatba5 = (decimal)_htParamStav["KP15"] - (decimal)_htParamStav["VV15"] + (decimal)_htParamStav["PLAT52"];
                decimal dVstupPlatba6 = (decimal)_htParamStav["KP16"] - (decimal)_htParamStav["VV16"] + (decimal)_htParamStav["PLAT62"];
                decimal dVstupPlatba = dVstupPlatba4 + dVstupPlatba5 + dVstupPlatba6;
                
                #region Pôvodný prenos hotovosti pre zaučtovanie v SAP
                
                decimal dPHoT2 = (decimal)_htParamStav["PHOT2"];
                decimal dHoT2 = (decimal)_htParamStav["SHOT2"] - dVstupPlatba;
                #endregion Pôvodný prenos hotovosti pre zaučtovanie v SAP
                // The full SHOT2, including the non-cash payments, is both written and printed.
                decimal dOpSHOT2 = (decimal)_htParamStav["SHOT2"];
                
                #endregion Úprava prenosu hotovosti pre zaučtovanie v SAP

                #region Zápis do PODUZ pre zvolenie automatického zaziskovania prenosu pokladne v ďalšom kroku v Y.
                string sIDS_PODOS2 = "";
                string sIDS_PODOS3 = "";
                // The print and the second write happen only when the first write succeeded. On
                // failure the first write has already shown its error and rolled back.
                if (m_Zapis1POPRG_KP(ref sIDS_PODOS2, ref sIDS_PODOS3, dOpSHOT2, dVstupPlatba4, dVstupPlatba5, dVstupPlatba6))
                {
                    #region Nastavenie rozdielov platieb pre účtovanie
                    ArrayList alInvoices = new ArrayList();
                    // The list starts with a fixed text line. The EasyPos branch then adds the
                    // formatted breakdown as a second line.
                    alInvoices.Add("Prenos hotovosti z minulého odbobia");

                    #region Hodnoty na PODOS-VV
                    #region Verzia FM_EasyPos
                    Hashtable htPostData = new Hashtable();
                    Hashtable htResult = new Hashtable();
                    // Result keys are seeded per family. The reads below use the Sden_sum key and
                    // "36" on EasyPos, and "60" and "152" on the other family.
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        htResult.Add("0", "");
                        htResult.Add(CALLAZA_EasyPoseKasa.GetValue.hotovost, "");
                        htResult.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_sum, "");
                        htResult.Add("36", "");
                        htResult.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_docs, "");
                        htResult.Add(CALLAZA_EasyPoseKasa.GetValue.Doklad, "");
                        htResult.Add("160", "");
                        htResult.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_plat4, "");
                        htResult.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_plat5, "");
                        htResult.Add(CALLAZA_EasyPoseKasa.GetValue.Sden_plat6, "");
                    }
                    #endregion Verzia FM_EasyPos
                    #region Iná verzia než FM_EasyPos (EP_2010, FM2016)
                    else
                    {
                        htResult.Add("0", "");
                        htResult.Add("119", "");
                        htResult.Add("60", "");
                        htResult.Add("152", "");
                        htResult.Add("50", "");
                        htResult.Add("66", "");
                        htResult.Add("160", "");
                        htResult.Add("55", "");
                        htResult.Add("56", "");
                        htResult.Add("57", "");
                    }
                    #endregion Iná verzia než FM_EasyPos (EP_2010, FM2016)

                    #region hodnoty
                    bool bStorno = false;
                    // The payment names come from the settings and label the breakdown lines.
                    string sPRNT_POUZ = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLA4"].ToString();
                    string sPRNT_POUZC = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLA5"].ToString();
                    string sPRNT_POUZZ = CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PLA6"].ToString();

                    string sMemoText = "";
                    if (!bStorno)
                    {
                        // The breakdown is built only when at least one of the three payment
                        // figures is non-zero.
                        if (dVstupPlatba4 != decimal.Zero || dVstupPlatba5 != decimal.Zero || dVstupPlatba6 != decimal.Zero)
                        {
                            #region Verzia FM_EasyPoz
                            if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                            {
                                sMemoText = sMemoText + "".PadRight(40, '-') + "\r";
                                #region vypocet naslednych je z POUZ
                                sMemoText = sMemoText + "Z toho" + "\r";
                                // The cash line shows what is left after the payments. For
                                // example, |300| - |45 + 0 + 15| = 240; when the difference is
                                // zero or less, the line is left out.
                                if ((Math.Abs(dOpSHOT2) - Math.Abs(dVstupPlatba4 + dVstupPlatba5 + dVstupPlatba6)) > decimal.Zero)
                                {
                                    // Each line is 26 characters of label, 10 of amount, a space
                                    // and 3 of currency, 40 in all, matching the dashed rules. A
                                    // label longer than 26 characters is not cut, so that line
                                    // runs longer.
                                    sMemoText = sMemoText + "finančná hotovosť".PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(Math.Abs(dOpSHOT2) - Math.Abs(dVstupPlatba4 + dVstupPlatba5 + dVstupPlatba6), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                }
                                if (dVstupPlatba4 != decimal.Zero)
                                {
                                    sMemoText = sMemoText + sPRNT_POUZ.PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(Math.Abs(dVstupPlatba4), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                }
                                if (dVstupPlatba5 != decimal.Zero)
                                {
                                    sMemoText = sMemoText + sPRNT_POUZC.PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(Math.Abs(dVstupPlatba5), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                }
                                if (dVstupPlatba6 != decimal.Zero)
                                {
                                    sMemoText = sMemoText + sPRNT_POUZZ.PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(Math.Abs(dVstupPlatba6), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                }
                                sMemoText = sMemoText + ("".PadRight(40, '-')) + "\r";
                                #endregion vypocet naslednych je z POUZ
                                #region na fiskalnej pamati sa pouziva FormatText
                                // EasyPos takes the memo through CALLAZA_m_FormatText. The other
                                // devices take the escape-prefixed lines below as they are.
                                sMemoText = CALLAZA_p_Bussiness.CALLAZA_m_FormatText(sMemoText);

                                // Only the EasyPos branch adds the memo to the list. The other
                                // family passes it only as the last argument of the print call.
                                alInvoices.Add(sMemoText);
                                #endregion na fiskalnej pamati sa pouziva FormatText
                            }
                            #endregion Verzia FM_EasyPoz
                            #region Iná verzia než FM_EasyPos (EP_2010, FM2016)
                            else
                            {
                                // Each line of this family starts with the same escape prefix.
                                // FM2016 swaps that prefix below and adds an opening and a closing
                                // line.
                                sMemoText = sMemoText + "\x1B;T;Z toho\r";
                                #region vypocet naslednych je z POUZ
                                if ((Math.Abs(dOpSHOT2) - Math.Abs(dVstupPlatba4 + dVstupPlatba5 + dVstupPlatba6)) > decimal.Zero)
                                {
                                    sMemoText = sMemoText + "\x1B;T;" + "finančná hotovosť".PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(Math.Abs(dOpSHOT2) - Math.Abs(dVstupPlatba4 + dVstupPlatba5 + dVstupPlatba6), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                }
                                if (dVstupPlatba4 != decimal.Zero)
                                {
                                    sMemoText = sMemoText + "\x1B;T;" + sPRNT_POUZ.PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(Math.Abs(dVstupPlatba4), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                }
                                if (dVstupPlatba5 != decimal.Zero)
                                {
                                    sMemoText = sMemoText + "\x1B;T;" + sPRNT_POUZC.PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(Math.Abs(dVstupPlatba5), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                }
                                if (dVstupPlatba6 != decimal.Zero)
                                {
                                    sMemoText = sMemoText + "\x1B;T;" + sPRNT_POUZZ.PadRight(26) + CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(Math.Abs(dVstupPlatba6), 2).PadLeft(10) + " " + CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency.PadLeft(3) + "\r";
                                }
                                sMemoText = sMemoText + "\x1B;T;" + ("".PadRight(40, '-')) + "\r";
                                if (sMemoText != "" && CALLAZA_p_AddOn.CALLAZA_p_IsVerFM2016)
                                {
                                    sMemoText = sMemoText.Replace("\x1B;T;", "\x1B;TN;");
                                    sMemoText = "\x1B;SN" + "\r" + sMemoText + "\x1B;KN" + "\r";
                                }
                                #endregion vypocet naslednych je z POUZ
                            }
                            #endregion Iná verzia než FM_EasyPos (EP_2010, FM2016)
                        }
                    }
                    #endregion hodnoty
                    // The extra lines are built as a "VV" report for the register from the list
                    // built above.
                    string sIDS_DS = this.CALLAZA_p_Bussiness.CALLAZA_m_PrepareU1U9("VV", callaza_i_sFCisPokl, alInvoices);

                    bool bReturn = false;
                    decimal dOHOT2 = 0;
                    decimal d1 = 0;
                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                    {
                        #region Verzia FM_EasyPos
                        string sTitles = "";
                        if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                        {
                            // The device receives the full SHOT2 as the amount and the memo text,
                            // and reports into htResult.
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.VkladVyber("VV_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref htPostData, dOpSHOT2, sTitles, ref htResult, sIDS_DS, !bStorno, sMemoText);
                        }
                        else
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModuleKasa.VkladVyber_TS("VV_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref htPostData, dOpSHOT2, sTitles, ref htResult, sIDS_DS, !bStorno, sMemoText, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                        }
                        // An error code of "0" counts as success. That result sets both the posted
                        // and printed flags of the record to "Y"; any other code sets both to "N".
                        bReturn = htResult["0"].ToString() == "0";

                        // The day's sum written with the record is the device sum plus the key
                        // "36" value; for example, 1200 and 35 give 1235.
                        dOHOT2 = this.CALLAZA_m_ParseDecimal(htResult[CALLAZA_EasyPoseKasa.GetValue.Sden_sum].ToString());
                        d1 = this.CALLAZA_m_ParseDecimal(htResult["36"].ToString());
                        #endregion Verzia FM_EasyPos
                    }
                    else
                    {
                        #region Iná verzia než FM_EasyPos (EP_2010, FM2016)
                        if (!this.CALLAZA_p_AddOn.CALLAZA_m_TerminalServicesConnected())
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.VkladVyber("VV_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref htPostData, dOpSHOT2, ref htResult, sIDS_DS, !bStorno, sMemoText);
                        }
                        else
                        {
                            CALLAZA_p_AddOn.CALLAZA_p_FiskalnyModul2010.VkladVyber_TS("VV_" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl, ref htPostData, dOpSHOT2, ref htResult, sIDS_DS, !bStorno, sMemoText, this.CALLAZA_p_AddOn.CALLAZA_m_GetPath_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetTimeLoop_TS(), this.CALLAZA_p_AddOn.CALLAZA_m_GetAttemptNumber_TS());
                        }
                        bReturn = htResult["0"].ToString() == "0";
                        
                        // The other family reads the same two figures from keys "60" and "152"
                        // before the second POPRG part is written.
                        dOHOT2 = this.CALLAZA_m_ParseDecimal(htResult["60"].ToString());
                        d1 = this.CALLAZA_m_ParseDecimal(htResult["152"].ToString());
                        #endregion Iná verzia než FM_EasyPos (EP_2010, FM2016)
                    }

                    // Zápis do PODOS-VV
                    CALLAZA_m_Zapis2POPRG(sIDS_PODOS2, bReturn ? "Y" : "N", bReturn ? "Y" : "N", dOHOT2 + d1, dOpSHOT2);
                    #endregion Hodnoty na PODOS-VV
                    #endregion Nastavenie rozdielov platieb pre účtovanie
                }
                #endregion Zápis do PODUZ pre zvolenie automatického zaziskovania prenosu pokladne v ďalšom kroku v Y.
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion m_PrenosHotPoDU

        #region m_Zapis1POPRG_KP(_
        /// <summary>
        /// Same POPRG write as CALLAZA_m_Zapis1POPRG, with its own error-message key, used for the
        /// cash transfer after the closure.
        /// </summary>
        private bool m_Zapis1POPRG_KP(ref string callaza_a_sMaxID, ref string callaza_a_sMaxIDR, decimal callaza_a_dSUM, decimal callaza_a_dPlat4, decimal callaza_a_dPlat5, decimal callaza_a_dPlat6)
        {
            bool bReturn = false;

            try
            {
                string sCOND = "";
                string sCOND2 = "";
                bool bAllocatedRecordOK_PODUZ = false;
                // Aktuálny FormCount, Pane a Row.
                string sId = "(%par1%)%par2%";
                sId = sId.Replace("%par1%", "KP");
                sId = sId.Replace("%par2%", "");
                // Apart from the error-message key, this is the same allocation, verify, insert
                // and commit as CALLAZA_m_Zapis1POPRG.
                string sMsg = CALLAZA.Base.CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "m_Zapis1POPRG_KP_01");

                #region Pridelovanie autonumber ID (DocCode a LogInst) v PODUZ

                #region if (CALLAZA_p_AddOn.CALLAZA_p_bPOPRG)
                int FUID = 0;
                int PANE = 0;
                int ROW = 0;
                int ICOL = 0;

                // Rezervácia ID v tabuľke PODUZ.
                if (this.CALLAZA_p_Bussiness.CALLAZA_m_AllocateRecords(FUID, PANE, ROW, ICOL, sId, out callaza_a_sMaxID, out callaza_i_sErrMsg))
                {
                    sCOND2 = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;
                    sCOND = callaza_i_sSelectVerifyPOPRG.Replace("callaza_parameter2", callaza_a_sMaxID);
                    sCOND = sCOND.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                    sCOND = sCOND.Replace("callaza_parameter4", CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
                    sId = sId + "[" + callaza_a_sMaxID + "]";
                    sMsg = sMsg.Replace("%par1%", sId);
                    bAllocatedRecordOK_PODUZ = true;
                }
                else
                {
                    throw new Exception(callaza_i_sErrMsg);
                }
                #endregion of (CALLAZA_p_AddOn.CALLAZA_p_bPOPRG)
                #endregion Pridelovanie autonumber ID (DocCode a LogInst) v PODUZ

                if (bAllocatedRecordOK_PODUZ)
                {
                    // The transaction opens after the reservation. The catch rolls it back when
                    // the verify or the insert fails.
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();
                    #region if (CALLAZA_p_AddOn.CALLAZA_p_bPOPRG)
                    // Kontrola, či sa v aktuálnej transakcií nerezervovalo ID na viacerých miestach (FormMode, ItemUID, DocCode, LogInst, ...).
                    if (!this.CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(sId, "0", sCOND, callaza_a_sMaxID, out callaza_a_sMaxIDR, out callaza_i_sErrMsg))
                    {
                        throw new Exception(callaza_i_sErrMsg);
                    }
                    #endregion of if (CALLAZA_p_AddOn.CALLAZA_p_bPOPRG)

                    #region Update 1 (insert) PODUZ v jednotlivých AutonumID.
                    #region if (CALLAZA_p_AddOn.CALLAZA_p_bPOPRG)
                    sCOND = callaza_i_sSelectUpdate1POPRG.Replace("callaza_parameter(cond)", callaza_a_sMaxID + sCOND2);
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_CURR)", CALLAZA_p_AddOn.CALLAZA_p_LocalCurrency);
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_SUM)", callaza_a_dSUM.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_SUMV)", callaza_a_dSUM.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_SUMC)", callaza_a_dSUM.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_CASH)", callaza_a_dSUM.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_PLA4)", callaza_a_dPlat4.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_PLA5)", callaza_a_dPlat5.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_PLA6)", callaza_a_dPlat6.ToString(CultureInfo.InvariantCulture));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_USER)", CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true));
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_UPGR)", CALLAZA_p_Bussiness.CALLAZA_p_UPGR.ToString());
                    sCOND = sCOND.Replace("callaza_parameter(U_CALLAZA_VFM)", CALLAZA_p_AddOn.CALLAZA_p_VerFM);
                    if (!this.CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sCOND, out callaza_i_sErrMsg))
                    {
                        throw new Exception(sMsg + "\r\n" + callaza_i_sErrMsg);
                    }
                    #endregion of if (CALLAZA_p_AddOn.CALLAZA_p_bPOPRG)
                    #endregion Update 1 (insert) PODUZ v jednotlivých AutonumID.

                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);

                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                {
                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1);
            }

            return bReturn;
        }
        #endregion m_Zapis1POPRG_KP(_

        /// <summary>
        /// Prepares NZM for the SQL templates: an empty value becomes the literal NULL, and
        /// anything else must parse as a plain decimal or the method throws.
        /// </summary>
        private string CALLAZA_m_NumericOrNull(string callaza_a_sValue)
        {
            // Only the exact empty string maps to NULL. Text made only of spaces goes on to the
            // parse.
            if (callaza_a_sValue == "")
            {
                return "NULL";
            }
            decimal dValue;
            // Invariant culture without thousands separators: "12.5" and "-3" pass, while "12,5"
            // and "1,000" fail and throw FormatException.
            if (!decimal.TryParse(callaza_a_sValue, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out dValue))
            {
                throw new FormatException();
            }
            // The original text is returned unchanged, surrounding spaces included, not the parsed
            // value; for example, " 7 " stays " 7 ".
            return callaza_a_sValue;
        }

        #endregion PRIVATE
        #endregion Methods
    }
}

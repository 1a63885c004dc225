/*
 * Shows one record, chosen by the global callaza_FDDU_sODUZ and loaded through the form's data
 * supply, and lets the user post its "Rozdiel DPH z predaja". Loading blanks zero fields, picks
 * the visible link buttons from UPGR and the fiscal module version, sets the posting button from
 * the settings, and loads the register's settings to show its VAT rates. Link buttons open journal
 * postings or receipts, or open related forms after handing values over through globals. The
 * posting button reads the amounts from the form, checks permission and the VAT settings loaded
 * earlier, posts through the business layer, records the link by SQL, updates the fields and
 * notifies a calling FZDU form.
 */
using System;
using System.Data;
using SAPbouiCOM;
using CALLAZA.Base;

namespace CALLAZA.REGPOKLADNA
{
    public class CALLAZA_FDDU : CALLAZA.Base.Form.CALLAZA_Form
    {
        private CALLAZA_AddOn                                       callaza_i_clsAddOn;

        //Premenne
        private int                                             callaza_i_iUPGR;
        /// <summary>
        /// When the U_CALLAZA_NZR setting is "Y", this flag keeps the posting button disabled at
        /// load.
        /// </summary>
        private bool                                            callaza_i_bNeZauctRozdiely;

        //Objekty
        private CALLAZA_FZDU                                        callaza_i_clsFZDU;

        //Pozn. premenl
        private string                                          callaza_i_sFormName = "CALLAZA_FDDU";
        private string                                          callaza_i_sErrMsg = String.Empty;
        /// <summary>
        /// Register number read from the loaded record; it selects which register's settings are
        /// loaded.
        /// </summary>
        private string                                          callaza_i_sFCisPokl = "";

        //SQL Select
        private string                                          callaza_i_sSelectDU = "";
        /// <summary>
        /// Templates taken by index from the SQL source file: 1 loads the record, 2 links the
        /// posted difference, 3 selects the source rows for the entry.
        /// </summary>
        private string                                          callaza_i_sSelectLinkRozdiely = "";
        private string                                          callaza_i_sSelectPocDokl = "";
        /// <summary>
        /// Index 31, the rounding query, whose two suffixed placeholders are replaced separately.
        /// </summary>
        private string                                          _sSelectZaokr5c = "";


        //Konstruktor
        public CALLAZA_FDDU(CALLAZA_AddOn callaza_a_clsAddOn, string callaza_a_sFormName, Object callaza_a_ParentObject) : base(callaza_a_clsAddOn, callaza_a_sFormName, callaza_a_ParentObject)
        {
            callaza_i_clsAddOn = callaza_a_clsAddOn;

            // The parent is kept as the FZDU form only when its runtime type name matches exactly;
            // otherwise callaza_i_clsFZDU stays null, and the posting handler reads it only after
            // checking the caller form's name.
            if (base.CALLAZA_p_ParentObject != null)
            {
                if (base.CALLAZA_p_ParentObject.GetType().FullName == "CALLAZA.REGPOKLADNA.CALLAZA_FZDU")
                  callaza_i_clsFZDU = (CALLAZA_FZDU)base.CALLAZA_p_ParentObject;
            }

            //Prirad hodnoty premennym
            callaza_i_sSelectDU = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 1);
            callaza_i_sSelectLinkRozdiely = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 2);
            callaza_i_sSelectPocDokl = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 3);
            _sSelectZaokr5c = CALLAZA_p_Bussiness.CALLAZA_m_GetSelectFromXml(CALLAZA_p_SqlSourceFileName, 31);
        }


        #region "ADD-ON - Properties"

        public CALLAZA_AddOn CALLAZA_p_AddOn
        {
            get { return callaza_i_clsAddOn; }
        }

        /// <summary>
        /// Delegates to the add-on, which the constructor sets before loading the templates through
        /// this property.
        /// </summary>
        public CALLAZA_Bussiness CALLAZA_p_Bussiness
        {
            get { return CALLAZA_p_AddOn.CALLAZA_p_Bussiness; }
        }

        #endregion



        #region "CALLAZA - Events"

        //Pred otvorenim formulara
        protected override void CALLAZA_m_FormLoadEvent()
        {
            // The record is loaded before the base initialization runs.
            CALLAZA_m_LoadForm();

            //Inicializacia
            base.CALLAZA_m_FormLoadEvent();
        }

        #endregion

        #region "SBO - Events"

        //TRUE

        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            switch (pVal.ItemUID)
            {
                // NHVFM opens a journal posting when field EDPD holds "N" and a receipt for any
                // other value; NRVAT always opens a journal posting.
                case "CALLAZA_NHVFM":
                    if (base.CALLAZA_p_Items["CALLAZA_EDPD"].CALLAZA_p_ValueConverted == "N")
                        CALLAZA_p_Bussiness.CALLAZA_m_LinkToBObject(CALLAZA_p_SboForm, pVal.ItemUID, SAPbouiCOM.BoLinkedObject.lf_JournalPosting);
                    else
                        CALLAZA_p_Bussiness.CALLAZA_m_LinkToBObject(CALLAZA_p_SboForm, pVal.ItemUID, SAPbouiCOM.BoLinkedObject.lf_Receipt);
                    break;
                case "CALLAZA_NRVAT":
                    CALLAZA_p_Bussiness.CALLAZA_m_LinkToBObject(CALLAZA_p_SboForm, pVal.ItemUID, SAPbouiCOM.BoLinkedObject.lf_JournalPosting);
                    break;
            }

            // The base handler runs for every item, after any link has been opened.
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionTRUE(ref pVal, out BubbleEvent);
        }

        //FALSE

        protected override void CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref ItemEvent pVal, out bool BubbleEvent)
        {
            switch (pVal.ItemUID)
            {
                // Passes the register number to the FDREGPO form through globals and marks it as
                // opened from a link button, then sets this form as caller before creating it.
                case "CALLAZA_NOPKL": CALLAZA_GlobalVars.callaza_FDPRG_sOPKLLinkedButton = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EOPKL").ToString();
                                  CALLAZA_GlobalVars.callaza_FDPRG_bLinkedButton = true;
                                  CALLAZA_p_CallerForm = this;
                                  CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDREGPO", this);
                                  break;
                // The OMUZ value reaches FDMU through a global as well, set before the form is
                // created.
                case "CALLAZA_NOMUZ": CALLAZA_GlobalVars.callaza_FDMU_sOMUZ = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EOMUZ").ToString();
                                  CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDMU", this);
                                  break;
                //Zaúčtovanie „Rozdiel DPH z predaja“
                case "CALLAZA_BZAUC":
                    // Posting runs only when the business layer's DPUZ value is non-empty. Every
                    // path inside breaks out of the switch once the finally has released the
                    // source table, so CALLAZA_m_PolozkaUctovanieD_VD below runs only when DPUZ is
                    // empty.
                    if (CALLAZA_p_Bussiness.CALLAZA_p_DPUZ != "")
                    {

                        // Declared outside the try so the finally can release it; it stays null
                        // unless the source query ran.
                        System.Data.DataTable dtSourceJE = null;
                        try
                        {

                            // Starts true, so when every amount is zero no permission check is
                            // made and posting may still proceed.
                            bool bOberaciSucet = true;
                            string sErr = "";
                            string sDifDPH = "";
                            string sOdvodeneDPH = "";

                            // The account amount, six base amounts and five VAT amounts are read
                            // from the form as text.
                            string sUcetUZ0 = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ERDDU");
                            string sZaklUZ0 = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ERZDU0");
                            string sZaklUZ1 = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ERZDU1");
                            string sZaklUZ2 = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ERZDU2");
                            string sZaklUZ3 = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ERZDU3");
                            string sZaklUZ4 = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ERZDU4");
                            string sZaklUZ5 = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ERZDU5");

                            string sDpUZ0 = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ERVDU");
                            string sDpUZ1 = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ERVDU2");
                            string sDpUZ2 = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ERVDU3");
                            string sDpUZ3 = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ERVDU4");
                            string sDpUZ4 = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ERVDU5");

                            // Empty fields count as zero before parsing.
                            decimal dUcetUZ0 = CALLAZA_m_ParseDecimal(sUcetUZ0 == "" ? "0" : sUcetUZ0);
                            decimal dZaklUZ0 = CALLAZA_m_ParseDecimal(sZaklUZ0 == "" ? "0" : sZaklUZ0);
                            decimal dZaklUZ1 = CALLAZA_m_ParseDecimal(sZaklUZ1 == "" ? "0" : sZaklUZ1);
                            decimal dZaklUZ2 = CALLAZA_m_ParseDecimal(sZaklUZ2 == "" ? "0" : sZaklUZ2);
                            decimal dZaklUZ3 = CALLAZA_m_ParseDecimal(sZaklUZ3 == "" ? "0" : sZaklUZ3);
                            decimal dZaklUZ4 = CALLAZA_m_ParseDecimal(sZaklUZ4 == "" ? "0" : sZaklUZ4);
                            decimal dZaklUZ5 = CALLAZA_m_ParseDecimal(sZaklUZ5 == "" ? "0" : sZaklUZ5);

                            decimal dDpUZ0 = CALLAZA_m_ParseDecimal(sDpUZ0 == "" ? "0" : sDpUZ0);
                            decimal dDpUZ1 = CALLAZA_m_ParseDecimal(sDpUZ1 == "" ? "0" : sDpUZ1);
                            decimal dDpUZ2 = CALLAZA_m_ParseDecimal(sDpUZ2 == "" ? "0" : sDpUZ2);
                            decimal dDpUZ3 = CALLAZA_m_ParseDecimal(sDpUZ3 == "" ? "0" : sDpUZ3);
                            decimal dDpUZ4 = CALLAZA_m_ParseDecimal(sDpUZ4 == "" ? "0" : sDpUZ4);

                            // Journal-entry permission is asked only if any of the twelve amounts
                            // is non-zero; its result gates the whole posting.
                            if ((dUcetUZ0 != 0) || (dZaklUZ0 != 0) || (dZaklUZ1 != 0) || (dZaklUZ2 != 0) || (dZaklUZ3 != 0) || (dZaklUZ4 != 0) || (dZaklUZ5 != 0) || (dDpUZ0 != 0) || (dDpUZ1 != 0) || (dDpUZ2 != 0) || (dDpUZ3 != 0) || (dDpUZ4 != 0))
                            {
                                bOberaciSucet = CALLAZA_p_Bussiness.CALLAZA_m_ObjectPermission("oJournalEntries", false);
                            }

                            // Turns false when a non-zero VAT amount lacks its settings pair; the
                            // check is made only when permission was granted.
                            bool bHasUZEx = true;

                            if ((dDpUZ0 != 0) || (dDpUZ1 != 0) || (dDpUZ2 != 0) || (dDpUZ3 != 0) || (dDpUZ4 != 0))
                            {
                                if (bOberaciSucet)
                                {

                                    // Each VAT field maps to a settings pair: ERVDU to V1U/V1K,
                                    // ERVDU2 to V2U/V2K, and so on up to ERVDU5 with V5U/V5K.
                                    // These settings come from CALLAZA_m_GetRPSettings in the load
                                    // step. For example, a non-zero ERVDU3 with an empty
                                    // U_CALLAZA_V3K leads to message 02.
                                    if (dDpUZ0 != 0)
                                    {

                                        if ((Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V1U"]) == "") || (Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V1K"]) == ""))
                                        {
                                            bHasUZEx = false;
                                        }
                                    }

                                    if (dDpUZ1 != 0)
                                    {

                                        if ((Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V2U"]) == "") || (Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V2K"]) == ""))
                                        {
                                            bHasUZEx = false;
                                        }
                                    }

                                    if (dDpUZ2 != 0)
                                    {

                                        if ((Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V3U"]) == "") || (Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V3K"]) == ""))
                                        {
                                            bHasUZEx = false;
                                        }
                                    }

                                    if (dDpUZ3 != 0)
                                    {

                                        if ((Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V4U"]) == "") || (Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V4K"]) == ""))
                                        {
                                            bHasUZEx = false;
                                        }
                                    }

                                    if (dDpUZ4 != 0)
                                    {

                                        if ((Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V5U"]) == "") || (Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V5K"]) == ""))
                                        {
                                            bHasUZEx = false;
                                        }
                                    }
                                }
                            }

                            // ODUZ keys the source query, the rounding query and the link update;
                            // NUZ is passed to the posting routine.
                            string sODUZ = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_EODUZ");
                            string sNUZ = CALLAZA_p_Bussiness.CALLAZA_m_GetValueFromTableComponent(CALLAZA_p_SboForm, "CALLAZA_ENUZ");

                            // Without permission nothing is posted and no message is shown here.
                            if (bOberaciSucet)
                            {
                                if (bHasUZEx)
                                {
                                    // Source rows for the entry are selected by the escaped ODUZ
                                    // value.
                                    string sSelect = callaza_i_sSelectPocDokl.Replace("callaza_parameter", CALLAZA_m_SqlText(sODUZ));

                                    dtSourceJE = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(sSelect);

                                    // Rounding stays zero unless p_Zaokr5c is set; then it is the
                                    // first value returned by the rounding query for ODUZ and the
                                    // add-on's account.
                                    decimal dZaokruhlovanie = 0;

                                    if (CALLAZA_p_Bussiness.p_Zaokr5c)
                                    {
                                        // The placeholders carry suffixes so the longer names are
                                        // replaced whole, never taken for a plain
                                        // "callaza_parameter".
                                        sSelect = _sSelectZaokr5c.Replace("callaza_parameter(ODUZ)", CALLAZA_m_SqlText(sODUZ));
                                        sSelect = sSelect.Replace("callaza_parameter(UcetHO)", CALLAZA_m_SqlText(CALLAZA_p_AddOn.CALLAZA_p_UctKonPO));
                                        dZaokruhlovanie = CALLAZA_m_ParseDecimal(CALLAZA_p_Bussiness.CALLAZA_m_GetFirstValueFromRecord(sSelect));
                                    }

                                    // The business layer posts from the source rows, the rounding
                                    // and NUZ. It returns whether it succeeded, fills sErr with
                                    // its text and gives the derived VAT amount in sOdvodeneDPH.
                                    if (CALLAZA_p_Bussiness.CALLAZA_m_ZauctujRozdiely(ref dtSourceJE, dZaokruhlovanie, sNUZ, ref sErr, out sOdvodeneDPH))
                                    {
                                        // Records the posting against ODUZ: parameter1 always
                                        // becomes SQL NULL, parameter2 becomes the derived VAT or
                                        // NULL when that is empty, and parameter3 becomes the DPUZ
                                        // value.
                                        sSelect = callaza_i_sSelectLinkRozdiely.Replace("callaza_parameter0", CALLAZA_m_SqlText(sODUZ));
                                        sSelect = sSelect.Replace("callaza_parameter1", "NULL");
                                        sSelect = sSelect.Replace("callaza_parameter2", (sOdvodeneDPH == "") ? "NULL" : CALLAZA_m_SqlText(sOdvodeneDPH));
                                        sSelect = sSelect.Replace("callaza_parameter3", CALLAZA_m_SqlText(CALLAZA_p_Bussiness.CALLAZA_p_DPUZ));
                                        CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sSelect);

                                        // Success message 01 is followed, on a new line, by any
                                        // text the posting routine put in sErr.
                                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE_01");
                                        callaza_i_sErrMsg = callaza_i_sErrMsg + "\n" + sErr;
                                        CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");

                                        // The form is frozen while its fields change, then
                                        // unfrozen and updated.
                                        CALLAZA_p_SboForm.Freeze(true);

                                        //Aktualizuj komponenty
                                        CALLAZA_p_Items["CALLAZA_EHVFM"].CALLAZA_p_ValueConverted = sDifDPH;
                                        // The derived VAT fills both ERVAT and EDIF; EZAUC is
                                        // marked Y and EDPD takes DPUZ, which the NHVFM link then
                                        // reads to choose between journal posting and receipt.
                                        CALLAZA_p_Items["CALLAZA_ERVAT"].CALLAZA_p_ValueConverted = sOdvodeneDPH;
                                        CALLAZA_p_Items["CALLAZA_EDIF"].CALLAZA_p_ValueConverted = sOdvodeneDPH;
                                        CALLAZA_p_Items["CALLAZA_EZAUC"].CALLAZA_p_ValueConverted = "Y";
                                        CALLAZA_p_Items["CALLAZA_EDPD"].CALLAZA_p_ValueConverted = CALLAZA_p_Bussiness.CALLAZA_p_DPUZ;
                                        // The button is disabled after a successful posting,
                                        // matching the load step, which never enables it while
                                        // EZAUC is "Y".
                                        CALLAZA_p_Items["CALLAZA_BZAUC"].CALLAZA_p_SboItem.Enabled = false;

                                        CALLAZA_p_SboForm.Freeze(false);
                                        CALLAZA_p_SboForm.Update();

                                        // When opened from an FZDU form whose posting was
                                        // activated, this tells that form the posting was
                                        // selected, resets its activation flag and drops the
                                        // caller link, so the hand-off happens only once.
                                        if ((CALLAZA_p_CallerForm != null) && ((CALLAZA_p_CallerForm.CALLAZA_p_FormName == "CALLAZA_FZDU") && callaza_i_clsFZDU.CALLAZA_p_ZauctActivated))
                                        {
                                            callaza_i_clsFZDU.CALLAZA_p_ZauctSelected = true;
                                            callaza_i_clsFZDU.CALLAZA_p_ZauctActivated = false;
                                            CALLAZA_p_CallerForm = null;
                                        }
                                    }
                                    else
                                    {
                                        // On failure only the collected error text is shown, and
                                        // nothing at all when it is empty.
                                        if (sErr != "")
                                        {
                                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, sErr, 1, "", "", "");
                                        }

                                    }
                                }
                                else
                                {
                                    // Message 02 is shown when a non-zero VAT amount has no
                                    // configured settings pair.
                                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE_02");
                                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                }
                            }

                            break;

                        }
                        catch (Exception ex)
                        {
                            // Any exception is shown as a message instead of propagating; the
                            // finally still releases the source table.
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, ex.Message, 1, "", "", "");
                            break;
                        }
                        finally
                        {
                            CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtSourceJE);
                        }
                    }

                    // Reached only when DPUZ is empty, since every path of the posting branch
                    // breaks out earlier.
                    CALLAZA_p_Bussiness.CALLAZA_m_PolozkaUctovanieD_VD();
                    break;
            }

            // The base handler runs for every item, including after posting.
            base.CALLAZA_m_ITEM_PRESSED_BeforeActionFALSE(ref pVal, out BubbleEvent);
        }

        #endregion




        #region "Vlastné - Funkcie"

        //Načitanie formuláru
        private void CALLAZA_m_LoadForm()
        {
            try
            {
                // The record is chosen by the global callaza_FDDU_sODUZ, which must be set before
                // this form is created.
                string sSelect = callaza_i_sSelectDU.Replace("callaza_parameter", CALLAZA_m_SqlText(CALLAZA_GlobalVars.callaza_FDDU_sODUZ));
                CALLAZA_p_FormDataSupply.CALLAZA_m_GetDataSupply(sSelect);
                // Moves to the first row so the item values read below come from the loaded
                // record.
                CALLAZA_p_FormDataSupply.CALLAZA_m_MoveFirst();

                //Načítaj číslo pokladne
                callaza_i_sFCisPokl = CALLAZA_p_Items["CALLAZA_EOPKL"].CALLAZA_p_ValueConverted;
                // UPGR from the record is parsed as an integer and decides which link buttons
                // show.
                callaza_i_iUPGR = CALLAZA_m_ParseInt(CALLAZA_p_Items["CALLAZA_EUPGR"].CALLAZA_p_ValueConverted);

                //Prerobenie zobrazovania v poliach
                if (CALLAZA_p_Items["CALLAZA_EOMUZ"].CALLAZA_p_ValueConverted == "0")
                    CALLAZA_p_Items["CALLAZA_EOMUZ"].CALLAZA_p_ValueConverted = "";

                // Like OMUZ above, a zero in HVFM, RVAT or DIF is shown as a blank.
                if (CALLAZA_p_Items["CALLAZA_EHVFM"].CALLAZA_p_ValueConverted == "0")
                    CALLAZA_p_Items["CALLAZA_EHVFM"].CALLAZA_p_ValueConverted = "";

                if (CALLAZA_p_Items["CALLAZA_ERVAT"].CALLAZA_p_ValueConverted == "0")
                    CALLAZA_p_Items["CALLAZA_ERVAT"].CALLAZA_p_ValueConverted = "";

                if (CALLAZA_p_Items["CALLAZA_EDIF"].CALLAZA_p_ValueConverted == "0")
                    CALLAZA_p_Items["CALLAZA_EDIF"].CALLAZA_p_ValueConverted = "";


                // Above 65 only the NDIF link shows: 66 hides NHVFM and NRVAT, while 65 or below
                // shows them and hides NDIF.
                if (callaza_i_iUPGR > 65)
                {
                    CALLAZA_p_Items["CALLAZA_NHVFM"].CALLAZA_p_SboItem.Visible = false;
                    CALLAZA_p_Items["CALLAZA_NRVAT"].CALLAZA_p_SboItem.Visible = false;
                    CALLAZA_p_Items["CALLAZA_NDIF"].CALLAZA_p_SboItem.Visible = true;
                }
                else
                {
                    CALLAZA_p_Items["CALLAZA_NHVFM"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_NRVAT"].CALLAZA_p_SboItem.Visible = true;
                    CALLAZA_p_Items["CALLAZA_NDIF"].CALLAZA_p_SboItem.Visible = false;
                }

                //Načítaj nastavenia
                callaza_i_bNeZauctRozdiely = CALLAZA_p_Bussiness.CALLAZA_m_GetNastavenia("U_CALLAZA_NZR") == "Y";
                // The posting button is changed only when HPRED is not "TRUE" and the record is
                // not yet posted (EZAUC not "Y"); it is then enabled unless NZR is "Y". Otherwise
                // it keeps the state the form defines.
                if ((CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_HPRED").ToString().ToUpper() != "TRUE" && CALLAZA_p_Items["CALLAZA_EZAUC"].CALLAZA_p_ValueConverted != "Y"))
                    CALLAZA_p_Items["CALLAZA_BZAUC"].CALLAZA_p_SboItem.Enabled = !(callaza_i_bNeZauctRozdiely);

                //Ak verzia FM obsahuje 2010, skry položky OMUZ
                if (CALLAZA_p_Items["CALLAZA_EVFM"].CALLAZA_p_ValueConverted.IndexOf("2010") > -1)
                {
                    // Any EVFM value containing 2010 hides the OMUZ label, link and field.
                    CALLAZA_p_Items["CALLAZA_LOMUZ"].CALLAZA_p_SboItem.Visible = false;
                    CALLAZA_p_Items["CALLAZA_NOMUZ"].CALLAZA_p_SboItem.Visible = false;
                    CALLAZA_p_Items["CALLAZA_EOMUZ"].CALLAZA_p_SboItem.Visible = false;
                }

                //Načítaj nastavenia pokladne a zobraz sadzby DPH
                CALLAZA_p_Bussiness.CALLAZA_m_GetRPSettings(callaza_i_sFCisPokl);
                // Register settings are loaded into CALLAZA_p_NastRP, which the posting handler
                // later reads for the VAT settings. Each rate label shows its rate with a percent
                // sign, e.g. 20 as 20%, or a dash for 0; the last two labels use two dashes.
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_LRVDU", (Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V1"]) == "0") ? "-" : Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V1"]) + "%");
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_LRVDU2", (Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V2"]) == "0") ? "-" : Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V2"]) + "%");
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_LRVDU3", (Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V3"]) == "0") ? "-" : Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V3"]) + "%");
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_LRVDU4", (Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V4"]) == "0") ? "--" : Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V4"]) + "%");
                CALLAZA_p_Bussiness.CALLAZA_m_SetItemValue(CALLAZA_p_SboForm, "CALLAZA_LRVDU5", (Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V5"]) == "0") ? "--" : Convert.ToString(CALLAZA_p_Bussiness.CALLAZA_p_NastRP["U_CALLAZA_V5"]) + "%");
            }
            catch (Exception ex)
            {
                throw (ex);
            }

        }

        //Zdvojenie apostrofov v hodnote vkladanej do SQL
        private static string CALLAZA_m_SqlText(string callaza_a_sValue)
        {
            // Doubles single quotes so the value can be placed inside an SQL string literal, e.g.
            // x'y becomes x''y; null passes through unchanged.
            return (callaza_a_sValue == null) ? callaza_a_sValue : callaza_a_sValue.Replace("'", "''");
        }


        #endregion


    }
}

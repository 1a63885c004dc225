/*
 * Reverses a cash-register receipt issued for an invoice, a delivery or a down-payment request,
 * and produces the matching storno receipt. The original row in [@CALLAZA_POPRG] is checked for
 * prior cancellation, register accounts, a nonzero cash sum and delivery state, and the user must
 * confirm. Inside one company transaction, helper methods reverse the payment and base document. A
 * new receipt key is allocated, negated copies of the header and four line tables are written, and
 * fiscal lines are gathered in dtR1. After commit the receipt goes to the fiscal module and its
 * totals are saved, or CALLAZA_FDGET opens for manual confirmation.
 */
using SAPbouiCOM.Framework;
using System;
using CALLAZA.FiskalnyModul;
using System.Collections;
using System.Data;
using SAPbobsCOM;
using CALLAZA.Base;
using CALLAZA.Base.AppSetting;
  
namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_FDPRG : CALLAZA.Base.Form.CALLAZA_Form
    {
        /// <summary>
        /// Takes no arguments and returns nothing. All input comes from form items and shared
        /// fields, and all output is database writes, fiscal printer output, global flags and
        /// possibly an opened form. Exceptions from the validation and confirmation phase leave the
        /// method. Exceptions raised in the transactional phase and in the printing phase are
        /// caught and shown in message boxes instead.
        /// </summary>
        private void CALLAZA_m_StornoParagonuFAKT()
        {
            // Form values are copied once at the start. sPlatba is later normalised to "0" when
            // empty, and for deliveries it may be replaced by the payment number returned from the
            // reversal helper.
            string sDoklad = "";
            string sPlatba = "";
            string sInvNum = "";
            string sPokladna = "";
            // The form field callaza_i_sLCisPokl is cleared and then refilled from item
            // CALLAZA_ELPKL. CALLAZA_m_DalsieCisloBlockuzFM later uses its value to get the next
            // receipt number, so it must hold the current form's value before that call.
            callaza_i_sLCisPokl = "";
            // Holds the button index from the confirmation box. Only 1, the first button, lets the
            // storno proceed. The invoice branch forces 2 to suppress the storno when both
            // follow-up links exist.
            int iOdpoved = 0;
            // sOPRG is the key of the newly allocated storno receipt row. It is the target of
            // every header and line write and the parameter of the fiscal-line queries. sNewOPRG
            // receives the per-record keys that CALLAZA_m_AllocatedRecordOK hands back.
            string sOPRG = "";
            string sNewOPRG = "";
            string sSeries = "";
            int iNewPRGN = 0;
            string sTmpStr1 = "";
            string FM_UID = "";
            string strPomL = "";
            // These fiscal totals start at zero and are overwritten only from the hashtable filled
            // by CALLAZA_m_FM_SB. If printing fails before that call returns, they stay zero and
            // are passed on as zero to CALLAZA_FDGET (SDEN, SKAS).
            decimal dFM_SumPar = default;
            decimal dFM_SumZakl0Par = default;
            decimal dFM_SumZakl1Par = default;
            decimal dFM_SumZakl2Par = default;
            decimal dFM_SumZakl3Par = default;
            decimal dFM_SumZakl4Par = default;
            decimal dFM_SumZakl5Par = default;
            decimal dFM_SumDan1Par = default;
            decimal dFM_SumDan2Par = default;
            decimal dFM_SumDan3Par = default;
            decimal dFM_SumDan4Par = default;
            decimal dFM_SumDan5Par = default;
            decimal dFM_SumDen = default;
            decimal dFM_SumKasa = default;
            // RZsuma* and RZdan* receive the bases and taxes recomputed by
            // CALLAZA_m_VyhodnotenieNavratenychSumFM. They are stored in the RZAKL* and RVAT*
            // columns of the new row.
            decimal RZsuma0 = default;
            decimal RZsuma1 = default;
            decimal RZsuma2 = default;
            decimal RZsuma3 = default;
            decimal RZsuma4 = default;
            decimal RZdan = default;
            decimal RZsuma5 = default;
            decimal RZdan2 = default;
            decimal RZdan3 = default;
            decimal RZdan4 = default;
            decimal RZdan5 = default;
            decimal HVFM = default;
            // Receipt number the fiscal module returns under FM_PRGN. It is written to
            // U_CALLAZA_PRGN on success and passed as CALLAZA_EP501 when the confirmation form
            // opens.
            int fiskalizacia = 0;
            string sTmpStr3 = "";
            string sNewDocRef = "";
            string sDocRef = "";
            string sNewSeries = "";
            string sUcet = "";
            string sUcetKarta = "";
            // Set only after the transaction commits. It gates the whole print and fiscal phase,
            // so a rollback or an exception before commit never reaches the printer.
            bool bCelkovoDone = false;
            string RZZM = "";
            string RZZP = "";
            // RZsumvFV, RZdifdan and RZzdrobdan come from the original row (RAPE, DVS, ZAL). They
            // decide whether the R3, R2 and R4 fiscal line blocks are appended; a zero skips the
            // block, though R2 still runs when table 2 has rows.
            decimal RZsumvFV = default;
            decimal RZdifdan = default;
            decimal RZzdrobdan = default;
            // Becomes true only when every precondition passes, or when a closed delivery was
            // reopened. When it stays false nothing is written.
            bool b3 = false;
            // Starts from the U_CALLAZA_SFBD setting and survives only for invoices the user
            // confirms. It decides whether the invoice is reversed or whether the storno receipt
            // just points back to the original document, and it is written to U_CALLAZA_SBD.
            bool bNastSFBD = false;

            // These globals are cleared on every call so that a request from an earlier run cannot
            // carry over. They are set together, and only in the two closed-delivery branches,
            // when the user agrees to a return delivery instead of a full storno.
            CALLAZA_GlobalVars.callaza_FDPRG_bCreateORDN = false;
            CALLAZA_GlobalVars.callaza_FDPRG_sDocEntryODLN = "";
            CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG = "";

            // Declared outside the try so the finally block can release them on whichever path
            // ends the method.
            DataTable dtR1 = null;
            DataTable dt = null;
            try
            {
                // Runs before any number is formatted. Decimals are later turned into SQL text
                // with ToString(), for example dFM_SumDen at 1340, which uses the current culture;
                // a comma decimal separator would break those statements.
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfoUS();
                // The receipt key, payment number, base-document number, series, register and
                // line-register number all come from items of the current form. The form must
                // therefore show the receipt being cancelled when this runs.
                sDoklad = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EOPRG").ToString();
                sPlatba = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_ERCTN").ToString();
                sInvNum = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EINVN").ToString();
                sSeries = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_ESER").ToString();
                sPokladna = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EOPKL").ToString();
                callaza_i_sLCisPokl = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_ELPKL").ToString();
                string sNOPRG = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(CALLAZA_p_SboForm, "CALLAZA_EPRGN").ToString();
                // Query templates carry placeholders named callaza_parameterN that are filled by
                // plain string replacement. Here the receipt key sDoklad goes into parameter1.
                string qry = callaza_i_sSelectPovPOPRG.Replace("callaza_parameter1", sDoklad);
                DataTable dt0 = null;
                // Every read uses the direct SQL connection when one exists and falls back to
                // CALLAZA_m_GetDataTable otherwise. Both paths are expected to yield a DataTable
                // with the same columns.
                if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                {
                    dt0 = CALLAZA_p_Bussiness.CALLAZA_m_SQL_GetTableFromDB(qry);
                }
                else
                {
                    dt0 = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(qry);
                }
                // A missing original is the only validation that throws. The exception propagates
                // through the outer catch to the caller.
                if (dt0 == null || dt0.Rows.Count == 0) throw new Exception("Nenašiel sa pôvodný doklad!");
                // The method reads the original's values from drCashInv0 for the rest of its run,
                // including the negated totals sent to CALLAZA_FDGET.
                DataRow drCashInv0 = dt0.Rows[0];
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dt0);

                int iUPGR = CALLAZA_m_ParseInt(drCashInv0["U_CALLAZA_UPGR"].ToString());
                // Both "Y" and "S" count as cancelled. The storno writes 'Y' into the original
                // (540) and 'S' into the new row (558), so neither can be cancelled again.
                string sCanceled = drCashInv0["U_CALLAZA_CANC"].ToString();
                // Holds the DocEntry of the base document. It is used as ODLN.DocEntry in the
                // status subquery and as BaseEntry when looking up the credit note or return.
                sDocRef = drCashInv0["U_CALLAZA_OINV"].ToString();
                string sDocNum = drCashInv0["U_CALLAZA_CNTR"].ToString();
                string sMOD = drCashInv0["U_CALLAZA_MOD"].ToString();
                // A "Y" here becomes parameter2 = 1 in all four fiscal line queries; any other
                // value gives 0.
                string sUpvatnenyPrg = drCashInv0["U_CALLAZA_JCD"].ToString();
                // When set, lines are coded F or -F instead of LL, LV or ZO, and the
                // special-registration text is blanked. Before printing, -F rows are turned into F
                // rows with a negated price.
                bool bInteriCheckID = (drCashInv0["U_CALLAZA_EVID"].ToString() == "Y");

                // Reads the register's cash and card accounts and, through a subquery, the status
                // of the ODLN document sDocRef. That status is only consulted when the base type
                // is a delivery.
                qry = "SELECT U_CALLAZA_UCT,U_CALLAZA_UKA,(SELECT DocStatus FROM ODLN WHERE DocEntry=" + sDocRef + ") DocStatus FROM [@CALLAZA_POPKL] WHERE U_CALLAZA_OPKL=" + sPokladna;
                if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                {
                    dt = CALLAZA_p_Bussiness.CALLAZA_m_SQL_GetTableFromDB(qry);
                }
                else
                {
                    dt = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(qry);
                }
                // If the register has no row in [@CALLAZA_POPKL], Rows[0] raises an exception that
                // leaves the method through the outer catch.
                DataRow drP = dt.Rows[0];
                sUcet = drP["U_CALLAZA_UCT"].ToString();
                sUcetKarta = drP["U_CALLAZA_UKA"].ToString();
                string sDocStatus = drP["DocStatus"].ToString();

                // The checks run in order, and the first one that matches shows a message and ends
                // the work with b3 still false. Only the final else branch and the
                // reopened-delivery case go on to the storno.
                if (sCanceled == "Y" || sCanceled == "S")
                {
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Pokladničný doklad č. " + sNOPRG + " už bol raz stornovaný." +
                        "\n" + "! Nie je možné ho znova stornovať !", 1, "", "", "");
                }
                else if (sUcet == "" || CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_CARD"].ToString()) != 0 && sUcetKarta == "")
                {
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "V databáze nie je záznam o účtoch pôvodnej pokladne č. "
                        + sPokladna + " !", 1, "", "", "");
                }
                else if (CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_SUMC"].ToString()) == 0)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuFAKT_07");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                }
                else if (CALLAZA_sSysDb1 == "ODLN" && sDocStatus == "C")
                {
                    if (CALLAZA_m_OpenODLN(sDocRef) == false)
                    {
                        if (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                            "! Pôvodný doklad dodávka bol uzavretý!\n" +
                            "Nie je možné spraviť celkové storno pokl.dokladu,\n" +
                            "chcete vytvoriť Vrátenú dodávku?", 2, "&Áno", "&Nie", "") == 1)
                        {
                            CALLAZA_GlobalVars.callaza_FDPRG_bCreateORDN = true;
                            CALLAZA_GlobalVars.callaza_FDPRG_sDocEntryODLN = sDocRef;
                            CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG = sDoklad;
                        }
                    }
                    else
                    {
                        // The delivery is open again, so the full storno proceeds as it would for
                        // any other open document.
                        b3 = true;
                    }
                }
                else if (CALLAZA_sSysDb1 == "ODLN" && CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_AllLinesOpened
                    (CALLAZA_sSysDb1, sInvNum, sSeries) == false)
                {
                    if (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                        "! Riadok pôvodného dokladu dodávka bol uzavretý !\n" +
                        "Nie je možné spraviť celkové storno pokl.dokladu,\n" +
                        "chcete vytvoriť Vrátenú dodávku?", 2, "&Áno", "&Nie", "") == 1)
                    {
                        CALLAZA_GlobalVars.callaza_FDPRG_bCreateORDN = true;
                        CALLAZA_GlobalVars.callaza_FDPRG_sDocEntryODLN = sDocRef;
                        CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG = sDoklad;
                    }
                }
                else
                {
                    b3 = true;
                }

                if (b3)
                {
                    try
                    {
                        // Empty strings are replaced by "0" before parsing. RAPE feeds RZsumvFV,
                        // while DVS and ZAL feed RZdifdan and RZzdrobdan; the latter two are also
                        // passed to CALLAZA_m_StornoObject.
                        RZZM = drCashInv0["U_CALLAZA_RAPE"].ToString();
                        RZZM = (RZZM == "" ? "0" : RZZM);
                        RZZP = drCashInv0["U_CALLAZA_RASU"].ToString();
                        RZZP = (RZZP == "" ? "0" : RZZP);
                        RZsumvFV = CALLAZA_m_ParseDecimal(RZZM);
                        CALLAZA_m_ParseDecimal(RZZP);
                        RZdifdan = CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_DVS"].ToString());
                        RZzdrobdan = CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAL"].ToString());
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                    // The refund starts as the original cash sum, with no card refund. Both values
                    // are negated and rounded at 467, after the reversal succeeds.
                    CALLAZA_dBackCash = CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_SUMC"].ToString());
                    CALLAZA_dBackCard = 0;

                    // The base type from CALLAZA_sSysDb1 selects the confirmation text, the
                    // reversal order in the switch, the storno table and the print header key.
                    string sDocT = CALLAZA_sSysDb1;
                    // Reads the SFBD setting here, but the value is only kept for invoices after
                    // the user confirms at 289.
                    bNastSFBD = (CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_SFBD"].ToString() == "Y");

                    bool b0_1 = false;
                    bool b1_1 = false;

                    // The confirmation text depends on the base type. For any type other than ODPI
                    // and ODLN the invoice text is shown; the link check at 219 runs only for
                    // OINV.
                    if (sDocT == "ODPI")
                    {
                        iOdpoved = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Bude stornovaná platba č. " + sPlatba
                                           + ",\nk požiadavke na zálohu č. " + sInvNum
                                           + ",\nstornovaný pokladničný doklad č. " + sNOPRG, 2, "&Áno", "&Nie", "");
                    }
                    else if (sDocT == "ODLN")
                    {
                        iOdpoved = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Bude stornovaná platba č. " + sPlatba
                                           + ",\nk dodávke č. " + sInvNum
                                           + ",\nstornovaný pokladničný doklad č. " + sNOPRG, 2, "&Áno", "&Nie", "");
                    }
                    else
                    {
                        if (sDocT == "OINV")
                        {
                            // The query returns columns rezfa and odln for the invoice, and a
                            // nonzero value in each counts as present. When both are present,
                            // message _06 blocks the storno and iOdpoved becomes 2. If the query
                            // returns no rows, both flags stay false.
                            qry = callaza_i_sSelectRezFA.Replace("callaza_parameter1", sDocRef);
                            DataTable dtTmp = null;
                            if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                            {
                                dtTmp = CALLAZA_p_Bussiness.CALLAZA_m_SQL_GetTableFromDB(qry);
                            }
                            else
                            {
                                dtTmp = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(qry);
                            }
                            if (dtTmp.Rows.Count > 0)
                            {
                                b0_1 = (dtTmp.Rows[0]["rezfa"].ToString() != "0");
                                b1_1 = (dtTmp.Rows[0]["odln"].ToString() != "0");
                            }
                            CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtTmp);
                        }
                        if (b0_1 & b1_1)
                        {
                            callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuFAKT_06");
                            CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                            iOdpoved = 2;
                        }
                        else
                        {
                            iOdpoved = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Bude stornovaná platba č. " + sPlatba
                                           + ",\nk faktúre č. " + sInvNum
                                           + ",\nstornovaný pokladničný doklad č. " + sNOPRG, 2, "&Áno", "&Nie", "");
                        }
                    }

                    // Only the first button proceeds. Any other answer, including the forced 2,
                    // ends the method with nothing changed.
                    if (iOdpoved == 1)
                    {
                        string sTmpStr4 = "";
                        string sModPar = sMOD;
                        string sExtraPar = "";
                        // The electronic-register version appends ";KEY=VALUE" options to the mode
                        // string sent to the fiscal module. It adds ";EXCEPTION=TRUE" when
                        // CALLAZA_p_Vynimka is set, and ";PARAGON=TRUE;ISSUEDATE=..." when _sPAR
                        // is "Y". sExtraPar is kept separately because it is also appended to line
                        // texts at 902.
                        if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                        {
                            string sVynimka = CALLAZA_p_AddOn.CALLAZA_p_Vynimka ? ";EXCEPTION=TRUE" : "";
                            string sParagon = "";
                            if (_sPAR == "Y")
                            {
                                DateTime dParagon = _dtDPAR;
                                // The offset is _dtDPAR in local time minus its UTC form, and only
                                // whole hours are written after a literal "+". Example: a one-hour
                                // offset gives "+01:00". A value whose Kind is Utc converts to
                                // itself and gives "+00:00".
                                TimeSpan tsOffset = dParagon - dParagon.ToUniversalTime();
                                string sIssueDate = dParagon.ToString("yyyy.MM.ddTHH:mm:ss") + "+" + tsOffset.Hours.ToString().PadLeft(2, '0') + ":00";
                                sParagon = sParagon + ";PARAGON=TRUE;ISSUEDATE=" + sIssueDate;
                            }
                            sExtraPar = sExtraPar + sVynimka + sParagon;
                            sModPar += sExtraPar;
                        }

                        // In check-ID mode the special-registration value is blanked, so the
                        // callaza_parameter(SpecReg) placeholder at 805 is replaced by an empty
                        // string.
                        string sSpecReg = CALLAZA_p_AddOn.CALLAZA_p_SpecReg;
                        if (bInteriCheckID)
                        {
                            sSpecReg = "";
                        }

                        bool bLoadOriginalPayment = false;
                        // alFM is passed empty to CALLAZA_m_FM_SB. htStorno is filled by reference
                        // by CALLAZA_m_StornoObject and carried to the fiscal call, so it stays
                        // empty when the base document is not reversed.
                        ArrayList alFM = new ArrayList();
                        string sTmpStr7 = "";
                        string sTmpStr8 = "";
                        string sMyVar1;
                        Hashtable htStorno = new Hashtable();
                        // These are outputs of CALLAZA_m_StornoPlatby. sFM_ID_SD and sFM_ID_PKH go
                        // into IDSD and IDPKH (NULL when empty), and sFM_ICP into the refund note
                        // of the electronic print.
                        string sFM_ICP = "";
                        string sFM_ID_SD = "";
                        string sFM_ID_PKH = "";
                        // Set only once the header row is written. If an exception comes before
                        // that it stays empty, but printing is then skipped because bCelkovoDone
                        // stays false.
                        string sStornoTable = "";

                        try
                        {
                            // The setting is honoured only for invoices, and only when the user
                            // picks the first button of message _04. For every other type it is
                            // forced off, which also writes 'N' to U_CALLAZA_SBD.
                            if (bNastSFBD && sDocT == "OINV")
                            {
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuFAKT_04");
                                bNastSFBD = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "&Áno", "&Nie", "") == 1);
                            }
                            else
                            {
                                bNastSFBD = false;
                            }

                            // For a down-payment request, the base document is reversed only when
                            // a down-payment invoice exists for the receipt. Otherwise only the
                            // receipt and its payment are reversed.
                            if (sDocT == "ODPI")
                            {
                                bLoadOriginalPayment = CALLAZA_m_ExistsDownPaymentInvoice(sDoklad);
                            }

                            // These are the two success flags of the switch below. Both must be
                            // true before any storno rows are written.
                            bool bPlatbaOK = false;
                            bool bDanovyDoklad = false;
                            int iPomA = 0;

                            // When the form-level card amount is positive, the user chooses
                            // whether the card part is returned in cash. iPomA, which stays 0 when
                            // the question is not asked, is passed to both payment-reversal
                            // helpers.
                            if (CALLAZA_dCard > 0)
                            {
                                iPomA = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Čiastku zaplatenú kartou vrátiť\nv hotovosti z pokladne ?", 2, "&Áno", "&Nie", "");
                            }

                            string sSQL1 = "";
                            string sSQL2 = "";
                            string sLCisPokl = "";
                            string sSQL3 = "";

                            bool bAnoAle = false;
                            // Label used in allocation checks and error messages. Example: type
                            // "OINV", series "5" and number "1234" give "(OINV)5/1234". After key
                            // 987 is allocated it becomes "(OINV)5/1234[987]" and replaces %par1%
                            // in message _11.
                            string cislo1 = "(" + sDocT + ")" + sSeries + "/" + sInvNum;
                            string sErrMsgAloG = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuFAKT_11");

                            // vypocitam pocet riadkov v jednotlivych tabulkach
                            int tmpDTP1 = 0;
                            // One query counts the original's rows in each of the four line
                            // tables. The counts size the allocation and drive the loops for
                            // tables 2 to 4. Table 1 is instead iterated over its actual rows.
                            int tmpDTP2 = 0;
                            int tmpDTP3 = 0;
                            int tmpDTP4 = 0;
                            qry = "SELECT (SELECT COUNT(*) FROM [@CALLAZA_PPRG1] WHERE U_CALLAZA_OPRG=" + sDoklad + ") cnt1," +
                                "(SELECT COUNT(*) FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + ") cnt2," +
                                "(SELECT COUNT(*) FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + ") cnt3," +
                                "(SELECT COUNT(*) FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + ") cnt4";
                            if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                            {
                                dt = CALLAZA_p_Bussiness.CALLAZA_m_SQL_GetTableFromDB(qry);
                            }
                            else
                            {
                                dt = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(qry);
                            }

                            drP = dt.Rows[0];
                            tmpDTP1 = CALLAZA_m_ParseInt(drP["cnt1"].ToString());
                            tmpDTP2 = CALLAZA_m_ParseInt(drP["cnt2"].ToString());
                            tmpDTP3 = CALLAZA_m_ParseInt(drP["cnt3"].ToString());
                            tmpDTP4 = CALLAZA_m_ParseInt(drP["cnt4"].ToString());

                            // Reserves the storno header and line records for the counted sizes
                            // and returns the new header key in sOPRG. On failure its message is
                            // thrown before any transaction starts and is shown by the catch at
                            // 1086.
                            if (CALLAZA_p_Bussiness.CALLAZA_m_AllocateRecords(tmpDTP1, tmpDTP2, tmpDTP3, tmpDTP4, cislo1, out sOPRG, out callaza_i_sErrMsg) == true)
                            {
                                // sLCisPokl narrows the final header UPDATE to this register.
                                // sSQL3 narrows the line-table UPDATEs to the new receipt and
                                // register. sSQL1 and sSQL2 are verification queries handed to
                                // CALLAZA_m_AllocatedRecordOK for the header and line records.
                                sLCisPokl = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl +
                                    " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;

                                sSQL3 = " AND U_CALLAZA_OPRG=" + sOPRG +
                                    " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl +
                                    " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;

                                sSQL1 = callaza_i_sSelectVerifyPOPRG.Replace("callaza_parameter2", sOPRG);
                                sSQL1 = sSQL1.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                                sSQL1 = sSQL1.Replace("callaza_parameter4", CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);

                                sSQL2 = callaza_i_sSelectVerifyPPRGx.Replace("callaza_parameter2", sOPRG);
                                sSQL2 = sSQL2.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                                sSQL2 = sSQL2.Replace("callaza_parameter4", CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
                                cislo1 = cislo1 + "[" + sOPRG + "]";
                                sErrMsgAloG = sErrMsgAloG.Replace("%par1%", cislo1);

                                bAnoAle = true;
                            }
                            else
                            {
                                throw new Exception(callaza_i_sErrMsg);
                            }

                            if (bAnoAle == true)
                            {
                                // Everything up to the commit at 1073 runs inside this company
                                // transaction. The rollbacks at 1081 and 1097 end it when a
                                // reversal step fails or anything throws.
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();

                                // An empty payment number is normalised to "0", which every branch
                                // below treats as no payment to reverse.
                                sPlatba = (sPlatba == "" ? "0" : sPlatba);
                                // The order differs by type. For invoices and deliveries the
                                // payment is reversed first, and the base document only if that
                                // worked. For down-payment requests the base document comes first,
                                // and the payment only if that worked. Any other type leaves both
                                // flags false and rolls back.
                                switch (sDocT)
                                {
                                    case "OINV":
                                        if (sPlatba != "0")
                                        {
                                            bPlatbaOK = CALLAZA_m_StornoPlatby(sPlatba, sPokladna, sUcet, sUcetKarta, iPomA, out sFM_ICP, out sFM_ID_SD, out sFM_ID_PKH, false, "");
                                        }
                                        else
                                        {
                                            // An invoice without a payment cannot use the SFBD
                                            // route. Message _05 is shown, bPlatbaOK stays false
                                            // and the transaction is rolled back.
                                            if (bNastSFBD == true)
                                            {
                                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuFAKT_05");
                                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1, "", "", "");
                                            }
                                            else
                                            {
                                                bPlatbaOK = true;
                                            }
                                        }

                                        if (bPlatbaOK)
                                        {
                                            // With SFBD or a partial payment, the invoice itself
                                            // is not reversed, and the storno receipt later points
                                            // at the original document. Otherwise
                                            // CALLAZA_m_StornoObject reverses it, and its result
                                            // decides whether the storno goes on.
                                            if (bNastSFBD == true)
                                            {
                                                bDanovyDoklad = true;
                                            }
                                            else
                                            {
                                                if (callaza_i_bPartialPayment == true)
                                                {
                                                    bDanovyDoklad = true;
                                                }
                                                else
                                                {
                                                    bDanovyDoklad = CALLAZA_m_StornoObject(sInvNum, sSeries, RZdifdan, RZzdrobdan, ref htStorno);
                                                }
                                            }
                                        }
                                        break;

                                    case "ODLN":
                                        if (sPlatba != "0")
                                        {
                                            // The delivery helper returns the resulting payment
                                            // number, or "0" on failure. That number replaces
                                            // sPlatba and is written into RCTN of the new row for
                                            // deliveries.
                                            sPlatba = CALLAZA_m_StornoPlatbyODLN(sPlatba, sPokladna, iPomA, out sFM_ICP);
                                            bPlatbaOK = (sPlatba != "0");
                                        }
                                        else
                                        {
                                            bPlatbaOK = true;
                                        }

                                        if (bPlatbaOK)
                                        {
                                            // For deliveries the base document is always reversed
                                            // once the payment step succeeds; neither the
                                            // partial-payment nor the SFBD shortcut applies.
                                            bDanovyDoklad = CALLAZA_m_StornoObject(sInvNum, sSeries, RZdifdan, RZzdrobdan, ref htStorno);
                                        }
                                        break;

                                    case "ODPI":
                                        // When a down-payment invoice exists, a partial payment
                                        // keeps it and a full one reverses it. Without such an
                                        // invoice there is nothing to reverse, so the document
                                        // step counts as done.
                                        if (bLoadOriginalPayment)
                                        {
                                            if (callaza_i_bPartialPayment)
                                            {
                                                bDanovyDoklad = true;
                                            }
                                            else
                                            {
                                                bDanovyDoklad = CALLAZA_m_StornoObject(sInvNum, sSeries, RZdifdan, RZzdrobdan, ref htStorno);
                                            }
                                        }
                                        else
                                        {
                                            bDanovyDoklad = true;
                                        }

                                        if (bDanovyDoklad)
                                        {
                                            if (sPlatba != "0")
                                            {
                                                bPlatbaOK = CALLAZA_m_StornoPlatby(sPlatba, sPokladna, sUcet, sUcetKarta, iPomA, out sFM_ICP, out sFM_ID_SD, out sFM_ID_PKH, false, "");
                                            }
                                            else
                                            {
                                                bPlatbaOK = true;
                                            }
                                        }
                                        break;
                                }

                                // & evaluates both sides, and both must be true. Otherwise the
                                // else branch rolls the transaction back.
                                if (bDanovyDoklad & bPlatbaOK)
                                {
                                    // The amounts are rounded with the sum and card precision
                                    // fields, then negated so the storno carries refunds as
                                    // negative values. Example: if rounding leaves 12.50
                                    // unchanged, CASH is stored as -12.50 and CARD as 0.
                                    CALLAZA_dBackCash = -1 * CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(CALLAZA_dBackCash, callaza_i_iFMRoundingSum);
                                    CALLAZA_dBackCard = -1 * CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(CALLAZA_dBackCard, callaza_i_iRoundingCard);

                                    sTmpStr7 = CALLAZA_dBackCash.ToString();
                                    sTmpStr8 = CALLAZA_dBackCard.ToString();

                                    // Gets the next receipt number from the fiscal module for the
                                    // register in callaza_i_sLCisPokl. It is stored in PRGN of the
                                    // new row.
                                    iNewPRGN = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_DalsieCisloBlockuzFM(callaza_i_sLCisPokl);

                                    qry = "";
                                    string strPomD;
                                    string strPomH;
                                    string strPomM;
                                    string strPomS;

                                    // Decides which document the storno receipt points to.
                                    // Invoices with SFBD or a partial payment, and down-payment
                                    // requests, keep the original DocEntry and series. Otherwise
                                    // the code looks up the newest credit note or return created
                                    // from the base document.
                                    if (sDocT == "OINV")
                                    {
                                        if (bNastSFBD)
                                        {
                                            sNewDocRef = sDocRef;
                                            sNewSeries = drCashInv0["U_CALLAZA_SER"].ToString();
                                        }
                                        else if (callaza_i_bPartialPayment)
                                        {
                                            sNewDocRef = sDocRef;
                                            sNewSeries = drCashInv0["U_CALLAZA_SER"].ToString();
                                        }
                                        else
                                        {
                                            // The batch always returns one row because it selects
                                            // variables. It finds the newest RIN1 line whose
                                            // BaseRef and BaseEntry match the invoice, then reads
                                            // that credit note's series from ORIN.
                                            qry = "DECLARE @DocEntry INT,@Series INT;SELECT TOP 1 @DocEntry=DocEntry FROM RIN1 WHERE BaseRef=" + sInvNum + " AND BaseEntry=" + sDocRef + " AND BaseType=13 ORDER BY DocEntry DESC;SELECT @Series=Series FROM ORIN WHERE DocEntry=@DocEntry;SELECT @DocEntry DocEntry, @Series Series";
                                            dt = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(qry);
                                            drP = dt.Rows[0];
                                            sNewDocRef = drP["DocEntry"].ToString();
                                            sNewSeries = drP["Series"].ToString();
                                        }
                                    }
                                    else if (sDocT == "ODLN")
                                    {
                                        // Same lookup for deliveries through RDN1 and ORDN.
                                        qry = "DECLARE @DocEntry INT,@Series INT;SELECT TOP 1 @DocEntry=DocEntry FROM RDN1 WHERE BaseRef=" + sInvNum + " AND BaseEntry=" + sDocRef + " AND BaseType=15 ORDER BY DocEntry DESC;SELECT @Series=Series FROM ORDN WHERE DocEntry=@DocEntry;SELECT @DocEntry DocEntry, @Series Series";
                                        dt = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(qry);
                                        drP = dt.Rows[0];
                                        sNewDocRef = drP["DocEntry"].ToString();
                                        sNewSeries = drP["Series"].ToString();

                                        Documents o = null;
                                        bool bNajdeny = false;

                                        // Loading the return through the DI API is tried once. Any
                                        // exception is swallowed and bNajdeny stays false, so the
                                        // comment note is skipped without failing the storno.
                                        try
                                        {
                                            o = (Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(BoObjectTypes.oReturns);
                                            bNajdeny = o.GetByKey(CALLAZA_m_ParseInt(sNewDocRef));
                                        }
                                        catch
                                        {
                                        }

                                        if (bNajdeny)
                                        {
                                            // Appends a cash-refund note to the return's comments,
                                            // passes the text through CALLAZA_m_Right with 254,
                                            // then saves the return. The result of Update() is not
                                            // checked.
                                            o.Comments = CALLAZA_p_Bussiness.CALLAZA_m_Right(o.Comments +
                                            "\r\nVrátená platba v hotovosti", 254);
                                            o.Update();
                                        }
                                    }
                                    else if (sDocT == "ODPI")
                                    {
                                        sNewDocRef = sDocRef;
                                        sNewSeries = drCashInv0["U_CALLAZA_SER"].ToString();
                                    }

                                    // Level "0" checks, through sSQL1, the header record allocated
                                    // for sOPRG before anything is written to it. A failure throws
                                    // and rolls back.
                                    if (CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(cislo1, "0", sSQL1, sOPRG, out sNewOPRG, out callaza_i_sErrMsg) == false)
                                    {
                                        throw new Exception(callaza_i_sErrMsg);
                                    }

                                    // Marks the original as cancelled, with today's date, time and
                                    // seconds, and links it to the new row through OPRS. Together
                                    // with CANC='S' on the new row, this two-way link blocks a
                                    // second storno of either receipt.
                                    qry = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_CANC='Y'," +
                                            "U_CALLAZA_DTC='" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratDnesDatumInt() +
                                            "',U_CALLAZA_TIC='" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratAktualnyCasInt().ToString() +
                                            "',U_CALLAZA_SCC='" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratSekundy() +
                                            "',U_CALLAZA_OPRS='" + sOPRG + "'" +
                                            " WHERE U_CALLAZA_OPRG=" + sDoklad;

                                    // The original is marked before the new row is filled. Unlike
                                    // the statement at 613, this command's result is not checked.
                                    CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(qry);

                                    // The table name returned here is reused in several places:
                                    // the INVN subquery, SDBA, and the print header lookup at
                                    // 1112. It also gives the line table at 804, where the first
                                    // letter is dropped and "1" added, so "ORIN" becomes "RIN1".
                                    sStornoTable = CALLAZA_m_GetStornoTable(sDocT, callaza_i_bPartialPayment, bNastSFBD);

                                    DateTime myDate = DateTime.Now;
                                    // Splits the current time into date, hour, minute and second
                                    // strings. Hour and minute are concatenated into TIME.
                                    CALLAZA_p_Bussiness.m_DateTimeSap(myDate, out strPomD, out strPomH, out strPomM, out strPomS);

                                    // For a receipt that is not a paragon, the paragon date is
                                    // replaced by the current time, so DPAR always holds a date.
                                    string sPAR2 = _sPAR;
                                    DateTime dPAR2 = _dtDPAR;
                                    if (sPAR2 == "N") dPAR2 = myDate;

                                    // Fills the allocated row by copying the original through
                                    // subqueries. Money columns are negated with *-1; currency,
                                    // RADP, CNTR, DPD, MOD, JCD, EVID, SKRD and CIAST are copied
                                    // unchanged. RCTN takes the reversed payment for deliveries,
                                    // else the original's. OKPL is 0 when a payment with an SD id
                                    // was reversed, or for deliveries, else 2. Example: an invoice
                                    // with payment 55 but an empty sFM_ID_SD gets 2.
                                    qry = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_PRGN=" + iNewPRGN.ToString() +
                                            ", U_CALLAZA_OINV=" + sNewDocRef +
                                            ",U_CALLAZA_INVN=(SELECT DocNum FROM " + sStornoTable + " WHERE DocEntry=" + sNewDocRef + ")" +
                                            ",U_CALLAZA_SER=" + sNewSeries +
                                            ", U_CALLAZA_RCTN=" + ((sDocT == "ODLN" || sDocT == "ORDN") ? sPlatba : "(SELECT U_CALLAZA_RCTN FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")") +
                                            ",U_CALLAZA_IDSD=" + (sFM_ID_SD == "" ? "NULL" : sFM_ID_SD) +
                                            ",U_CALLAZA_IDPKH=" + (sFM_ID_PKH == "" ? "NULL" : sFM_ID_PKH) +
                                            ",U_CALLAZA_CURR=(SELECT U_CALLAZA_CURR FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_SUM=(SELECT U_CALLAZA_SUM*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_RAPE=(SELECT U_CALLAZA_RAPE*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_RASU=(SELECT U_CALLAZA_RASU*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_RADP=(SELECT U_CALLAZA_RADP FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_ZAL=(SELECT U_CALLAZA_ZAL*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_DVS=(SELECT U_CALLAZA_DVS*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_RDIF=(SELECT U_CALLAZA_RDIF*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_ZAKL0=(SELECT U_CALLAZA_ZAKL0*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_ZAKL1=(SELECT U_CALLAZA_ZAKL1*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_ZAKL2=(SELECT U_CALLAZA_ZAKL2*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_ZAKL3=(SELECT U_CALLAZA_ZAKL3*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_ZAKL4=(SELECT U_CALLAZA_ZAKL4*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_ZAKL5=(SELECT U_CALLAZA_ZAKL5*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_VAT=(SELECT U_CALLAZA_VAT*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_VAT1=(SELECT U_CALLAZA_VAT1*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_VAT2=(SELECT U_CALLAZA_VAT2*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_VAT3=(SELECT U_CALLAZA_VAT3*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_VAT4=(SELECT U_CALLAZA_VAT4*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_VAT5=(SELECT U_CALLAZA_VAT5*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_SUMV=(SELECT U_CALLAZA_SUMV*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_COMP=(SELECT U_CALLAZA_COMP*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_SUMC=(SELECT U_CALLAZA_SUMC*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_CASH=" + sTmpStr7 +
                                            ",U_CALLAZA_CARD=" + sTmpStr8 +
                                            ",U_CALLAZA_PLA4=0,U_CALLAZA_PLA5=0,U_CALLAZA_PLA6=0,U_CALLAZA_CSHK=0,U_CALLAZA_BACK=0,U_CALLAZA_BACKFM=0,U_CALLAZA_BCKK=0" +
                                            ",U_CALLAZA_DATE='" + strPomD +
                                            "',U_CALLAZA_TIME=" + strPomH + strPomM + ",U_CALLAZA_SEC=" + strPomS +
                                            ",U_CALLAZA_PAR='" + sPAR2 +
                                            "',U_CALLAZA_DPAR='" + CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeToSqlDateTime(dPAR2) +
                                            "',U_CALLAZA_USER=N'" +
                                            CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true, "") +
                                            "',U_CALLAZA_COPY=0" +
                                            ", U_CALLAZA_CNTR=(SELECT U_CALLAZA_CNTR FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ", U_CALLAZA_CANC='S', U_CALLAZA_OPRS=(SELECT U_CALLAZA_OPRG FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ", U_CALLAZA_SDBA='" + sStornoTable + "'" +
                                            ", U_CALLAZA_DPD=(SELECT U_CALLAZA_DPD FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_UPGR=" + CALLAZA_p_Bussiness.CALLAZA_p_UPGR.ToString() +
                                            ",U_CALLAZA_MOD=(SELECT U_CALLAZA_MOD FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_JCD=(SELECT U_CALLAZA_JCD FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_EVID=(SELECT U_CALLAZA_EVID FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_SKRD=(SELECT U_CALLAZA_SKRD FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_CIAST=(SELECT U_CALLAZA_CIAST FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sDoklad + ")" +
                                            ",U_CALLAZA_VFM=N'" + CALLAZA_p_AddOn.CALLAZA_p_VerFM + "'" +
                                            ",U_CALLAZA_SBD='" + (bNastSFBD == true ? "Y" : "N") + "'" +
                                            ",U_CALLAZA_OKPL=" + ((sPlatba != "0" && sFM_ID_SD != "") || sDocT == "ODLN" ? "0" : "2") +
                                            " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOPRG + sLCisPokl;

                                    // A failure throws message _11, which already carries cislo1,
                                    // plus the database error; the catch then rolls the
                                    // transaction back.
                                    if (CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(qry, out callaza_i_sErrMsg) == false)
                                    {
                                        throw new Exception(sErrMsgAloG + "\r\n" + callaza_i_sErrMsg);
                                    }

                                    // 1 - ide o zaznamy pre PP_R1
                                    qry = "SELECT * FROM [@CALLAZA_PPRG1] WHERE U_CALLAZA_OPRG=" + sDoklad;
                                    // Table 1 is copied from its actual rows, in the order
                                    // returned, with the values embedded as literals in the SQL
                                    // text.
                                    DataTable TMPDT = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(qry);
                                    if (TMPDT.Rows.Count > 0)
                                    {
                                        foreach (DataRow drP3 in TMPDT.Rows)
                                        {
                                            // There are two allocation modes. When
                                            // CALLAZA_p_AllocateM is false, the line rows were
                                            // reserved in advance: each is claimed through
                                            // CALLAZA_m_AllocatedRecordOK (level "1") and
                                            // overwritten by key sNewOPRG. When it is true, a new
                                            // row is inserted instead.
                                            if (CALLAZA_p_Bussiness.CALLAZA_p_AllocateM == false)
                                            {
                                                if (CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(cislo1, "1", sSQL2, sOPRG, out sNewOPRG, out callaza_i_sErrMsg) == false)
                                                {
                                                    throw new Exception(callaza_i_sErrMsg);
                                                }
                                                // Quantity and both sums get "*-1" appended, so the
                                                // database negates them. In text fields single
                                                // quotes are doubled, and in DSCR only, semicolons
                                                // become colons. Numeric values are embedded with
                                                // ToString(), so they depend on the culture set at
                                                // 80.
                                                qry = "UPDATE [@CALLAZA_PPRG1] SET U_CALLAZA_PRRN=" + drP3["U_CALLAZA_PRRN"].ToString() +
                                                    ",U_CALLAZA_DSCR=N'" + drP3["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "',U_CALLAZA_QNTY=" + drP3["U_CALLAZA_QNTY"].ToString() +
                                                    "*-1,U_CALLAZA_UPR=" + drP3["U_CALLAZA_UPR"].ToString() +
                                                    ",U_CALLAZA_UPRV=" + drP3["U_CALLAZA_UPRV"].ToString() + ",U_CALLAZA_VATT=" + drP3["U_CALLAZA_VATT"].ToString() +
                                                    ",U_CALLAZA_SS=" + drP3["U_CALLAZA_SS"].ToString() +
                                                    "*-1,U_CALLAZA_SSV=" + drP3["U_CALLAZA_SSV"].ToString() + "*-1,U_CALLAZA_KDPH=N'" +
                                                    drP3["U_CALLAZA_KDPH"].ToString().Replace("'", "''") + "',U_CALLAZA_UCET=N'" + drP3["U_CALLAZA_UCET"].ToString().Replace("'", "''") + "' FROM [@CALLAZA_PPRG1] WHERE U_CALLAZA_PRG1=" + sNewOPRG + sSQL3;
                                            }
                                            else
                                            {
                                                // The next key is MAX(U_CALLAZA_PRG1)+1 over the
                                                // whole table, zero-padded to eight characters for
                                                // Code and Name. TABLOCKX holds an exclusive table
                                                // lock so a concurrent insert cannot read the same
                                                // MAX. Example: MAX 41 gives Code and Name
                                                // '00000042' and PRG1 42; an empty table gives
                                                // '00000001'.
                                                qry = "INSERT INTO [@CALLAZA_PPRG1]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG1,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL," +
                                                    "U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) " +
                                                    "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG1),0)+1),8)," +
                                                    "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG1),0)+1),8)," +
                                                    "ISNULL(MAX(U_CALLAZA_PRG1),0)+1," + sOPRG + "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl +
                                                    "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + "," + drP3["U_CALLAZA_PRRN"].ToString() +
                                                    ",N'" + drP3["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "'," +
                                                    drP3["U_CALLAZA_QNTY"].ToString() + "*-1," + drP3["U_CALLAZA_UPR"].ToString() + "," + drP3["U_CALLAZA_UPRV"].ToString() +
                                                    "," + drP3["U_CALLAZA_VATT"].ToString() + "," + drP3["U_CALLAZA_SS"].ToString() +
                                                    "*-1," + drP3["U_CALLAZA_SSV"].ToString() + "*-1,N'" +
                                                    drP3["U_CALLAZA_KDPH"].ToString().Replace("'", "''") + "',N'" + drP3["U_CALLAZA_UCET"].ToString().Replace("'", "''") + "' FROM [@CALLAZA_PPRG1]";
                                            }
                                            // Each line write is checked separately, and the first
                                            // failure throws. The rows already written are then
                                            // undone by the rollback at 1097.
                                            if (CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(qry, out callaza_i_sErrMsg) == false)
                                            {
                                                throw new Exception(sErrMsgAloG + "\r\n" + callaza_i_sErrMsg);
                                            }
                                        }
                                    }
                                    CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(TMPDT);

                                    // 2 - ide o zaznamy pre PP_R2
                                    if (tmpDTP2 > 0)
                                    {
                                        // Tables 2 to 4 are copied by index. Iteration k reads
                                        // every field through a scalar subquery on the original
                                        // row whose PRRN equals k, so the rows copied are those
                                        // numbered 0 to count-1. A missing PRRN yields NULLs. A
                                        // duplicated one makes the subquery return several values,
                                        // and the command fails.
                                        for (int k = 0; k < tmpDTP2; k++)
                                        {
                                            if (CALLAZA_p_Bussiness.CALLAZA_p_AllocateM == false)
                                            {
                                                // Level "2" claims the next reserved row of table 2;
                                                // the mode switch is the same as for table 1.
                                                if (CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(cislo1, "2", sSQL2, sOPRG, out sNewOPRG, out callaza_i_sErrMsg) == false)
                                                {
                                                    throw new Exception(callaza_i_sErrMsg);
                                                }
                                                qry = "UPDATE [@CALLAZA_PPRG2] SET U_CALLAZA_PRRN=(SELECT U_CALLAZA_PRRN FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                "),U_CALLAZA_DSCR=(SELECT U_CALLAZA_DSCR FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                "),U_CALLAZA_QNTY=(SELECT U_CALLAZA_QNTY*-1 FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                "),U_CALLAZA_UPR=(SELECT U_CALLAZA_UPR FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                "),U_CALLAZA_UPRV=(SELECT U_CALLAZA_UPRV FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                "),U_CALLAZA_VATT=(SELECT U_CALLAZA_VATT FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                "),U_CALLAZA_SS=(SELECT U_CALLAZA_SS*-1 FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                "),U_CALLAZA_SSV=(SELECT U_CALLAZA_SSV*-1 FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                "),U_CALLAZA_KDPH=(SELECT U_CALLAZA_KDPH FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                "),U_CALLAZA_UCET=(SELECT U_CALLAZA_UCET FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                ") FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_PRG2=" + sNewOPRG + sSQL3;
                                            }
                                            else
                                            {
                                                // This insert uses the same MAX+1 key scheme as
                                                // table 1, with each value pulled by PRRN = k.
                                                qry = "INSERT INTO [@CALLAZA_PPRG2]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG2,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR," +
                                                    "U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG2),0)+1),8)" +
                                                    ",RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG2),0)+1),8),ISNULL(MAX(U_CALLAZA_PRG2),0)+1," + sOPRG + "," +
                                                    CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ",(SELECT U_CALLAZA_PRRN FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_DSCR FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_QNTY*-1 FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_UPR FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_UPRV FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_VATT FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_SS*-1 FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_SSV*-1 FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_KDPH FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_UCET FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    ") FROM [@CALLAZA_PPRG2]";
                                            }
                                            if (CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(qry, out callaza_i_sErrMsg) == false)
                                            {
                                                throw new Exception(sErrMsgAloG + "\r\n" + callaza_i_sErrMsg);
                                            }
                                        }
                                    }

                                    // 3 - ide o zaznamy pre PP_R3
                                    if (tmpDTP3 > 0)
                                    {
                                        // Same copy as for table 2, against [@CALLAZA_PPRG3] with
                                        // verification level "3".
                                        for (int k = 0; k < tmpDTP3; k++)
                                        {
                                            if (CALLAZA_p_Bussiness.CALLAZA_p_AllocateM == false)
                                            {
                                                if (CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(cislo1, "3", sSQL2, sOPRG, out sNewOPRG, out callaza_i_sErrMsg) == false)
                                                {
                                                    throw new Exception(callaza_i_sErrMsg);
                                                }
                                                qry = "UPDATE [@CALLAZA_PPRG3] SET U_CALLAZA_PRRN=(SELECT U_CALLAZA_PRRN FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_DSCR=(SELECT U_CALLAZA_DSCR FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_QNTY=(SELECT U_CALLAZA_QNTY*-1 FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_UPR=(SELECT U_CALLAZA_UPR FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_UPRV=(SELECT U_CALLAZA_UPRV FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_VATT=(SELECT U_CALLAZA_VATT FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_SS=(SELECT U_CALLAZA_SS*-1 FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_SSV=(SELECT U_CALLAZA_SSV*-1 FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_KDPH=(SELECT U_CALLAZA_KDPH FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_UCET=(SELECT U_CALLAZA_UCET FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    ") FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_PRG3=" + sNewOPRG + sSQL3;
                                            }
                                            else
                                            {
                                                qry = "INSERT INTO [@CALLAZA_PPRG3]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG3,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN," +
                                                    "U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG3),0)+1),8)" +
                                                    ",RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG3),0)+1),8),ISNULL(MAX(U_CALLAZA_PRG3),0)+1," + sOPRG +
                                                    "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ",(SELECT U_CALLAZA_PRRN FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_DSCR FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_QNTY*-1 FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_UPR FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_UPRV FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_VATT FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_SS*-1 FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_SSV*-1 FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_KDPH FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_UCET FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    ") FROM [@CALLAZA_PPRG3]";
                                            }
                                            if (CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(qry, out callaza_i_sErrMsg) == false)
                                            {
                                                throw new Exception(sErrMsgAloG + "\r\n" + callaza_i_sErrMsg);
                                            }
                                        }
                                    }

                                    // 4 - ide o zaznamy pre PP_R4
                                    if (tmpDTP4 > 0)
                                    {
                                        // Same copy as for table 2, against [@CALLAZA_PPRG4] with
                                        // verification level "4".
                                        for (int k = 0; k < tmpDTP4; k++)
                                        {
                                            if (CALLAZA_p_Bussiness.CALLAZA_p_AllocateM == false)
                                            {
                                                if (CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(cislo1, "4", sSQL2, sOPRG, out sNewOPRG, out callaza_i_sErrMsg) == false)
                                                {
                                                    throw new Exception(callaza_i_sErrMsg);
                                                }
                                                qry = "UPDATE [@CALLAZA_PPRG4] SET U_CALLAZA_PRRN=(SELECT U_CALLAZA_PRRN FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_DSCR=(SELECT U_CALLAZA_DSCR FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_QNTY=(SELECT U_CALLAZA_QNTY*-1 FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_UPR=(SELECT U_CALLAZA_UPR FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_UPRV=(SELECT U_CALLAZA_UPRV FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_VATT=(SELECT U_CALLAZA_VATT FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_SS=(SELECT U_CALLAZA_SS*-1 FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_SSV=(SELECT U_CALLAZA_SSV*-1 FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_KDPH=(SELECT U_CALLAZA_KDPH FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),U_CALLAZA_UCET=(SELECT U_CALLAZA_UCET FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + "AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    ") FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_PRG4=" + sNewOPRG + sSQL3;
                                            }
                                            else
                                            {
                                                qry = "INSERT INTO [@CALLAZA_PPRG4]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG4,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET) SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG4),0)+1),8)" +
                                                    ",RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG4),0)+1),8),ISNULL(MAX(U_CALLAZA_PRG4),0)+1," + sOPRG +
                                                    "," + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + ",(SELECT U_CALLAZA_PRRN FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_DSCR FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_QNTY*-1 FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_UPR FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_UPRV FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_VATT FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_SS*-1 FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_SSV*-1 FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_KDPH FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    "),(SELECT U_CALLAZA_UCET FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sDoklad + " AND U_CALLAZA_PRRN=" + k.ToString() +
                                                    ") FROM [@CALLAZA_PPRG4]";
                                            }
                                            if (CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(qry, out callaza_i_sErrMsg) == false)
                                            {
                                                throw new Exception(sErrMsgAloG + "\r\n" + callaza_i_sErrMsg);
                                            }
                                        }
                                    }

                                    // hlavne riadky dokladu
                                    qry = callaza_i_sSelectPP_R1.Replace("callaza_parameter1", sOPRG);
                                    // Builds the main fiscal lines of the new receipt. Parameter1
                                    // is the new key, parameter2 is 1 or 0 from JCD, and
                                    // parameter3 is the document line table derived from the
                                    // storno table.
                                    qry = qry.Replace("callaza_parameter2", sUpvatnenyPrg == "Y" ? "1" : "0");
                                    qry = qry.Replace("callaza_parameter3", CALLAZA_m_GetStornoTable(sDocT, callaza_i_bPartialPayment, bNastSFBD).Substring(1) + "1");
                                    qry = qry.Replace("callaza_parameter(SpecReg)", sSpecReg);
                                    // When p_ZALO names a property group, each line's "zo" column
                                    // comes from that item group flag. Example: p_ZALO "5" inserts
                                    // "(SELECT QryGroup5 FROM OITM WHERE ItemCode=T11.ItemCode)".
                                    // When it is "0" the flag is the literal 'N', so no line
                                    // becomes ZO.
                                    if (CALLAZA_p_Bussiness.p_ZALO != "0")
                                    {
                                        qry = qry.Replace("callaza_parameter(ZALO)", "(SELECT QryGroup" + CALLAZA_p_Bussiness.p_ZALO + " FROM OITM WHERE ItemCode=T11.ItemCode)");
                                    }
                                    else
                                    {
                                        qry = qry.Replace("callaza_parameter(ZALO)", "'N'");
                                    }
                                    dtR1 = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(qry);

                                    decimal jepolRR;
                                    string sKod2;
                                    // Gives each line a fiscal code from the sign of its quantity
                                    // pk. On the electronic register, zero or more gives F in
                                    // check-ID mode, else ZO or LL; negative gives -F, else ZO
                                    // with a negated price or LV. Outside check-ID mode pk is made
                                    // positive. Example: pk -2, no check-ID, zo "N" gives LV and
                                    // pk 2. On the printer protocol, F or LL covers zero or more
                                    // and -F or LV covers negatives, with pk unchanged.
                                    foreach (DataRow dPom2 in dtR1.Rows)
                                    {
                                        jepolRR = CALLAZA_m_ParseDecimal(dPom2["pk"].ToString());
                                        if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                        {
                                            if (jepolRR >= 0)
                                            {
                                                if (bInteriCheckID)
                                                {
                                                    sKod2 = "F";
                                                    // With 5-cent rounding in check-ID mode, the printed
                                                    // unit price is replaced by the absolute value of
                                                    // the price before rounding, taken from
                                                    // jcpredzaokr5c.
                                                    if (CALLAZA_p_Bussiness.p_Zaokr5c)
                                                    {
                                                        dPom2["jc"] = Math.Abs(CALLAZA_m_ParseDecimal(dPom2["jcpredzaokr5c"].ToString()));
                                                    }
                                                }
                                                else
                                                {
                                                    if (dPom2["zo"].ToString() == "Y")
                                                    {
                                                        sKod2 = "ZO";
                                                        dPom2["REFID"] = "";
                                                        dPom2["SPECREG"] = "";
                                                    }
                                                    else
                                                    {
                                                        sKod2 = "LL";
                                                        dPom2["REFID"] = "";
                                                    }
                                                    dPom2["pk"] = Math.Abs(jepolRR);
                                                }
                                            }
                                            else
                                            {
                                                if (bInteriCheckID)
                                                {
                                                    sKod2 = "-F";
                                                    if (CALLAZA_p_Bussiness.p_Zaokr5c)
                                                    {
                                                        dPom2["jc"] = Math.Abs(CALLAZA_m_ParseDecimal(dPom2["jcpredzaokr5c"].ToString()));
                                                    }
                                                }
                                                else
                                                {
                                                    if (dPom2["zo"].ToString() == "Y")
                                                    {
                                                        sKod2 = "ZO";
                                                        dPom2["REFID"] = "";
                                                        dPom2["SPECREG"] = "";
                                                        // Direct unboxing, so the jc column must hold a
                                                        // decimal. The price sign is flipped because pk is
                                                        // made positive below.
                                                        dPom2["jc"] = (decimal)dPom2["jc"] * -1;
                                                    }
                                                    else
                                                        sKod2 = "LV";
                                                    dPom2["pk"] = Math.Abs(jepolRR);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (CALLAZA_m_ParseDecimal(dPom2["pk"].ToString()) >= 0)
                                            {
                                                if (bInteriCheckID)
                                                {
                                                    sKod2 = "F";
                                                }
                                                else
                                                {
                                                    sKod2 = "LL";
                                                }
                                            }
                                            else
                                            {
                                                if (bInteriCheckID)
                                                {
                                                    sKod2 = "-F";
                                                }
                                                else
                                                {
                                                    sKod2 = "LV";
                                                }
                                            }
                                        }
                                        // The code goes into kodfm, which the fiscal call reads
                                        // and which the check-ID loop at 1172 rewrites from -F to
                                        // F.
                                        dPom2["kodfm"] = sKod2;
                                        // In check-ID mode on the electronic register, each line
                                        // text gets the same extra options as the mode string, for
                                        // example ";EXCEPTION=TRUE".
                                        if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa & bInteriCheckID)
                                        {
                                            dPom2["text"] = dPom2["text"].ToString() + sExtraPar;
                                        }
                                    }

                                    // 3 - riadok pre zaokruhlenie (vratka)
                                    if (RZzdrobdan != 0)
                                    {
                                        // Rounding rows (R4) are appended only when the original
                                        // had a rounding amount. jMyZ numbers them from 0, so
                                        // their ln values are "0R4", "1R4" and so on.
                                        int jMyZ = -1;
                                        qry = callaza_i_sSelectPP_R4.Replace("callaza_parameter1", sOPRG);
                                        qry = qry.Replace("callaza_parameter2", sUpvatnenyPrg == "Y" ? "1" : "0");
                                        DataTable dtTMP4Z = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(qry);
                                        DataRowCollection rows4Z = dtTMP4Z.Rows;
                                        if (dtTMP4Z.Rows.Count > 0)
                                        {
                                            string ikod;
                                            foreach (DataRow dPom in rows4Z)
                                            {
                                                jMyZ++;

                                                jepolRR = CALLAZA_m_ParseDecimal(dPom["pk"].ToString());

                                                // On the electronic register, zero or more gives LO
                                                // and negative gives LOZ with REFID cleared, and pk
                                                // is made positive. On the printer protocol only a
                                                // strictly positive pk gives LL; zero and negative
                                                // give LM.
                                                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                                {
                                                    if (jepolRR >= 0)
                                                    {
                                                        ikod = "LO";
                                                    }
                                                    else
                                                    {
                                                        ikod = "LOZ";
                                                        dPom["REFID"] = "";
                                                    }

                                                    dPom["pk"] = Math.Abs(jepolRR);
                                                }
                                                else
                                                {
                                                    ikod = (jepolRR > 0 ? "LL" : "LM");
                                                }

                                                // Copies into a new dtR1 row only the seven columns
                                                // the fiscal call reads; all other columns of dtR1
                                                // stay at their defaults.
                                                DataRow drm = dtR1.NewRow();

                                                drm["ln"] = jMyZ.ToString() + "R4";
                                                drm["pk"] = dPom["pk"];
                                                drm["jc"] = dPom["jc"];
                                                drm["sdph"] = dPom["sdph"];
                                                drm["text"] = dPom["text"];
                                                drm["REFID"] = dPom["REFID"];
                                                drm["kodfm"] = ikod;
                                                dtR1.Rows.Add(drm);
                                            }
                                        }
                                        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtTMP4Z);
                                    }

                                    // 3 - riadok pre odpocet RZZSM
                                    if (RZsumvFV != 0)
                                    {
                                        // R3 rows for the RAPE deduction are added only when
                                        // RZsumvFV is nonzero. On the electronic register, zero or
                                        // more gives LO and negative gives LZ with REFID cleared,
                                        // and pk is made positive. On the printer protocol the
                                        // code is LP or LZ, with pk unchanged.
                                        qry = callaza_i_sSelectPP_R3.Replace("callaza_parameter1", sOPRG);
                                        qry = qry.Replace("callaza_parameter2", sUpvatnenyPrg == "Y" ? "1" : "0");
                                        DataTable dtTMP3 = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(qry);
                                        DataRowCollection rows3 = dtTMP3.Rows;
                                        if (dtTMP3.Rows.Count > 0)
                                        {
                                            string ikod;
                                            foreach (DataRow dPom in rows3)
                                            {
                                                jepolRR = CALLAZA_m_ParseDecimal(dPom["pk"].ToString());

                                                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                                {
                                                    if (jepolRR >= 0)
                                                    {
                                                        ikod = "LO";
                                                    }
                                                    else
                                                    {
                                                        ikod = "LZ";
                                                        dPom["REFID"] = "";
                                                    }

                                                    dPom["pk"] = Math.Abs(jepolRR);
                                                }
                                                else
                                                {
                                                    if (jepolRR >= 0)
                                                    {
                                                        ikod = "LP";
                                                    }
                                                    else
                                                    {
                                                        ikod = "LZ";
                                                    }
                                                }

                                                DataRow drm = dtR1.NewRow();

                                                drm["ln"] = dPom["ln"];
                                                drm["pk"] = dPom["pk"];
                                                drm["jc"] = dPom["jc"];
                                                drm["sdph"] = dPom["sdph"];
                                                drm["text"] = dPom["text"];
                                                drm["REFID"] = dPom["REFID"];
                                                drm["kodfm"] = ikod;
                                                dtR1.Rows.Add(drm);
                                            }
                                        }
                                        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtTMP3);
                                    }

                                    // 5 - platenie doplatkom
                                    if (RZdifdan != 0 || tmpDTP2 > 0)
                                    {
                                        // R2 rows for surcharge payments are added when DVS is
                                        // nonzero, or whenever table 2 had rows.
                                        qry = callaza_i_sSelectPP_R2.Replace("callaza_parameter1", sOPRG);
                                        qry = qry.Replace("callaza_parameter2", sUpvatnenyPrg == "Y" ? "1" : "0");
                                        DataTable dtTMP2a = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(qry);
                                        DataRowCollection rows2a = dtTMP2a.Rows;

                                        if (dtTMP2a.Rows.Count > 0)
                                        {
                                            string ikod;
                                            foreach (DataRow dPom in rows2a)
                                            {
                                                // For receipts in CZK, the row whose text is
                                                // "Zaokrúhlenie" is left out; every other row is
                                                // coded and appended.
                                                if (!(CALLAZA_Mng_FM.MenaBlocku == "CZK" && dPom["text"].ToString() == "Zaokrúhlenie"))
                                                {
                                                    jepolRR = CALLAZA_m_ParseDecimal(dPom["pk"].ToString());

                                                    // On the electronic register, zero or more gives LO.
                                                    // A negative value gives LV under 5-cent rounding,
                                                    // otherwise LZ with REFID cleared, and pk is made
                                                    // positive. On the printer protocol the code is LZ
                                                    // for negatives and LP otherwise.
                                                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                                    {
                                                        if (jepolRR >= 0)
                                                        {
                                                            ikod = "LO";
                                                        }
                                                        else
                                                        {
                                                            if (CALLAZA_p_Bussiness.p_Zaokr5c)
                                                            {
                                                                ikod = "LV";
                                                            }
                                                            else
                                                            {
                                                                ikod = "LZ";
                                                                dPom["REFID"] = "";
                                                            }
                                                        }

                                                        dPom["pk"] = Math.Abs(jepolRR);
                                                    }
                                                    else
                                                    {
                                                        ikod = (jepolRR < 0 ? "LZ" : "LP");
                                                    }

                                                    DataRow drm = dtR1.NewRow();

                                                    drm["ln"] = dPom["ln"];
                                                    drm["pk"] = dPom["pk"];
                                                    drm["jc"] = dPom["jc"];
                                                    drm["sdph"] = dPom["sdph"];
                                                    drm["text"] = dPom["text"];
                                                    drm["REFID"] = dPom["REFID"];
                                                    drm["kodfm"] = ikod;
                                                    dtR1.Rows.Add(drm);
                                                }
                                            }
                                        }
                                        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtTMP2a);
                                    }

                                    // The commit comes before any printing, so a failed print does
                                    // not undo the storno rows. bCelkovoDone opens the print phase
                                    // only after this point.
                                    if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_Commit);
                                    }
                                    bCelkovoDone = true;
                                }
                                else
                                {
                                    if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                                    {
                                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An empty exception message falls back to the company object's last
                            // error text. The transaction is rolled back before the message box,
                            // and an error with no text at all shows nothing.
                            bCelkovoDone = false;
                            string myError = ex.Message;
                            if (myError == "")
                            {
                                int intErrNumber = 0;
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetLastError(out intErrNumber, out myError);
                            }
                            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                            {
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                            }
                            if (myError != "")
                            {
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, myError, 1, "", "", "");
                            }
                        }

                        if (bCelkovoDone)
                        {
                            try
                            {
                                // An ordered list of header values that CALLAZA_m_PrepareU1U9
                                // turns into the print header. Positions matter, because 1151 to
                                // 1153 overwrite them by index.
                                ArrayList htP = new ArrayList();
                                string PrnPole1 = "";
                                string BoTT = sStornoTable;
                                // Reads the number, customer and series name of the storno
                                // document for the print header. When CALLAZA_m_IsEmpty reports
                                // the series name empty, "Manuálne" is used. Example: series "A"
                                // and DocNum 1234 give "A 1234".
                                qry = "SELECT T0.DocNum,T0.CardCode,T0.CardName,T10.SeriesName FROM " + BoTT + " T0 INNER JOIN NNM1 T10 ON T10.Series=T0.Series WHERE T0.DocEntry=" + sNewDocRef;
                                dt = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(qry);
                                drP = dt.Rows[0];

                                string sMyVar2 = drP["SeriesName"].ToString();
                                if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(sMyVar2))
                                {
                                    sMyVar2 = "Manuálne";
                                }

                                sMyVar1 = drP["DocNum"].ToString();
                                sMyVar2 = sMyVar2 + " " + sMyVar1;

                                string sMyVar3 = drP["CardCode"].ToString();
                                string sMyVar4 = drP["CardName"].ToString();

                                // The first element of htP is a text key chosen by document table.
                                // Positions 1 to 3 hold the document label, the customer code and
                                // the customer name, and the issuer follows.
                                switch (BoTT)
                                {
                                    case "OINV":
                                        htP.Add("U_CALLAZA_TOF");
                                        break;
                                    case "ORIN":
                                        htP.Add("U_CALLAZA_TOFS");
                                        break;
                                    case "ODPI":
                                        htP.Add("U_CALLAZA_TZAS");
                                        break;
                                    case "ORDN":
                                        htP.Add("U_CALLAZA_TDOS");
                                        break;
                                }
                                htP.Add(sMyVar2);
                                htP.Add(sMyVar3);
                                htP.Add(sMyVar4);

                                // ak je vyuzita defaultna karta, odberatel sa neuvadza
                                string dat = CALLAZA_p_Items["CALLAZA_EDATE"].CALLAZA_p_ValueConverted;
                                // For a credit note issued to the default customer valid on the
                                // form date, the header key is switched and the customer code and
                                // name are blanked, so no customer is printed.
                                if (BoTT == "ORIN" && CALLAZA_p_AddOn.CALLAZA_m_GetCompanyServicesInfo("DFLTCARD", dat) == sMyVar3)
                                {
                                    htP[0] = "U_CALLAZA_TOPS";
                                    htP[2] = "";
                                    htP[3] = "";
                                }

                                htP.Add(CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true, ""));

                                // "SB" is the record key passed to the header builder, the fiscal
                                // call and the printer-protocol display check.
                                string sP1 = "SB";

                                CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_PLA4"].ToString());
                                CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_PLA5"].ToString());
                                CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_PLA6"].ToString());

                                // Payment amounts for the fiscal call: the negated cash and card
                                // strings, followed by four zero slots.
                                string[] shlCP = new string[] { sTmpStr7, sTmpStr8, "0", "0", "0", "0" };

                                string sCheckID = "";

                                // In check-ID mode, -F lines are printed as F with a negated
                                // price. Example: jc 3.50 coded -F becomes jc -3.50 coded F.
                                if (bInteriCheckID)
                                {
                                    foreach (DataRow dPom in dtR1.Rows)
                                    {
                                        if (dPom["kodfm"].ToString() == "-F")
                                        {
                                            dPom["jc"] = CALLAZA_m_ParseDecimal(dPom["jc"].ToString()) * -1;
                                            dPom["kodfm"] = "F";
                                        }

                                        // For down-payment receipts with PZTP set, the line
                                        // details from callaza_i_sSelectPP_R1_X become extra text.
                                        // The query runs once for each line of dtR1.
                                        if (BoTT == "ODPI" && CALLAZA_p_Bussiness.CALLAZA_p_Nast["U_CALLAZA_PZTP"].ToString() == "Y")
                                        {
                                            DataTable dtTMPX = null;
                                            string ff = callaza_i_sSelectPP_R1_X.Replace("callaza_parameter1", sOPRG);
                                            ff = ff.Replace("callaza_parameter3", BoTT.Substring(1) + "1");
                                            dtTMPX = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(ff);
                                            if (dtTMPX != null && dtTMPX.Rows.Count > 0)
                                            {
                                                string tryp = "";
                                                string sJeden = "";

                                                // verzia elektronickej kasy
                                                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                                {
                                                    foreach (DataRow tei in dtTMPX.Rows)
                                                    {
                                                        // On the electronic register each detail is a fixed
                                                        // 40-character line. It holds the quantity with 3
                                                        // decimals right-aligned in 8, a space, the text cut
                                                        // or padded to 20, a space, and the price with 4
                                                        // decimals right-aligned in 10. The block starts
                                                        // with 40 spaces and 40 dashes and goes into
                                                        // sTmpStr4, not into ft.
                                                        sJeden = CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(CALLAZA_m_ParseDecimal(tei["pk"].ToString()), 3).PadLeft(8, ' ') + " " +
                                                            tei["text"].ToString().PadRight(20, ' ').Substring(0, 20) + " " +
                                                            CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(CALLAZA_m_ParseDecimal(tei["jc"].ToString()), 4).PadLeft(10, ' ');
                                                        tryp = tryp + sJeden;
                                                    }
                                                    sTmpStr4 = ("").PadRight(40, ' ');
                                                    sTmpStr4 = sTmpStr4 + "".PadRight(40, '-');
                                                    sTmpStr4 = sTmpStr4 + tryp;
                                                    dPom["ft"] = "";
                                                }
                                                // verzia protokolu
                                                else
                                                {
                                                    foreach (DataRow tei in dtTMPX.Rows)
                                                    {
                                                        // On the printer protocol, quantity and text are
                                                        // padded and cut together to 20 characters. After an
                                                        // 8-character quantity and a space, only 11
                                                        // characters of text remain. Each line is wrapped as
                                                        // ESC;T;...\r, and lines stop before the total would
                                                        // exceed 4000 characters.
                                                        sJeden = (CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(CALLAZA_m_ParseDecimal(tei["pk"].ToString()), 3).PadLeft(8, ' ') + " " +
                                                            tei["text"].ToString()).PadRight(20, ' ').Substring(0, 20) + " " +
                                                            CALLAZA_p_Bussiness.CALLAZA_m_TransformNumberToString(CALLAZA_m_ParseDecimal(tei["jc"].ToString()), 4).PadLeft(10, ' ');
                                                        if ((tryp + "\x001B;T;" + sJeden + "\r").Length > 4000) break;
                                                        tryp = tryp + "\x001B;T;" + sJeden + "\r";
                                                    }
                                                    dPom["ft"] = tryp;
                                                }
                                            }
                                            CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtTMPX);
                                        }
                                        else
                                        {
                                            dPom["ft"] = "";
                                        }
                                    }
                                }

                                // For the electronic register only, five more header elements
                                // follow the issuer. They are an empty slot, the card-refund note
                                // with sFM_ICP when a card amount exists, another empty slot, the
                                // detail block sTmpStr4, and the footer CALLAZA_p_Pata.
                                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                {
                                    string pomRETOLD = "";
                                    htP.Add("");
                                    if (sFM_ICP != "" && CALLAZA_m_ParseDecimal(shlCP[1]) != 0)
                                    {
                                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuFAKT_03");
                                        callaza_i_sErrMsg = callaza_i_sErrMsg.Trim() + " ";
                                        pomRETOLD = callaza_i_sErrMsg + sFM_ICP;
                                    }
                                    htP.Add(pomRETOLD);
                                    htP.Add("");
                                    htP.Add(sTmpStr4);
                                    pomRETOLD = CALLAZA_p_AddOn.CALLAZA_p_Pata;
                                    htP.Add(pomRETOLD);
                                }

                                // PrnPole1 starts empty, so it holds only the header built from
                                // htP for record key sP1 and register sPokladna.
                                PrnPole1 = PrnPole1 + CALLAZA_p_Bussiness.CALLAZA_m_PrepareU1U9(sP1, sPokladna, htP);

                                // FISKALIZACIA
                                Hashtable htAlocio = new Hashtable();
                                // Result slots for CALLAZA_m_FM_SB, seeded with the types they are
                                // unboxed as: decimal sums and an int FM_PRGN. The FM_SumZakl*Par
                                // keys read at 1268 are not seeded here, so the call must add
                                // them. A missing key unboxes null and throws into the catch at
                                // 1415.
                                htAlocio.Add("FM_Err", "");
                                htAlocio.Add("FM_UID", "");
                                htAlocio.Add("FM_Zauc", "");
                                htAlocio.Add("FM_SumPar", (decimal)0);
                                htAlocio.Add("FM_SumDan1Par", (decimal)0);
                                htAlocio.Add("FM_SumDan2Par", (decimal)0);
                                htAlocio.Add("FM_SumDan3Par", (decimal)0);
                                htAlocio.Add("FM_SumDan4Par", (decimal)0);
                                htAlocio.Add("FM_SumDan5Par", (decimal)0);
                                htAlocio.Add("FM_SumDen", (decimal)0);
                                htAlocio.Add("FM_SumKasa", (decimal)0);
                                htAlocio.Add("FM_PRGN", 0);

                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuFAKT_12");

                                // Sends the header, the coded lines in dtR1, the reversal data,
                                // the payment slots and the mode string to the fiscal module. The
                                // results come back through htAlocio.
                                CALLAZA_p_Bussiness.CALLAZA_m_FM_SB(sP1, alFM, dtR1, htStorno, shlCP, sModPar, sUpvatnenyPrg, PrnPole1, ref htAlocio, bInteriCheckID, sCheckID, callaza_i_sErrMsg);
                                sTmpStr1 = htAlocio["FM_Err"].ToString();
                                FM_UID = htAlocio["FM_UID"].ToString();
                                strPomL = htAlocio["FM_Zauc"].ToString();
                                dFM_SumPar = (decimal)htAlocio["FM_SumPar"];
                                dFM_SumZakl0Par = (decimal)htAlocio["FM_SumZakl0Par"];
                                dFM_SumZakl1Par = (decimal)htAlocio["FM_SumZakl1Par"];
                                dFM_SumZakl2Par = (decimal)htAlocio["FM_SumZakl2Par"];
                                dFM_SumZakl3Par = (decimal)htAlocio["FM_SumZakl3Par"];
                                dFM_SumZakl4Par = (decimal)htAlocio["FM_SumZakl4Par"];
                                dFM_SumZakl5Par = (decimal)htAlocio["FM_SumZakl5Par"];
                                dFM_SumDan1Par = (decimal)htAlocio["FM_SumDan1Par"];
                                dFM_SumDan2Par = (decimal)htAlocio["FM_SumDan2Par"];
                                dFM_SumDan3Par = (decimal)htAlocio["FM_SumDan3Par"];
                                dFM_SumDan4Par = (decimal)htAlocio["FM_SumDan4Par"];
                                dFM_SumDan5Par = (decimal)htAlocio["FM_SumDan5Par"];
                                dFM_SumDen = (decimal)htAlocio["FM_SumDen"];
                                dFM_SumKasa = (decimal)htAlocio["FM_SumKasa"];
                                // FM_PRGN must come back boxed as an int, because any other
                                // numeric type fails this cast.
                                fiskalizacia = (int)htAlocio["FM_PRGN"];

                                string sPomString1 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuFAKT_01");
                                string sPomString2 = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuFAKT_02");

                                // Combines the fiscal error code with the posting flag. "0" and
                                // "1" mean the receipt was accepted; any other result leads to the
                                // manual check below.
                                sTmpStr3 = CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(sTmpStr1, strPomL == "1", sPomString1, sPomString2);

                                if (sTmpStr3 == "0" || sTmpStr3 == "1")
                                {
                                    // The codes become Y/N flags for PRNT and ZAUC. An error code
                                    // of "0" becomes "Y" for printed, and a posting flag of "1"
                                    // becomes "Y".
                                    sTmpStr1 = (sTmpStr1 == "0" ? "Y" : "N");
                                    strPomL = (strPomL == "1" ? "Y" : "N");

                                    #region -- vyhodnotenie obratovych udajov --

                                    // The fiscal totals go in, and the r* keys, seeded with zero,
                                    // come back filled by CALLAZA_m_VyhodnotenieNavratenychSumFM
                                    // for the "SP_FAKT" case of receipt sOPRG.
                                    Hashtable htPARa = new Hashtable();
                                    htPARa.Add("callaza_loc_dFM_SumPar", dFM_SumPar);
                                    htPARa.Add("callaza_loc_dFM_SumZakl0Par", dFM_SumZakl0Par);
                                    htPARa.Add("callaza_loc_dFM_SumZakl1Par", dFM_SumZakl1Par);
                                    htPARa.Add("callaza_loc_dFM_SumZakl2Par", dFM_SumZakl2Par);
                                    htPARa.Add("callaza_loc_dFM_SumZakl3Par", dFM_SumZakl3Par);
                                    htPARa.Add("callaza_loc_dFM_SumZakl4Par", dFM_SumZakl4Par);
                                    htPARa.Add("callaza_loc_dFM_SumZakl5Par", dFM_SumZakl5Par);
                                    htPARa.Add("callaza_loc_dFM_SumDan1Par", dFM_SumDan1Par);
                                    htPARa.Add("callaza_loc_dFM_SumDan2Par", dFM_SumDan2Par);
                                    htPARa.Add("callaza_loc_dFM_SumDan3Par", dFM_SumDan3Par);
                                    htPARa.Add("callaza_loc_dFM_SumDan4Par", dFM_SumDan4Par);
                                    htPARa.Add("callaza_loc_dFM_SumDan5Par", dFM_SumDan5Par);

                                    htPARa.Add("rzakl0", (decimal)0);
                                    htPARa.Add("rzakl1", (decimal)0);
                                    htPARa.Add("rzakl2", (decimal)0);
                                    htPARa.Add("rzakl3", (decimal)0);
                                    htPARa.Add("rzakl4", (decimal)0);
                                    htPARa.Add("rzakl5", (decimal)0);
                                    htPARa.Add("rvat", (decimal)0);
                                    htPARa.Add("rvat2", (decimal)0);
                                    htPARa.Add("rvat3", (decimal)0);
                                    htPARa.Add("rvat4", (decimal)0);
                                    htPARa.Add("rvat5", (decimal)0);
                                    htPARa.Add("hvfm", (decimal)0);

                                    CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieNavratenychSumFM("SP_FAKT", sOPRG, ref htPARa, null, null);

                                    RZsuma0 = CALLAZA_m_ParseDecimal(htPARa["rzakl0"].ToString());
                                    RZsuma1 = CALLAZA_m_ParseDecimal(htPARa["rzakl1"].ToString());
                                    RZsuma2 = CALLAZA_m_ParseDecimal(htPARa["rzakl2"].ToString());
                                    RZsuma3 = CALLAZA_m_ParseDecimal(htPARa["rzakl3"].ToString());
                                    RZsuma4 = CALLAZA_m_ParseDecimal(htPARa["rzakl4"].ToString());
                                    RZsuma5 = CALLAZA_m_ParseDecimal(htPARa["rzakl5"].ToString());
                                    RZdan = CALLAZA_m_ParseDecimal(htPARa["rvat"].ToString());
                                    RZdan2 = CALLAZA_m_ParseDecimal(htPARa["rvat2"].ToString());
                                    RZdan3 = CALLAZA_m_ParseDecimal(htPARa["rvat3"].ToString());
                                    RZdan4 = CALLAZA_m_ParseDecimal(htPARa["rvat4"].ToString());
                                    RZdan5 = CALLAZA_m_ParseDecimal(htPARa["rvat5"].ToString());
                                    HVFM = CALLAZA_m_ParseDecimal(htPARa["hvfm"].ToString());
                                    #endregion -- vyhodnotenie obratovych udajov --

                                    #region -- uloz do FT --

                                    // Stores the fiscal outcome on the new row only; the original
                                    // row is not touched again. The result of this command is not
                                    // checked.
                                    CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand("UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_ZAUC=N'" + strPomL + "'" +
                                        ",U_CALLAZA_PRNT=N'" + sTmpStr1 + "'" +
                                        ",U_CALLAZA_SDEN=" + dFM_SumDen.ToString() +
                                        ",U_CALLAZA_SKAS=" + dFM_SumKasa.ToString() + ",U_CALLAZA_RZAKL0=" + RZsuma0.ToString() +
                                        ",U_CALLAZA_RZAKL1=" + RZsuma1.ToString() + ",U_CALLAZA_RZAKL2=" + RZsuma2.ToString() +
                                        ",U_CALLAZA_RZAKL3=" + RZsuma3.ToString() + ",U_CALLAZA_RZAKL4=" + RZsuma4.ToString() +
                                        ",U_CALLAZA_RZAKL5=" + RZsuma5.ToString() + ",U_CALLAZA_RVAT=" + RZdan.ToString() +
                                        ",U_CALLAZA_RVAT2=" + RZdan2.ToString() + ",U_CALLAZA_RVAT3=" + RZdan3.ToString() +
                                        ",U_CALLAZA_RVAT4=" + RZdan4.ToString() + ",U_CALLAZA_RVAT5=" + RZdan5.ToString() +
                                        ",U_CALLAZA_HVFM=" + HVFM.ToString() +
                                        ",U_CALLAZA_PRGN=" + fiskalizacia.ToString() +
                                        ",U_CALLAZA_UID=N'" + FM_UID + "'" +
                                        " WHERE U_CALLAZA_OPRG=" + sOPRG);
                                    #endregion -- uloz do FT --

                                    CALLAZA_p_Bussiness.CALLAZA_m_PripomienkaDU(false, "", "");
                                }
                                else
                                {
                                    // When the fiscal module reports an error, the user confirms
                                    // whether the receipt still came out. On the electronic
                                    // register this is a yes/no box; otherwise
                                    // CALLAZA_m_DisplayLastRecordFM must return 1.
                                    bool TestOK = false;
                                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                    {
                                        TestOK = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Bol doklad vytlačený správne?",
                                            2, "&Áno", "&Nie", "") == 1);
                                    }
                                    else
                                    {
                                        TestOK = (CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this, sP1, sTmpStr1) == 1);
                                    }

                                    if (TestOK)
                                    {
                                        // The shared parameter table is cleared first because
                                        // Hashtable.Add throws on a key that already exists. The
                                        // original's totals are sent negated, so SUMC 20.00 goes
                                        // out as -20.00.
                                        callaza_i_htParamGET.Clear();
                                        callaza_i_htParamGET.Add("KEY", "SPF");
                                        callaza_i_htParamGET.Add("FORM", CALLAZA_p_SboForm.UniqueID);
                                        callaza_i_htParamGET.Add("CALLAZA_EP501", fiskalizacia);
                                        callaza_i_htParamGET.Add("CALLAZA_EP502", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_SUMC"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("CALLAZA_EP503Z", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL0"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("CALLAZA_EP504Z", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL1"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("CALLAZA_EP505Z", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL2"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("CALLAZA_EP506Z", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL3"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("CALLAZA_EP507Z", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL4"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("CALLAZA_EP508Z", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL5"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("CALLAZA_EP504D", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT1"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("CALLAZA_EP505D", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT2"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("CALLAZA_EP506D", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT3"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("CALLAZA_EP507D", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT4"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("CALLAZA_EP508D", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT5"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("CALLAZA_EP508", (decimal)0);
                                        callaza_i_htParamGET.Add("CALLAZA_EP509", FM_UID);

                                        callaza_i_htParamGET.Add("U_CALLAZA_SUMC", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_SUMC"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL0", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL0"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL1", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL1"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL2", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL2"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL3", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL3"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL4", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL4"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL5", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL5"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("U_CALLAZA_VAT1", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT1"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("U_CALLAZA_VAT2", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT2"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("U_CALLAZA_VAT3", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT3"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("U_CALLAZA_VAT4", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT4"].ToString()) * -1);
                                        callaza_i_htParamGET.Add("U_CALLAZA_VAT5", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT5"].ToString()) * -1);

                                        callaza_i_htParamGET.Add("U_CALLAZA_OPRG", sOPRG);
                                        callaza_i_htParamGET.Add("U_CALLAZA_SDEN", dFM_SumDen.ToString());
                                        callaza_i_htParamGET.Add("U_CALLAZA_SKAS", dFM_SumKasa.ToString());

                                        // The three GET flags are reset just before CALLAZA_FDGET
                                        // is created, so that form starts from an activated,
                                        // unselected, not-cancelled state.
                                        callaza_i_bActivatedGET = true;
                                        callaza_i_bSelectedGET = false;
                                        callaza_i_bCanceledGET = false;
                                        CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                                    }
                                }
                            }
                            catch (Exception Err1)
                            {
                                // Printing failures happen after the commit, so the rollback
                                // applies only if a transaction is still open.
                                if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                                {
                                    CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                                }

                                string msgErr;
                                // The prefix is added only when the message does not already
                                // contain it, so a message that already has it is not prefixed
                                // twice.
                                if (Err1.Message.IndexOf("Vyskytla sa chyba") == -1)
                                {
                                    msgErr = "Vyskytla sa chyba: " + Err1.Message;
                                }
                                else
                                {
                                    msgErr = Err1.Message;
                                }

                                bool TestOK = false;
                                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                {
                                    TestOK = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Bol doklad vytlačený správne?",
                                    2, "&Áno", "&Nie", "") == 1);
                                }
                                else
                                {
                                    // The printer-protocol check uses the key "SBEX" and the error
                                    // text, instead of "SB" and the fiscal error code.
                                    TestOK = (CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this, "SBEX", msgErr) == 1);
                                }

                                if (TestOK)
                                {
                                    // Same hand-off to CALLAZA_FDGET as after a reported fiscal
                                    // error. fiscalizacia, FM_UID, SDEN and SKAS keep the values
                                    // reached before the exception, which are 0 or empty if the
                                    // fiscal call never returned.
                                    callaza_i_htParamGET.Clear();
                                    callaza_i_htParamGET.Add("KEY", "SPF");
                                    callaza_i_htParamGET.Add("FORM", CALLAZA_p_SboForm.UniqueID);
                                    callaza_i_htParamGET.Add("CALLAZA_EP501", fiskalizacia);
                                    callaza_i_htParamGET.Add("CALLAZA_EP502", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_SUMC"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("CALLAZA_EP503Z", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL0"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("CALLAZA_EP504Z", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL1"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("CALLAZA_EP505Z", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL2"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("CALLAZA_EP506Z", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL3"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("CALLAZA_EP507Z", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL4"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("CALLAZA_EP508Z", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL5"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("CALLAZA_EP504D", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT1"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("CALLAZA_EP505D", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT2"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("CALLAZA_EP506D", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT3"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("CALLAZA_EP507D", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT4"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("CALLAZA_EP508D", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT5"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("CALLAZA_EP508", (decimal)0);
                                    callaza_i_htParamGET.Add("CALLAZA_EP509", FM_UID);

                                    callaza_i_htParamGET.Add("U_CALLAZA_SUMC", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_SUMC"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("U_CALLAZA_ZAKL0", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL0"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("U_CALLAZA_ZAKL1", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL1"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("U_CALLAZA_ZAKL2", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL2"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("U_CALLAZA_ZAKL3", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL3"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("U_CALLAZA_ZAKL4", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL4"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("U_CALLAZA_ZAKL5", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_ZAKL5"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("U_CALLAZA_VAT1", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT1"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("U_CALLAZA_VAT2", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT2"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("U_CALLAZA_VAT3", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT3"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("U_CALLAZA_VAT4", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT4"].ToString()) * -1);
                                    callaza_i_htParamGET.Add("U_CALLAZA_VAT5", CALLAZA_m_ParseDecimal(drCashInv0["U_CALLAZA_VAT5"].ToString()) * -1);

                                    callaza_i_htParamGET.Add("U_CALLAZA_OPRG", sOPRG);
                                    callaza_i_htParamGET.Add("U_CALLAZA_SDEN", dFM_SumDen.ToString());
                                    callaza_i_htParamGET.Add("U_CALLAZA_SKAS", dFM_SumKasa.ToString());

                                    callaza_i_bActivatedGET = true;
                                    callaza_i_bSelectedGET = false;
                                    callaza_i_bCanceledGET = false;
                                    CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Err)
            {
                // Exceptions from the validation and confirmation steps reach the caller, and the
                // finally block still runs.
                throw Err;
            }
            finally
            {
                // Releases dt and dtR1 on every exit, including exceptions. Either may still be
                // null when the method stopped early.
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dt);
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtR1);
            }
        }
    }
}

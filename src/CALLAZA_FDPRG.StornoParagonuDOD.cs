/*
 * Reverses a sales record in [@CALLAZA_POPRG] that was booked against a delivery, then hands the
 * reversal to CALLAZA_m_FM_SB for printing. The original keys come from the form, and the original
 * row is checked to see whether it may be reversed; when the delivery is closed, the method can
 * instead leave a request for a returned delivery in CALLAZA_GlobalVars. After the user confirms,
 * a new header is allocated, and one SAP Business One company transaction reverses any payment,
 * creates the return through CALLAZA_m_StornoObject, marks the old row, fills the new row with
 * negated copies and builds the item table to print. After the commit the document is printed and
 * the printed totals are written back to the new row; when the outcome is unclear, the user
 * confirms and CALLAZA_FDGET opens with the negated original sums. CALLAZA_m_IsIntegerText checks
 * the keys that are placed into SQL text.
 */
using System;
using SAPbobsCOM;
using SAPbouiCOM;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using CALLAZA.Base;
using CALLAZA.FiskalnyModul;

namespace CALLAZA.REGPOKLADNA
{
    public partial class CALLAZA_FDPRG : CALLAZA.Base.Form.CALLAZA_Form
    {
        /// <summary>
        /// Returns nothing. Each outcome is either shown to the user or left in the database, in
        /// shared fields, or in form parameters. Validation and loading errors reach the caller
        /// through the outer catch. Errors inside the transaction are rolled back and shown. Errors
        /// while printing lead to the manual confirmation path. The shared state it changes
        /// includes callaza_i_sLCisPokl, CALLAZA_dBackCash and CALLAZA_dBackCard,
        /// callaza_i_sErrMsg, sCommand_5, the three CALLAZA_GlobalVars request fields and
        /// callaza_i_htParamGET.
        /// </summary>
        private void CALLAZA_m_StornoParagonuDOD()
        {
            string sOldOPRG;
            string sOldRCTN;
            string sOldINVN;
            string sOldSEPKL;
            string sOldOPKL;
            // callaza_i_sLCisPokl is a field of the class. It is cleared here and then set from
            // form item CALLAZA_ELPKL. Later, CALLAZA_m_DalsieCisloBlockuzFM takes this form
            // value, not CALLAZA_p_LCisPokl, when it asks for the next number of the new row.
            string sOldODPK; callaza_i_sLCisPokl = ""; // LPKL
            string sOldPLACS;
            int iCALLAZA_New_PRGN;
            string sOldCANC;
            string sOldUPOS;
            string sOldUPR;
            string sOldMOD;
            string sOldJCD;
            string sOldRAPE;
            string sOldRASU;
            // dOldREKA, dOldCOMP, iFM_PRGN and sOrigPCUID get starting values because the
            // confirmation block in the printing catch reads them, even when the exception came
            // before they were read back from htLabelVal. C# definite-assignment rules require
            // this. In that case CALLAZA_FDGET receives zeros and an empty UID.
            decimal dOldREKA = decimal.Zero;
            decimal dOldSUMC;
            decimal dOldZAKL0;
            decimal dOldZAKL1;
            decimal dOldZAKL2;
            decimal dOldZAKL3;
            decimal dOldZAKL4;
            decimal dOldVAT1;
            decimal dOldVAT2;
            decimal dOldVAT5;
            decimal dOldRASU;
            decimal dOldRAPE;
            decimal dOldDVS;
            decimal dOldZAKL5;
            decimal dOldVAT3;
            decimal dOldVAT4;
            decimal dOldCOMP = decimal.Zero;
            decimal dRZAKL0;
            decimal dRZAKL1;
            decimal dRZAKL2;
            decimal dRZAKL3;
            decimal dRZAKL4;
            decimal dRZAKL5;
            decimal dRVAT;
            decimal dRVAT2;
            decimal dRVAT3;
            decimal dRVAT4;
            decimal dRVAT5;
            decimal dHVFM;
            int iFM_PRGN = 0;

            // These start empty because they are read after the try/catch that assigns them, and
            // the compiler cannot prove that an assignment happened there. sNewOPRG comes from
            // CALLAZA_m_AllocateRecords, sNewPLACS and sNewCARD come from the negated refunds, and
            // sNewINVN comes from the return lookup.
            string sNewOPRG = "";
            string sNewPLACS = "";
            string sNewCARD = "";
            string sNewINVN = "";
            string sNewOZNA;

            string sNewORCT;
            string sNewPRIC;
            
            string sErr;
            string sErrCommMessage;
            string sErrRequest;

            // Both tables start as null because the finally block hands them to
            // CALLAZA_m_ReleaseDataTable on every exit, including an exception thrown before any
            // query assigned them.
            System.Data.DataTable dtDataSaleItem = null;
            System.Data.DataTable dtResult = null;

            string sTransNumFM;
            string sErrFM;
            string sOrigPCUID = "";
            
            // Only the branch checks below set this flag. While it stays false, the method ends
            // after showing a message or after recording a returned-delivery request, and it
            // writes nothing to the tables.
            bool bStornoContinue = false;
            // The three shared request fields are cleared on each call, so a request recorded by
            // an earlier run cannot outlive a run that ends differently. Only the two
            // closed-delivery branches below set them again, and only when the user answers 1.
            CALLAZA_GlobalVars.callaza_FDPRG_bCreateORDN = false;
            CALLAZA_GlobalVars.callaza_FDPRG_sDocEntryODLN = "";
            CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG = "";
            try
            {
                // This is called before anything is parsed or formatted. Decimals below are parsed
                // from text, and several of them are turned back into text that goes unquoted into
                // SQL commands.
                CALLAZA_p_AddOn.CALLAZA_m_SetCultureInfoUS();

                // The keys of the original record come from form items, not from the database.
                // They are the header key (CALLAZA_EOPRG), the payment (CALLAZA_ERCTN), the
                // delivery number (CALLAZA_EINVN), its series (CALLAZA_ESER), and the
                // CALLAZA_EOPKL and CALLAZA_ELPKL values.
                sOldOPRG = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EOPRG").ToString();
                sOldRCTN = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ERCTN").ToString();
                sOldINVN = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EINVN").ToString();
                sOldSEPKL = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ESER").ToString();
                sOldOPKL = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EOPKL").ToString();
                callaza_i_sLCisPokl = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_ELPKL").ToString();
                // sOldPRGN appears only in user messages, so it is read but not checked.
                string sOldPRGN = CALLAZA_p_Bussiness.CALLAZA_m_GetItemValue(this.CALLAZA_p_SboForm, "CALLAZA_EPRGN").ToString();
                // sOldOPRG, sOldOPKL and sOldINVN are later pasted unquoted into SQL text, so each
                // must parse as a whole number. sOldRCTN may be empty, which means no payment, but
                // otherwise it must parse too. For example, "120" passes, while "" or "12a" throws
                // the not-found exception, and the outer catch passes it on to the caller.
                if (!CALLAZA_m_IsIntegerText(sOldOPRG) || !CALLAZA_m_IsIntegerText(sOldOPKL) || !CALLAZA_m_IsIntegerText(sOldINVN) ||
                    (sOldRCTN != "" && !CALLAZA_m_IsIntegerText(sOldRCTN)))
                    throw new System.Exception("Nenašiel sa pôvodný doklad!");

                // callaza_i_sSelectPovPOPRG is a SQL template. Its callaza_parameter1 placeholder
                // is replaced by the original header key, so the query loads that one header row.
                string callaza_lokalna_sql = callaza_i_sSelectPovPOPRG.Replace("callaza_parameter1", sOldOPRG);
                System.Data.DataTable dtDataTable = null;
                // When CALLAZA_p_SqlConnection is set, the read goes through
                // CALLAZA_m_SQL_GetTableFromDB; otherwise it goes through CALLAZA_m_GetDataTable.
                // The same choice is made for the account read and the line-count read below.
                if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                    dtDataTable = CALLAZA_p_Bussiness.CALLAZA_m_SQL_GetTableFromDB(callaza_lokalna_sql);
                else
                    dtDataTable = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lokalna_sql);
                // A null table or a table with no rows means there is no original header row for
                // the key. The exception leaves through the outer catch to the caller, and nothing
                // has been written yet.
                if (dtDataTable == null || dtDataTable.Rows.Count == 0)
                    throw new System.Exception("Nenašiel sa pôvodný doklad!");
                // Only the first row is used. callaza_dr_r is read until the end of the method
                // (rounding fields, payment amounts, sums and VAT values for CALLAZA_FDGET), even
                // though its table is passed to CALLAZA_m_ReleaseDataTable on the next line.
                DataRow callaza_dr_r = dtDataTable.Rows[0];
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtDataTable);

                CALLAZA_m_ParseInt(callaza_dr_r["U_CALLAZA_UPGR"].ToString());
                // U_CALLAZA_CANC is tested below. This method writes 'Y' to an original it
                // reverses and 'S' to the row it creates, so either value blocks another reversal.
                // U_CALLAZA_OINV gives the delivery DocEntry, which is used in the ODLN status
                // subquery and in the return lookup.
                sOldCANC = callaza_dr_r["U_CALLAZA_CANC"].ToString();
                sOldODPK = callaza_dr_r["U_CALLAZA_OINV"].ToString();
                sOldPLACS = callaza_dr_r["U_CALLAZA_CNTR"].ToString();
                // U_CALLAZA_MOD is the start of the initialisation string for printing.
                // U_CALLAZA_JCD picks the callaza_parameter2 value in the three item queries: "Y"
                // gives 1 and anything else gives 0.
                sOldMOD = callaza_dr_r["U_CALLAZA_MOD"].ToString();
                sOldJCD = callaza_dr_r["U_CALLAZA_JCD"].ToString();

                // One query reads the two account fields of the original row in [@CALLAZA_POPKL].
                // A subquery in the same query reads the DocStatus of the ODLN document whose
                // DocEntry is sOldODPK.
                callaza_lokalna_sql = "SELECT U_CALLAZA_UCT,U_CALLAZA_UKA,(SELECT DocStatus FROM ODLN WHERE DocEntry=" + sOldODPK + ") DocStatus FROM [@CALLAZA_POPKL] WHERE U_CALLAZA_OPKL=" + sOldOPKL;
                if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                    dtResult = CALLAZA_p_Bussiness.CALLAZA_m_SQL_GetTableFromDB(callaza_lokalna_sql);
                else
                    dtResult = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lokalna_sql);
                // If [@CALLAZA_POPKL] has no row for sOldOPKL, Rows[0] throws, and the error
                // reaches the caller through the outer catch.
                DataRow drResult = dtResult.Rows[0];
                sOldUPOS = drResult["U_CALLAZA_UCT"].ToString();
                sOldUPR = drResult["U_CALLAZA_UKA"].ToString();
                string sOldDocStatus = drResult["DocStatus"].ToString();
                // The checks run in order, and only the first match shows its message: already
                // reversed, missing account fields, zero U_CALLAZA_SUMC, and then the
                // delivery-state checks. Any of the first three ends the method with no changes.
                if (sOldCANC == "Y" || sOldCANC == "S")
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Pokladničný doklad č. " + sOldPRGN + " už bol raz stornovaný.\n! Nie je možné ho znova stornovať!", 1);
                else if (sOldUPOS == "" || (CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_CARD"].ToString()) != decimal.Zero && sOldUPR == ""))
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "V databáze nie je záznam o účtoch pôvodnej pokladne č. " + sOldOPKL + "!", 1);
                else if (CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_SUMC"].ToString()) == decimal.Zero)
                {
                    callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuDOD_07");
                    CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, callaza_i_sErrMsg, 1);
                }
                // kontrola, ci mozem stornovat
                else if (CALLAZA_sSysDb1 == "ODLN" && sOldDocStatus == "C")
                {
                    if (!CALLAZA_m_OpenODLN(sOldODPK))
                    {
                        // An answer of 1 records the request in CALLAZA_GlobalVars: the flag, the
                        // delivery DocEntry and the original header key. No document is created
                        // here, and with bStornoContinue still false the method then ends.
                        if (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                            "! Pôvodný doklad dodávka bol uzavretý!\nNie je možné spraviť" + 
                            " celkové storno pokl.dokladu,\nchcete vytvoriť Vrátenú dodávku?", 2, "&Áno", "&Nie") == 1)
                        {
                            CALLAZA_GlobalVars.callaza_FDPRG_bCreateORDN = true;
                            CALLAZA_GlobalVars.callaza_FDPRG_sDocEntryODLN = sOldODPK;
                            CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG = sOldOPRG;
                        }
                    }
                    else
                    {
                        bStornoContinue = true;
                    }
                }
                else if (CALLAZA_sSysDb1 == "ODLN" && !CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_AllLinesOpened(CALLAZA_sSysDb1, sOldINVN, sOldSEPKL))
                {
                    if (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                          "! Riadok pôvodného dokladu dodávka bol uzavretý!\nNie je možné spraviť" +
                                          " celkové storno pokl.dokladu,\nchcete vytvoriť Vrátenú dodávku?", 2, "&Áno", "&Nie") == 1)
                    {
                        CALLAZA_GlobalVars.callaza_FDPRG_bCreateORDN = true;
                        CALLAZA_GlobalVars.callaza_FDPRG_sDocEntryODLN = sOldODPK;
                        CALLAZA_GlobalVars.callaza_FDPRG_sIDPRG = sOldOPRG;
                    }
                }
                else
                {
                    // Any object other than "ODLN", or an ODLN delivery whose header and lines are
                    // open, goes straight on to the reversal.
                    bStornoContinue = true;
                }

                // Everything below runs only after one of the checks above allowed it. The user
                // can still stop at the next confirmation.
                if (bStornoContinue)
                {
                    try
                    {
                        // An empty U_CALLAZA_RAPE or U_CALLAZA_RASU is replaced by "0" before
                        // parsing. dOldRAPE later decides whether the R3 rows join the item table.
                        // dOldDVS is passed to CALLAZA_m_StornoObject and also decides whether the
                        // R2 rows are added.
                        sOldRAPE = callaza_dr_r["U_CALLAZA_RAPE"].ToString();
                        sOldRAPE = sOldRAPE == "" ? "0" : sOldRAPE;
                        sOldRASU = callaza_dr_r["U_CALLAZA_RASU"].ToString();
                        sOldRASU = sOldRASU == "" ? "0" : sOldRASU;
                        dOldRAPE = CALLAZA_m_ParseDecimal(sOldRAPE);
                        dOldRASU = CALLAZA_m_ParseDecimal(sOldRASU);
                        dOldDVS = CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_DVS"].ToString());
                    }
                    catch (System.Exception err)
                    {
                        throw err;
                    }

                    // The refund starts as the original U_CALLAZA_SUMC in cash, with nothing on
                    // card. Both are shared fields that CALLAZA_m_StornoPlatby can change before
                    // they are negated and rounded after the payment reversal.
                    CALLAZA_dBackCash = CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_SUMC"].ToString());
                    CALLAZA_dBackCard = decimal.Zero;
                    // sObjectODPK fixes the object code for the rest of the method. It picks the
                    // return table, U_CALLAZA_SDBA, the source of U_CALLAZA_RCTN, and the document
                    // table read for printing.
                    string sObjectODPK = CALLAZA_sSysDb1;
                    // The user confirms the payment, delivery and record numbers. Any answer other
                    // than 1 ends the method with no changes.
                    if (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                "Bude stornovaná platba č. " + sOldRCTN + ",\nk dodávke č. " + sOldINVN +
                                ",\nstornovaný pokladničný doklad č. " + sOldPRGN, 2, "&Áno", "&Nie") == 1)
                    {
                        // The initialisation string for CALLAZA_m_FM_SB starts as the original
                        // U_CALLAZA_MOD. Extra ";KEY=VALUE" parts are collected in sInitString_2,
                        // and only when CALLAZA_p_IsVerFMeKasa is set.
                        string sInitString = sOldMOD;
                        string sInitString_2 = "";
                        if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                        {
                            // In test mode (CALLAZA_p_Test), only ";ND=TRUE" is appended, and the
                            // EXCEPTION and PARAGON parts are left out.
                            if (CALLAZA_p_AddOn.CALLAZA_p_Test)
                            {
                                sInitString_2 = sInitString_2 + ";ND=TRUE";
                            }
                            else
                            {
                                // ";EXCEPTION=TRUE" is added only when CALLAZA_p_Vynimka is set;
                                // otherwise this part is an empty string.
                                string callaza_lokalna_vynimka = CALLAZA_p_AddOn.CALLAZA_p_Vynimka ? ";EXCEPTION=TRUE" : "";
                                string callaza_lokalna_log = "";
                                // The PARAGON pair is added only when the field _sPAR is "Y".
                                // _sPAR and _dtDPAR are also copied to U_CALLAZA_PAR and
                                // U_CALLAZA_DPAR of the new row further down.
                                if (_sPAR == "Y")
                                {
                                    DateTime local_time = _dtDPAR;
                                    // The offset is the difference between _dtDPAR and its UTC
                                    // value, and only its whole-hour part is used. The text is the
                                    // local time in the pattern yyyy.MM.ddTHH:mm:ss, then '+',
                                    // then the hours padded to two digits and ":00". A one-hour
                                    // difference appends "+01:00".
                                    DateTime utc_time = local_time.ToUniversalTime();
                                    TimeSpan utc_offset = local_time - utc_time;
                                    int time_zone_offset = utc_offset.Hours;
                                    string time_with_sign = local_time.ToString("yyyy.MM.ddTHH:mm:ss") + "+" + time_zone_offset.ToString().PadLeft(2, '0') + ":00";

                                    callaza_lokalna_log += ";PARAGON=TRUE";
                                    callaza_lokalna_log += ";ISSUEDATE=" + time_with_sign;
                                }

                                // For example, U_CALLAZA_MOD "M" with CALLAZA_p_Vynimka set and
                                // _sPAR "Y" gives "M;EXCEPTION=TRUE;PARAGON=TRUE;ISSUEDATE=..."
                                // once the next line appends it.
                                sInitString_2 = sInitString_2 + callaza_lokalna_vynimka + callaza_lokalna_log;
                            }
                        // This line sits inside the CALLAZA_p_IsVerFMeKasa block. Without that
                        // flag, sInitString stays the bare U_CALLAZA_MOD value.
                        sInitString += sInitString_2;
                        }

                        // CALLAZA_p_SpecReg is read once here and later replaces the
                        // callaza_parameter(SpecReg) placeholder in the R1 item query.
                        string callaza_lokalna_specreg = CALLAZA_p_AddOn.CALLAZA_p_SpecReg;

                        // dtDataSaleItem, arrExtLineArray, strMethodName, sFMParVstup1 and
                        // htStorno are all passed to CALLAZA_m_FM_SB. htStorno is filled by
                        // reference in CALLAZA_m_StornoObject. arrExtLineArray and sFMParVstup1
                        // are not filled in this method.
                        dtDataSaleItem = null;
                        ArrayList arrExtLineArray = new ArrayList();
                        string strMethodName = "";
                        string sFMParVstup1 = "";
                        Hashtable htStorno = new Hashtable();

                        // These are out values of CALLAZA_m_StornoPlatby and stay empty when there
                        // is no payment. sStrKasa and sStrParagon go to U_CALLAZA_IDSD and
                        // U_CALLAZA_IDPKH, as NULL when empty; sStrKasa also affects
                        // U_CALLAZA_OKPL. sStrDisplay feeds an extra printed line.
                        string sStrKasa = "";
                        string sStrParagon = "";
                        string sStrDisplay = "";

                        // stornoProcessResult carries the result of the transaction part into the
                        // printing part. It is set to false in the catch, and printing runs only
                        // when it is true afterwards.
                        bool stornoProcessResult = false;
                        try
                        {
                            int iButtonPressed = 0;
                            // The question is asked only when CALLAZA_dCard is positive. Otherwise
                            // iButtonPressed stays 0, and CALLAZA_m_StornoPlatby receives 0
                            // instead of an answer.
                            if (CALLAZA_dCard > decimal.Zero)
                                iButtonPressed = CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Čiastku zaplatenú kartou vrátiť\nv hotovosti z pokladne ?", 2, "&Áno", "&Nie");
                            string sCommand = "", sCommand_2 = "", sCommand_3 = "", sCommand_4 = "", sCommand_6 = "";
                            bool bAllocateCurrent = false;
                            // callaza_znak labels the allocation and the error text. For object
                            // ODLN, series 5 and delivery 120 it reads "(ODLN)5/120"; after
                            // allocating new key 4711 it becomes "(ODLN)5/120[4711]" and replaces
                            // %par1% in the text loaded by key _11.
                            string callaza_znak = "(" + sObjectODPK + ")" + sOldSEPKL + "/" + sOldINVN;
                            string callaza_lokalna_err = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuDOD_11");
                            int callaza_parameter_count1 = 0;
                            int callaza_parameter_count2 = 0;
                            int callaza_parameter_count3 = 0;
                            int callaza_parameter_count4 = 0;

                            // One round trip counts the line rows of the original in the four line
                            // tables. The counts go to CALLAZA_m_AllocateRecords, which reserves
                            // the new header and its lines in one call.
                            callaza_lokalna_sql = "SELECT (SELECT COUNT(*) FROM [@CALLAZA_PPRG1] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ") cnt1,(SELECT COUNT(*) FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ") cnt2,(SELECT COUNT(*) FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ") cnt3,(SELECT COUNT(*) FROM [@CALLAZA_PPRG4] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ") cnt4";
                            if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                                dtResult = CALLAZA_p_Bussiness.CALLAZA_m_SQL_GetTableFromDB(callaza_lokalna_sql);
                            else
                                dtResult = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lokalna_sql);
                            drResult = dtResult.Rows[0];
                            // callaza_parameter_count2 is used again later. It bounds the
                            // [@CALLAZA_PPRG2] copy loop and, when positive, forces the R2 rows
                            // into the item table.
                            callaza_parameter_count1 = CALLAZA_m_ParseInt(drResult["cnt1"].ToString());
                            callaza_parameter_count2 = CALLAZA_m_ParseInt(drResult["cnt2"].ToString());
                            callaza_parameter_count3 = CALLAZA_m_ParseInt(drResult["cnt3"].ToString());

                            // CALLAZA_m_AllocateRecords returns the new header key in sNewOPRG. On
                            // failure its message is thrown. No transaction is open yet, so the
                            // catch below only shows the message.
                            if (CALLAZA_p_Bussiness.CALLAZA_m_AllocateRecords(callaza_parameter_count1, callaza_parameter_count2, callaza_parameter_count3, callaza_parameter_count4, callaza_znak, out sNewOPRG, out callaza_i_sErrMsg))
                            {
                                // sCommand_6 and sCommand_3 limit later UPDATEs to rows of the
                                // current CALLAZA_p_FCisPokl and CALLAZA_p_LCisPokl, and
                                // sCommand_3 also to the new header key. sCommand and sCommand_2
                                // are check queries built from templates by replacing
                                // callaza_parameter2 to 4, for CALLAZA_m_AllocatedRecordOK.
                                sCommand_6 = " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;
                                sCommand_3 = " AND U_CALLAZA_OPRG=" + sNewOPRG + " AND U_CALLAZA_OPKL=" + CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + " AND U_CALLAZA_LPKL=" + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl;
                                sCommand = callaza_i_sSelectVerifyPOPRG.Replace("callaza_parameter2", sNewOPRG);
                                sCommand = sCommand.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                                sCommand = sCommand.Replace("callaza_parameter4", CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
                                sCommand_2 = callaza_i_sSelectVerifyPPRGx.Replace("callaza_parameter2", sNewOPRG);
                                sCommand_2 = sCommand_2.Replace("callaza_parameter3", CALLAZA_p_AddOn.CALLAZA_p_FCisPokl);
                                sCommand_2 = sCommand_2.Replace("callaza_parameter4", CALLAZA_p_AddOn.CALLAZA_p_LCisPokl);
                                callaza_znak = callaza_znak + "[" + sNewOPRG + "]";
                                callaza_lokalna_err = callaza_lokalna_err.Replace("%par1%", callaza_znak);
                                // Reaching this line means the allocation succeeded, because the
                                // else branch throws. The transaction block below therefore runs
                                // after each successful allocation.
                                bAllocateCurrent = true;
                            }
                            else
                            {
                                throw new System.Exception(callaza_i_sErrMsg);
                            }

                            if (bAllocateCurrent)
                            {
                                // From here to the commit, everything runs in one company
                                // transaction: payment reversal, return, header writes and line
                                // copies. An exception reaches the catch, which rolls back. A
                                // false result from the payment or object reversal rolls back
                                // through the else branch at the end of this block.
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.StartTransaction();
                                // An empty payment key becomes "0" so that it can be written
                                // unquoted into U_CALLAZA_RCTN and compared when U_CALLAZA_OKPL is
                                // chosen. "0" means there is no payment to reverse, which counts
                                // as success.
                                sOldRCTN = sOldRCTN == "" ? "0" : sOldRCTN;
                                if (sOldRCTN != "0")
                                    stornoProcessResult = CALLAZA_m_StornoPlatby(sOldRCTN, sOldOPKL, sOldUPOS, sOldUPR, iButtonPressed, out sStrDisplay, out sStrKasa, out sStrParagon, false, "");
                                else
                                    stornoProcessResult = true;
                                if (stornoProcessResult)
                                {
                                    // Refunds are stored as negative values, rounded first to the
                                    // precision set for the fiscal printer. For example, 12.345
                                    // rounded to two places gives 12.35, which is stored as
                                    // -12.35. The card refund starts at zero here, so it stays 0
                                    // unless CALLAZA_m_StornoPlatby changes CALLAZA_dBackCard.
                                    CALLAZA_dBackCash = decimal.MinusOne * CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(CALLAZA_dBackCash, callaza_i_iFMRoundingSum);
                                    CALLAZA_dBackCard = decimal.MinusOne * CALLAZA_p_Bussiness.CALLAZA_m_ZaokruhliMatematicky(CALLAZA_dBackCard, callaza_i_iRoundingCard);
                                    // These strings, for example "-12.35" and "0", are written
                                    // unquoted into U_CALLAZA_CASH and U_CALLAZA_CARD and form the
                                    // first two payment sums for CALLAZA_m_FM_SB. decimal.ToString
                                    // follows the current culture.
                                    sNewPLACS = CALLAZA_dBackCash.ToString();
                                    sNewCARD = CALLAZA_dBackCard.ToString();

                                    // CALLAZA_m_StornoObject takes the delivery number and series,
                                    // dOldDVS and a zero amount, and fills htStorno by reference.
                                    // A false result skips everything below and rolls the
                                    // transaction back.
                                    stornoProcessResult = CALLAZA_m_StornoObject(sOldINVN,
                                                                        sOldSEPKL,
                                                                        dOldDVS,
                                                                        decimal.Zero,
                                                                        ref htStorno);
                                }
                                // When either reversal step returned false, the else branch after
                                // this block rolls back and stornoProcessResult stays false, so
                                // nothing is printed. This method shows no message for that case.
                                if (stornoProcessResult)
                                {
                                    // The next number is requested with callaza_i_sLCisPokl, the
                                    // CALLAZA_ELPKL form value. It goes into U_CALLAZA_PRGN, and
                                    // on the successful printing path that value is later replaced
                                    // by the number that printing returned.
                                    iCALLAZA_New_PRGN = CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_DalsieCisloBlockuzFM(callaza_i_sLCisPokl);
                                    callaza_lokalna_sql = "";
                                    // Finds the newest return whose line is based on the original
                                    // delivery. BaseType 15 is the SAP Business One delivery
                                    // object. The newest one is taken because
                                    // CALLAZA_m_StornoObject has only just created the return
                                    // inside this transaction. Its DocEntry and Series become the
                                    // new receipt's document and series.
                                    callaza_lokalna_sql = "DECLARE @DocEntry INT,@Series INT;SELECT TOP 1 @DocEntry=DocEntry FROM RDN1 WHERE BaseRef=" + sOldINVN + " AND BaseEntry=" + sOldODPK + " AND BaseType=15 ORDER BY DocEntry DESC;SELECT @Series=Series FROM ORDN WHERE DocEntry=@DocEntry;SELECT @DocEntry DocEntry, @Series Series";
                                    // The final SELECT of the batch returns its two variables, so
                                    // the result has one row even when no return line matched, and
                                    // Rows[0] exists.
                                    System.Data.DataTable dtDataTableRes_1 = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lokalna_sql);
                                    DataRow drDataRowRes_1;
                                    drDataRowRes_1 = dtDataTableRes_1.Rows[0];
                                    sNewINVN = drDataRowRes_1["DocEntry"].ToString();
                                    // sNewINVN becomes U_CALLAZA_OINV and is the key of the DocNum
                                    // subquery and of the document read for printing. sNewOZNA
                                    // becomes U_CALLAZA_SER of the new row.
                                    sNewOZNA = drDataRowRes_1["Series"].ToString();

                                    SAPbobsCOM.Documents oCallaza_Ret = null;
                                    bool bCallaza_IsOrdn = false;
                                    try 
                                    {
                                        // The return document is loaded by that key. Any exception
                                        // while creating the object or loading it is swallowed and
                                        // leaves bCallaza_IsOrdn false, so the note is skipped and
                                        // the reversal goes on.
                                        oCallaza_Ret = (SAPbobsCOM.Documents)CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oReturns);
                                        bCallaza_IsOrdn = oCallaza_Ret.GetByKey(CALLAZA_m_ParseInt(sNewINVN));
                                    } 
                                    catch { }
                                    if (bCallaza_IsOrdn)
                                    {
                                        // The note is joined to the existing Comments and passed
                                        // with 254 to CALLAZA_m_Right, then Update is called on
                                        // the loaded return inside the open transaction.
                                        oCallaza_Ret.Comments = CALLAZA_p_Bussiness.CALLAZA_m_Right(oCallaza_Ret.Comments + "\r\nVrátená platba v hotovosti", 254);
                                        oCallaza_Ret.Update();
                                    }

                                    // The reserved header row is checked at level "0" with the
                                    // sCommand query before anything is written to it. A failure
                                    // throws and rolls back everything done so far, including the
                                    // new return.
                                    if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_znak, "0", sCommand, sNewOPRG, out sErr, out callaza_i_sErrMsg))
                                    {
                                        throw new System.Exception(callaza_i_sErrMsg);
                                    }

                                    // Marks the original row as reversed: CANC 'Y', the cancel
                                    // date, time and seconds from the three helper calls, and
                                    // U_CALLAZA_OPRS set to the new key. The new row gets CANC 'S'
                                    // and the original key in its own OPRS, so each row points at
                                    // the other.
                                    sCommand_4 = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_CANC='Y',U_CALLAZA_DTC='" +
                                                                   CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratDnesDatumInt()
                                                                + "',U_CALLAZA_TIC='" +
                                                                   CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratAktualnyCasInt()
                                                                + "',U_CALLAZA_SCC='" +
                                                                   CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratSekundy()
                                                                + "',U_CALLAZA_OPRS='" + sNewOPRG +
                                                         "' WHERE U_CALLAZA_OPRG=" + sOldOPRG;
                                    CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sCommand_4);
                                    // One timestamp serves the new row's date, time and seconds
                                    // fields, split by m_DateTimeSap into the strings the UPDATE
                                    // needs. U_CALLAZA_TIME is built from two of them joined
                                    // together.
                                    DateTime dDatePAR = DateTime.Now;
                                    string sDateSAP;
                                    string sTimeSAP;
                                    string sTimeSAP_2;
                                    string sSeconds;
                                    CALLAZA_p_Bussiness.m_DateTimeSap(dDatePAR, out sDateSAP, out sTimeSAP, out sTimeSAP_2, out sSeconds);
                                    string sNewPAR = _sPAR;
                                    DateTime dtNewDPAR = _dtDPAR;
                                    // When _sPAR is "N", U_CALLAZA_DPAR of the new row takes the
                                    // current time; otherwise it keeps _dtDPAR.
                                    if (sNewPAR == "N")
                                        dtNewDPAR = dDatePAR;
                                    
                                    // Fills the reserved new header row through UPDATE ... FROM,
                                    // matched by the new key plus sCommand_6. Amount fields come
                                    // from the original row times -1 through subqueries, so an
                                    // original U_CALLAZA_SUM of 30 becomes -30. RADP, CURR, CNTR,
                                    // DPD, MOD, JCD, EVID, SKRD and CIAST are copied unchanged.
                                    // U_CALLAZA_RCTN is sOldRCTN for ODLN or ORDN and the
                                    // original's value otherwise. U_CALLAZA_OKPL is 0 only when a
                                    // payment was reversed and sStrKasa came back non-empty;
                                    // otherwise it is 2.
                                    sCommand_4 = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_PRGN=" + iCALLAZA_New_PRGN.ToString() +
                                                                        ",U_CALLAZA_OINV=" + sNewINVN +
                                                                        ",U_CALLAZA_INVN=(SELECT DocNum FROM " + 
                                                                                        CALLAZA_m_GetStornoTable(sObjectODPK, false, false) +
                                                                                        " WHERE DocEntry=" + sNewINVN + ")" +
                                                                        ",U_CALLAZA_SER=" + sNewOZNA +
                                                                        ",U_CALLAZA_RCTN=" + ((sObjectODPK == "ODLN" || sObjectODPK == "ORDN") ? sOldRCTN : "(SELECT U_CALLAZA_RCTN FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")") +
                                                                        ",U_CALLAZA_IDSD=" + (sStrKasa == "" ? "NULL" : sStrKasa) +
                                                                        ",U_CALLAZA_IDPKH=" + (sStrParagon == "" ? "NULL" : sStrParagon) +
                                                                        ",U_CALLAZA_CURR=(SELECT U_CALLAZA_CURR FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_SUM=(SELECT U_CALLAZA_SUM*-1 FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_RAPE=(SELECT U_CALLAZA_RAPE*-1 " +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_RASU=(SELECT U_CALLAZA_RASU*-1 " +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_RADP=(SELECT U_CALLAZA_RADP" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_ZAL=(SELECT U_CALLAZA_ZAL*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_DVS=(SELECT U_CALLAZA_DVS*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_RDIF=(SELECT U_CALLAZA_RDIF*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_ZAKL0=(SELECT U_CALLAZA_ZAKL0*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_ZAKL1=(SELECT U_CALLAZA_ZAKL1*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_ZAKL2=(SELECT U_CALLAZA_ZAKL2*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_ZAKL3=(SELECT U_CALLAZA_ZAKL3*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_ZAKL4=(SELECT U_CALLAZA_ZAKL4*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_ZAKL5=(SELECT U_CALLAZA_ZAKL5*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_VAT=(SELECT U_CALLAZA_VAT*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_VAT1=(SELECT U_CALLAZA_VAT1*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_VAT2=(SELECT U_CALLAZA_VAT2*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_VAT3=(SELECT U_CALLAZA_VAT3*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_VAT4=(SELECT U_CALLAZA_VAT4*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_VAT5=(SELECT U_CALLAZA_VAT5*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_SUMV=(SELECT U_CALLAZA_SUMV*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_COMP=(SELECT U_CALLAZA_COMP*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_SUMC=(SELECT U_CALLAZA_SUMC*-1" +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_CASH=" + sNewPLACS +
                                                                        ", U_CALLAZA_CARD=" + sNewCARD +
                                                                        ", U_CALLAZA_PLA4=0,U_CALLAZA_PLA5=0,U_CALLAZA_PLA6=0,U_CALLAZA_CSHK=0,U_CALLAZA_BACK=0,U_CALLAZA_BACKFM=0,U_CALLAZA_BCKK=0" +
                                                                        ", U_CALLAZA_DATE='" + sDateSAP +
                                                                        "', U_CALLAZA_TIME=" + sTimeSAP + sTimeSAP_2 + ",U_CALLAZA_SEC=" + sSeconds +
                                                                        ", U_CALLAZA_PAR='" + sNewPAR +
                                                                        "', U_CALLAZA_DPAR='" + CALLAZA_p_Bussiness.CALLAZA_m_ConvertDateTimeToSqlDateTime(dtNewDPAR) +
                                                                        "',U_CALLAZA_USER=N'" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true, "") +
                                                                        "',U_CALLAZA_COPY=0" +
                                                                        ", U_CALLAZA_CNTR=(SELECT U_CALLAZA_CNTR FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_CANC='S', U_CALLAZA_OPRS=(SELECT U_CALLAZA_OPRG FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ", U_CALLAZA_SDBA='" + ((sObjectODPK == "ODLN") ? "ORDN" : (sObjectODPK == "ODPI") ? "ODPI" : "ORIN") +
                                                                        "', U_CALLAZA_DPD=(SELECT U_CALLAZA_DPD FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ",U_CALLAZA_UPGR=" + CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_p_UPGR +
                                                                        ",U_CALLAZA_MOD=(SELECT U_CALLAZA_MOD FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ",U_CALLAZA_JCD=(SELECT U_CALLAZA_JCD FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ",U_CALLAZA_EVID=(SELECT U_CALLAZA_EVID FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ",U_CALLAZA_SKRD=(SELECT U_CALLAZA_SKRD FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ",U_CALLAZA_CIAST=(SELECT U_CALLAZA_CIAST FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sOldOPRG + ")" +
                                                                        ",U_CALLAZA_VFM=N'" + CALLAZA_p_AddOn.CALLAZA_p_VerFM +
                                                                        "',U_CALLAZA_SBD='N',U_CALLAZA_OKPL=" + ((sOldRCTN != "0" && sStrKasa != "") ? "0" : "2") +
                                                                        " FROM [@CALLAZA_POPRG] WHERE U_CALLAZA_OPRG=" + sNewOPRG + sCommand_6;
                                    // On failure, the text loaded by key _11 (with callaza_znak
                                    // substituted) and the command's error are joined and thrown,
                                    // which rolls the whole transaction back.
                                    if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sCommand_4, out callaza_i_sErrMsg))
                                    {
                                        throw new System.Exception(callaza_lokalna_err + "\r\n" + callaza_i_sErrMsg);
                                    }

                                    // Copies each [@CALLAZA_PPRG1] line of the original to the new
                                    // header with negated quantity, SS and SSV. Text fields have
                                    // single quotes doubled for the N'...' literals, and
                                    // semicolons in U_CALLAZA_DSCR become colons.
                                    callaza_lokalna_sql = "SELECT * FROM [@CALLAZA_PPRG1] WHERE U_CALLAZA_OPRG=" + sOldOPRG;
                                    System.Data.DataTable callaza_PPRG1_Zoznam = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lokalna_sql);
                                    if (callaza_PPRG1_Zoznam.Rows.Count > 0)
                                    {
                                        foreach (DataRow callaza_EPRG1_R in callaza_PPRG1_Zoznam.Rows)
                                        {
                                            // With CALLAZA_p_AllocateM false, the line rows were
                                            // reserved by CALLAZA_m_AllocateRecords.
                                            // CALLAZA_m_AllocatedRecordOK at level "1" returns one
                                            // reserved key in sNewPRIC, and the UPDATE fills that
                                            // row. With it true, a new row is inserted instead.
                                            if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                            {
                                                if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_znak, "1", sCommand_2, sNewOPRG, out sNewPRIC, out callaza_i_sErrMsg))
                                                {
                                                    throw new System.Exception(callaza_i_sErrMsg);
                                                }

                                                // Numbers are inserted as text followed by "*-1", so
                                                // SQL Server does the negation. A quantity "2"
                                                // becomes 2*-1 = -2, and an original "-2" becomes 2.
                                                callaza_lokalna_sql = "UPDATE [@CALLAZA_PPRG1] SET U_CALLAZA_PRRN=" + callaza_EPRG1_R["U_CALLAZA_PRRN"].ToString() +
                                                                                        ",U_CALLAZA_DSCR=N'" + callaza_EPRG1_R["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") +
                                                                                        "',U_CALLAZA_QNTY=" + callaza_EPRG1_R["U_CALLAZA_QNTY"].ToString() +
                                                                                        "*-1,U_CALLAZA_UPR=" + callaza_EPRG1_R["U_CALLAZA_UPR"].ToString() +
                                                                                        ",U_CALLAZA_UPRV=" + callaza_EPRG1_R["U_CALLAZA_UPRV"].ToString() +
                                                                                        ",U_CALLAZA_VATT=" + callaza_EPRG1_R["U_CALLAZA_VATT"].ToString() +
                                                                                        ",U_CALLAZA_SS=" + callaza_EPRG1_R["U_CALLAZA_SS"].ToString() +
                                                                                        "*-1,U_CALLAZA_SSV=" + callaza_EPRG1_R["U_CALLAZA_SSV"].ToString() +
                                                                                        "*-1,U_CALLAZA_KDPH=N'" + callaza_EPRG1_R["U_CALLAZA_KDPH"].ToString().Replace("'", "''") +
                                                                                        "',U_CALLAZA_UCET=N'" + callaza_EPRG1_R["U_CALLAZA_UCET"].ToString().Replace("'", "''") + "'" +
                                                                                 " FROM [@CALLAZA_PPRG1]" +
                                                                                 " WHERE U_CALLAZA_PRG1=" + sNewPRIC + sCommand_3;
                                            }
                                            else
                                            {
                                                // The new key is ISNULL(MAX(U_CALLAZA_PRG1),0)+1.
                                                // Code and Name hold the same number, zero-padded on
                                                // the left to eight characters: with a current
                                                // maximum of 41 they become "00000042" and
                                                // U_CALLAZA_PRG1 becomes 42, and an empty table
                                                // starts at "00000001". The aggregate SELECT returns
                                                // one row even on an empty table. TABLOCKX holds an
                                                // exclusive table lock until the statement's
                                                // transaction ends.
                                                callaza_lokalna_sql = "INSERT INTO [@CALLAZA_PPRG1] " +
                                                                                 " WITH (TABLOCKX) " +
                                                                                 "(Code," +
                                                                                 "Name," +
                                                                                 "U_CALLAZA_PRG1,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET)" +
                                                                                 "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG1),0)+1),8)," +
                                                                                 "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG1),0)+1),8)," +
                                                                                 "ISNULL(MAX(U_CALLAZA_PRG1),0)+1," + sNewOPRG + "," +
                                                                                 CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl +
                                                                                 "," + callaza_EPRG1_R["U_CALLAZA_PRRN"].ToString() +
                                                                                 ",N'" + callaza_EPRG1_R["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "'," + callaza_EPRG1_R["U_CALLAZA_QNTY"].ToString() +
                                                                                 "*-1," + callaza_EPRG1_R["U_CALLAZA_UPR"].ToString() + "," + callaza_EPRG1_R["U_CALLAZA_UPRV"].ToString() +
                                                                                 "," + callaza_EPRG1_R["U_CALLAZA_VATT"].ToString() + "," + callaza_EPRG1_R["U_CALLAZA_SS"].ToString() +
                                                                                 "*-1," + callaza_EPRG1_R["U_CALLAZA_SSV"].ToString() +
                                                                                 "*-1,N'" + callaza_EPRG1_R["U_CALLAZA_KDPH"].ToString().Replace("'", "''") +
                                                                                 "',N'" + callaza_EPRG1_R["U_CALLAZA_UCET"].ToString().Replace("'", "''") + "'" +
                                                                                 " FROM [@CALLAZA_PPRG1]" +
                                                                                 "";
                                            }
                                            // A failed statement is thrown with the _11 text, so
                                            // rows copied in earlier iterations are rolled back
                                            // together with the rest.
                                            if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lokalna_sql, out callaza_i_sErrMsg))
                                            {
                                                throw new System.Exception(callaza_lokalna_err + "\r\n" + callaza_i_sErrMsg);
                                            }
                                        }
                                    }
                                    CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_PPRG1_Zoznam);

                                    // [@CALLAZA_PPRG3] is copied the same way at level "3". Rows
                                    // whose U_CALLAZA_SS parses as zero are skipped here, although
                                    // COUNT(*) for cnt3 included them.
                                    callaza_lokalna_sql = "SELECT * FROM [@CALLAZA_PPRG3] WHERE U_CALLAZA_OPRG=" + sOldOPRG;
                                    System.Data.DataTable callaza_PPRG3_Zoznam = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lokalna_sql);
                                    if (callaza_PPRG3_Zoznam.Rows.Count > 0)
                                    {
                                        foreach (DataRow callaza_EPRG3_R in callaza_PPRG3_Zoznam.Rows)
                                        {
                                            // Only rows with a nonzero SS get a counterpart on the
                                            // new header; a row with SS 0 is passed over.
                                            if (CALLAZA_m_ParseDecimal(callaza_EPRG3_R["U_CALLAZA_SS"].ToString()) != decimal.Zero)
                                            {
                                                if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                                {
                                                    if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_znak, "3", sCommand_2, sNewOPRG, out sNewPRIC, out callaza_i_sErrMsg))
                                                    {
                                                        throw new System.Exception(callaza_i_sErrMsg);
                                                    }

                                                    callaza_lokalna_sql = "UPDATE [@CALLAZA_PPRG3] SET U_CALLAZA_PRRN=" + callaza_EPRG3_R["U_CALLAZA_PRRN"].ToString() +
                                                                                            ",U_CALLAZA_DSCR=N'" + callaza_EPRG3_R["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") +
                                                                                            "',U_CALLAZA_QNTY=" + callaza_EPRG3_R["U_CALLAZA_QNTY"].ToString() +
                                                                                            "*-1,U_CALLAZA_UPR=" + callaza_EPRG3_R["U_CALLAZA_UPR"].ToString() +
                                                                                            ",U_CALLAZA_UPRV=" + callaza_EPRG3_R["U_CALLAZA_UPRV"].ToString() +
                                                                                            ",U_CALLAZA_VATT=" + callaza_EPRG3_R["U_CALLAZA_VATT"].ToString() +
                                                                                            ",U_CALLAZA_SS=" + callaza_EPRG3_R["U_CALLAZA_SS"].ToString() +
                                                                                            "*-1,U_CALLAZA_SSV=" + callaza_EPRG3_R["U_CALLAZA_SSV"].ToString() +
                                                                                            "*-1,U_CALLAZA_KDPH=N'" + callaza_EPRG3_R["U_CALLAZA_KDPH"].ToString().Replace("'", "''") +
                                                                                            "',U_CALLAZA_UCET=N'" + callaza_EPRG3_R["U_CALLAZA_UCET"].ToString().Replace("'", "''") + "'" +
                                                                                     " FROM [@CALLAZA_PPRG3]" +
                                                                                     " WHERE U_CALLAZA_PRG3=" + sNewPRIC + sCommand_3;
                                                }
                                                else
                                                {
                                                    // This uses the same MAX+1 key scheme, zero padding
                                                    // and exclusive table lock as the [@CALLAZA_PPRG1]
                                                    // insert, on U_CALLAZA_PRG3.
                                                    callaza_lokalna_sql = "INSERT INTO [@CALLAZA_PPRG3]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG3,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN,U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET)" +
                                                                                     "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG3),0)+1),8)," +
                                                                                     "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG3),0)+1),8)," +
                                                                                     "ISNULL(MAX(U_CALLAZA_PRG3),0)+1," + sNewOPRG + "," +
                                                                                     CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," +
                                                                                     CALLAZA_p_AddOn.CALLAZA_p_LCisPokl + "," + 
                                                                                     callaza_EPRG3_R["U_CALLAZA_PRRN"].ToString() +
                                                                                     ",N'" + callaza_EPRG3_R["U_CALLAZA_DSCR"].ToString().Replace("'", "''").Replace(";", ":") + "'" +
                                                                                     "," + callaza_EPRG3_R["U_CALLAZA_QNTY"].ToString() +
                                                                                     "*-1," + callaza_EPRG3_R["U_CALLAZA_UPR"].ToString() +
                                                                                     "," + callaza_EPRG3_R["U_CALLAZA_UPRV"].ToString() +
                                                                                     "," + callaza_EPRG3_R["U_CALLAZA_VATT"].ToString() +
                                                                                     "," + callaza_EPRG3_R["U_CALLAZA_SS"].ToString() +
                                                                                     "*-1," + callaza_EPRG3_R["U_CALLAZA_SSV"].ToString() + "*-1,N'" +
                                                                                     callaza_EPRG3_R["U_CALLAZA_KDPH"].ToString().Replace("'", "''") + "',N'" +
                                                                                     callaza_EPRG3_R["U_CALLAZA_UCET"].ToString().Replace("'", "''") + "'" +
                                                                                     " FROM [@CALLAZA_PPRG3]";
                                                }
                                                if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lokalna_sql, out callaza_i_sErrMsg))
                                                {
                                                    throw new System.Exception(callaza_lokalna_err + "\r\n" + callaza_i_sErrMsg);
                                                }
                                            }
                                        }
                                    }
                                    CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(callaza_PPRG3_Zoznam);
                                    // [@CALLAZA_PPRG2] rows are not read into a table. The loop
                                    // runs count2 times, and each value comes from a subquery that
                                    // matches the original key and a U_CALLAZA_PRRN equal to the
                                    // loop index. With count2 3, the rows with PRRN 0, 1 and 2 are
                                    // copied.
                                    if (callaza_parameter_count2 > 0)
                                    {
                                        for (int i = 0; i < callaza_parameter_count2; i++)
                                        {
                                            if (!CALLAZA_p_Bussiness.CALLAZA_p_AllocateM)
                                            {
                                                if (!CALLAZA_p_Bussiness.CALLAZA_m_AllocatedRecordOK(callaza_znak, "2", sCommand_2, sNewOPRG, out sNewPRIC, out callaza_i_sErrMsg))
                                                {
                                                    throw new System.Exception(callaza_i_sErrMsg);
                                                }

                                                // Each field is a scalar subquery, so SQL Server
                                                // raises an error if one matches more than one row.
                                                // That error throws the _11 text and rolls back.
                                                // Quantity, SS and SSV are negated inside the
                                                // subqueries.
                                                callaza_lokalna_sql = "UPDATE [@CALLAZA_PPRG2] SET U_CALLAZA_PRRN=(SELECT U_CALLAZA_PRRN FROM [@CALLAZA_PPRG2] " +
                                                                                                                    "WHERE U_CALLAZA_OPRG=" + sOldOPRG + "AND U_CALLAZA_PRRN=" + i.ToString() + ")" +
                                                                                        ",U_CALLAZA_DSCR=(SELECT U_CALLAZA_DSCR FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + "AND U_CALLAZA_PRRN=" +
                                                                                                                    i.ToString() + ")" +
                                                                                        ",U_CALLAZA_QNTY=(SELECT U_CALLAZA_QNTY*-1 FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + "AND U_CALLAZA_PRRN=" +
                                                                                                                    i.ToString() + ")" +
                                                                                        ",U_CALLAZA_UPR=(SELECT U_CALLAZA_UPR FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + "AND U_CALLAZA_PRRN=" +
                                                                                                                    i.ToString() + ")" +
                                                                                        ",U_CALLAZA_UPRV=(SELECT U_CALLAZA_UPRV FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + "AND U_CALLAZA_PRRN=" +
                                                                                                                    i.ToString() + ")" +
                                                                                        ",U_CALLAZA_VATT=(SELECT U_CALLAZA_VATT FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + "AND U_CALLAZA_PRRN=" +
                                                                                                                    i.ToString() + ")" +
                                                                                        ",U_CALLAZA_SS=(SELECT U_CALLAZA_SS*-1 FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + "AND U_CALLAZA_PRRN=" +
                                                                                                                    i.ToString() + ")" +
                                                                                        ",U_CALLAZA_SSV=(SELECT U_CALLAZA_SSV*-1 FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + "AND U_CALLAZA_PRRN=" +
                                                                                                                    i.ToString() + ")" +
                                                                                        ",U_CALLAZA_KDPH=(SELECT U_CALLAZA_KDPH FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + "AND U_CALLAZA_PRRN=" +
                                                                                                                    i.ToString() + ")" +
                                                                                        ",U_CALLAZA_UCET=(SELECT U_CALLAZA_UCET FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + "AND U_CALLAZA_PRRN=" +
                                                                                                                    i.ToString() + ")" +
                                                                                        " FROM [@CALLAZA_PPRG2]" +
                                                                                        " WHERE U_CALLAZA_PRG2=" + sNewPRIC + sCommand_3;
                                            }
                                            else
                                            {
                                                // The inserted row uses the same MAX+1 scheme on
                                                // U_CALLAZA_PRG2, with values from the same
                                                // index-matched subqueries as the UPDATE branch.
                                                callaza_lokalna_sql = "INSERT INTO [@CALLAZA_PPRG2]  WITH (TABLOCKX) (Code,Name,U_CALLAZA_PRG2,U_CALLAZA_OPRG,U_CALLAZA_OPKL,U_CALLAZA_LPKL,U_CALLAZA_PRRN," +
                                                                                "U_CALLAZA_DSCR,U_CALLAZA_QNTY,U_CALLAZA_UPR,U_CALLAZA_UPRV,U_CALLAZA_VATT,U_CALLAZA_SS,U_CALLAZA_SSV,U_CALLAZA_KDPH,U_CALLAZA_UCET)" +
                                                                                "SELECT RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG2),0)+1),8)," +
                                                                                "RIGHT('00000000'+CONVERT(VARCHAR,ISNULL(MAX(U_CALLAZA_PRG2),0)+1),8)," +
                                                                                "ISNULL(MAX(U_CALLAZA_PRG2),0)+1," + sNewOPRG + "," +
                                                                                CALLAZA_p_AddOn.CALLAZA_p_FCisPokl + "," + CALLAZA_p_AddOn.CALLAZA_p_LCisPokl +
                                                                                ",(SELECT U_CALLAZA_PRRN FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + " AND U_CALLAZA_PRRN=" +
                                                                                i.ToString() + ")" +
                                                                                ",(SELECT U_CALLAZA_DSCR FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + " AND U_CALLAZA_PRRN=" +
                                                                                i.ToString() + ")" +
                                                                                ",(SELECT U_CALLAZA_QNTY*-1 FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + " AND U_CALLAZA_PRRN=" +
                                                                                i.ToString() + ")" +
                                                                                ",(SELECT U_CALLAZA_UPR FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + " AND U_CALLAZA_PRRN=" +
                                                                                i.ToString() + ")" +
                                                                                ",(SELECT U_CALLAZA_UPRV FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + " AND U_CALLAZA_PRRN=" +
                                                                                i.ToString() + ")" +
                                                                                ",(SELECT U_CALLAZA_VATT FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + " AND U_CALLAZA_PRRN=" +
                                                                                i.ToString() + ")" +
                                                                                ",(SELECT U_CALLAZA_SS*-1 FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + " AND U_CALLAZA_PRRN=" +
                                                                                i.ToString() + ")" +
                                                                                ",(SELECT U_CALLAZA_SSV*-1 FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + " AND U_CALLAZA_PRRN=" +
                                                                                i.ToString() + ")" +
                                                                                ",(SELECT U_CALLAZA_KDPH FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + " AND U_CALLAZA_PRRN=" +
                                                                                i.ToString() + ")" +
                                                                                ",(SELECT U_CALLAZA_UCET FROM [@CALLAZA_PPRG2] WHERE U_CALLAZA_OPRG=" + sOldOPRG + " AND U_CALLAZA_PRRN=" +
                                                                                i.ToString() + ")" +
                                                                                " FROM [@CALLAZA_PPRG2]";
                                            }
                                            if (!CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(callaza_lokalna_sql, out callaza_i_sErrMsg))
                                            {
                                                throw new System.Exception(callaza_lokalna_err + "\r\n" + callaza_i_sErrMsg);
                                            }
                                        }
                                    }

                                    // callaza_i_sSelectPP_R1 lists the item lines to print for the
                                    // new header. callaza_parameter1 is the new key,
                                    // callaza_parameter2 is 1 when U_CALLAZA_JCD is "Y", and
                                    // callaza_parameter3 is the storno table name without its
                                    // first letter plus "1", so "ORDN" turns into "RDN1".
                                    callaza_lokalna_sql = callaza_i_sSelectPP_R1.Replace("callaza_parameter1", sNewOPRG);
                                    callaza_lokalna_sql = callaza_lokalna_sql.Replace("callaza_parameter2", sOldJCD == "Y" ? "1" : "0");
                                    callaza_lokalna_sql = callaza_lokalna_sql.Replace("callaza_parameter3", 
                                        CALLAZA_m_GetStornoTable(sObjectODPK, false, false).Substring(1) + "1");
                                    // For callaza_parameter(ZALO), a p_ZALO of "3" makes the query
                                    // read QryGroup3 from OITM for each row's T11.ItemCode. A
                                    // p_ZALO of "0" gives the literal 'N' to every row.
                                    callaza_lokalna_sql = callaza_lokalna_sql.Replace("callaza_parameter(SpecReg)", callaza_lokalna_specreg);
                                    if (CALLAZA_p_Bussiness.p_ZALO != "0")
                                        callaza_lokalna_sql = callaza_lokalna_sql.Replace("callaza_parameter(ZALO)",
                                                            "(SELECT QryGroup" + CALLAZA_p_Bussiness.p_ZALO + " FROM OITM WHERE ItemCode=T11.ItemCode)");
                                    else
                                        callaza_lokalna_sql = callaza_lokalna_sql.Replace("callaza_parameter(ZALO)", "'N'");
                                    // This table stays in use for the rest of the method. The R3
                                    // and R2 rows are appended to it, it is passed to
                                    // CALLAZA_m_FM_SB, and the finally block releases it.
                                    dtDataSaleItem = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lokalna_sql);
                                    string PDInfoLineType;
                                    // Each item row gets a line type in kodfm from the sign of pk
                                    // and, with CALLAZA_p_IsVerFMeKasa, from the "zo" flag too. In
                                    // that mode pk becomes positive and the type carries the sign:
                                    // pk -2 with zo "N" gives "LV" and pk 2, and pk 3 gives "LL"
                                    // with REFID cleared. Without the flag, only LL or LV is used
                                    // and pk keeps its sign.
                                    foreach (DataRow dr in dtDataSaleItem.Rows)
                                    {
                                        decimal decAmount = CALLAZA_m_ParseDecimal(dr["pk"].ToString());
                                        if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                        {
                                            if (decAmount >= decimal.Zero)
                                            {
                                                if (dr["zo"].ToString() == "Y")
                                                {
                                                    PDInfoLineType = "ZO";
                                                    dr["REFID"] = "";
                                                    dr["SPECREG"] = "";
                                                }
                                                else
                                                {
                                                    PDInfoLineType = "LL";
                                                    dr["REFID"] = "";
                                                }
                                            }
                                            else
                                            {
                                                // For a negative "zo" row, the sign moves from pk to
                                                // the unit price. With pk -1 and jc 5, the row ends
                                                // as pk 1 and jc -5, typed "ZO" with REFID and
                                                // SPECREG cleared. The (decimal) unboxing needs jc
                                                // to hold a decimal value.
                                                if (dr["zo"].ToString() == "Y")
                                                {
                                                    PDInfoLineType = "ZO";
                                                    dr["REFID"] = "";
                                                    dr["SPECREG"] = "";
                                                    dr["jc"] = (decimal)dr["jc"] * decimal.MinusOne;
                                                }
                                                else
                                                {
                                                    PDInfoLineType = "LV";
                                                }
                                            }
                                            dr["pk"] = System.Math.Abs(decAmount);
                                        }
                                        else
                                        {
                                            if (decAmount >= decimal.Zero)
                                                PDInfoLineType = "LL";
                                            else
                                                PDInfoLineType = "LV";
                                        }
                                        dr["kodfm"] = PDInfoLineType;
                                    }

                                    // R3 rows are read only when the original U_CALLAZA_RAPE is
                                    // nonzero. Each becomes a new row of dtDataSaleItem with ln,
                                    // pk, jc, sdph, text, REFID and its own type, so it is printed
                                    // together with the item lines.
                                    if (dOldRAPE != decimal.Zero)
                                    {
                                        callaza_lokalna_sql = callaza_i_sSelectPP_R3.Replace("callaza_parameter1", sNewOPRG);
                                        callaza_lokalna_sql = callaza_lokalna_sql.Replace("callaza_parameter2", sOldJCD == "Y" ? "1" : "0");
                                        System.Data.DataTable dtDataSale = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lokalna_sql);
                                        if (dtDataSale.Rows.Count > 0)
                                        {
                                            foreach (DataRow dr in dtDataSale.Rows)
                                            {
                                                decimal decAmount = CALLAZA_m_ParseDecimal(dr["pk"].ToString());
                                                // With CALLAZA_p_IsVerFMeKasa, a non-negative amount
                                                // becomes "LO" and a negative one "LZ" with REFID
                                                // cleared, and pk is made positive. Without the
                                                // flag, the types are "LP" or "LZ" and the sign is
                                                // kept.
                                                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                                {
                                                    if (decAmount >= decimal.Zero)
                                                    {
                                                        PDInfoLineType = "LO";
                                                    }
                                                    else
                                                    {
                                                        PDInfoLineType = "LZ";
                                                        dr["REFID"] = "";
                                                    }
                                                    dr["pk"] = System.Math.Abs(decAmount);
                                                }
                                                else
                                                {
                                                    if (decAmount >= decimal.Zero)
                                                        PDInfoLineType = "LP";
                                                    else
                                                        PDInfoLineType = "LZ";
                                                }

                                                System.Data.DataRow drNew = dtDataSaleItem.NewRow();
                                                drNew["ln"] = dr["ln"];
                                                drNew["pk"] = dr["pk"];
                                                drNew["jc"] = dr["jc"];
                                                drNew["sdph"] = dr["sdph"];
                                                drNew["text"] = dr["text"];
                                                drNew["REFID"] = dr["REFID"];
                                                drNew["kodfm"] = PDInfoLineType;
                                                dtDataSaleItem.Rows.Add(drNew);
                                            }
                                        }
                                        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtDataSale);
                                    }

                                    // R2 rows are added when the original U_CALLAZA_DVS is nonzero
                                    // or the original had [@CALLAZA_PPRG2] lines.
                                    if (dOldDVS != decimal.Zero || callaza_parameter_count2 > 0)
                                    {
                                        callaza_lokalna_sql = callaza_i_sSelectPP_R2.Replace("callaza_parameter1", sNewOPRG);
                                        callaza_lokalna_sql = callaza_lokalna_sql.Replace("callaza_parameter2", sOldJCD == "Y" ? "1" : "0");
                                        System.Data.DataTable dtDO = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lokalna_sql);
                                        DataRowCollection drrcArg = dtDO.Rows;
                                        if (dtDO.Rows.Count > 0)
                                        {
                                            foreach (DataRow dr in drrcArg)
                                            {
                                                // A row is dropped only when
                                                // CALLAZA_Mng_FM.MenaBlocku is "CZK" and the row
                                                // text is "Zaokrúhlenie". In any other currency such
                                                // a row is kept, and in CZK every other row is kept.
                                                if (CALLAZA_Mng_FM.MenaBlocku != "CZK" || dr["text"].ToString() != "Zaokrúhlenie")
                                                {
                                                    decimal decAmount = CALLAZA_m_ParseDecimal(dr["pk"].ToString());
                                                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                                    {
                                                        if (decAmount >= decimal.Zero)
                                                        {
                                                            PDInfoLineType = "LO";
                                                        }
                                                        else
                                                        {
                                                            // For a negative amount with CALLAZA_p_IsVerFMeKasa,
                                                            // p_Zaokr5c chooses "LV", keeping REFID, over "LZ",
                                                            // which clears REFID. The amount is made positive
                                                            // either way.
                                                            if (CALLAZA_p_Bussiness.p_Zaokr5c)
                                                                PDInfoLineType = "LV";
                                                            else
                                                            {
                                                                PDInfoLineType = "LZ";
                                                                dr["REFID"] = "";
                                                            }
                                                        }
                                                        dr["pk"] = System.Math.Abs(decAmount);
                                                    }
                                                    else
                                                    {
                                                        if (decAmount >= decimal.Zero)
                                                            PDInfoLineType = "LP";
                                                        else
                                                            PDInfoLineType = "LZ";
                                                    }
                                                    System.Data.DataRow drNew = dtDataSaleItem.NewRow();
                                                    drNew["ln"] = dr["ln"];
                                                    drNew["pk"] = dr["pk"];
                                                    drNew["jc"] = dr["jc"];
                                                    drNew["sdph"] = dr["sdph"];
                                                    drNew["text"] = dr["text"];
                                                    drNew["REFID"] = dr["REFID"];
                                                    drNew["kodfm"] = PDInfoLineType;
                                                    dtDataSaleItem.Rows.Add(drNew);
                                                }
                                            }
                                        }
                                        CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtDO);
                                    }
                                    // The commit happens only if the company is still in a
                                    // transaction. Setting stornoProcessResult to true lets the
                                    // printing block run with the item table built above.
                                    if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_Commit);
                                    stornoProcessResult = true;
                                }
                                else
                                    if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                                        CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);

                            }
                        }
                        catch (System.Exception err)
                        {
                            // An empty exception message falls back to the company's GetLastError
                            // text. The transaction is rolled back if it is still open, and the
                            // message is shown only when it is non-empty.
                            stornoProcessResult = false;
                            string sErrorMsg = err.Message;
                            if (sErrorMsg == "")
                            {
                                int lErrCode = 0;
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.GetLastError(out lErrCode, out sErrorMsg);
                            }
                            if (CALLAZA_p_AddOn.CALLAZA_p_SboCompany.InTransaction)
                                CALLAZA_p_AddOn.CALLAZA_p_SboCompany.EndTransaction(BoWfTransOpt.wf_RollBack);
                            if (sErrorMsg != "")
                                CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, sErrorMsg, 1);
                        }

                        // Printing and the writes after it run after the commit, outside the
                        // company transaction. A failure here no longer undoes the reversal and
                        // leads to the confirmation path in the catch.
                        if (stornoProcessResult)
                        {
                            try
                            {
                                ArrayList arrSubValues = new ArrayList();

                                string strSeriesName;
                                string strDocNum;
                                string strDocCardCode;
                                string strDocCardName;

                                string Platba_Typ = "SB";

                                // The table mapping matches U_CALLAZA_SDBA: ODLN reads ORDN, ODPI
                                // stays ODPI, and any other object reads ORIN.
                                string strBlockType = (sObjectODPK == "ODLN") ? "ORDN" : (sObjectODPK == "ODPI") ? "ODPI" : "ORIN";

                                // Reads number, customer and series name of the new document by
                                // sNewINVN, joined to NNM1 on Series. If no row comes back,
                                // Rows[0] throws into the catch below.
                                callaza_lokalna_sql = "SELECT T0.DocNum,T0.CardCode,T0.CardName,T10.SeriesName FROM " + strBlockType +
                                    " T0 INNER JOIN NNM1 T10 ON T10.Series=T0.Series WHERE T0.DocEntry=" + sNewINVN;
                                dtResult = CALLAZA_p_Bussiness.CALLAZA_m_GetDataTable(callaza_lokalna_sql);
                                drResult = dtResult.Rows[0];
                                strSeriesName = drResult["SeriesName"].ToString();
                                // An empty series name becomes "Manuálne". The document number is
                                // then appended, so series "SR" with DocNum 57 gives "SR 57".
                                if (CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_IsEmpty(strSeriesName))
                                    strSeriesName = "Manuálne";
                                strDocNum = drResult["DocNum"].ToString();
                                strSeriesName = strSeriesName + " " + strDocNum;
                                strDocCardCode = drResult["CardCode"].ToString();
                                strDocCardName = drResult["CardName"].ToString();

                                // For returns, the first value added is U_CALLAZA_TDOS, ahead of
                                // the document details.
                                if (strBlockType == "ORDN")
                                    arrSubValues.Add("U_CALLAZA_TDOS");

                                // The entries are added in this order: series and number, customer
                                // code, customer name, and the issuer from
                                // CALLAZA_m_VratVystavitela. With CALLAZA_p_IsVerFMeKasa five more
                                // follow, so an ORDN printed that way carries ten entries.
                                arrSubValues.Add(strSeriesName);
                                arrSubValues.Add(strDocCardCode);
                                arrSubValues.Add(strDocCardName);
                                arrSubValues.Add(CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_VratVystavitela(true, ""));

                                Platba_Typ = "SB";
                                decimal dOldPlatbaPoukazka = CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_PLA4"].ToString());
                                decimal dOldPlatbaStravne = CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_PLA5"].ToString());
                                decimal dOldPlatbaSodexo = CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_PLA6"].ToString());

                                // arrSoucetPlateb holds six payment sums as text: the negated cash
                                // and card refunds, then four zeros.
                                string[] arrSoucetPlateb = new string[6];
                                arrSoucetPlateb[0] = sNewPLACS;
                                arrSoucetPlateb[1] = sNewCARD;
                                arrSoucetPlateb[2] = "0";
                                arrSoucetPlateb[3] = "0";
                                arrSoucetPlateb[4] = "0";
                                arrSoucetPlateb[5] = "0";
                                
                                
                                Hashtable htLabelVal = new Hashtable();
                                // The five extra entries are an empty one, a line with the _03
                                // text and sStrDisplay, two empty ones and the footer
                                // CALLAZA_p_Pata. The second entry stays empty unless sStrDisplay
                                // is non-empty and the card refund is nonzero.
                                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                {
                                    string extLine = "";
                                    arrSubValues.Add("");
                                    if (sStrDisplay != "" && CALLAZA_m_ParseDecimal(arrSoucetPlateb[1]) != decimal.Zero)
                                    {
                                        callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuDOD_03");
                                        // Trimming first and then adding one space gives exactly
                                        // one space between the text and sStrDisplay, however the
                                        // stored text ends.
                                        callaza_i_sErrMsg = callaza_i_sErrMsg.Trim() + " ";
                                        extLine = callaza_i_sErrMsg + sStrDisplay;
                                    }
                                    arrSubValues.Add(extLine);
                                    arrSubValues.Add("");
                                    arrSubValues.Add("");
                                    extLine = CALLAZA_p_AddOn.CALLAZA_p_Pata;
                                    arrSubValues.Add(extLine);
                                }
                                // strMethodName starts empty, so it ends up as exactly what
                                // CALLAZA_m_PrepareU1U9 returns for type "SB", sOldOPKL and the
                                // entries built above.
                                strMethodName += CALLAZA_p_AddOn.CALLAZA_p_Bussiness.CALLAZA_m_PrepareU1U9(Platba_Typ, sOldOPKL, arrSubValues);

                                // These defaults are read back after printing. The per-base totals
                                // (FM_SumZakl0Par to FM_SumZakl5Par) are not preset here, so
                                // CALLAZA_m_FM_SB must add them; otherwise the casts below fail.
                                htLabelVal.Add("FM_Err", "");
                                htLabelVal.Add("FM_UID", "");
                                htLabelVal.Add("FM_Zauc", "");
                                htLabelVal.Add("FM_SumPar", decimal.Zero);
                                htLabelVal.Add("FM_SumDan1Par", decimal.Zero);
                                htLabelVal.Add("FM_SumDan2Par", decimal.Zero);
                                htLabelVal.Add("FM_SumDan3Par", decimal.Zero);
                                htLabelVal.Add("FM_SumDan4Par", decimal.Zero);
                                htLabelVal.Add("FM_SumDan5Par", decimal.Zero);
                                htLabelVal.Add("FM_SumDen", decimal.Zero);
                                htLabelVal.Add("FM_SumKasa", decimal.Zero);
                                htLabelVal.Add("FM_PRGN", 0);
                                // The _12 text is passed as the last argument. CALLAZA_m_FM_SB
                                // gets htLabelVal by reference, and the results are read back from
                                // it right after the call.
                                callaza_i_sErrMsg = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuDOD_12");
                                CALLAZA_p_Bussiness.CALLAZA_m_FM_SB(Platba_Typ,
                                            arrExtLineArray,
                                            dtDataSaleItem,
                                            htStorno,
                                            arrSoucetPlateb,
                                            sInitString,
                                            sOldJCD,
                                            strMethodName,
                                            ref htLabelVal, false,
                                            sFMParVstup1,
                                            callaza_i_sErrMsg);

                                // The (decimal) and (int) casts unbox, so each key must hold
                                // exactly that type; otherwise an InvalidCastException sends
                                // control to the catch below. iFM_PRGN takes the number reported
                                // by printing.
                                sErrFM = htLabelVal["FM_Err"].ToString();
                                sOrigPCUID = htLabelVal["FM_UID"].ToString();
                                sTransNumFM = htLabelVal["FM_Zauc"].ToString();
                                dOldSUMC = (decimal)htLabelVal["FM_SumPar"];
                                dOldZAKL0 = (decimal)htLabelVal["FM_SumZakl0Par"];
                                dOldZAKL1 = (decimal)htLabelVal["FM_SumZakl1Par"];
                                dOldZAKL2 = (decimal)htLabelVal["FM_SumZakl2Par"];
                                dOldZAKL3 = (decimal)htLabelVal["FM_SumZakl3Par"];
                                dOldZAKL4 = (decimal)htLabelVal["FM_SumZakl4Par"];
                                dOldZAKL5 = (decimal)htLabelVal["FM_SumZakl5Par"];
                                dOldVAT1 = (decimal)htLabelVal["FM_SumDan1Par"];
                                dOldVAT2 = (decimal)htLabelVal["FM_SumDan2Par"];
                                dOldVAT3 = (decimal)htLabelVal["FM_SumDan3Par"];
                                dOldVAT4 = (decimal)htLabelVal["FM_SumDan4Par"];
                                dOldVAT5 = (decimal)htLabelVal["FM_SumDan5Par"];
                                dOldCOMP = (decimal)htLabelVal["FM_SumDen"];
                                dOldREKA = (decimal)htLabelVal["FM_SumKasa"];
                                iFM_PRGN = (int)htLabelVal["FM_PRGN"];
                                
                                // CALLAZA_m_VyhodnotenieChybFM gets the error code, whether
                                // FM_Zauc was "1", and two texts. A result of "0" or "1" stores
                                // the results on the new row; any other result asks the user.
                                sErrCommMessage = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuDOD_01");
                                sErrRequest = CALLAZA_Lang.CALLAZA_m_GetErrMsgForm(callaza_i_sFormName, "CALLAZA_m_StornoParagonuDOD_02");
                                sNewORCT = CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieChybFM(sErrFM, sTransNumFM == "1", sErrCommMessage, sErrRequest);
                                //Control received data
                                if (sNewORCT == "0" || sNewORCT == "1")
                                {
                                    // Turned into flags for the UPDATE: an FM_Err of "0" gives "Y"
                                    // in U_CALLAZA_PRNT and any other value gives "N"; an FM_Zauc
                                    // of "1" gives "Y" in U_CALLAZA_ZAUC.
                                    sErrFM = sErrFM == "0" ? "Y" : "N";
                                    sTransNumFM = sTransNumFM == "1" ? "Y" : "N";
                                    // htSumFM carries the totals returned by printing under the
                                    // callaza_loc_dFM_ keys, with zero defaults for the r* and
                                    // hvfm keys. CALLAZA_m_VyhodnotenieNavratenychSumFM receives
                                    // "SP_DOD" and the new key by reference. Reading back through
                                    // ToString and CALLAZA_m_ParseDecimal accepts either a decimal
                                    // or text under each key.
                                    Hashtable htSumFM = new Hashtable();
                                    htSumFM.Add("callaza_loc_dFM_SumPar", dOldSUMC);
                                    htSumFM.Add("callaza_loc_dFM_SumZakl0Par", dOldZAKL0);
                                    htSumFM.Add("callaza_loc_dFM_SumZakl1Par", dOldZAKL1);
                                    htSumFM.Add("callaza_loc_dFM_SumZakl2Par", dOldZAKL2);
                                    htSumFM.Add("callaza_loc_dFM_SumZakl3Par", dOldZAKL3);
                                    htSumFM.Add("callaza_loc_dFM_SumZakl4Par", dOldZAKL4);
                                    htSumFM.Add("callaza_loc_dFM_SumZakl5Par", dOldZAKL5);
                                    htSumFM.Add("callaza_loc_dFM_SumDan1Par", dOldVAT1);
                                    htSumFM.Add("callaza_loc_dFM_SumDan2Par", dOldVAT2);
                                    htSumFM.Add("callaza_loc_dFM_SumDan3Par", dOldVAT3);
                                    htSumFM.Add("callaza_loc_dFM_SumDan4Par", dOldVAT4);
                                    htSumFM.Add("callaza_loc_dFM_SumDan5Par", dOldVAT5);
                                    htSumFM.Add("rzakl0", decimal.Zero);
                                    htSumFM.Add("rzakl1", decimal.Zero);
                                    htSumFM.Add("rzakl2", decimal.Zero);
                                    htSumFM.Add("rzakl3", decimal.Zero);
                                    htSumFM.Add("rzakl4", decimal.Zero);
                                    htSumFM.Add("rzakl5", decimal.Zero);
                                    htSumFM.Add("rvat", decimal.Zero);
                                    htSumFM.Add("rvat2", decimal.Zero);
                                    htSumFM.Add("rvat3", decimal.Zero);
                                    htSumFM.Add("rvat4", decimal.Zero);
                                    htSumFM.Add("rvat5", decimal.Zero);
                                    htSumFM.Add("hvfm", decimal.Zero);
                                    CALLAZA_p_Bussiness.CALLAZA_m_VyhodnotenieNavratenychSumFM("SP_DOD", sNewOPRG, ref htSumFM, null, null);
                                    dRZAKL0 = CALLAZA_m_ParseDecimal(htSumFM["rzakl0"].ToString());
                                    dRZAKL1 = CALLAZA_m_ParseDecimal(htSumFM["rzakl1"].ToString());
                                    dRZAKL2 = CALLAZA_m_ParseDecimal(htSumFM["rzakl2"].ToString());
                                    dRZAKL3 = CALLAZA_m_ParseDecimal(htSumFM["rzakl3"].ToString());
                                    dRZAKL4 = CALLAZA_m_ParseDecimal(htSumFM["rzakl4"].ToString());
                                    dRZAKL5 = CALLAZA_m_ParseDecimal(htSumFM["rzakl5"].ToString());
                                    dRVAT = CALLAZA_m_ParseDecimal(htSumFM["rvat"].ToString());
                                    dRVAT2 = CALLAZA_m_ParseDecimal(htSumFM["rvat2"].ToString());
                                    dRVAT3 = CALLAZA_m_ParseDecimal(htSumFM["rvat3"].ToString());
                                    dRVAT4 = CALLAZA_m_ParseDecimal(htSumFM["rvat4"].ToString());
                                    dRVAT5 = CALLAZA_m_ParseDecimal(htSumFM["rvat5"].ToString());
                                    dHVFM = CALLAZA_m_ParseDecimal(htSumFM["hvfm"].ToString());
                                    // Writes the print results to the new row only: both flags,
                                    // U_CALLAZA_SDEN and U_CALLAZA_SKAS, the r* values and
                                    // U_CALLAZA_HVFM, U_CALLAZA_UID, and U_CALLAZA_PRGN.
                                    // U_CALLAZA_PRGN replaces the CALLAZA_m_DalsieCisloBlockuzFM
                                    // number written earlier with iFM_PRGN.
                                    sCommand_5 = "UPDATE [@CALLAZA_POPRG] SET U_CALLAZA_ZAUC=N'" + sTransNumFM + "',U_CALLAZA_PRNT=N'" + sErrFM + "'" +
                                                                ",U_CALLAZA_SDEN=" + dOldCOMP.ToString() + ",U_CALLAZA_SKAS=" + dOldREKA.ToString() +
                                                                ",U_CALLAZA_RZAKL0=" + dRZAKL0.ToString() +
                                                                ",U_CALLAZA_RZAKL1=" + dRZAKL1.ToString() + ",U_CALLAZA_RZAKL2=" + dRZAKL2.ToString() +
                                                                ",U_CALLAZA_RZAKL3=" + dRZAKL3.ToString() +
                                                                ",U_CALLAZA_RZAKL4=" + dRZAKL4.ToString() + ",U_CALLAZA_RZAKL5=" + dRZAKL5.ToString() +
                                                                ",U_CALLAZA_RVAT=" + dRVAT.ToString() + ",U_CALLAZA_RVAT2=" + dRVAT2.ToString() +
                                                                ",U_CALLAZA_RVAT3=" + dRVAT3.ToString() +
                                                                ",U_CALLAZA_RVAT4=" + dRVAT4.ToString() + ",U_CALLAZA_RVAT5=" + dRVAT5.ToString() +
                                                                ",U_CALLAZA_HVFM=" + dHVFM.ToString() +
                                                                ",U_CALLAZA_PRGN=" + iFM_PRGN.ToString() +
                                                                ",U_CALLAZA_UID=N'" + sOrigPCUID +
                                                                "' WHERE U_CALLAZA_OPRG=" + sNewOPRG;
                                    // The same helper choice as for reads: the direct SQL helper
                                    // when CALLAZA_p_SqlConnection is set, otherwise
                                    // CALLAZA_m_ExecSQLCommand.
                                    if (CALLAZA_p_Bussiness.CALLAZA_p_SqlConnection != null)
                                        CALLAZA_p_Bussiness.CALLAZA_m_SQL_ExecNonQuery(sCommand_5);
                                    else
                                        CALLAZA_p_Bussiness.CALLAZA_m_ExecSQLCommand(sCommand_5);

                                    // CALLAZA_m_PripomienkaDU runs only on this path, after the
                                    // results are stored.
                                    CALLAZA_p_Bussiness.CALLAZA_m_PripomienkaDU(false, "", "");
                                }
                                else
                                {
                                    // With CALLAZA_p_IsVerFMeKasa, the user is asked whether the
                                    // document printed correctly. Otherwise
                                    // CALLAZA_m_DisplayLastRecordFM shows the last record with
                                    // type "SB" and the error code. Only a result of 1 continues.
                                    bool result_fm = false;
                                    if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                    {
                                        result_fm = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName,
                                                   "Bol doklad vytlačený správne?", 2, "&Áno", "&Nie") == 1);
                                    }
                                    else
                                    {
                                        result_fm = (CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this,
                                                   Platba_Typ, sErrFM) == 1);
                                    }
                                    if (result_fm)
                                    {
                                        // Values are handed to CALLAZA_FDGET through the shared
                                        // callaza_i_htParamGET, which is cleared first so no
                                        // earlier key remains and no Add call meets a duplicate.
                                        // Amounts are the original row's values negated, not the
                                        // print results: a U_CALLAZA_SUMC of 12.50 is passed as
                                        // -12.50.
                                        callaza_i_htParamGET.Clear();
                                        callaza_i_htParamGET.Add("KEY", "SPD");
                                        callaza_i_htParamGET.Add("FORM", this.CALLAZA_p_SboForm.UniqueID);
                                        callaza_i_htParamGET.Add("CALLAZA_EP501", iFM_PRGN);
                                        callaza_i_htParamGET.Add("CALLAZA_EP502", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_SUMC"].ToString()) * decimal.MinusOne);
                                        // The numbering pairs each base with its VAT: ZAKL1 goes
                                        // to CALLAZA_EP504Z and VAT1 to CALLAZA_EP504D, up to
                                        // ZAKL5 and VAT5 at 508. ZAKL0 has only CALLAZA_EP503Z.
                                        callaza_i_htParamGET.Add("CALLAZA_EP503Z", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL0"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("CALLAZA_EP504Z", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL1"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("CALLAZA_EP505Z", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL2"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("CALLAZA_EP506Z", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL3"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("CALLAZA_EP507Z", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL4"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("CALLAZA_EP508Z", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL5"].ToString()) * decimal.MinusOne);

                                        callaza_i_htParamGET.Add("CALLAZA_EP504D", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT1"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("CALLAZA_EP505D", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT2"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("CALLAZA_EP506D", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT3"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("CALLAZA_EP507D", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT4"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("CALLAZA_EP508D", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT5"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("CALLAZA_EP508", decimal.Zero);
                                        callaza_i_htParamGET.Add("CALLAZA_EP509", sOrigPCUID);
                                        
                                        // The same negated values are added again under their
                                        // column names, together with the new key and the SDEN and
                                        // SKAS totals as text.
                                        callaza_i_htParamGET.Add("U_CALLAZA_SUMC", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_SUMC"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL0", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL0"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL1", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL1"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL2", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL2"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL3", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL3"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL4", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL4"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("U_CALLAZA_ZAKL5", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL5"].ToString()) * decimal.MinusOne);

                                        callaza_i_htParamGET.Add("U_CALLAZA_VAT1", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT1"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("U_CALLAZA_VAT2", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT2"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("U_CALLAZA_VAT3", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT3"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("U_CALLAZA_VAT4", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT4"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("U_CALLAZA_VAT5", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT5"].ToString()) * decimal.MinusOne);
                                        callaza_i_htParamGET.Add("U_CALLAZA_OPRG", sNewOPRG);
                                        callaza_i_htParamGET.Add("U_CALLAZA_SDEN", dOldCOMP.ToString());
                                        callaza_i_htParamGET.Add("U_CALLAZA_SKAS", dOldREKA.ToString());
                                        // The three flags are set before CALLAZA_m_CreateForm
                                        // opens CALLAZA_FDGET with this form as the owner
                                        // argument.
                                        callaza_i_bActivatedGET = true;
                                        callaza_i_bSelectedGET = false;
                                        callaza_i_bCanceledGET = false;
                                        CALLAZA_p_AddOn.CALLAZA_m_CreateForm("CALLAZA_FDGET", this, true);
                                    }
                                }
                            }
                            catch (System.Exception err)
                            {
                                // The message gets the "Vyskytla sa chyba: " prefix unless it
                                // already contains that text, so the prefix is never doubled.
                                string sMessageErr;
                                if (err.Message.IndexOf("Vyskytla sa chyba") == -1)
                                    sMessageErr = "Vyskytla sa chyba: " + err.Message;
                                else
                                    sMessageErr = err.Message;


                                // This is the same confirmation as the success path, but the last
                                // record is shown with type "SBEX" and the error message. If the
                                // error came before the results were read back, iFM_PRGN is still
                                // 0 and sOrigPCUID is empty, and those values reach CALLAZA_FDGET.
                                bool result_fm = false;
                                if (CALLAZA_p_AddOn.CALLAZA_p_IsVerFMeKasa)
                                {
                                    result_fm = (CALLAZA_p_AddOn.CALLAZA_m_MessageBox(callaza_i_sFormName, "Bol doklad vytlačený správne?", 2, "&Áno", "&Nie") == 1);
                                }
                                else
                                {
                                    result_fm = (CALLAZA_p_Bussiness.CALLAZA_m_DisplayLastRecordFM(this, "SBEX", sMessageErr) == 1);
                                }
                                if (result_fm)
                                {
                                    callaza_i_htParamGET.Clear();
                                    callaza_i_htParamGET.Add("KEY", "SPD");
                                    callaza_i_htParamGET.Add("FORM", this.CALLAZA_p_SboForm.UniqueID);
                                    callaza_i_htParamGET.Add("CALLAZA_EP501", iFM_PRGN);
                                    callaza_i_htParamGET.Add("CALLAZA_EP502", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_SUMC"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("CALLAZA_EP503Z", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL0"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("CALLAZA_EP504Z", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL1"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("CALLAZA_EP505Z", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL2"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("CALLAZA_EP506Z", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL3"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("CALLAZA_EP507Z", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL4"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("CALLAZA_EP508Z", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL5"].ToString()) * decimal.MinusOne);

                                    callaza_i_htParamGET.Add("CALLAZA_EP504D", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT1"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("CALLAZA_EP505D", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT2"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("CALLAZA_EP506D", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT3"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("CALLAZA_EP507D", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT4"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("CALLAZA_EP508D", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT5"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("CALLAZA_EP508", decimal.Zero);
                                    callaza_i_htParamGET.Add("CALLAZA_EP509", sOrigPCUID);

                                    callaza_i_htParamGET.Add("U_CALLAZA_SUMC", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_SUMC"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("U_CALLAZA_ZAKL0", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL0"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("U_CALLAZA_ZAKL1", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL1"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("U_CALLAZA_ZAKL2", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL2"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("U_CALLAZA_ZAKL3", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL3"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("U_CALLAZA_ZAKL4", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL4"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("U_CALLAZA_ZAKL5", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_ZAKL5"].ToString()) * decimal.MinusOne);

                                    callaza_i_htParamGET.Add("U_CALLAZA_VAT1", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT1"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("U_CALLAZA_VAT2", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT2"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("U_CALLAZA_VAT3", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT3"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("U_CALLAZA_VAT4", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT4"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("U_CALLAZA_VAT5", CALLAZA_m_ParseDecimal(callaza_dr_r["U_CALLAZA_VAT5"].ToString()) * decimal.MinusOne);
                                    callaza_i_htParamGET.Add("U_CALLAZA_OPRG", sNewOPRG);
                                    callaza_i_htParamGET.Add("U_CALLAZA_SDEN", dOldCOMP.ToString());
                                    callaza_i_htParamGET.Add("U_CALLAZA_SKAS", dOldREKA.ToString());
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
            catch (System.Exception err)
            {
                throw err;
            }
            finally
            {
                // Runs on every exit. dtResult holds only the last table assigned to it.
                // dtDataSaleItem is still null if the method ended before the R1 item query.
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtResult);
                CALLAZA_p_Bussiness.CALLAZA_m_ReleaseDataTable(dtDataSaleItem);
            }
            return;
        }//CALLAZA_m_StornoParagonuDOD

        /// <summary>
        /// Returns true when the text parses as a 64-bit integer under NumberStyles.Integer and the
        /// invariant culture. Surrounding white space and a leading sign are allowed, so " 42 " and
        /// "-7" pass, while "", "4.2", "1,000" and values beyond the range of long fail. It has no
        /// side effects.
        /// </summary>
        private static bool CALLAZA_m_IsIntegerText(string sValue)
        {
            long lValue;
            return long.TryParse(sValue, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out lValue);
        }
    }//class
}
